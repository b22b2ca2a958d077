/*
 * Exposes ten events of the WebSocket client, each with its own add and remove accessors instead
 * of compiler-generated ones. Each accessor reads the event's private delegate field and builds a
 * new delegate with CombineHandlers or RemoveHandler. It then publishes that delegate with
 * Interlocked.CompareExchange, retrying whenever another thread changed the field in between. The
 * only shared state is the set of backing fields, one per event, and the accessors need no
 * particular call order.
 */
using System;
using System.Threading;

public partial class WebSocketClient
{
    /// <summary>
    /// Subscribers live in connectedHandler, and the add and remove accessors each loop until their
    /// compare-and-swap succeeds, so concurrent subscriptions from several threads are not lost.
    /// </summary>
    public event EventHandler<ConnectionArgs> Connected
    {
        add
        {
            // The field is read once before the loop, and later rounds reuse the value
            // CompareExchange returned instead of rereading it.
            EventHandler<ConnectionArgs> current = connectedHandler;
            EventHandler<ConnectionArgs> previous;
            do
            {
                previous = current;
                // The combined delegate is built from the snapshot rather than the live field, so
                // it is only correct if the field still holds previous when it is published. The
                // cast throws InvalidCastException if CombineHandlers returns another non-null
                // delegate type.
                var combined = (EventHandler<ConnectionArgs>)CombineHandlers(previous, value);
                // CompareExchange stores combined only if the field still equals previous, and it
                // returns whatever it found. Example: threads A and B both read null, and A swaps
                // null for its handler. B's call then finds A's delegate and returns it, so B
                // loops with previous set to A's delegate and combines both handlers on the second
                // round.
                current = Interlocked.CompareExchange(ref connectedHandler, combined, previous);
            }
            while (current != previous);
        }
        remove
        {
            // Removal uses the same read, rebuild, swap and retry steps as add, so a removal
            // racing an add neither drops the new handler nor restores the removed one.
            EventHandler<ConnectionArgs> current = connectedHandler;
            EventHandler<ConnectionArgs> previous;
            do
            {
                previous = current;
                // Whatever RemoveHandler returns for the snapshot, null included, is exactly what
                // gets stored.
                var remaining = (EventHandler<ConnectionArgs>)RemoveHandler(previous, value);
                // If the field changed after the snapshot, nothing is written, and the returned
                // value seeds the next attempt, so the removal is recomputed against the newer
                // list.
                current = Interlocked.CompareExchange(ref connectedHandler, remaining, previous);
            }
            while (current != previous);
        }
    }

    /// <summary>
    /// Same accessor pair as Connected, backed by creatorGoalHandler. When copying this block, the
    /// field read first and the field passed by ref must match, or the returned value never equals
    /// the snapshot and the loop may not end.
    /// </summary>
    public event EventHandler<CreatorGoalEventArgs> CreatorGoalReceived
    {
        add
        {
            EventHandler<CreatorGoalEventArgs> current = creatorGoalHandler;
            EventHandler<CreatorGoalEventArgs> previous;
            do
            {
                previous = current;
                var combined = (EventHandler<CreatorGoalEventArgs>)CombineHandlers(previous, value);
                // Each accessor swaps only its own field, so the accessors of the other events
                // never cause a retry here.
                current = Interlocked.CompareExchange(ref creatorGoalHandler, combined, previous);
            }
            while (current != previous);
        }
        remove
        {
            EventHandler<CreatorGoalEventArgs> current = creatorGoalHandler;
            EventHandler<CreatorGoalEventArgs> previous;
            do
            {
                previous = current;
                var remaining = (EventHandler<CreatorGoalEventArgs>)RemoveHandler(previous, value);
                current = Interlocked.CompareExchange(ref creatorGoalHandler, remaining, previous);
            }
            while (current != previous);
        }
    }

