/*
 * Event arguments for hype train updates, each a ProgressArgs carrying level figures under fixed
 * JSON names. HypeTrainProgress adds the conductor and the contributors, LevelChangedArgs adds the
 * previous level, and ConductorProgress adds one user's id and names. Each full constructor also
 * works out Percent, which has no setter. Instances made by the parameterless constructors,
 * including deserialized ones, therefore keep Percent at 0.
 */
using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.Linq;

public class HypeTrainProgress : ProgressArgs {
    /// <summary>
    /// Snapshot of one ParticipantUser; its values have no setters, so only the ParticipantUser
    /// constructor fills them.
    /// </summary>
    public class Contributor {
        readonly string _id;

        [JsonProperty("id")]
        public string Id => _id;

        readonly string _name;

        [JsonProperty("name")]
        public string Name => _name;

        readonly string _display;

        [JsonProperty("display")]
        public string Display => _display;

        public Contributor() { }

        public Contributor(ParticipantUser user) {
            // A null user yields a Contributor whose three values are all null, not a null
            // reference.
            if (user != null) {
                _id = user.Id;
                _name = user.Login;
                _display = user.DisplayName;
            }
        }
    }

    int _level;

    [JsonProperty("level")]
    public int Level { get => _level; set => _level = value; }

    /// <summary>
    /// The full constructor always sets this, even when the conductor passed in was null.
    /// </summary>
    [JsonProperty("conductor")]
    public Contributor Conductor;
    int _contributorCount;

    [JsonProperty("contributorCount")]
    public int ContributorCount { get => _contributorCount; set => _contributorCount = value; }

    /// <summary>
    /// Starts as an empty list so that the constructor can append to it.
    /// </summary>
    List<Contributor> _contributors = new List<Contributor>();

    [JsonProperty("contributors")]
    public List<Contributor> Contributors { get => _contributors; set => _contributors = value; }

    int _levelGoal;

    [JsonProperty("levelGoal")]
    public int LevelGoal { get => _levelGoal; set => _levelGoal = value; }

    int _levelTotal;

    [JsonProperty("levelTotal")]
    public int LevelTotal { get => _levelTotal; set => _levelTotal = value; }

    int _totalGoal;

    [JsonProperty("totalGoal")]
    public int TotalGoal { get => _totalGoal; set => _totalGoal = value; }

    int _total;

    [JsonProperty("total")]
    public int Total { get => _total; set => _total = value; }

    readonly decimal _percent;

    [JsonProperty("percent")]
    public decimal Percent => _percent;

    public HypeTrainProgress() { }

    /// <summary>
    /// contributors must not be null. The set's Count becomes ContributorCount, and each member
    /// becomes one Contributor in the set's enumeration order.
    /// </summary>
    public HypeTrainProgress(int level, int levelTotal, int levelGoal, int totalGoal, int total, ParticipantUser conductor, HashSet<ParticipantUser> contributors) {
        Level = level;
        LevelTotal = levelTotal;
        TotalGoal = totalGoal;
        Total = total;
        ContributorCount = contributors.Count;
        Conductor = new Contributor(conductor);
        Contributors.AddRange(contributors.Select(x => new Contributor(x)));
        LevelGoal = levelGoal;

        // Below level 5, Percent is the level's own progress; from level 5 up, it is the overall
        // total against the level goal. Level 2 with 300 of 1200 gives 0.25, and level 5 with a
        // total of 9000 and a goal of 3000 gives 3. A LevelGoal of 0 throws DivideByZeroException.
        if (level < 5)
            _percent = (decimal)LevelTotal / LevelGoal;
        else
            _percent = (decimal)Total / LevelGoal;
    }
}

/// <summary>
/// Empty base class, so all three argument types can be passed as one type.
/// </summary>
public class ProgressArgs : EventArgs { }

public class LevelChangedArgs : ProgressArgs {
    int _previousLevel;

    [JsonProperty("prevLevel")]
    public int PreviousLevel { get => _previousLevel; set => _previousLevel = value; }

    int _level;

    [JsonProperty("level")]
    public int Level { get => _level; set => _level = value; }

    int _contributors;

    [JsonProperty("contributors")]
    public int Contributors { get => _contributors; set => _contributors = value; }

    int _levelGoal;

    [JsonProperty("levelGoal")]
    public int LevelGoal { get => _levelGoal; set => _levelGoal = value; }

    int _levelTotal;

    [JsonProperty("levelTotal")]
    public int LevelTotal { get => _levelTotal; set => _levelTotal = value; }

    int _totalGoal;

    [JsonProperty("totalGoal")]
    public int TotalGoal { get => _totalGoal; set => _totalGoal = value; }

    int _total;

    [JsonProperty("total")]
    public int Total { get => _total; set => _total = value; }

    readonly decimal _percent;

    [JsonProperty("percent")]
    public decimal Percent => _percent;

    public LevelChangedArgs() { }

    public LevelChangedArgs(int level, int contributors, int levelTotal, int levelGoal, int totalGoal, int total) {
        // The previous level is taken as one below, so level 3 reports 2 and level 1 reports 0.
        PreviousLevel = level - 1;
        Level = level;
        Contributors = contributors;
        LevelGoal = levelGoal;
        LevelTotal = levelTotal;
        TotalGoal = totalGoal;
        Total = total;

        // Same Percent rule as HypeTrainProgress: the level total below level 5 and the overall
        // total from level 5.
        if (level < 5)
            _percent = (decimal)LevelTotal / LevelGoal;
        else
            _percent = (decimal)Total / LevelGoal;
    }
}

public class ConductorProgress : ProgressArgs {
    string _userId;

    [JsonProperty("userId")]
    public string UserId { get => _userId; set => _userId = value; }

    string _userName;

    [JsonProperty("userName")]
    public string UserName { get => _userName; set => _userName = value; }

    string _userDisplay;

    [JsonProperty("userDisplay")]
    public string UserDisplay { get => _userDisplay; set => _userDisplay = value; }

    int _level;

    [JsonProperty("level")]
    public int Level { get => _level; set => _level = value; }

    int _contributors;

    [JsonProperty("contributors")]
    public int Contributors { get => _contributors; set => _contributors = value; }

    int _levelGoal;

    [JsonProperty("levelGoal")]
    public int LevelGoal { get => _levelGoal; set => _levelGoal = value; }

    int _levelTotal;

    [JsonProperty("levelTotal")]
    public int LevelTotal { get => _levelTotal; set => _levelTotal = value; }

    int _totalGoal;

    [JsonProperty("totalGoal")]
    public int TotalGoal { get => _totalGoal; set => _totalGoal = value; }

    int _total;

    [JsonProperty("total")]
    public int Total { get => _total; set => _total = value; }

    readonly decimal _percent;

    [JsonProperty("percent")]
    public decimal Percent => _percent;

    public ConductorProgress() { }

    public ConductorProgress(string userId, string userName, string userDisplay, int level, int contributors, int levelTotal, int levelGoal, int totalGoal, int total) {
        UserId = userId;
        UserName = userName;
        UserDisplay = userDisplay;
        Level = level;
        Contributors = contributors;
        LevelGoal = levelGoal;
        LevelTotal = levelTotal;
        TotalGoal = totalGoal;
        Total = total;

        // Same Percent rule again, including the throw when LevelGoal is 0.
        if (level < 5)
            _percent = (decimal)LevelTotal / LevelGoal;
        else
            _percent = (decimal)Total / LevelGoal;
    }
}
