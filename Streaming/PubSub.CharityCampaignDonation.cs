/*
 * Event arguments for a donation-goal update. To the base campaign ID and local timestamp they add
 * the contribution kind, currency, running total and target.
 */
using Newtonsoft.Json;

public class CampaignGoalUpdatedArgs : TimestampedEvent
{
    [JsonProperty("type")]
    public ContributionKind Type { get; set; }
	[JsonProperty("campaign_currency")]
    public string CampaignCurrency { get; set; }
	[JsonProperty("donation_total")]
    public int DonationTotal { get; set; }
	[JsonProperty("goal_target")]
    public int GoalTarget { get; set; }

    public CampaignGoalUpdatedArgs()
    {

    }

    /// <summary>
    /// The base constructor runs first and sets Id and DateTime; the four update fields are then
    /// copied unchanged.
    /// </summary>
    public CampaignGoalUpdatedArgs(DonationGoalUpdate update)
        : base(update)
    {
        Type = update.Kind;
        CampaignCurrency = update.CampaignCurrency;
        DonationTotal = update.DonationTotal;
        GoalTarget = update.GoalTarget;
    }
}
