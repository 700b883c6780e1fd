using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Ralsatra.CommonInterfaces.NorvoLio.Tests
{
    internal static class Http
    {
        public static StringContent Json(string json) => new(json, Encoding.UTF8, "application/json");

        public static async Task<JToken> Read(this HttpResponseMessage response) =>
            JToken.Parse(await response.Content.ReadAsStringAsync());
    }
}
