using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

public class DonationGoalUpdate : EventBase
{
    /// <summary>
    /// Type of update => Donation
    /// </summary>
    [JsonProperty("type")]
    public string Type { get; set; }

    /// <summary>
    /// ID of the campaign
    /// </summary>
    [JsonProperty("campaign_id")]
    public string CampaignId { get; set; }

    /// <summary>
    /// The currency used for the campaign
    /// </summary>
    [JsonProperty("campaign_currency")]
    public string CampaignCurrency { get; set; }

    /// <summary>
    /// The donation total
    /// </summary>
    [JsonProperty("donation_total")]
    public int DonationTotal { get; set; }

    /// <summary>
    /// The goal target
    /// </summary>
    [JsonProperty("goal_target")]
    public int GoalTarget { get; set; }

    /// <summary>
    /// What kind of donation is this?
    /// </summary>
    [JsonIgnore]
    public ContributionKind Kind
    {
        get
        {
            if (IsDonationType(Type, "charity_campaign_donation"))
                return ContributionKind.Donation;
            return ContributionKind.Unknown;
        }
    }

    internal static bool IsDonationType(string value, string expected)
    {
        return value == expected;
    }
}
