/*
 * Drains queued socket messages in order, raising a raw-message event for each and then acting on
 * its type field. PONG completes the pending ping, RECONNECT closes the socket, a RESPONSE
 * carrying an error raises a failure, and MESSAGE is routed by the part of its topic before the
 * first dot. The inner payload arrives as a JSON string, so it is parsed a second time before
 * RouteMessage picks the event. Hype-train state lasts across messages in hypeTrainProgress, the
 * contributor list and the conductor.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Twitch.PubSub.Responses;
using TwitchLib.PubSub.Models.Responses;

public partial class WebSocketClient {
    private async Task ReadMessagesAsync() {
        // WaitToReadAsync returns false once the writer has been completed, as OnSocketClosed
        // does, and the channel is empty, which ends the loop. Until then, TryRead drains
        // everything already buffered before the loop waits again.
        while (await messageChannel.Reader.WaitToReadAsync()) {
            while (messageChannel.Reader.TryRead(out var request)) {
                RaiseMessageReceived(request.Message);
                ProcessMessage(request);
            }
        }
    }

    /// <summary>
    /// Holds the last progress seen on the hype-train topic, so that a report without progress can
    /// reuse it.
    /// </summary>
    private GoalProgress hypeTrainProgress;

    private void ProcessMessage(QueuedMessage request) {
        try {
            // A missing type casts to null, which matches no case, so the message is ignored. A
            // missing data object throws instead and ends up in the catch below.
            switch ((string)request.Message["type"]) {
                case "PONG":
                    pongSource?.TrySetResult(true);
                    break;
                case "RECONNECT":
                    CloseSocket();
                    break;
                case "RESPONSE":
                    var error = (string)request.Message["error"];
                    if (!string.IsNullOrEmpty(error)) {
                        Logger.Error("PubSub refused request {Nonce}: {Error}", (string)request.Message["nonce"], error);
                        RaiseFailed(new MessageException(error));
                    }
                    break;
                case "MESSAGE":
                    // Keeps only the text before the first dot, so "raid.12345" becomes "raid" and
                    // the id after the dot takes no part in routing.
                    var topic = ((string)request.Message["data"]["topic"]).Split('.')[0];
                    RouteMessage(topic, JObject.Parse((string)request.Message["data"]["message"]));
                    break;
            }
        } catch (Exception ex) {
            // Catching here keeps a single unreadable message from ending ReadMessagesAsync, which
            // processes messages on the same call path.
            Logger.Error(ex, "Skipped a PubSub message that could not be read: {Message}", request.Message.ToString(Formatting.None));
        }
    }

    // Each message goes to the one event whose argument class is built from its payload; the server's messages are no tests.
    private void RouteMessage(string topic, JObject message) {
        // Read before the switch because the points, hype-train and charity branches choose their
        // event by this field.
        var type = (string)message["type"];
        switch (topic) {
            case PubSubTopics.BroadcastSettingsUpdate:
                channelUpdatedHandler?.Invoke(this, new ChannelUpdateEventArgs(message.ToObject<ChannelUpdateEvent>()));
                break;
            case PubSubTopics.Raid:
                // raid_update_v2 and raid_go_v2 tell of a raid under way, raid_cancel_v2 of one called off.
                var raid = message.ToObject<RaidPayload>();
                // Any state other than Cancel or Unknown raises the update event; Unknown raises
                // nothing.
                if (raid.type == RaidState.Cancel)
                    raidCancelledHandler?.Invoke(this, new RaidEventArgs(raid, false));
                else if (raid.type != RaidState.Unknown)
                    raidUpdatedHandler?.Invoke(this, new RaidEventArgs(raid, false));
                break;
            case PubSubTopics.ChannelBitsEventsV2:
                bitsReceivedHandler?.Invoke(this, new BitsReceivedEventArgs(message.ToObject<BitsMessage>()));
                break;
            case PubSubTopics.ChannelSubscribeEventsV1:
                subscriptionHandler?.Invoke(this, new SubscriptionEvent(message.ToObject<SubscriptionPayload>()));
                break;
            case PubSubTopics.CommunityPointsChannelV1:
                RoutePointsMessage(type, message.ToObject<CommunityPointsMessage>());
                break;
            case PubSubTopics.HypeTrainEventsV1:
                // Only here are the fields read from under data; the other topics deserialize the
                // whole message.
                RouteHypeTrainMessage(type, message["data"].ToObject<ContributionReport>());
                break;
            case PubSubTopics.CharityCampaignDonationEventsV1:
                var update = message.ToObject<DonationGoalUpdate>();
                if (type == "charity_campaign_donation")
                    charityDonationHandler?.Invoke(this, new CampaignGoalUpdatedArgs(update));
                else if (type == "charity_campaign_status")
                    charityProgressHandler?.Invoke(this, new CampaignGoalProgressArgs(update));
                break;
            case PubSubTopics.Shoutout:
                shoutoutHandler?.Invoke(this, new ShoutoutEvent(message.ToObject<ShoutoutMessage>()));
                break;
            case PubSubTopics.Following:
                followedHandler?.Invoke(this, new UserEventArgs(message.ToObject<UserPayload>()));
                break;
        }
    }

    private void RoutePointsMessage(string type, CommunityPointsMessage message) {
        switch (type) {
            case "custom-reward-created":
                rewardCreatedHandler?.Invoke(this, new RewardCreatedArgs(message));
                break;
            case "custom-reward-updated":
                rewardUpdatedHandler?.Invoke(this, new RewardUpdatedArgs(message));
                break;
            case "custom-reward-deleted":
                rewardDeletedHandler?.Invoke(this, new RewardDeletedArgs(message));
                break;
            case "community-goal-created":
                goalCreatedHandler?.Invoke(this, new GoalCreatedArgs(message, false));
                break;
            case "community-goal-updated":
                goalUpdatedHandler?.Invoke(this, new GoalUpdatedArgs(message, false));
                break;
            case "community-goal-deleted":
                goalDeletedHandler?.Invoke(this, new GoalDeletedArgs(message, false));
                break;
            case "community-goal-contribution":
                goalContributionHandler?.Invoke(this, new UserDetails(message, false));
                break;
        }
    }

    // Contributors gather in hypeTrainContributors and the conductor in hypeTrainConductor; a conductor update carries no progress, so the last one stands.
    private void RouteHypeTrainMessage(string type, ContributionReport report) {
        // The stored value is updated before the switch, so every branch reads the same progress,
        // including the conductor update.
        var progress = hypeTrainProgress = report.Progress ?? hypeTrainProgress;
        switch (type) {
            case "hype-train-progression":
                // Each progression adds one entry with no check for a user already listed, so a
                // user who contributes twice counts twice in the counts passed below.
                hypeTrainContributors.Add(new ParticipantUser { Id = report.UserId, Login = report.UserLogin, DisplayName = report.UserDisplayName });
                hypeTrainUpdatedHandler?.Invoke(this, new HypeTrainProgress(progress.Level.Value, progress.Value, progress.Level.Goal, progress.Goal, progress.Total, hypeTrainConductor, hypeTrainContributors));
                break;
            case "hype-train-level-up":
                // The level-up and conductor events receive only the contributor count, not the
                // list itself.
                hypeTrainUpdatedHandler?.Invoke(this, new LevelChangedArgs(progress.Level.Value, hypeTrainContributors.Count, progress.Value, progress.Level.Goal, progress.Goal, progress.Total));
                break;
            case "hype-train-conductor-update":
                hypeTrainConductor = report.User;
                hypeTrainUpdatedHandler?.Invoke(this, new ConductorProgress(hypeTrainConductor.Id, hypeTrainConductor.Login, hypeTrainConductor.DisplayName, progress.Level.Value, hypeTrainContributors.Count, progress.Value, progress.Level.Goal, progress.Goal, progress.Total));
                break;
        }
    }

    /// <summary>
    /// Sends a bare LISTEN with no data object, unlike BuildAndSendPayload, which includes the
    /// topics and a token.
    /// </summary>
    private async Task SendEmptyListenAsync() {
        var request = new JObject();

        request["type"] = "LISTEN";

        SendJson(request);
    }
}
