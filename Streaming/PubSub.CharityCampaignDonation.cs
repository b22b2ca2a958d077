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

    public CampaignGoalUpdatedArgs(DonationGoalUpdate b)
        : base(b)
    {
        Type = b.Kind;
        CampaignCurrency = b.CampaignCurrency;
        DonationTotal = b.DonationTotal;
        GoalTarget = b.GoalTarget;
    }
}