    /// <summary>
    /// Chat subscribers are kept in chatHandler and updated by the same lock-free loop.
    /// </summary>
    public event EventHandler<ChatEventArgs> ChatReceived
    {
        add
        {
            EventHandler<ChatEventArgs> current = chatHandler;
            EventHandler<ChatEventArgs> previous;
            do
            {
                previous = current;
                var combined = (EventHandler<ChatEventArgs>)CombineHandlers(previous, value);
                // No lock is taken, so adding a handler never blocks; under contention the thread
                // simply repeats the combine with the latest value.
                current = Interlocked.CompareExchange(ref chatHandler, combined, previous);
            }
            while (current != previous);
        }
        remove
        {
            EventHandler<ChatEventArgs> current = chatHandler;
            EventHandler<ChatEventArgs> previous;
            do
            {
                previous = current;
                var remaining = (EventHandler<ChatEventArgs>)RemoveHandler(previous, value);
                // The loop ends once the value found equals the snapshot the removal was computed
                // from.
                current = Interlocked.CompareExchange(ref chatHandler, remaining, previous);
            }
            while (current != previous);
        }
    }

    /// <summary>
    /// Broadcast subscribers are held in broadcastHandler with the same retry-on-change accessors.
    /// </summary>
    public event EventHandler<BroadcastEventArgs> BroadcastReceived
    {
        add
        {
            EventHandler<BroadcastEventArgs> current = broadcastHandler;
            EventHandler<BroadcastEventArgs> previous;
            do
            {
                previous = current;
                var combined = (EventHandler<BroadcastEventArgs>)CombineHandlers(previous, value);
                // Only a concurrent add or remove on BroadcastReceived can make this swap fail and
                // repeat.
                current = Interlocked.CompareExchange(ref broadcastHandler, combined, previous);
            }
            while (current != previous);
        }
        remove
        {
            EventHandler<BroadcastEventArgs> current = broadcastHandler;
            EventHandler<BroadcastEventArgs> previous;
            do
            {
                previous = current;
                var remaining = (EventHandler<BroadcastEventArgs>)RemoveHandler(previous, value);
                current = Interlocked.CompareExchange(ref broadcastHandler, remaining, previous);
            }
            while (current != previous);
        }
    }

    /// <summary>
    /// Started, Stopped and Paused all carry StateArgs but use separate fields, so subscribing to
    /// one leaves the others untouched.
    /// </summary>
    public event EventHandler<StateArgs> Started
    {
        add
        {
            EventHandler<StateArgs> current = startedHandler;
            EventHandler<StateArgs> previous;
            do
            {
                previous = current;
                var combined = (EventHandler<StateArgs>)CombineHandlers(previous, value);
                current = Interlocked.CompareExchange(ref startedHandler, combined, previous);
            }
            while (current != previous);
        }
        remove
        {
            EventHandler<StateArgs> current = startedHandler;
            EventHandler<StateArgs> previous;
            do
            {
                previous = current;
                var remaining = (EventHandler<StateArgs>)RemoveHandler(previous, value);
                // The swap replaces startedHandler only if no other thread changed it since the
                // snapshot.
                current = Interlocked.CompareExchange(ref startedHandler, remaining, previous);
            }
            while (current != previous);
        }
    }

    /// <summary>
    /// Stop subscribers are kept in stoppedHandler, independent of startedHandler.
    /// </summary>
    public event EventHandler<StateArgs> Stopped
    {
        add
        {
            EventHandler<StateArgs> current = stoppedHandler;
            EventHandler<StateArgs> previous;
            do
            {
                previous = current;
                var combined = (EventHandler<StateArgs>)CombineHandlers(previous, value);
                // A handler added here is published only after the swap succeeds.
                current = Interlocked.CompareExchange(ref stoppedHandler, combined, previous);
            }
            while (current != previous);
        }
        remove
        {
            EventHandler<StateArgs> current = stoppedHandler;
            EventHandler<StateArgs> previous;
            do
            {
                previous = current;
                var remaining = (EventHandler<StateArgs>)RemoveHandler(previous, value);
                current = Interlocked.CompareExchange(ref stoppedHandler, remaining, previous);
            }
            while (current != previous);
        }
    }

