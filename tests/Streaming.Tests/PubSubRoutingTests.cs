/*
 * Checks that the PubSub topics the client routes raise the matching events, with fields read from
 * each message. Most tests go through Route. It connects a client and lets the test attach
 * handlers that record an event name and its arguments in one list. It then queues wire envelopes
 * straight into the receive loop and waits for a trailing END message before the list is checked.
 * The raid test works differently: it listens on a real topic with a token and has the shared
 * server push to it.
 */
using System.Net.WebSockets;
using Newtonsoft.Json.Linq;
using TwitchLib.PubSub.Models.Responses;
using Xunit;

/// <summary>
/// Joins the PubSub collection, so these tests never run alongside the other tests that share the
/// same server and environment variable.
/// </summary>
[Collection("PubSub")]
public class PubSubRoutingTests
{
    /// <summary>
    /// Builds a MESSAGE as the server sends it: the topic payload is a JSON string under
    /// data.message, not a nested object, so the client has to parse it a second time.
    /// </summary>
    private static string Envelope(string topic, string message) =>
        new JObject { ["type"] = "MESSAGE", ["data"] = new JObject { ["topic"] = topic, ["message"] = message } }.ToString();

    /// <summary>
    /// Feeds the messages to a connected client's receive loop and answers the events they raised, in order.
    /// A last message of its own marks the end: the loop handles messages one after another.
    /// </summary>
    private static async Task<List<(string Event, object Args)>> Route(Action<WebSocketClient, Action<string, object>> subscribe, params string[] messages)
    {
        // ConnectAsync already asserts that the connection opened, so a failure surfaces here
        // rather than as a missing event.
        var client = await PubSubTests.ConnectAsync();
        var raised = new List<(string, object)>();
        // Handlers are attached before any message is queued, so no event can be raised before
        // something is there to record it.
        subscribe(client, (name, args) => raised.Add((name, args)));
        // The raw-message tap also starts before queuing; messages the loop takes earlier than
        // this would never reach it.
        var raw = PubSubTests.RawMessages(client);
        foreach (var message in messages)
            client.EnqueueJsonText(message);
        // The END marker goes in last; because the loop handles messages one after another, seeing
        // it in the raw stream means every earlier message has finished raising its events.
        client.EnqueueJsonText("{\"type\":\"END\"}");
        await raw(m => (string)m["type"] == "END");
        // Each routing test closes its own socket, so no open connection stays on the shared
        // server.
        client.CloseSocket();
        return raised;
    }

    [Fact]
    public async Task ChannelUpdateRaisesChannelUpdatedWithOldAndNewGame()
    {
        // old_game_id and game_id arrive as the numbers 11 and 22, but the asserts below expect
        // the strings "11" and "22" on the game objects.
        var raised = await Route((c, add) => c.ChannelUpdated += (_, e) => add("updated", e), Envelope("broadcast-settings-update.1",
            """{"channel_id":"1","type":"broadcast_settings_update","channel":"chan","old_status":"Old title","status":"New title","old_game":"Old Game","game":"New Game","old_game_id":11,"game_id":22}"""));
        // Assert.Single also proves that the one message raised exactly one event.
        var args = (ChannelUpdateEventArgs)Assert.Single(raised).Args;
        Assert.Equal(("1", "chan", "New title", "Old title"), (args.ChannelId, args.Channel, args.Status, args.OldStatus));
        Assert.Equal(("22", "New Game"), (args.Game.Id, args.Game.Name));
        Assert.Equal(("11", "Old Game"), (args.OldGame.Id, args.OldGame.Name));
    }

