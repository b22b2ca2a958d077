/// <summary>
/// Maps each SubscriptionTier to a display name and to a description taken from stored strings.
/// TierNameParser.ParseTier matches against the same stored strings that GetTierDescription returns
/// for Prime, Tier2 and Tier3.
/// </summary>
public static class SubscriptionTierExtensions {
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static string GetTierDisplayName(this SubscriptionTier tier) {
        // The default string covers Prime and any cast value outside the four defined members.
        string result = Module.s<string>(-902884055);
        switch (tier) {
        case SubscriptionTier.Tier1:
            return Module.r<string>(-1750121628);
        case SubscriptionTier.Tier2:
            return Module.p<string>(436879177);
        case SubscriptionTier.Tier3:
            return Module.q<string>(1313370716);
        }
        return result;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static string GetTierDescription(this SubscriptionTier tier) {
        // This default is returned for Prime and for undefined values, and ParseTier maps the same
        // string back to Prime.
        string result = Module.q<string>(687960583);
        switch (tier) {
        case SubscriptionTier.Tier1:
            // ParseTier does not check this string; it reaches Tier1 only through its fallback.
            return Module.q<string>(1927727031);
        case SubscriptionTier.Tier2:
            return Module.s<string>(838742208);
        case SubscriptionTier.Tier3:
            return Module.s<string>(-1947211718);
        }
        return result;
    }
}
