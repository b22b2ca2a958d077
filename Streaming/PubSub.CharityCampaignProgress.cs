/*
 * Event arguments for donation-goal progress. They carry the same currency, total and target as
 * the goal-updated arguments, but no contribution kind.
 */
using Newtonsoft.Json;

public class CampaignGoalProgressArgs : TimestampedEvent
{
    [JsonProperty("campaign_currency")]
    public string CampaignCurrency { get; set; }
	[JsonProperty("donation_total")]
    public int DonationTotal { get; set; }
	[JsonProperty("goal_target")]
    public int GoalTarget { get; set; }

    public CampaignGoalProgressArgs()
    {

    }

    /// <summary>
    /// Id and DateTime come from the base constructor before these copies run.
    /// </summary>
    public CampaignGoalProgressArgs(DonationGoalUpdate update)
        : base(update)
    {
        CampaignCurrency = update.CampaignCurrency;
        DonationTotal = update.DonationTotal;
        GoalTarget = update.GoalTarget;
    }
}