    [Fact]
    public async Task RaidsUnderWayRaiseRaidUpdatedAndACancelledRaidRaidCancelled()
    {
        // Unlike Route, this test listens on raid.201 and lets the server push, so the messages
        // travel the full path from the server.
        var client = await PubSubTests.ConnectAsync();
        var raised = new List<(string Event, RaidEventArgs Args)>();
        client.RaidUpdated += (_, e) => raised.Add(("updated", e));
        client.RaidCancelled += (_, e) => raised.Add(("cancelled", e));
        var raw = PubSubTests.RawMessages(client);
        client.AddRaidEntry("201");
        client.BuildAndSendPayload("token");
        // Waiting for the RESPONSE to the listen request makes sure the topic is registered before
        // anything is pushed to it.
        await raw(m => (string)m["type"] == "RESPONSE");

        const string id = "6d9c2f4e-1c2b-4f7a-9a51-0a3e5b7c8d90";
        // Push returns how many connections received the message, so 1 confirms this client heard
        // each push; the last type, plain raid_update, raises no event and serves as the end
        // marker.
        foreach (var type in new[] { "raid_update_v2", "raid_go_v2", "raid_cancel_v2", "raid_update" })
            Assert.Equal(1, PubSubTests.Server.Value.Push("raid.201", $$$"""
                {"type":"{{{type}}}","raid":{"id":"{{{id}}}","creator_id":"201","source_id":"201","target_id":"301","target_login":"target","target_display_name":"Target",
                "target_profile_image":"https://static-cdn.jtvnw.net/jtv_user_pictures/abc-profile_image-300x300.png","transition_jitter_seconds":5,"force_raid_now_seconds":90,"viewer_count":42}}
                """));
        // The match includes the closing quote, so raid_update_v2 does not satisfy it and only the
        // final raid_update push ends the wait.
        await raw(m => ((string)m["data"]?["message"])?.Contains("\"raid_update\"") == true);
        client.CloseSocket();

        // Three events come from four pushes: raid_update_v2 and raid_go_v2 both raise
        // RaidUpdated, with Kind telling Update from Go, and raid_cancel_v2 raises RaidCancelled.
        Assert.Equal(new[] { "updated", "updated", "cancelled" }, raised.Select(r => r.Event));
        Assert.Equal(new[] { RaidState.Update, RaidState.Go, RaidState.Cancel }, raised.Select(r => r.Args.Kind));
        var update = raised[0].Args;
        // The id string is parsed to a Guid, viewer_count 42 becomes Viewers, and IsTest stays
        // false for a message that came from the server.
        Assert.Equal((Guid.Parse(id), 42, "301", "target", "Target", false), (update.Id, update.Viewers, update.TargetUserId, update.TargetUsername, update.TargetDisplayName, update.IsTest));
        // The image URL comes back with its size suffix changed from 300x300 to 150x150.
        Assert.Equal("https://static-cdn.jtvnw.net/jtv_user_pictures/abc-profile_image-150x150.png", update.TargetProfileImage);
    }

    [Fact]
    public async Task BitsRaiseBitsReceived()
    {
        // The bits payload nests its fields one level deeper, under data, with version and
        // message_type beside it.
        var raised = await Route((c, add) => c.BitsReceived += (_, e) => add("bits", e), Envelope("channel-bits-events-v2.1",
            """{"data":{"user_name":"cheerer","channel_name":"chan","user_id":"5","channel_id":"1","time":"2017-02-09T13:23:58.168Z","chat_message":"cheer100 hype","bits_used":100,"total_bits_used":2500,"is_anonymous":false,"context":"cheer","badge_entitlement":null},"version":"1.0","message_type":"bits_event","message_id":"8145728a4"}"""));
        var args = (BitsReceivedEventArgs)Assert.Single(raised).Args;
        // bits_used 100 maps to Bits, and total_bits_used 2500 maps to TotalBits.
        Assert.Equal(("cheerer", "5", "chan", 100, 2500, "cheer", "cheer100 hype"), (args.UserName, args.UserId, args.ChannelName, args.Bits, args.TotalBits, args.Context, args.Message));
        // The timestamp is compared after ToUniversalTime, so the check holds in any time zone,
        // and its 168 milliseconds must survive parsing.
        Assert.Equal(new DateTime(2017, 2, 9, 13, 23, 58, 168, DateTimeKind.Utc), args.Timestamp.ToUniversalTime());
    }

