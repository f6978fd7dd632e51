/*
 * Relays the tier list from an outside service, reached through a named HttpClient, and returns
 * the response body as untyped JSON.
 */
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using System.Net.Http;
using System.Threading.Tasks;

namespace WebAPI.Controllers.v1.Provider
{
    [Route("api/[controller]")]
    [ApiController]
    public class ProviderController : ControllerBase
    {
        private HttpClient _httpClient;

        public ProviderController(
            IHttpClientFactory _httpClientFactory)
        {
            _httpClient = _httpClientFactory.CreateClient("Incenti5");
        }

        [HttpGet("GetTiers")]
        public async Task<IActionResult> GetTiers()
        {
            // The relative path is resolved against the base address configured for that named
            // client.
            HttpResponseMessage response = await _httpClient.GetAsync("Tier");

            var content = await response.Content.ReadAsStringAsync();

            return Ok(JsonConvert.DeserializeObject(content));
        }
    }
}
