/*
 * Event argument types for merch purchases, loyalty redemptions and donations, each serializable
 * with Newtonsoft under the camelCase names given in its JsonProperty attributes. Each type has an
 * empty constructor and a second one that copies fields from the matching payload type in
 * StreamElementsModels. All three inherit the isTest flag from TestableEventArgs. None of the
 * payload constructors set that flag, so it stays false unless it is assigned afterwards. Scopes
 * is a separate set of permission scope strings, each written as area:read or area:write.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// Shared base that adds one boolean, serialized as isTest; as a plain bool field it starts false
/// on every new event.
/// </summary>
public class TestableEventArgs : EventArgs
{
    private bool _isTest;
    [JsonProperty("isTest")]
    public bool IsTest
    {
        get
        {
            return this._isTest;
        }
        set
        {
            this._isTest = value;
        }
    }
}
/// <summary>
/// Merch purchase event; besides the payload fields it records which provider the event came from,
/// which the caller passes in separately.
/// </summary>
public class MerchEvent : TestableEventArgs
{
    private string _provider;
    private string _username;
    private string _currency;
    private decimal _amount;
    private string _message;
    private int _quantity;
    /// <summary>
    /// After the copying constructor this holds the same list instance as the payload, so a change
    /// made through one is seen through the other.
    /// </summary>
    private List<MerchItem> _items;
    private string _avatar;
    [JsonProperty("provider")]
    public string Provider
    {
        get
        {
            return this._provider;
        }
        set
        {
            this._provider = value;
        }
    }
    [JsonProperty("username")]
    public string Username
    {
        get
        {
            return this._username;
        }
        set
        {
            this._username = value;
        }
    }
    [JsonProperty("currency")]
    public string Currency
    {
        get
        {
            return this._currency;
        }
        set
        {
            this._currency = value;
        }
    }
    [JsonProperty("amount")]
    public decimal Amount
    {
        get
        {
            return this._amount;
        }
        set
        {
            this._amount = value;
        }
    }
    [JsonProperty("message")]
    public string Message
    {
        get
        {
            return this._message;
        }
        set
        {
            this._message = value;
        }
    }
    [JsonProperty("quantity")]
    public int Quantity
    {
        get
        {
            return this._quantity;
        }
        set
        {
            this._quantity = value;
        }
    }
    [JsonProperty("items")]
    public List<MerchItem> Items
    {
        get
        {
            return this._items;
        }
        set
        {
            this._items = value;
        }
    }
    [JsonProperty("avatar")]
    public string Avatar
    {
        get
        {
            return this._avatar;
        }
        set
        {
            this._avatar = value;
        }
    }
    /// <summary>
    /// Builds an empty event, for example for Newtonsoft, which calls a public parameterless
    /// constructor when one is present and then sets each property.
    /// </summary>
    public MerchEvent()
    {
    }
    /// <summary>
    /// Copies every payload field one to one; the provider name comes from the caller because
    /// MerchPayload has no such field. A null data throws NullReferenceException on the first read.
    /// </summary>
    public MerchEvent(MerchPayload data, string provider)
    {
        this.Provider = provider;
        this.Username = data.Username;
        this.Currency = data.Currency;
        this.Amount = data.Amount;
        this.Message = data.Message;
        this.Quantity = data.Quantity;
        this.Items = data.Items;
        this.Avatar = data.Avatar;
    }
}
/// <summary>
/// Loyalty-store redemption event, flattened from the nested item and redeemer objects of a
/// RedemptionPayload.
/// </summary>
public class RedemptionEvent : TestableEventArgs
{
    private DateTime _redeemedAt;
    private string _username;
    private string _message;
    private int _cost;
    private string _itemName;
    [JsonProperty("redeemedAt")]
    public DateTime RedeemedAt
    {
        get
        {
            return this._redeemedAt;
        }
        set
        {
            this._redeemedAt = value;
        }
    }
    [JsonProperty("username")]
    public string Username
    {
        get
        {
            return this._username;
        }
        set
        {
            this._username = value;
        }
    }
    [JsonProperty("message")]
    public string Message
    {
        get
        {
            return this._message;
        }
        set
        {
            this._message = value;
        }
    }
    [JsonProperty("cost")]
    public int Cost
    {
        get
        {
            return this._cost;
        }
        set
        {
            this._cost = value;
        }
    }
    [JsonProperty("itemName")]
    public string ItemName
    {
        get
        {
            return this._itemName;
        }
        set
        {
            this._itemName = value;
        }
    }
    public RedemptionEvent()
    {
    }
    /// <summary>
    /// Reads through payload.Item and payload.Redeemer, so both must be non-null or construction
    /// throws NullReferenceException.
    /// </summary>
    public RedemptionEvent(RedemptionPayload payload)
    {
        // RedemptionPayload carries no timestamp, so this is the local clock at the moment the
        // event object is built, with DateTimeKind.Local.
        this.RedeemedAt = DateTime.Now;
        this.Cost = payload.Item.Cost;
        this.Username = payload.Redeemer.Username;
        this.Message = payload.Message;
        this.ItemName = payload.Item.Name;
    }
}
/// <summary>
/// Donation event; unlike the others it keeps the payload's Id, and like MerchEvent it takes the
/// provider name from the caller.
/// </summary>
public class DonationEvent : TestableEventArgs
{
    private string _id;
    private string _provider;
    private string _avatar;
    private string _username;
    private decimal _amount;
    private string _currency;
    private string _message;
    [JsonProperty("id")]
    public string Id
    {
        get
        {
            return this._id;
        }
        set
        {
            this._id = value;
        }
    }
    [JsonProperty("provider")]
    public string Provider
    {
        get
        {
            return this._provider;
        }
        set
        {
            this._provider = value;
        }
    }
    [JsonProperty("avatar")]
    public string Avatar
    {
        get
        {
            return this._avatar;
        }
        set
        {
            this._avatar = value;
        }
    }
    [JsonProperty("username")]
    public string Username
    {
        get
        {
            return this._username;
        }
        set
        {
            this._username = value;
        }
    }
    [JsonProperty("amount")]
    public decimal Amount
    {
        get
        {
            return this._amount;
        }
        set
        {
            this._amount = value;
        }
    }
    [JsonProperty("currency")]
    public string Currency
    {
        get
        {
            return this._currency;
        }
        set
        {
            this._currency = value;
        }
    }
    [JsonProperty("message")]
    public string Message
    {
        get
        {
            return this._message;
        }
        set
        {
            this._message = value;
        }
    }
    public DonationEvent()
    {
    }
    /// <summary>
    /// Copies each DonationPayload field unchanged; Amount stays a decimal, so no rounding happens
    /// here.
    /// </summary>
    public DonationEvent(DonationPayload payload, string provider)
    {
        this.Id = payload.Id;
        this.Provider = provider;
        this.Avatar = payload.Avatar;
        this.Username = payload.Username;
        this.Amount = payload.Amount;
        this.Currency = payload.Currency;
        this.Message = payload.Message;
    }
}
/// <summary>
/// Scope name constants, each pairing an area with read or write; only channel and session have a
/// read constant with no write counterpart.
/// </summary>
public class Scopes
{
    public const string ChannelRead = "channel:read";
    public const string TipsRead = "tips:read";
    public const string TipsWrite = "tips:write";
    public const string ActivitiesRead = "activities:read";
    public const string ActivitiesWrite = "activities:write";
    public const string LoyaltyRead = "loyalty:read";
    public const string LoyaltyWrite = "loyalty:write";
    public const string OverlaysRead = "overlays:read";
    public const string OverlaysWrite = "overlays:write";
    public const string StoreRead = "store:read";
    public const string StoreWrite = "store:write";
    public const string BotRead = "bot:read";
    public const string BotWrite = "bot:write";
    public const string SessionRead = "session:read";
    public const string ContestRead = "contest:read";
    public const string ContestWrite = "contest:write";
    public const string GiveawayRead = "giveaway:read";
    public const string GiveawayWrite = "giveaway:write";
}