    [Fact]
    public async Task SubscriptionsRaiseSubscriptionReceivedWithTierAndContext()
    {
        // Four messages on one topic cover resub, subgift, sub and resubgift; the two gift
        // messages carry months 0 and recipient fields instead of cumulative and streak months.
        var raised = await Route((c, add) => c.SubscriptionReceived += (_, e) => add("subscription", e),
            Envelope("channel-subscribe-events-v1.1", """{"user_name":"tww2","display_name":"TWW2","channel_name":"chan","user_id":"13","channel_id":"1","time":"2015-12-19T16:39:57-08:00","sub_plan":"2000","sub_plan_name":"Channel Subscription (chan)","cumulative_months":9,"streak_months":3,"context":"resub","is_gift":false,"sub_message":{"message":"A Twitch baby is born! KappaHD","emotes":[{"start":23,"end":29,"id":2867}]}}"""),
            Envelope("channel-subscribe-events-v1.1", """{"user_name":"giver","display_name":"Giver","channel_name":"chan","user_id":"14","channel_id":"1","time":"2015-12-19T16:39:57-08:00","sub_plan":"1000","sub_plan_name":"Channel Subscription (chan)","months":0,"context":"subgift","is_gift":true,"sub_message":{"message":"","emotes":null},"recipient_id":"19","recipient_user_name":"forstycup","recipient_display_name":"Forstycup","multi_month_duration":1}"""),
            Envelope("channel-subscribe-events-v1.1", """{"user_name":"prime","display_name":"Prime","channel_name":"chan","user_id":"15","channel_id":"1","time":"2015-12-19T16:39:57-08:00","sub_plan":"Prime","sub_plan_name":"Channel Subscription (chan)","cumulative_months":1,"streak_months":1,"context":"sub","is_gift":false,"sub_message":{"message":"","emotes":null}}"""),
            Envelope("channel-subscribe-events-v1.1", """{"user_name":"regifter","display_name":"Regifter","channel_name":"chan","user_id":"16","channel_id":"1","time":"2015-12-19T16:39:57-08:00","sub_plan":"1000","sub_plan_name":"Channel Subscription (chan)","months":0,"context":"resubgift","is_gift":true,"sub_message":{"message":"","emotes":null},"recipient_id":"20","recipient_user_name":"lucky","recipient_display_name":"Lucky"}"""));
        var subs = raised.Select(r => (SubscriptionEvent)r.Args).ToList();
        // sub_plan maps to Tier: "2000" gives Tier2, "1000" gives Tier1 and "Prime" gives Prime.
        Assert.Equal(new[] { SubscriptionTier.Tier2, SubscriptionTier.Tier1, SubscriptionTier.Prime, SubscriptionTier.Tier1 }, subs.Select(s => s.Tier));
        Assert.Equal(new[] { SubscriptionKind.Resub, SubscriptionKind.Subgift, SubscriptionKind.Sub, SubscriptionKind.Resubgift }, subs.Select(s => s.Context));
        // The resub keeps 9 cumulative and 3 streak months, its message text, and the one emote
        // from sub_message.emotes.
        Assert.Equal((9, 3, "A Twitch baby is born! KappaHD", 1), (subs[0].CumulativeMonths, subs[0].StreakMonths, subs[0].Message, subs[0].Emotes.Count));
        // For a gift, UserName is the giver, and the recipient fields come from recipient_id,
        // recipient_user_name and recipient_display_name.
        Assert.Equal(("19", "forstycup", "Forstycup", "giver"), (subs[1].RecipientId, subs[1].RecipientUserName, subs[1].RecipientDisplayName, subs[1].UserName));
    }

    /// <summary>
    /// One reward body is reused by all three reward messages, so every event can be checked
    /// against the same values; GlobalCooldown 300 is read from inside the nested global_cooldown
    /// object.
    /// </summary>
    private const string Reward = """{"id":"r1","channel_id":"1","title":"Hydrate","prompt":"Drink water","cost":2000,"is_user_input_required":true,"is_sub_only":false,"image":null,"background_color":"#81AEFF","is_enabled":true,"is_paused":true,"is_in_stock":true,"max_per_stream":{"is_enabled":false,"max_per_stream":0},"should_redemptions_skip_request_queue":false,"global_cooldown":{"is_enabled":true,"global_cooldown_seconds":300}}""";

