/*
 * Represents a participant whose identity is its Id alone. Two instances with the same Id are
 * equal even if their login or display name differ, and the hash code and both operators follow
 * that rule.
 */
using Newtonsoft.Json;
using System;

public class ParticipantUser : IEquatable<ParticipantUser>
{
    [JsonProperty("id")]
    public string Id { get; set; }

    [JsonProperty("login")]
    public string Login { get; set; }

    [JsonProperty("display_name")]
    public string DisplayName { get; set; }

    public override bool Equals(object obj)
    {
        return Equals(obj as ParticipantUser);
    }

    public bool Equals(ParticipantUser other)
    {
        if ((object)other == null)
        {
            return false;
        }
        if (ReferenceEquals(this, other))
        {
            return true;
        }
        // Requires the exact runtime type, so a subclass instance never equals a base instance
        // with the same Id.
        if (GetType() != other.GetType())
        {
            return false;
        }
        return Id == other.Id;
    }

    public override int GetHashCode()
    {
        // Throws when Id is null, because this calls GetHashCode on Id.
        return Id.GetHashCode();
    }

    public override string ToString()
    {
        // Returns DisplayName, which is null when the JSON lacked it.
        return DisplayName;
    }

    public static bool operator ==(ParticipantUser left, ParticipantUser right)
    {
        // The cast to object avoids re-entering this operator. Two nulls compare equal, while null
        // and non-null do not.
        if ((object)left == null)
        {
            return (object)right == null;
        }
        return left.Equals(right);
    }

    public static bool operator !=(ParticipantUser left, ParticipantUser right)
    {
        return !(left == right);
    }
}
