/*
 * Joins pairs into key=value text split by "&"; only values are URL-encoded, so {"q":"a b"} gives
 * "q=a+b".
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;

public static class QueryStringExtensions
{
    public static string ToQueryString(this IDictionary<string, string> dictionary)
    {
        return string.Join("&", dictionary.Select(pair => pair.Key + "=" + WebUtility.UrlEncode(pair.Value)));
    }
}
