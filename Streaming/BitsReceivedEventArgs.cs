/*
 * Carries one bits event to event handlers and to JSON. Each value sits in a private field behind
 * a get/set property, and the property's JsonProperty attribute sets its JSON key. An instance is
 * built either empty, so Json.NET can fill it through the setters, or from a BitsMessage, whose
 * Data payload is copied field by field. Neither path validates or converts anything.
 */
using System;
using Newtonsoft.Json;

public class BitsReceivedEventArgs : EventArgs
{
    private DateTime _timestamp;

    private string _userId;

    private string _userName;

    private bool _isAnonymous;

    private string _channelId;

    private string _channelName;

    private string _context;

    private int _bits;

    private int _totalBits;

    private string _message;

    /// <summary>
    /// The JSON key is "dataTime", not "timestamp", so serialized output and any JSON read back
    /// must use that spelling.
    /// </summary>
    [JsonProperty("dataTime")]
    public DateTime Timestamp
    {
        get
        {
            return this._timestamp;
        }

        set
        {
            this._timestamp = value;
        }
    }

    [JsonProperty("userId")]
    public string UserId
    {
        get
        {
            return this._userId;
        }

        set
        {
            this._userId = value;
        }
    }

    [JsonProperty("userName")]
    public string UserName
    {
        get
        {
            return this._userName;
        }

        set
        {
            this._userName = value;
        }
    }

    [JsonProperty("anonymous")]
    public bool IsAnonymous
    {
        get
        {
            return this._isAnonymous;
        }

        set
        {
            this._isAnonymous = value;
        }
    }

    [JsonProperty("channelId")]
    public string ChannelId
    {
        get
        {
            return this._channelId;
        }

        set
        {
            this._channelId = value;
        }
    }

    [JsonProperty("channelName")]
    public string ChannelName
    {
        get
        {
            return this._channelName;
        }

        set
        {
            this._channelName = value;
        }
    }

    [JsonProperty("context")]
    public string Context
    {
        get
        {
            return this._context;
        }

        set
        {
            this._context = value;
        }
    }

    [JsonProperty("bits")]
    public int Bits
    {
        get
        {
            return this._bits;
        }

        set
        {
            this._bits = value;
        }
    }

    [JsonProperty("totalBits")]
    public int TotalBits
    {
        get
        {
            return this._totalBits;
        }

        set
        {
            this._totalBits = value;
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

    /// <summary>
    /// Leaves every field at its default (null strings, zero counts, DateTime.MinValue, false),
    /// which is the state Json.NET starts from before it applies the setters.
    /// </summary>
    public BitsReceivedEventArgs()
    {
    }

    /// <summary>
    /// Requires message and message.Data to be non-null, because Data is read and its members
    /// dereferenced at once. Each property is assigned once from its counterpart, so a null or zero
    /// in the message carries through unchanged.
    /// </summary>
    public BitsReceivedEventArgs(BitsMessage message)
    {
        BitsMessageData data = message.Data;
        Timestamp = data.Time;
        UserId = data.UserId;
        UserName = data.UserName;
        IsAnonymous = data.IsAnonymous;
        ChannelId = data.ChannelId;
        ChannelName = data.ChannelName;
        Context = data.Context;
        // BitsUsed feeds Bits and TotalBitsUsed feeds TotalBits; nothing here adds or compares the
        // two.
        Bits = data.BitsUsed;
        TotalBits = data.TotalBitsUsed;
        Message = data.ChatMessage;
    }
}
