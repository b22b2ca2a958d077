#pragma warning disable

using Twitch.PubSub.Responses;

public partial class WebSocketClient
{
    /// <summary>
    /// Each accessor updates its backing field without a lock. It builds the new handler list from
    /// a snapshot and publishes it only if no other thread replaced the field in the meantime.
    /// </summary>
    public event System.EventHandler<ChannelUpdateEventArgs> FirstEvent
    {
        add
        {
            // The field is read only once here. Later passes use the value CompareExchange returns
            // instead of reading the field again.
            System.EventHandler<ChannelUpdateEventArgs> current = this.firstHandler;
            System.EventHandler<ChannelUpdateEventArgs> original;
            System.EventHandler<ChannelUpdateEventArgs> combined;
            // The loop ends only when the swap found the exact object it started from. If two
            // threads add at once, one loses the swap and rebuilds from the winner's result, so
            // neither handler is dropped.
            do
            {
                original = current;
                // The combined value is built from original, not from the field, so what gets
                // published is exactly the snapshot plus value.
                combined = (System.EventHandler<ChannelUpdateEventArgs>)CombineHandlers((System.Delegate)original, (System.Delegate)value);
                // CompareExchange stores combined only if firstHandler still holds original, and
                // it always returns what the field held, which seeds the next pass. The loop test
                // casts to object to force a reference comparison. The delegate equality operators
                // compare invocation lists, so a different but equal list would end the loop
                // without the store having happened.
                current = System.Threading.Interlocked.CompareExchange<System.EventHandler<ChannelUpdateEventArgs>>(ref this.firstHandler, combined, original);
            } while ((object)current != (object)original);
        }
        remove
        {
            // Removal follows the same retry rule as add. A stale snapshot is never published, so
            // a concurrent add or remove on this field is not lost.
            System.EventHandler<ChannelUpdateEventArgs> current = this.firstHandler;
            System.EventHandler<ChannelUpdateEventArgs> original;
            System.EventHandler<ChannelUpdateEventArgs> remaining;
            do
            {
                original = current;
                // As on the add path, remaining is derived from the snapshot. If the swap fails,
                // it is thrown away and recomputed from the returned value.
                remaining = (System.EventHandler<ChannelUpdateEventArgs>)RemoveHandler((System.Delegate)original, (System.Delegate)value);
                // The field is overwritten only while it still holds original.
                current = System.Threading.Interlocked.CompareExchange<System.EventHandler<ChannelUpdateEventArgs>>(ref this.firstHandler, remaining, original);
            } while ((object)current != (object)original);
        }
    }

    /// <summary>
    /// Same lock-free add/remove pattern as FirstEvent, working on secondHandler.
    /// </summary>
    public event System.EventHandler<SecondEventArgs> SecondEvent
    {
        add
        {
            System.EventHandler<SecondEventArgs> current = this.secondHandler;
            System.EventHandler<SecondEventArgs> original;
            System.EventHandler<SecondEventArgs> combined;
            do
            {
                original = current;
                combined = (System.EventHandler<SecondEventArgs>)CombineHandlers((System.Delegate)original, (System.Delegate)value);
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
                remaining = (System.EventHandler<SecondEventArgs>)RemoveHandler((System.Delegate)original, (System.Delegate)value);
                current = System.Threading.Interlocked.CompareExchange<System.EventHandler<SecondEventArgs>>(ref this.secondHandler, remaining, original);
            } while ((object)current != (object)original);
        }
    }

