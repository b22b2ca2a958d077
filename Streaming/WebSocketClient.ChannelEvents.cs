#pragma warning disable

using Twitch.PubSub.Responses;

public partial class WebSocketClient
{
    /// <summary>
    /// Custom accessors replace the compiler-generated ones, so every subscription and
    /// unsubscription on this event goes through the compare-and-swap loops below, and
    /// channelUpdatedHandler is the only state they touch.
    /// </summary>
    public event System.EventHandler<ChannelUpdateEventArgs> ChannelUpdated
    {
        // Runs for each += on ChannelUpdated, with the subscribed handler arriving as value.
        add
        {
            // The field is read once before the loop. Later passes reuse the value CompareExchange
            // handed back instead of reading again, so each pass costs one atomic operation. A
            // stale first read only costs one extra pass.
            System.EventHandler<ChannelUpdateEventArgs> current = this.channelUpdatedHandler;
            System.EventHandler<ChannelUpdateEventArgs> original;
            System.EventHandler<ChannelUpdateEventArgs> combined;
            do
            {
                // original pins the snapshot this pass works from. It is also the comparand, so
                // the swap below lands only if nobody has replaced the field since this value was
                // seen.
                original = current;
                // The new delegate is built from the snapshot, not the live field. Suppose two
                // threads add handlers A and B while the field is null: both start from null, and
                // the first swap stores its result built from A. The second thread's
                // CompareExchange then returns that delegate, which is not null, so it loops and
                // rebuilds with B. Because each pass rebuilds from the latest value, neither
                // subscription overwrites the other.
                combined = (System.EventHandler<ChannelUpdateEventArgs>)CombineHandlers(original, value);
                // CompareExchange stores combined only if channelUpdatedHandler still holds original, and
                // it always returns what the field held, which seeds the next pass. The loop test
                // casts to object to force a reference comparison. The delegate equality operators
                // compare invocation lists, so a different but equal list would end the loop
                // without the store having happened.
                current = System.Threading.Interlocked.CompareExchange<System.EventHandler<ChannelUpdateEventArgs>>(ref this.channelUpdatedHandler, combined, original);
            } while ((object)current != (object)original);
        }
        // Runs for each -= on ChannelUpdated and follows the same read, build and swap sequence as
        // add.
        remove
        {
            // Same single up-front read as in add; the loop below keeps its own copy current.
            System.EventHandler<ChannelUpdateEventArgs> current = this.channelUpdatedHandler;
            System.EventHandler<ChannelUpdateEventArgs> original;
            System.EventHandler<ChannelUpdateEventArgs> remaining;
            do
            {
                original = current;
                // The removal is computed against the snapshot only. If an add or another remove
                // wins the race first, this result is thrown away and recomputed from the winner's
                // value, so a concurrent add is not undone.
                remaining = (System.EventHandler<ChannelUpdateEventArgs>)RemoveHandler(original, value);
                // The swap succeeds only when channelUpdatedHandler still holds original, the
                // exact reference this pass removed from.
                current = System.Threading.Interlocked.CompareExchange<System.EventHandler<ChannelUpdateEventArgs>>(ref this.channelUpdatedHandler, remaining, original);
            } while ((object)current != (object)original);
        }
    }

    /// <summary>
    /// Same lock-free add/remove pattern as ChannelUpdated, working on secondHandler.
    /// </summary>
    public event System.EventHandler<SecondEventArgs> SecondEvent
    {
        add
        {
            // Begins the add for SecondEvent; secondHandler is read here and must be the same
            // field passed by ref to CompareExchange a few lines down.
            System.EventHandler<SecondEventArgs> current = this.secondHandler;
            System.EventHandler<SecondEventArgs> original;
            System.EventHandler<SecondEventArgs> combined;
            do
            {
                original = current;
                // The explicit cast turns the helper's result back into the event's delegate type.
                // If it returned some other delegate type, the cast would throw
                // InvalidCastException before the swap, leaving secondHandler unchanged.
                combined = (System.EventHandler<SecondEventArgs>)CombineHandlers(original, value);
                // Passing the field by ref is what makes the swap atomic. The type argument must
                // match the field's declared type exactly, because a ref argument cannot be
                // converted.
                current = System.Threading.Interlocked.CompareExchange<System.EventHandler<SecondEventArgs>>(ref this.secondHandler, combined, original);
            } while ((object)current != (object)original);
        }
        remove
        {
            System.EventHandler<SecondEventArgs> current = this.secondHandler;
            System.EventHandler<SecondEventArgs> original;
            System.EventHandler<SecondEventArgs> remaining;
            do
            {
                original = current;
                // Same snapshot-based removal as ChannelUpdated's remove, applied to
                // secondHandler.
                remaining = (System.EventHandler<SecondEventArgs>)RemoveHandler(original, value);
                current = System.Threading.Interlocked.CompareExchange<System.EventHandler<SecondEventArgs>>(ref this.secondHandler, remaining, original);
            } while ((object)current != (object)original);
        }
    }

