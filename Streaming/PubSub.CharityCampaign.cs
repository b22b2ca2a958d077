/*
 * Base for the charity-campaign event arguments below, holding a campaign ID and a timestamp.
 */
using Newtonsoft.Json;
using System;

public class TimestampedEvent
{
    [JsonProperty("dateTime")]
    public DateTime DateTime { get; set; }
	[JsonProperty("id")]
    public string Id { get; set; }

    public TimestampedEvent()
    {

    }

    public TimestampedEvent(DonationGoalUpdate update)
    {
        // Uses the local clock at construction, not a time from the update.
        DateTime = DateTime.Now;
        Id = update.CampaignId;
    }
}