    /// <summary>
    /// Same lock-free add/remove pattern as FirstEvent, working on thirdHandler.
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
                combined = (System.EventHandler<ThirdEventArgs>)CombineHandlers((System.Delegate)original, (System.Delegate)value);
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
                remaining = (System.EventHandler<ThirdEventArgs>)RemoveHandler((System.Delegate)original, (System.Delegate)value);
                current = System.Threading.Interlocked.CompareExchange<System.EventHandler<ThirdEventArgs>>(ref this.thirdHandler, remaining, original);
            } while ((object)current != (object)original);
        }
    }

    /// <summary>
    /// Same lock-free add/remove pattern as FirstEvent, working on fourthHandler.
    /// </summary>
    public event System.EventHandler<RaidEventArgs> FourthEvent
    {
        add
        {
            System.EventHandler<RaidEventArgs> current = this.fourthHandler;
            System.EventHandler<RaidEventArgs> original;
            System.EventHandler<RaidEventArgs> combined;
            do
            {
                original = current;
                combined = (System.EventHandler<RaidEventArgs>)CombineHandlers((System.Delegate)original, (System.Delegate)value);
                current = System.Threading.Interlocked.CompareExchange<System.EventHandler<RaidEventArgs>>(ref this.fourthHandler, combined, original);
            } while ((object)current != (object)original);
        }
        remove
        {
            System.EventHandler<RaidEventArgs> current = this.fourthHandler;
            System.EventHandler<RaidEventArgs> original;
            System.EventHandler<RaidEventArgs> remaining;
            do
            {
                original = current;
                remaining = (System.EventHandler<RaidEventArgs>)RemoveHandler((System.Delegate)original, (System.Delegate)value);
                current = System.Threading.Interlocked.CompareExchange<System.EventHandler<RaidEventArgs>>(ref this.fourthHandler, remaining, original);
            } while ((object)current != (object)original);
        }
    }

    /// <summary>
    /// Same lock-free add/remove pattern as FirstEvent, working on fifthHandler.
    /// </summary>
    public event System.EventHandler<BitsReceivedEventArgs> FifthEvent
    {
        add
        {
            System.EventHandler<BitsReceivedEventArgs> current = this.fifthHandler;
            System.EventHandler<BitsReceivedEventArgs> original;
            System.EventHandler<BitsReceivedEventArgs> combined;
            do
            {
                original = current;
                combined = (System.EventHandler<BitsReceivedEventArgs>)CombineHandlers((System.Delegate)original, (System.Delegate)value);
                current = System.Threading.Interlocked.CompareExchange<System.EventHandler<BitsReceivedEventArgs>>(ref this.fifthHandler, combined, original);
            } while ((object)current != (object)original);
        }
        remove
        {
            System.EventHandler<BitsReceivedEventArgs> current = this.fifthHandler;
            System.EventHandler<BitsReceivedEventArgs> original;
            System.EventHandler<BitsReceivedEventArgs> remaining;
            do
            {
                original = current;
                remaining = (System.EventHandler<BitsReceivedEventArgs>)RemoveHandler((System.Delegate)original, (System.Delegate)value);
                current = System.Threading.Interlocked.CompareExchange<System.EventHandler<BitsReceivedEventArgs>>(ref this.fifthHandler, remaining, original);
            } while ((object)current != (object)original);
        }
    }

    /// <summary>
    /// Same lock-free add/remove pattern as FirstEvent, working on sixthHandler.
    /// </summary>
    public event System.EventHandler<SubscriptionEvent> SixthEvent
    {
        add
        {
            System.EventHandler<SubscriptionEvent> current = this.sixthHandler;
            System.EventHandler<SubscriptionEvent> original;
            System.EventHandler<SubscriptionEvent> combined;
            do
            {
                original = current;
                combined = (System.EventHandler<SubscriptionEvent>)CombineHandlers((System.Delegate)original, (System.Delegate)value);
                current = System.Threading.Interlocked.CompareExchange<System.EventHandler<SubscriptionEvent>>(ref this.sixthHandler, combined, original);
            } while ((object)current != (object)original);
        }
        remove
        {
            System.EventHandler<SubscriptionEvent> current = this.sixthHandler;
            System.EventHandler<SubscriptionEvent> original;
            System.EventHandler<SubscriptionEvent> remaining;
            do
            {
                original = current;
                remaining = (System.EventHandler<SubscriptionEvent>)RemoveHandler((System.Delegate)original, (System.Delegate)value);
                current = System.Threading.Interlocked.CompareExchange<System.EventHandler<SubscriptionEvent>>(ref this.sixthHandler, remaining, original);
            } while ((object)current != (object)original);
        }
    }

    /// <summary>
    /// Same lock-free add/remove pattern as FirstEvent, working on bitsHandler. Any new accessor
    /// must read and swap one and the same field, or the retry test never sees the other thread's
    /// change.
    /// </summary>
    public event System.EventHandler<SeventhEventArgs> SeventhEvent
    {
        add
        {
            System.EventHandler<SeventhEventArgs> current = this.bitsHandler;
            System.EventHandler<SeventhEventArgs> original;
            System.EventHandler<SeventhEventArgs> combined;
            do
            {
                original = current;
                combined = (System.EventHandler<SeventhEventArgs>)CombineHandlers((System.Delegate)original, (System.Delegate)value);
                current = System.Threading.Interlocked.CompareExchange<System.EventHandler<SeventhEventArgs>>(ref this.bitsHandler, combined, original);
            } while ((object)current != (object)original);
        }
        remove
        {
            System.EventHandler<SeventhEventArgs> current = this.bitsHandler;
            System.EventHandler<SeventhEventArgs> original;
            System.EventHandler<SeventhEventArgs> remaining;
            do
            {
                original = current;
                remaining = (System.EventHandler<SeventhEventArgs>)RemoveHandler((System.Delegate)original, (System.Delegate)value);
                current = System.Threading.Interlocked.CompareExchange<System.EventHandler<SeventhEventArgs>>(ref this.bitsHandler, remaining, original);
            } while ((object)current != (object)original);
        }
    }

    /// <summary>
    /// Same lock-free add/remove pattern as FirstEvent, working on channelHandler.
    /// </summary>
    public event System.EventHandler<RewardUpdatedArgs> EighthEvent
    {
        add
        {
            System.EventHandler<RewardUpdatedArgs> current = this.channelHandler;
            System.EventHandler<RewardUpdatedArgs> original;
            System.EventHandler<RewardUpdatedArgs> combined;
            do
            {
                original = current;
                combined = (System.EventHandler<RewardUpdatedArgs>)CombineHandlers((System.Delegate)original, (System.Delegate)value);
                current = System.Threading.Interlocked.CompareExchange<System.EventHandler<RewardUpdatedArgs>>(ref this.channelHandler, combined, original);
            } while ((object)current != (object)original);
        }
        remove
        {
            System.EventHandler<RewardUpdatedArgs> current = this.channelHandler;
            System.EventHandler<RewardUpdatedArgs> original;
            System.EventHandler<RewardUpdatedArgs> remaining;
            do
            {
                original = current;
                remaining = (System.EventHandler<RewardUpdatedArgs>)RemoveHandler((System.Delegate)original, (System.Delegate)value);
                current = System.Threading.Interlocked.CompareExchange<System.EventHandler<RewardUpdatedArgs>>(ref this.channelHandler, remaining, original);
            } while ((object)current != (object)original);
        }
    }

    /// <summary>
    /// Same lock-free add/remove pattern as FirstEvent, working on ninthHandler.
    /// </summary>
    public event System.EventHandler<RewardUpdateArgs> NinthEvent
    {
        add
        {
            System.EventHandler<RewardUpdateArgs> current = this.ninthHandler;
            System.EventHandler<RewardUpdateArgs> original;
            System.EventHandler<RewardUpdateArgs> combined;
            do
            {
                original = current;
                combined = (System.EventHandler<RewardUpdateArgs>)CombineHandlers((System.Delegate)original, (System.Delegate)value);
                current = System.Threading.Interlocked.CompareExchange<System.EventHandler<RewardUpdateArgs>>(ref this.ninthHandler, combined, original);
            } while ((object)current != (object)original);
        }
        remove
        {
            System.EventHandler<RewardUpdateArgs> current = this.ninthHandler;
            System.EventHandler<RewardUpdateArgs> original;
            System.EventHandler<RewardUpdateArgs> remaining;
            do
            {
                original = current;
                remaining = (System.EventHandler<RewardUpdateArgs>)RemoveHandler((System.Delegate)original, (System.Delegate)value);
                current = System.Threading.Interlocked.CompareExchange<System.EventHandler<RewardUpdateArgs>>(ref this.ninthHandler, remaining, original);
            } while ((object)current != (object)original);
        }
    }

    /// <summary>
    /// Same lock-free add/remove pattern as FirstEvent, working on reconnectHandler.
    /// </summary>
    public event System.EventHandler<RewardCreatedArgs> TenthEvent
    {
        add
        {
            System.EventHandler<RewardCreatedArgs> current = this.reconnectHandler;
            System.EventHandler<RewardCreatedArgs> original;
            System.EventHandler<RewardCreatedArgs> combined;
            do
            {
                original = current;
                combined = (System.EventHandler<RewardCreatedArgs>)CombineHandlers((System.Delegate)original, (System.Delegate)value);
                current = System.Threading.Interlocked.CompareExchange<System.EventHandler<RewardCreatedArgs>>(ref this.reconnectHandler, combined, original);
            } while ((object)current != (object)original);
        }
        remove
        {
            System.EventHandler<RewardCreatedArgs> current = this.reconnectHandler;
            System.EventHandler<RewardCreatedArgs> original;
            System.EventHandler<RewardCreatedArgs> remaining;
            do
            {
                original = current;
                remaining = (System.EventHandler<RewardCreatedArgs>)RemoveHandler((System.Delegate)original, (System.Delegate)value);
                current = System.Threading.Interlocked.CompareExchange<System.EventHandler<RewardCreatedArgs>>(ref this.reconnectHandler, remaining, original);
            } while ((object)current != (object)original);
        }
    }
}
