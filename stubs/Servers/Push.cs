// Stand-in for a browser push service (Web Push with aes128gcm payloads and VAPID ES256 authorization).
using System.Buffers.Text;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace StubServers
{
    public static class Push
    {
        public static IResult Handle(HttpContext ctx, Received rec)
        {
            var vapid = Vapid(ctx.Request);
            rec.VapidValid = vapid == 0;
            var headers = ctx.Request.Headers;
            if (!string.Equals(headers.ContentEncoding.ToString(), "aes128gcm", StringComparison.OrdinalIgnoreCase))
                return Results.BadRequest("Content-Encoding must be aes128gcm");
            if (rec.Body.Length == 0)
                return Results.BadRequest("Empty body");
            if (!int.TryParse(headers["TTL"], out var ttl) || ttl < 0)
                return Results.BadRequest("Missing TTL");
            if (vapid != 0)
                return Results.StatusCode(vapid);
            // Nothing is queued in this stub, so the Location names no stored message, unlike a
            // push service, which keeps the message until it is delivered or its TTL runs out.
            ctx.Response.Headers.Location = "/push/message/" + Guid.NewGuid().ToString("N");
            return Results.StatusCode(201);
        }

        static int Vapid(HttpRequest request)
        {
            var auth = request.Headers.Authorization.ToString();
            string jwt = null, key = null;
            if (auth.StartsWith("vapid ", StringComparison.OrdinalIgnoreCase))
            {
                foreach (var part in auth[6..].Split(',', StringSplitOptions.TrimEntries))
                {
                    if (part.StartsWith("t="))
                        jwt = part[2..];
                    else if (part.StartsWith("k="))
                        key = part[2..];
                }
            }
            else if (auth.StartsWith("WebPush ", StringComparison.OrdinalIgnoreCase))
            {
                jwt = auth[8..].Trim();
                key = request.Headers["Crypto-Key"].ToString().Split(';', ',').Select(p => p.Trim())
                    .FirstOrDefault(p => p.StartsWith("p256ecdsa="))?[10..];
            }
            if (string.IsNullOrEmpty(jwt) || string.IsNullOrEmpty(key))
                return 401;
            try
            {
                var parts = jwt.Split('.');
                if (parts.Length != 3)
                    return 403;
                var k = Base64Url.DecodeFromChars(key.TrimEnd('='));
                var sig = Base64Url.DecodeFromChars(parts[2].TrimEnd('='));
                if (k.Length != 65 || k[0] != 4 || sig.Length != 64)
                    return 403;
                // Any well-formed key whose signature verifies is accepted in this stub, whereas a
                // push service also rejects a key that differs from the application server key the
                // subscription was made with.
                using var ec = ECDsa.Create(new ECParameters { Curve = ECCurve.NamedCurves.nistP256, Q = new ECPoint { X = k[1..33], Y = k[33..] } });
                if (!ec.VerifyData(Encoding.ASCII.GetBytes(parts[0] + "." + parts[1]), sig, HashAlgorithmName.SHA256, DSASignatureFormat.IeeeP1363FixedFieldConcatenation))
                    return 403;
                var claims = JsonNode.Parse(Base64Url.DecodeFromChars(parts[1].TrimEnd('=')));
                var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                var exp = (long)claims["exp"];
                var aud = claims["aud"]?.ToString().TrimEnd('/');
                var origin = request.Scheme + "://" + request.Host;
                // Clients may leave the port out of the audience, as browsers' push services run on the default port.
                if (!(string.Equals(aud, origin, StringComparison.OrdinalIgnoreCase) || string.Equals(aud, request.Scheme + "://" + request.Host.Host, StringComparison.OrdinalIgnoreCase)) || exp <= now || exp > now + 86400
                    || string.IsNullOrWhiteSpace(claims["sub"]?.ToString()))
                    return 403;
                return 0;
            }
            catch (Exception)
            {
                return 403;
            }
        }
    }
}