    /// <summary>
    /// Same lock-free add/remove pattern as ChannelUpdated, working on thirdHandler.
    /// </summary>
    public event System.EventHandler<ThirdEventArgs> ThirdEvent
    {
        add
        {
            System.EventHandler<ThirdEventArgs> current = this.thirdHandler;
            System.EventHandler<ThirdEventArgs> original;
            System.EventHandler<ThirdEventArgs> combined;
            do
            {
                original = current;
                combined = (System.EventHandler<ThirdEventArgs>)CombineHandlers(original, value);
                // thirdHandler is written only through this call and its twin in remove, so every
                // change to it passes the reference check in the loop condition.
                current = System.Threading.Interlocked.CompareExchange<System.EventHandler<ThirdEventArgs>>(ref this.thirdHandler, combined, original);
            } while ((object)current != (object)original);
        }
        remove
        {
            System.EventHandler<ThirdEventArgs> current = this.thirdHandler;
            System.EventHandler<ThirdEventArgs> original;
            System.EventHandler<ThirdEventArgs> remaining;
            do
            {
                original = current;
                // If another thread subscribed to ThirdEvent after the snapshot was taken, the
                // swap below fails and this removal is recomputed with that subscription included.
                remaining = (System.EventHandler<ThirdEventArgs>)RemoveHandler(original, value);
                current = System.Threading.Interlocked.CompareExchange<System.EventHandler<ThirdEventArgs>>(ref this.thirdHandler, remaining, original);
            } while ((object)current != (object)original);
        }
    }

    /// <summary>
    /// Same lock-free add/remove pattern as ChannelUpdated, working on raidUpdatedHandler.
    /// </summary>
    public event System.EventHandler<RaidEventArgs> RaidUpdated
    {
        add
        {
            // This is a plain read of raidUpdatedHandler, with no volatile or barrier. An
            // out-of-date value is harmless: the CompareExchange fails, returns the current value,
            // and the next pass uses that.
            System.EventHandler<RaidEventArgs> current = this.raidUpdatedHandler;
            System.EventHandler<RaidEventArgs> original;
            System.EventHandler<RaidEventArgs> combined;
            do
            {
                original = current;
                combined = (System.EventHandler<RaidEventArgs>)CombineHandlers(original, value);
                // Stores the combined delegate only if raidUpdatedHandler still equals original.
                // Otherwise it returns the newer value, and the loop retries from it.
                current = System.Threading.Interlocked.CompareExchange<System.EventHandler<RaidEventArgs>>(ref this.raidUpdatedHandler, combined, original);
            } while ((object)current != (object)original);
        }
        remove
        {
            System.EventHandler<RaidEventArgs> current = this.raidUpdatedHandler;
            System.EventHandler<RaidEventArgs> original;
            System.EventHandler<RaidEventArgs> remaining;
            do
            {
                original = current;
                remaining = (System.EventHandler<RaidEventArgs>)RemoveHandler(original, value);
                // On success this returns original itself, which equals the loop's comparison
                // value and ends the loop.
                current = System.Threading.Interlocked.CompareExchange<System.EventHandler<RaidEventArgs>>(ref this.raidUpdatedHandler, remaining, original);
            } while ((object)current != (object)original);
        }
    }