    [Fact]
    public async Task RewardsCreatedUpdatedAndDeletedRaiseTheirOwnEvents()
    {
        // The three reward events and the goal events share one topic and are told apart by the
        // inner type; the reward sits under new_reward, updated_reward or deleted_reward.
        var raised = await Route((c, add) =>
            {
                c.RewardCreated += (_, e) => add("created", e);
                c.RewardUpdated += (_, e) => add("updated", e);
                c.RewardDeleted += (_, e) => add("deleted", e);
            },
            Envelope("community-points-channel-v1.1", $$$"""{"type":"custom-reward-created","data":{"timestamp":"2020-10-10T19:13:30Z","new_reward":{{{Reward}}}}}"""),
            Envelope("community-points-channel-v1.1", $$$"""{"type":"custom-reward-updated","data":{"timestamp":"2020-10-10T19:13:31Z","updated_reward":{{{Reward}}}}}"""),
            Envelope("community-points-channel-v1.1", $$$"""{"type":"custom-reward-deleted","data":{"timestamp":"2020-10-10T19:13:32Z","deleted_reward":{{{Reward}}}}}"""),
            Envelope("community-points-channel-v1.1", """{"type":"update-redemption-statuses-progress","data":{"timestamp":"2020-10-10T19:13:33Z"}}"""));
        // The fourth message, update-redemption-statuses-progress, raises none of the three reward
        // events, so only three entries are recorded.
        Assert.Equal(new[] { "created", "updated", "deleted" }, raised.Select(r => r.Event));
        var created = (RewardCreatedArgs)raised[0].Args;
        Assert.Equal(("1", 2000, "r1", "Hydrate", "Drink water", true, 300), (created.ChannelId, created.Cost, created.RewardId, created.Title, created.Prompt, created.InputRequired, created.GlobalCooldown));
        var updated = (RewardUpdatedArgs)raised[1].Args;
        Assert.Equal(("#81AEFF", true, true, false, 300), (updated.BackgroundColor, updated.Enabled, updated.Paused, updated.SubOnly, updated.GlobalCooldown));
        var deleted = (Twitch.PubSub.Responses.RewardDeletedArgs)raised[2].Args;
        Assert.Equal(("r1", true, true, 300), (deleted.RewardId, deleted.IsInputRequired, deleted.IsPaused, deleted.GlobalCooldown));
        // UpdatedAt comes from data.timestamp of the delete message, since the reward body itself
        // has no timestamp.
        Assert.Equal(new DateTime(2020, 10, 10, 19, 13, 32, DateTimeKind.Utc), deleted.UpdatedAt.ToUniversalTime());
    }

    /// <summary>
    /// One goal body is shared by all four goal messages; points_contributed 2500 and goal_amount
    /// 100000 show up in several checks below.
    /// </summary>
    private const string Goal = """{"id":"g1","channel_id":"1","title":"Marathon","description":"Stream for a day","goal_type":"CREATOR","is_in_stock":true,"goal_amount":100000,"points_contributed":2500,"small_contribution":250,"per_stream_maximum_user_contribution":2000,"status":"STARTED","duration_days":7}""";

