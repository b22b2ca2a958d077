/*
 * Wraps an int so that instances compare and hash by Value alone, letting them serve as dictionary
 * or set keys; the Lookup dictionary plays no part in equality or hashing.
 */
using System;
using System.Collections.Generic;

public class IntKey : IEquatable<IntKey> {
    public int Value { get; set; } = 0;

    public Dictionary<string, int> Lookup = new();

    public bool Equals(IntKey other) {
        // A null argument or a different runtime type, such as a subclass, falls through to
        // ReferenceEquals, which returns false because this instance is never null.
        return !(other == null || GetType() != other.GetType()) ? Value == other.Value
            : ReferenceEquals(this, other);
    }

    public override bool Equals(object obj) {
        return Equals(obj as IntKey);
    }
    
    public override string ToString() {
        return $"{this.Value}";
    }

    public override int GetHashCode() {
        return Value.GetHashCode();
    }
    
    public static bool operator ==(IntKey left, IntKey right) {
        var leftNull = ReferenceEquals(left, null);
        var rightNull = ReferenceEquals(right, null);

        if (leftNull && rightNull) return true;
        if (leftNull || rightNull) return false;
        
        return left.Equals(right);
    }

    public static bool operator !=(IntKey left, IntKey right) {
        return !(left == right);
    }
}