    /// <summary>
    /// Same lock-free add/remove pattern as ChannelUpdated, working on bitsReceivedHandler.
    /// </summary>
    public event System.EventHandler<BitsReceivedEventArgs> BitsReceived
    {
        add
        {
            System.EventHandler<BitsReceivedEventArgs> current = this.bitsReceivedHandler;
            System.EventHandler<BitsReceivedEventArgs> original;
            System.EventHandler<BitsReceivedEventArgs> combined;
            do
            {
                original = current;
                // BitsReceived and BitsEvent use separate fields, bitsReceivedHandler and
                // bitsHandler. Subscribing to one never changes the handlers of the other.
                combined = (System.EventHandler<BitsReceivedEventArgs>)CombineHandlers(original, value);
                current = System.Threading.Interlocked.CompareExchange<System.EventHandler<BitsReceivedEventArgs>>(ref this.bitsReceivedHandler, combined, original);
            } while ((object)current != (object)original);
        }
        remove
        {
            System.EventHandler<BitsReceivedEventArgs> current = this.bitsReceivedHandler;
            System.EventHandler<BitsReceivedEventArgs> original;
            System.EventHandler<BitsReceivedEventArgs> remaining;
            do
            {
                original = current;
                remaining = (System.EventHandler<BitsReceivedEventArgs>)RemoveHandler(original, value);
                // Same guarded swap as in add, now storing the delegate with value taken out.
                current = System.Threading.Interlocked.CompareExchange<System.EventHandler<BitsReceivedEventArgs>>(ref this.bitsReceivedHandler, remaining, original);
            } while ((object)current != (object)original);
        }
    }

    /// <summary>
    /// Same lock-free add/remove pattern as ChannelUpdated, working on subscriptionHandler.
    /// </summary>
    public event System.EventHandler<SubscriptionEvent> SubscriptionReceived
    {
        add
        {
            // The event argument type here is SubscriptionEvent. The local, the cast and the
            // CompareExchange type argument below all have to name this same type as
            // subscriptionHandler.
            System.EventHandler<SubscriptionEvent> current = this.subscriptionHandler;
            System.EventHandler<SubscriptionEvent> original;
            System.EventHandler<SubscriptionEvent> combined;
            do
            {
                original = current;
                combined = (System.EventHandler<SubscriptionEvent>)CombineHandlers(original, value);
                // There is no retry limit. Under heavy contention the loop keeps spinning until
                // one pass finds the field unchanged, and each failed pass allocates a combined
                // delegate that is then discarded.
                current = System.Threading.Interlocked.CompareExchange<System.EventHandler<SubscriptionEvent>>(ref this.subscriptionHandler, combined, original);
            } while ((object)current != (object)original);
        }
        remove
        {
            System.EventHandler<SubscriptionEvent> current = this.subscriptionHandler;
            System.EventHandler<SubscriptionEvent> original;
            System.EventHandler<SubscriptionEvent> remaining;
            do
            {
                original = current;
                remaining = (System.EventHandler<SubscriptionEvent>)RemoveHandler(original, value);
                // The removal is built from the snapshot and published only if subscriptionHandler
                // still holds that snapshot.
                current = System.Threading.Interlocked.CompareExchange<System.EventHandler<SubscriptionEvent>>(ref this.subscriptionHandler, remaining, original);
            } while ((object)current != (object)original);
        }
    }

    /// <summary>
    /// Same lock-free add/remove pattern as ChannelUpdated, working on bitsHandler. Any new accessor
    /// must read and swap one and the same field, or the retry test never sees the other thread's
    /// change.
    /// </summary>
    public event System.EventHandler<BitsEventArgs> BitsEvent
    {
        add
        {
            System.EventHandler<BitsEventArgs> current = this.bitsHandler;
            System.EventHandler<BitsEventArgs> original;
            System.EventHandler<BitsEventArgs> combined;
            do
            {
                original = current;
                combined = (System.EventHandler<BitsEventArgs>)CombineHandlers(original, value);
                // This CompareExchange targets bitsHandler, the field read at the start of this
                // accessor, not bitsReceivedHandler.
                current = System.Threading.Interlocked.CompareExchange<System.EventHandler<BitsEventArgs>>(ref this.bitsHandler, combined, original);
            } while ((object)current != (object)original);
        }
        remove
        {
            System.EventHandler<BitsEventArgs> current = this.bitsHandler;
            System.EventHandler<BitsEventArgs> original;
            System.EventHandler<BitsEventArgs> remaining;
            do
            {
                original = current;
                remaining = (System.EventHandler<BitsEventArgs>)RemoveHandler(original, value);
                // As in every remove here, a failed swap leaves the field untouched and the work
                // is redone from the value returned.
                current = System.Threading.Interlocked.CompareExchange<System.EventHandler<BitsEventArgs>>(ref this.bitsHandler, remaining, original);
            } while ((object)current != (object)original);
        }
    }