    [Fact]
    public async Task CommunityGoalsAndContributionsRaiseTheirOwnEvents()
    {
        // Goal messages arrive on the same community-points topic as the rewards and are routed by
        // their inner type.
        var raised = await Route((c, add) =>
            {
                c.CommunityGoalCreated += (_, e) => add("created", e);
                c.CommunityGoalUpdated += (_, e) => add("updated", e);
                c.CommunityGoalDeleted += (_, e) => add("deleted", e);
                c.CommunityGoalContribution += (_, e) => add("contribution", e);
            },
            Envelope("community-points-channel-v1.1", $$$"""{"type":"community-goal-created","data":{"timestamp":"2021-01-01T00:00:00Z","community_goal":{{{Goal}}}}}"""),
            Envelope("community-points-channel-v1.1", $$$"""{"type":"community-goal-updated","data":{"timestamp":"2021-01-01T00:00:01Z","community_goal":{{{Goal}}}}}"""),
            Envelope("community-points-channel-v1.1", $$$"""{"type":"community-goal-deleted","data":{"timestamp":"2021-01-01T00:00:02Z","community_goal":{{{Goal}}}}}"""),
            Envelope("community-points-channel-v1.1", $$$"""{"type":"community-goal-contribution","data":{"timestamp":"2021-01-01T00:00:03Z","contribution":{"channel_id":"1","goal":{{{Goal}}},"user":{"id":"7","login":"fan","display_name":"Fan"},"amount":250,"stream_contribution":250,"total_contribution":500} }}"""));
        // Each goal message type raises its own event, in the order the messages were queued.
        Assert.Equal(new[] { "created", "updated", "deleted", "contribution" }, raised.Select(r => r.Event));
        Assert.IsType<GoalCreatedArgs>(raised[0].Args);
        Assert.IsType<GoalUpdatedArgs>(raised[1].Args);
        var deleted = Assert.IsType<GoalDeletedArgs>(raised[2].Args);
        // The delete arguments carry the goal's own fields: goal_amount as Amount,
        // points_contributed as Contributed, duration_days as Duration, and IsTest stays false.
        Assert.Equal(("1", "g1", "Marathon", "Stream for a day", true, 100000, 2500, 7, false), (deleted.ChannelId, deleted.Id, deleted.Title, deleted.Description, deleted.InStock, deleted.Amount, deleted.Contributed, deleted.Duration, deleted.IsTest));
        // The contribution raises UserDetails, whose Contributed is the goal's points_contributed
        // (2500), not the contribution's amount (250).
        var contribution = Assert.IsType<UserDetails>(raised[3].Args);
        Assert.Equal(("7", "fan", "Fan", "1", "g1", 2500), (contribution.UserId, contribution.UserName, contribution.DisplayName, contribution.ChannelId, contribution.Id, contribution.Contributed));
    }

    /// <summary>
    /// Builds a progress object where value is progress within the level, total is the running sum
    /// across levels, and the level's goal always equals the outer goal.
    /// </summary>
    private static string HypeProgress(int level, int value, int goal, int total) =>
        $$$"""{"level":{"value":{{{level}}},"goal":{{{goal}}},"rewards":[]},"value":{{{value}}},"goal":{{{goal}}},"total":{{{total}}},"remaining_seconds":250}""";