    /// <summary>
    /// Pause subscribers are held in pausedHandler, updated by the same compare-and-swap loop.
    /// </summary>
    public event EventHandler<StateArgs> Paused
    {
        add
        {
            EventHandler<StateArgs> current = pausedHandler;
            EventHandler<StateArgs> previous;
            do
            {
                previous = current;
                var combined = (EventHandler<StateArgs>)CombineHandlers(previous, value);
                current = Interlocked.CompareExchange(ref pausedHandler, combined, previous);
            }
            while (current != previous);
        }
        remove
        {
            EventHandler<StateArgs> current = pausedHandler;
            EventHandler<StateArgs> previous;
            do
            {
                previous = current;
                var remaining = (EventHandler<StateArgs>)RemoveHandler(previous, value);
                // A failed swap hands back the newer list, and the removal is repeated against it.
                current = Interlocked.CompareExchange(ref pausedHandler, remaining, previous);
            }
            while (current != previous);
        }
    }

    /// <summary>
    /// Resumed and Reset both carry SessionArgs but are stored separately, in resumedHandler and
    /// resetHandler.
    /// </summary>
    public event EventHandler<SessionArgs> Resumed
    {
        add
        {
            EventHandler<SessionArgs> current = resumedHandler;
            EventHandler<SessionArgs> previous;
            do
            {
                previous = current;
                var combined = (EventHandler<SessionArgs>)CombineHandlers(previous, value);
                // The combine is recomputed each round, so a handler added concurrently by another
                // thread is kept in the result.
                current = Interlocked.CompareExchange(ref resumedHandler, combined, previous);
            }
            while (current != previous);
        }
        remove
        {
            EventHandler<SessionArgs> current = resumedHandler;
            EventHandler<SessionArgs> previous;
            do
            {
                previous = current;
                var remaining = (EventHandler<SessionArgs>)RemoveHandler(previous, value);
                current = Interlocked.CompareExchange(ref resumedHandler, remaining, previous);
            }
            while (current != previous);
        }
    }

    /// <summary>
    /// Reset subscribers are kept in resetHandler with the same accessor pattern.
    /// </summary>
    public event EventHandler<SessionArgs> Reset
    {
        add
        {
            EventHandler<SessionArgs> current = resetHandler;
            EventHandler<SessionArgs> previous;
            do
            {
                previous = current;
                var combined = (EventHandler<SessionArgs>)CombineHandlers(previous, value);
                current = Interlocked.CompareExchange(ref resetHandler, combined, previous);
            }
            while (current != previous);
        }
        remove
        {
            EventHandler<SessionArgs> current = resetHandler;
            EventHandler<SessionArgs> previous;
            do
            {
                previous = current;
                var remaining = (EventHandler<SessionArgs>)RemoveHandler(previous, value);
                // The loop exits only when this thread's own swap succeeded.
                current = Interlocked.CompareExchange(ref resetHandler, remaining, previous);
            }
            while (current != previous);
        }
    }

    /// <summary>
    /// Progress subscribers receive CampaignGoalProgressArgs and are held in
    /// charityProgressHandler, whose name differs from the event's.
    /// </summary>
    public event EventHandler<CampaignGoalProgressArgs> CharityCampaignProgressed
    {
        add
        {
            EventHandler<CampaignGoalProgressArgs> current = charityProgressHandler;
            EventHandler<CampaignGoalProgressArgs> previous;
            do
            {
                previous = current;
                var combined = (EventHandler<CampaignGoalProgressArgs>)CombineHandlers(previous, value);
                // The combined list replaces charityProgressHandler only if the field still holds
                // previous.
                current = Interlocked.CompareExchange(ref charityProgressHandler, combined, previous);
            }
            while (current != previous);
        }
        remove
        {
            EventHandler<CampaignGoalProgressArgs> current = charityProgressHandler;
            EventHandler<CampaignGoalProgressArgs> previous;
            do
            {
                previous = current;
                var remaining = (EventHandler<CampaignGoalProgressArgs>)RemoveHandler(previous, value);
                // On conflict, the returned delegate becomes previous and the removal runs again.
                current = Interlocked.CompareExchange(ref charityProgressHandler, remaining, previous);
            }
            while (current != previous);
        }
    }
}
