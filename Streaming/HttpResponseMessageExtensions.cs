/*
 * Parses an HTTP response body into a Json.NET token tree by streaming it through a text reader
 * rather than buffering a string; the stream and both readers are disposed once parsing ends.
 */
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public static class HttpResponseMessageExtensions
{
    private static readonly JsonSerializer Serializer = new JsonSerializer();

    public static async Task<JToken> ReadJsonAsync(this HttpResponseMessage message)
    {
        // ConfigureAwait(false) resumes without the captured synchronization context.
        using (var stream = await message.Content.ReadAsStreamAsync().ConfigureAwait(false))
        using (var streamReader = new StreamReader(stream))
        using (var jsonReader = new JsonTextReader(streamReader))
        {
            return await JToken.ReadFromAsync(jsonReader).ConfigureAwait(false);
        }
    }
}
