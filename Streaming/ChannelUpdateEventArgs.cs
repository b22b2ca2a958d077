/*
 * Describes a channel update as JSON-ready event data: the channel id and name, the new and
 * previous status, and the new and previous game. The converting constructor copies the text
 * fields straight from a ChannelUpdateEvent. It rebuilds each game from a separate id and name
 * pair, using the static helpers to create a GameInfo and set its Id and Name. The parameterless
 * constructor leaves everything unset for Json.NET to fill.
 */
using System;

using Newtonsoft.Json;

public class ChannelUpdateEventArgs : EventArgs
{
    private string _channelId;

    private string _channel;

    private string _status;

    private string _oldStatus;

    private GameInfo _oldGame;

    private GameInfo _game;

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

    [JsonProperty("channel")]
    public string Channel
    {
        get
        {
            return this._channel;
        }

        set
        {
            this._channel = value;
        }
    }

    [JsonProperty("status")]
    public string Status
    {
        get
        {
            return this._status;
        }

        set
        {
            this._status = value;
        }
    }

    [JsonProperty("oldStatus")]
    public string OldStatus
    {
        get
        {
            return this._oldStatus;
        }

        set
        {
            this._oldStatus = value;
        }
    }

    [JsonProperty("oldGame")]
    public GameInfo OldGame
    {
        get
        {
            return this._oldGame;
        }

        set
        {
            this._oldGame = value;
        }
    }

    [JsonProperty("game")]
    public GameInfo Game
    {
        get
        {
            return this._game;
        }

        set
        {
            this._game = value;
        }
    }

    public ChannelUpdateEventArgs()
    {
    }

    /// <summary>
    /// Each call builds two separate GameInfo objects, so OldGame and Game never share an instance.
    /// Both are assigned even when the update carries null ids and names, and update itself must be
    /// non-null.
    /// </summary>
    public ChannelUpdateEventArgs(ChannelUpdateEvent update)
    {
        ChannelId = update.ChannelId;
        Channel = update.Channel;
        Status = update.Status;
        OldStatus = update.OldStatus;

        GameInfo oldGame = CreateGameInfo();
        SetGameId(oldGame, update.OldGameId);
        SetGameName(oldGame, update.OldGame);
        OldGame = oldGame;

        GameInfo game = CreateGameInfo();
        SetGameId(game, update.GameId);
        SetGameName(game, update.Game);
        Game = game;
    }
    /// <summary>
    /// The helpers take the target explicitly, so both games go through one creation and assignment
    /// path.
    /// </summary>
    internal static GameInfo CreateGameInfo() {
        return new GameInfo();
    }
    internal static void SetGameId(GameInfo game, string id) {
        game.Id = id;
    }
    internal static void SetGameName(GameInfo game, string name) {
        game.Name = name;
    }
}