    /// <summary>
    /// Same lock-free add/remove pattern as ChannelUpdated, working on rewardUpdatedHandler.
    /// </summary>
    public event System.EventHandler<RewardUpdatedArgs> RewardUpdated
    {
        add
        {
            System.EventHandler<RewardUpdatedArgs> current = this.rewardUpdatedHandler;
            System.EventHandler<RewardUpdatedArgs> original;
            System.EventHandler<RewardUpdatedArgs> combined;
            do
            {
                original = current;
                combined = (System.EventHandler<RewardUpdatedArgs>)CombineHandlers(original, value);
                // rewardUpdatedHandler changes only when this swap succeeds; a failed attempt just
                // loops with the fresher value.
                current = System.Threading.Interlocked.CompareExchange<System.EventHandler<RewardUpdatedArgs>>(ref this.rewardUpdatedHandler, combined, original);
            } while ((object)current != (object)original);
        }
        remove
        {
            System.EventHandler<RewardUpdatedArgs> current = this.rewardUpdatedHandler;
            System.EventHandler<RewardUpdatedArgs> original;
            System.EventHandler<RewardUpdatedArgs> remaining;
            do
            {
                original = current;
                remaining = (System.EventHandler<RewardUpdatedArgs>)RemoveHandler(original, value);
                // The loop ends only after this thread's own removal has been stored in
                // rewardUpdatedHandler.
                current = System.Threading.Interlocked.CompareExchange<System.EventHandler<RewardUpdatedArgs>>(ref this.rewardUpdatedHandler, remaining, original);
            } while ((object)current != (object)original);
        }
    }

    /// <summary>
    /// Same lock-free add/remove pattern as ChannelUpdated, working on rewardDeletedHandler.
    /// </summary>
    public event System.EventHandler<RewardDeletedArgs> RewardDeleted
    {
        add
        {
            System.EventHandler<RewardDeletedArgs> current = this.rewardDeletedHandler;
            System.EventHandler<RewardDeletedArgs> original;
            System.EventHandler<RewardDeletedArgs> combined;
            do
            {
                original = current;
                combined = (System.EventHandler<RewardDeletedArgs>)CombineHandlers(original, value);
                // Same guarded swap for rewardDeletedHandler. A competing change to the field
                // makes this pass retry instead of overwriting it.
                current = System.Threading.Interlocked.CompareExchange<System.EventHandler<RewardDeletedArgs>>(ref this.rewardDeletedHandler, combined, original);
            } while ((object)current != (object)original);
        }
        remove
        {
            System.EventHandler<RewardDeletedArgs> current = this.rewardDeletedHandler;
            System.EventHandler<RewardDeletedArgs> original;
            System.EventHandler<RewardDeletedArgs> remaining;
            do
            {
                original = current;
                remaining = (System.EventHandler<RewardDeletedArgs>)RemoveHandler(original, value);
                // Removal from rewardDeletedHandler retries on a changed reference exactly as the
                // add above does.
                current = System.Threading.Interlocked.CompareExchange<System.EventHandler<RewardDeletedArgs>>(ref this.rewardDeletedHandler, remaining, original);
            } while ((object)current != (object)original);
        }
    }

    /// <summary>
    /// Same lock-free add/remove pattern as ChannelUpdated, working on rewardCreatedHandler.
    /// </summary>
    public event System.EventHandler<RewardCreatedArgs> RewardCreated
    {
        add
        {
            System.EventHandler<RewardCreatedArgs> current = this.rewardCreatedHandler;
            System.EventHandler<RewardCreatedArgs> original;
            System.EventHandler<RewardCreatedArgs> combined;
            do
            {
                original = current;
                combined = (System.EventHandler<RewardCreatedArgs>)CombineHandlers(original, value);
                // The last event here keeps the same invariant: rewardCreatedHandler is replaced
                // only when it still holds the snapshot the new delegate was built from.
                current = System.Threading.Interlocked.CompareExchange<System.EventHandler<RewardCreatedArgs>>(ref this.rewardCreatedHandler, combined, original);
            } while ((object)current != (object)original);
        }
        remove
        {
            System.EventHandler<RewardCreatedArgs> current = this.rewardCreatedHandler;
            System.EventHandler<RewardCreatedArgs> original;
            System.EventHandler<RewardCreatedArgs> remaining;
            do
            {
                original = current;
                remaining = (System.EventHandler<RewardCreatedArgs>)RemoveHandler(original, value);
                // On return, the field held this removal at the moment of the swap. Another thread
                // may replace it right afterwards, so callers get no lasting guarantee beyond that
                // point.
                current = System.Threading.Interlocked.CompareExchange<System.EventHandler<RewardCreatedArgs>>(ref this.rewardCreatedHandler, remaining, original);
            } while ((object)current != (object)original);
        }
    }
}
