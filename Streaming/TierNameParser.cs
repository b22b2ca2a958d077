/// <summary>
/// Turns tier text back into a SubscriptionTier by lowercasing it and comparing it with stored
/// strings.
/// </summary>
public static class TierNameParser {
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static SubscriptionTier ParseTier(this string text) {
        // Only the input is lowercased, not the stored strings; null text throws here.
        string normalized = Normalize(text);
        if (IsSameText(normalized, Module.s<string>(-1947211718))) {
            return SubscriptionTier.Tier3;
        }
        if (IsSameText(normalized, Module.q<string>(687960583))) {
            return SubscriptionTier.Prime;
        }
        if (IsSameText(normalized, Module.s<string>(838742208))) {
            return SubscriptionTier.Tier2;
        }
        // Any text matching none of the three stored strings, including an empty string, becomes
        // Tier1.
        return SubscriptionTier.Tier1;
    }


    internal static string Normalize(string text) {
        return text.ToLowerInvariant();
    }

    internal static bool IsSameText(string left, string right) {
        // An ordinal, case-sensitive string comparison.
        return left == right;
    }
}
