// Stand-in for the outside servers (Incenti5, Clickatell, BoomSMS, CIO, SendGrid, a browser push service): records every request and answers from players.json.
using System.Collections.Concurrent;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace StubServers
{
    public sealed class Received
    {
        public string Path { get; set; }
        public string Method { get; set; }
        public Dictionary<string, string> Headers { get; set; }
        public string Body { get; set; }
        public bool? VapidValid { get; set; }
    }

    public static class Program
    {
        static readonly string[] Services = { "incenti5", "clickatell", "boomsms", "cio", "sendgrid", "push" };
        static readonly JsonSerializerOptions Plain = new() { PropertyNamingPolicy = null, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        static readonly JsonSerializerOptions Camel = new(JsonSerializerDefaults.Web) { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        static readonly JsonNodeOptions NoCase = new() { PropertyNameCaseInsensitive = true };

        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            if (string.IsNullOrEmpty(builder.Configuration["urls"]))
                builder.WebHost.UseUrls("http://127.0.0.1:5100");
            var app = builder.Build();
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "players.json")), NoCase);
            var log = new ConcurrentDictionary<string, ConcurrentQueue<Received>>(StringComparer.OrdinalIgnoreCase);
            var accepted = 0;

            app.Use(async (ctx, next) =>
            {
                var service = ctx.Request.Path.Value.Split('/', StringSplitOptions.RemoveEmptyEntries).FirstOrDefault()?.ToLowerInvariant();
                if (service != null && Services.Contains(service))
                {
                    var rec = new Received
                    {
                        Path = ctx.Request.Path + ctx.Request.QueryString,
                        Method = ctx.Request.Method,
                        Headers = ctx.Request.Headers.ToDictionary(h => h.Key, h => h.Value.ToString()),
                        Body = await new StreamReader(ctx.Request.Body).ReadToEndAsync()
                    };
                    ctx.Items["rec"] = rec;
                    log.GetOrAdd(service, _ => new ConcurrentQueue<Received>()).Enqueue(rec);
                }
                await next();
            });

            // None of the real services has this endpoint; it returns, in arrival order, the
            // requests the middleware above recorded for one service name, or an empty array for a
            // name never called.
            app.MapGet("/received/{service}", (string service) =>
                Results.Json(log.TryGetValue(service, out var q) ? q.ToArray() : Array.Empty<Received>(), Camel));

            app.MapGet("/incenti5/Tier", () => Results.Json(data["Tiers"].DeepClone(), Plain));

            app.MapPost("/incenti5/OutletAccessByCard", (HttpContext ctx) =>
            {
                var card = Body(ctx).Trim().Trim('"').Trim();
                var player = data["Cards"][card];
                return Results.Json(player == null
                    ? new JsonObject { ["Success"] = false, ["Player"] = null, ["Errors"] = new JsonArray(new JsonObject { ["ErrorMessage"] = $"Card {card} not found" }) }
                    : new JsonObject { ["Success"] = true, ["Player"] = player.DeepClone(), ["Errors"] = null }, Plain);
            });

            app.MapGet("/clickatell/balance", (HttpContext ctx) => !Has(ctx, "Authorization")
                ? Results.Unauthorized()
                : Results.Json(new { balance = (double)data["StartingBalance"] - Volatile.Read(ref accepted), currency = "ZAR" }, Plain));

            app.MapPost("/clickatell/message", (HttpContext ctx) =>
            {
                // Any non-empty Authorization header is accepted in this stub, whereas Clickatell
                // rejects an API key it does not recognise.
                if (!Has(ctx, "Authorization"))
                    return Results.Unauthorized();
                if (Parse(ctx)?["messages"] is not JsonArray messages)
                    return Results.BadRequest();
                var answers = messages.Select(m =>
                {
                    var to = Str(m, "to");
                    var ok = to.Length > 0 && to.All(char.IsAsciiDigit);
                    if (ok)
                        Interlocked.Increment(ref accepted);
                    return new
                    {
                        channel = Str(m, "channel"),
                        content = Str(m, "content"),
                        apiMessageId = Guid.NewGuid().ToString("N"),
                        accepted = ok,
                        to,
                        clientMessageId = Str(m, "clientMessageId"),
                        error = ok ? null : new { code = 105, description = "Invalid destination address" }
                    };
                }).ToList();
                return Results.Json(new { messages = answers }, Plain);
            });

            app.MapPost("/boomsms/{**path}", (HttpContext ctx) =>
            {
                if (!Has(ctx, "ApiKey"))
                    return Results.Unauthorized();
                var number = Str(Parse(ctx), "RecipientNumber");
                return Results.Json(new[] { number.Length == 0
                    ? new { Code = "400", Description = "No recipient number" }
                    : new { Code = "200", Description = $"Sent to {number}" } }, Plain);
            });

            app.MapPost("/cio/{**path}", (HttpContext ctx) =>
            {
                var auth = ctx.Request.Headers.Authorization.ToString();
                var pair = "";
                try { pair = Encoding.UTF8.GetString(Convert.FromBase64String(auth.StartsWith("Basic ") ? auth[6..] : "")); }
                catch (FormatException) { }
                var colon = pair.IndexOf(':');
                if (colon <= 0 || colon == pair.Length - 1)
                    return Results.Unauthorized();
                var body = Parse(ctx);
                if (body == null)
                    return Results.Json(new[] { new { Code = "400", Description = "Invalid JSON" } }, Plain, null, 400);
                return Results.Json(new[] { new { Code = "200", Description = $"Event {Str(body, "name")} accepted" } }, Plain);
            });

            app.MapPost("/sendgrid/{**path}", (HttpContext ctx, string path) =>
            {
                if (!path.TrimEnd('/').EndsWith("mail/send", StringComparison.OrdinalIgnoreCase))
                    return Results.NotFound();
                var auth = ctx.Request.Headers.Authorization.ToString();
                // Any non-empty bearer token passes in this stub, whereas SendGrid answers 401 to
                // an API key it does not recognise.
                if (!auth.StartsWith("Bearer ") || auth[7..].Trim().Length == 0)
                    return Results.Unauthorized();
                var hasTo = Parse(ctx)?["personalizations"] is JsonArray list && list.Any(p => p?["to"] is JsonArray to && to.Count > 0);
                return hasTo
                    ? Results.StatusCode(202)
                    : Results.Json(new { errors = new[] { new { message = "The to array is required" } } }, Plain, null, 400);
            });

            app.MapPost("/push/{**id}", (HttpContext ctx) => Push.Handle(ctx, (Received)ctx.Items["rec"]));

            return app;
        }

        public static void Main(string[] args) => Build(args).Run();

        static string Body(HttpContext ctx) => ((Received)ctx.Items["rec"]).Body;

        static bool Has(HttpContext ctx, string header) => !string.IsNullOrWhiteSpace(ctx.Request.Headers[header]);

        static JsonNode Parse(HttpContext ctx)
        {
            try { return JsonNode.Parse(Body(ctx), NoCase); }
            catch (JsonException) { return null; }
        }

        static string Str(JsonNode node, string name) =>
            node is JsonObject o && o[name] is JsonValue v ? v.ToString() : "";
    }
}