    [Fact]
    public async Task HypeTrainMessagesRaiseHypeTrainUpdatedWithContributorsAndConductor()
    {
        // Six messages are queued, but the trailing hype-train-end raises no HypeTrainUpdated,
        // which is why five events are expected.
        var raised = await Route((c, add) => c.HypeTrainUpdated += (_, e) => add("hype train", e),
            Envelope("hype-train-events-v1.1", $$$"""{"type":"hype-train-progression","data":{"user_id":"1","user_login":"a","user_display_name":"A","sequence_id":1,"action":"CHEER","source":"BITS","quantity":100,"progress":{{{HypeProgress(2, 400, 1800, 2000)}}}}}"""),
            Envelope("hype-train-events-v1.1", """{"type":"hype-train-conductor-update","data":{"source":"BITS","user":{"id":"2","login":"b","display_name":"B","profile_image_url":""},"participations":{"BITS.CHEER":1500}}}"""),
            Envelope("hype-train-events-v1.1", $$$"""{"type":"hype-train-progression","data":{"user_id":"2","user_login":"b","user_display_name":"B","sequence_id":2,"action":"CHEER","source":"BITS","quantity":1500,"progress":{{{HypeProgress(2, 1500, 1800, 3100)}}}}}"""),
            Envelope("hype-train-events-v1.1", $$$"""{"type":"hype-train-progression","data":{"user_id":"1","user_login":"a","user_display_name":"A","sequence_id":3,"action":"CHEER","source":"BITS","quantity":100,"progress":{{{HypeProgress(2, 1600, 1800, 3200)}}}}}"""),
            Envelope("hype-train-events-v1.1", $$$"""{"type":"hype-train-level-up","data":{"time_to_expire":1603128256000,"progress":{{{HypeProgress(3, 100, 2100, 3900)}}}}}"""),
            Envelope("hype-train-events-v1.1", """{"type":"hype-train-end","data":{"ended_at":1603128366000,"ending_reason":"COMPLETED"}}"""));
        Assert.Equal(5, raised.Count);
        var first = Assert.IsType<HypeTrainProgress>(raised[0].Args);
        // Percent is value over goal within the level, 400 / 1800, and only user a has contributed
        // so far.
        Assert.Equal((2, 400, 1800, 2000, 400m / 1800, 1), (first.Level, first.LevelTotal, first.LevelGoal, first.Total, first.Percent, first.ContributorCount));
        // No conductor update has come yet, so the conductor's Id is null.
        Assert.Null(first.Conductor.Id);
        var conductor = Assert.IsType<ConductorProgress>(raised[1].Args);
        // The conductor update carries no progress of its own; it reports level 2 and percent 400
        // / 1800 from the last progression, and the contributor count is still 1.
        Assert.Equal(("2", "b", "B", 2, 1, 400m / 1800), (conductor.UserId, conductor.UserName, conductor.UserDisplay, conductor.Level, conductor.Contributors, conductor.Percent));
        var last = Assert.IsType<HypeTrainProgress>(raised[3].Args);
        // After a, b and then a again the count is 2, so a repeat contributor is counted once; the
        // percent follows the latest progression (1600 / 1800), and the conductor is b from the
        // earlier update.
        Assert.Equal((2, 1600m / 1800, "2"), (last.ContributorCount, last.Percent, last.Conductor.Id));
        // The names are sorted before comparing, so the contributor collection's own order does
        // not matter.
        Assert.Equal(new[] { "a", "b" }, last.Contributors.Select(c => c.Name).Order());
        var levelUp = Assert.IsType<LevelChangedArgs>(raised[4].Args);
        // Level-up reports the level before (2) and after (3), two contributors, and the percent
        // within the new level: 100 / 2100.
        Assert.Equal((2, 3, 2, 100m / 2100), (levelUp.PreviousLevel, levelUp.Level, levelUp.Contributors, levelUp.Percent));
    }

    [Fact]
    public async Task CharityDonationRaisesCharityDonationReceivedAndStatusCharityCampaignProgressed()
    {
        // Both charity messages use one topic; the inner type decides which of the two events is
        // raised.
        var raised = await Route((c, add) =>
            {
                c.CharityDonationReceived += (_, e) => add("donation", e);
                c.CharityCampaignProgressed += (_, e) => add("status", e);
            },
            Envelope("charity-campaign-donation-events-v1.1", """{"type":"charity_campaign_donation","campaign_id":"c1","campaign_currency":"USD","donation_total":2500,"goal_target":10000}"""),
            Envelope("charity-campaign-donation-events-v1.1", """{"type":"charity_campaign_status","campaign_id":"c1","campaign_currency":"USD","donation_total":3000,"goal_target":10000}"""));
        // charity_campaign_donation raises CharityDonationReceived, and charity_campaign_status
        // raises CharityCampaignProgressed.
        Assert.Equal(new[] { "donation", "status" }, raised.Select(r => r.Event));
        var donation = (CampaignGoalUpdatedArgs)raised[0].Args;
        // The donation's Type is ContributionKind.Donation, and the totals are read as numbers:
        // 2500 raised toward 10000.
        Assert.Equal(("c1", ContributionKind.Donation, "USD", 2500, 10000), (donation.Id, donation.Type, donation.CampaignCurrency, donation.DonationTotal, donation.GoalTarget));
        // The status message raises a different argument type, with its own total of 3000.
        Assert.Equal(3000, ((CampaignGoalProgressArgs)raised[1].Args).DonationTotal);
    }

