/*
 * Game metadata read from JSON, whose equality, hash and operators depend only on Id and the exact
 * runtime type. Two instances with the same Id but different names compare equal.
 */
using System;
using Newtonsoft.Json;

public class GameInfo : IEquatable<GameInfo> {
    [JsonProperty("id")]
    public string Id {get; set;}

    [JsonProperty("name")]
    public string Name {get; set;}

    [JsonProperty("box_art_url")]
    public string BoxArtUrl {get; set;}

    [JsonProperty("igdb_id")]
    public string IgdbId {get; set;}

    public GameInfo() {}

    public override bool Equals(object obj) {
        return Equals(obj as GameInfo);
    }

    public bool Equals(GameInfo other) {
        if ((object)other == null)
            return false;

        if ((object)this == other)
            return true;

        // The exact type check keeps a subclass instance from equaling a base instance, even when
        // their Ids match.
        if (this.GetType() != other.GetType())
            return false;

        return Id == other.Id;
    }

    public override int GetHashCode() {
        // A null Id hashes to 0, and two instances with null Ids are equal because null == null.
        return this.Id?.GetHashCode() ?? 0;
    }

    public override string ToString() {
        return Name;
    }

    public static bool operator ==(GameInfo lhs, GameInfo rhs) {
        // Casting to object keeps the null check from calling this operator again.
        if ((object)lhs == null)
            return (object)rhs == null;

        return lhs.Equals(rhs);
    }

    public static bool operator !=(GameInfo lhs, GameInfo rhs) {
        return !(lhs == rhs);
    }
}
