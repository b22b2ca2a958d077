/*
 * Plain data types: a token set with an expiry, a log-message event, and the payload shapes that
 * the event constructors in StreamElementsEvents copy from. The payload classes carry no
 * JsonProperty attributes, so Newtonsoft matches JSON names to property names, ignoring case by
 * default.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class OAuthToken
{
    public string Access { get; set; }

    public string Refresh { get; set; }

    // Unix time in seconds when the access token runs out; 0 when there is none.
    public long Expiry { get; set; }

    /// <summary>
    /// Converts seconds to UTC; an Expiry of 0 yields the Unix epoch, so a missing token reads as
    /// long expired.
    /// </summary>
    public DateTimeOffset ExpiresAt => DateTimeOffset.FromUnixTimeSeconds(Expiry);

    public string Jwt { get; set; }

    public string AuthToken { get; set; }
}

public class LogEventArgs : EventArgs
{
    public string Source { get; }

    public string Message { get; }

    public bool IsError { get; }

    public LogEventArgs(string source, string message, bool isError)
    {
        Source = source;
        Message = message;
        IsError = isError;
    }
}

public class DonationPayload
{
    public string Id { get; set; }

    public string Avatar { get; set; }

    public string Username { get; set; }

    public decimal Amount { get; set; }

    public string Currency { get; set; }

    public string Message { get; set; }
}

public class MerchPayload
{
    public string Username { get; set; }

    public string Currency { get; set; }

    public decimal Amount { get; set; }

    public string Message { get; set; }

    public int Quantity { get; set; }

    public List<MerchItem> Items { get; set; }

    public string Avatar { get; set; }
}

public class MerchItem
{
    /// <summary>
    /// The class has no other members, so Newtonsoft puts every property of the item object into
    /// this dictionary, keyed by its JSON name.
    /// </summary>
    [JsonExtensionData]
    public IDictionary<string, JToken> Fields { get; set; }
}

public class RedemptionPayload
{
    public RedemptionItem Item { get; set; }

    public RedemptionUser Redeemer { get; set; }

    public string Message { get; set; }
}

public class RedemptionItem
{
    public string Name { get; set; }

    public int Cost { get; set; }
}

public class RedemptionUser
{
    public string Username { get; set; }
}
