/*
 * Reads rate-limit headers from an HTTP response into an immutable snapshot of the limit, the
 * remaining count and the reset time. FromResponse returns null as soon as any of the three
 * headers is missing, has no value or is not an integer. Callers must therefore handle a null
 * result.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

public class RateLimit
{
    private readonly int _limit;

    private readonly int _remaining;

    private readonly DateTime _reset;

    public RateLimit(int limit, int remaining, DateTime reset)
    {
        this._limit = limit;
        this._remaining = remaining;
        this._reset = reset;
    }

    [JsonProperty("limit")]
    public int Limit => _limit;

    [JsonProperty("remaining")]
    public int Remaining => _remaining;

    [JsonProperty("reset")]
    public DateTime Reset => _reset;

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static RateLimit FromResponse(HttpResponseMessage message)
    {
        if (message == null)
            throw new ArgumentNullException(Module.s<string>(-438738427));

        int rateLimitLimit;
        if (!TryGetHeader(Module.q<string>(-1116419999), out rateLimitLimit))
            return null;

        int rateLimitRemaining;
        if (!TryGetHeader(Module.p<string>(-290780584), out rateLimitRemaining))
            return null;

        // The reset header holds Unix seconds, which are added to this UTC epoch; for example, 60
        // gives one minute past it. The result is converted to local time before it is stored.
        var dateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        int unixTime;
        if (!TryGetHeader(Module.p<string>(85781410), out unixTime))
            return null;

        var utcDateTime = dateTime.AddSeconds(unixTime);

        return new RateLimit(rateLimitLimit, rateLimitRemaining, utcDateTime.ToLocalTime());

        // This local function captures message. Only the first value of a repeated header is
        // parsed, and value is left at 0 whenever it returns false.
        bool TryGetHeader(string header, out int value)
        {
            value = 0;
            if (message.Headers.TryGetValues(header, out var values))
            {
                string str;
                if ((str = values.FirstOrDefault()) != null)
                {
                    if (int.TryParse(str, out value))
                        return true;
                }
            }

            return false;
        }
    }
}