    [Fact]
    public async Task ShoutoutRaisesShoutoutReceivedWithASizedProfileImage()
    {
        // The shoutout payload uses camelCase keys such as broadcasterUserID, unlike the
        // snake_case keys of the other topics.
        var raised = await Route((c, add) => c.ShoutoutReceived += (_, e) => add("shoutout", e), Envelope("shoutout.1",
            """{"type":"create","data":{"broadcasterUserID":"1","targetUserID":"2","targetLogin":"friend","targetUserProfileImageURL":"https://static-cdn.jtvnw.net/jtv_user_pictures/abc-profile_image-%dx%d.png","sourceUserID":"1","sourceLogin":"me","shoutoutID":"s1","targetUserDisplayName":"Friend","targetUserCTAInfo":"","targetUserPrimaryColorHex":"9147FF"}}"""));
        var args = (ShoutoutEvent)Assert.Single(raised).Args;
        Assert.Equal(("s1", "1", "2", "friend", "Friend", "9147FF", "1", "me"), (args.ShoutoutId, args.BroadcasterUserId, args.TargetUserId, args.TargetLogin, args.TargetUserDisplayName, args.TargetUserPrimaryColorHex, args.SourceUserId, args.SourceLogin));
        // The %dx%d placeholders in the image URL are filled in as 300x300.
        Assert.Equal("https://static-cdn.jtvnw.net/jtv_user_pictures/abc-profile_image-300x300.png", args.TargetUserProfileImageUrl);
    }

    [Fact]
    public async Task FollowRaisesFollowed()
    {
        // The follow payload has no type and no data wrapper; its fields sit at the top level of
        // the message.
        var raised = await Route((c, add) => c.Followed += (_, e) => add("follow", e), Envelope("following.1",
            """{"display_name":"Follower","username":"follower","user_id":"9"}"""));
        var args = (UserEventArgs)Assert.Single(raised).Args;
        // UserName comes from username and DisplayName from display_name, and IsTest stays false.
        Assert.Equal(("9", "follower", "Follower", false), (args.UserId, args.UserName, args.DisplayName, args.IsTest));
    }

    [Fact]
    public async Task BrokenOrUnroutedMessagesAreSkippedAndTheNextStillArrives()
    {
        // Four bad messages come first: a truncated follow payload, a MESSAGE with an empty data
        // object, a viewcount on video-playback-by-id, and a prediction whose event object is
        // empty; then one valid follow.
        var raised = await Route((c, add) => c.Followed += (_, e) => add("follow", e),
            Envelope("following.1", "{\"display_name\":"),
            "{\"type\":\"MESSAGE\",\"data\":{}}",
            Envelope("video-playback-by-id.1", """{"type":"viewcount","server_time":1603128256.3,"viewers":12}"""),
            Envelope("predictions-channel-v1.1", """{"type":"event-created","data":{"timestamp":"2021-01-01T00:00:00Z","event":{}}}"""),
            Envelope("following.1", """{"display_name":"Next","username":"next","user_id":"10"}"""));
        // Single shows that only the last follow raised Followed, and that the loop got past every
        // earlier message to reach it.
        Assert.Equal("10", ((UserEventArgs)Assert.Single(raised).Args).UserId);
    }

    [Fact]
    public async Task ReconnectFromTheServerClosesTheSocket()
    {
        // Route is not used here, since the socket is expected to close on its own rather than
        // wait for an END marker.
        var client = await PubSubTests.ConnectAsync();
        var closed = new TaskCompletionSource<WebSocketCloseStatus>();
        client.Closed += (_, status) => closed.TrySetResult(status);
        // RECONNECT is queued like any server message; the loop answers it by closing the socket
        // with NormalClosure.
        client.EnqueueJsonText("{\"type\":\"RECONNECT\"}");
        Assert.Equal(WebSocketCloseStatus.NormalClosure, await closed.Task.WaitAsync(PubSubTests.Wait));
        // After the close, the client reports its socket as no longer open.
        Assert.False(client.IsSocketOpen);
    }
}
