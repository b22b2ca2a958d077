/*
 * Keeps subscriber lists for nine client events, each in its own private delegate field. Each add
 * or remove accessor reads the field, builds a new list with CombineHandlers or RemoveHandler, and
 * tries to publish it with Interlocked.CompareExchange. If another thread changed the field in the
 * meantime, the attempt is retried from the newer value rather than overwriting it. No lock is
 * taken, so subscribers can attach and detach from several threads at once.
 */
using System;
using System.Threading;

public partial class WebSocketClient
{
    #region Events
    /// <summary>
    /// Subscribers receive CampaignGoalUpdatedArgs, and the list is stored in
    /// charityDonationHandler, whatever the event's name suggests.
    /// </summary>
    public event EventHandler<CampaignGoalUpdatedArgs> CharityDonationReceived
    {
        add
        {
            // The field is read only once here. Later passes reuse the value CompareExchange hands
            // back, so each retry starts from what the field held at the failed write.
            var current = charityDonationHandler;
            EventHandler<CampaignGoalUpdatedArgs> previous;
            do
            {
                // Example: threads A and B both snapshot list L. A publishes L plus a. B's
                // CompareExchange then finds L plus a instead of L, returns it, and B rebuilds
                // from L plus a with b added, so neither subscriber is lost.
                previous = current;
                // The cast gives combined the field's exact delegate type, which the generic
                // CompareExchange overload needs to match the ref argument.
                var combined = (EventHandler<CampaignGoalUpdatedArgs>)CombineHandlers(previous, value);
                // CompareExchange writes the new list only if charityDonationHandler still holds the
                // snapshot, and it returns whatever the field held. If another thread changed the
                // field in between, this list was built from stale state. It is then dropped, and
                // the loop retries from the returned value.
                current = Interlocked.CompareExchange(ref charityDonationHandler, combined, previous);
            } while (current != previous);
        }
        remove
        {
            // Removal starts from its own snapshot, not the one used by any concurrent add.
            var current = charityDonationHandler;
            EventHandler<CampaignGoalUpdatedArgs> previous;
            do
            {
                previous = current;
                // This mirrors add: the reduced list is published only if charityDonationHandler is unchanged
                // since the snapshot. Otherwise the removal is redone against the newer list.
                var reduced = (EventHandler<CampaignGoalUpdatedArgs>)RemoveHandler(previous, value);
                // The loop ends only once the value returned equals the snapshot, meaning the
                // reduced list was the one written.
                current = Interlocked.CompareExchange(ref charityDonationHandler, reduced, previous);
            } while (current != previous);
        }
    }

    /// <summary>
    /// ShoutoutReceived follows the same pattern as CharityDonationReceived, storing its list in
    /// shoutoutHandler.
    /// </summary>
    public event EventHandler<ShoutoutEvent> ShoutoutReceived
    {
        add
        {
            // A null snapshot is a normal starting point meaning no subscribers yet, and
            // CompareExchange with a null comparand succeeds while the field is still null.
            var current = shoutoutHandler;
            EventHandler<ShoutoutEvent> previous;
            do
            {
                previous = current;
                var combined = (EventHandler<ShoutoutEvent>)CombineHandlers(previous, value);
                // The retry test compares this returned value with the snapshot taken at the top
                // of the pass.
                current = Interlocked.CompareExchange(ref shoutoutHandler, combined, previous);
            } while (current != previous);
        }
        remove
        {
            var current = shoutoutHandler;
            EventHandler<ShoutoutEvent> previous;
            do
            {
                // Each pass recomputes the reduced list from the latest snapshot, because a list
                // built from an older one could drop a handler added in between.
                previous = current;
                var reduced = (EventHandler<ShoutoutEvent>)RemoveHandler(previous, value);
                current = Interlocked.CompareExchange(ref shoutoutHandler, reduced, previous);
            } while (current != previous);
        }
    }

    /// <summary>
    /// Same lock-free add/remove loop, over savedHandler.
    /// </summary>
    public event EventHandler<SavedArgs> Saved
    {
        add
        {
            // The same snapshot-and-retry steps apply here with SavedArgs subscribers.
            var current = savedHandler;
            EventHandler<SavedArgs> previous;
            do
            {
                previous = current;
                var combined = (EventHandler<SavedArgs>)CombineHandlers(previous, value);
                current = Interlocked.CompareExchange(ref savedHandler, combined, previous);
            } while (current != previous);
        }
        remove
        {
            var current = savedHandler;
            EventHandler<SavedArgs> previous;
            do
            {
                previous = current;
                var reduced = (EventHandler<SavedArgs>)RemoveHandler(previous, value);
                current = Interlocked.CompareExchange(ref savedHandler, reduced, previous);
            } while (current != previous);
        }
    }

    /// <summary>
    /// Closed2 keeps its subscribers in closedHandler3, so any code that reads or resets this
    /// event's list has to use that field.
    /// </summary>
    public event EventHandler<ClosedArgs> Closed2
    {
        add
        {
            var current = closedHandler3;
            EventHandler<ClosedArgs> previous;
            do
            {
                previous = current;
                var combined = (EventHandler<ClosedArgs>)CombineHandlers(previous, value);
                // Only closedHandler3 is written here; no other handler field is touched by this
                // accessor.
                current = Interlocked.CompareExchange(ref closedHandler3, combined, previous);
            } while (current != previous);
        }
        remove
        {
            var current = closedHandler3;
            EventHandler<ClosedArgs> previous;
            do
            {
                previous = current;
                var reduced = (EventHandler<ClosedArgs>)RemoveHandler(previous, value);
                // The retry on failure is the same as in every other remove accessor in this
                // class.
                current = Interlocked.CompareExchange(ref closedHandler3, reduced, previous);
            } while (current != previous);
        }
    }

    /// <summary>
    /// Same lock-free add/remove loop, over alertReceivedHandler.
    /// </summary>
    public event EventHandler<AlertEventArgs> AlertReceived
    {
        add
        {
            var current = alertReceivedHandler;
            EventHandler<AlertEventArgs> previous;
            do
            {
                previous = current;
                var combined = (EventHandler<AlertEventArgs>)CombineHandlers(previous, value);
                // The write succeeds only if alertReceivedHandler still holds previous; otherwise
                // current becomes the newer list and the loop runs again.
                current = Interlocked.CompareExchange(ref alertReceivedHandler, combined, previous);
            } while (current != previous);
        }
        remove
        {
            var current = alertReceivedHandler;
            EventHandler<AlertEventArgs> previous;
            do
            {
                previous = current;
                var reduced = (EventHandler<AlertEventArgs>)RemoveHandler(previous, value);
                current = Interlocked.CompareExchange(ref alertReceivedHandler, reduced, previous);
            } while (current != previous);
        }
    }

    /// <summary>
    /// Same lock-free add/remove loop, over claimReceivedHandler.
    /// </summary>
    public event EventHandler<ClaimEventArgs> ClaimReceived
    {
        add
        {
            var current = claimReceivedHandler;
            EventHandler<ClaimEventArgs> previous;
            do
            {
                previous = current;
                var combined = (EventHandler<ClaimEventArgs>)CombineHandlers(previous, value);
                // This is the same conditional publish, applied to claimReceivedHandler.
                current = Interlocked.CompareExchange(ref claimReceivedHandler, combined, previous);
            } while (current != previous);
        }
        remove
        {
            var current = claimReceivedHandler;
            EventHandler<ClaimEventArgs> previous;
            do
            {
                previous = current;
                var reduced = (EventHandler<ClaimEventArgs>)RemoveHandler(previous, value);
                current = Interlocked.CompareExchange(ref claimReceivedHandler, reduced, previous);
            } while (current != previous);
        }
    }

    /// <summary>
    /// Cleared carries ClearedArgs, and its list is stored in clearedHandler using the same
    /// lock-free loop.
    /// </summary>
    public event EventHandler<ClearedArgs> Cleared
    {
        add
        {
            var current = clearedHandler;
            EventHandler<ClearedArgs> previous;
            do
            {
                previous = current;
                var combined = (EventHandler<ClearedArgs>)CombineHandlers(previous, value);
                // If the write fails because another thread updated clearedHandler first, the
                // combined list from this pass is discarded.
                current = Interlocked.CompareExchange(ref clearedHandler, combined, previous);
            } while (current != previous);
        }
        remove
        {
            var current = clearedHandler;
            EventHandler<ClearedArgs> previous;
            do
            {
                previous = current;
                var reduced = (EventHandler<ClearedArgs>)RemoveHandler(previous, value);
                // The removal is likewise redone until it is applied to the current value of
                // clearedHandler.
                current = Interlocked.CompareExchange(ref clearedHandler, reduced, previous);
            } while (current != previous);
        }
    }

    /// <summary>
    /// Same lock-free add/remove loop, over cheerReceivedHandler.
    /// </summary>
    public event EventHandler<CheerEventArgs> CheerReceived
    {
        add
        {
            var current = cheerReceivedHandler;
            EventHandler<CheerEventArgs> previous;
            do
            {
                previous = current;
                var combined = (EventHandler<CheerEventArgs>)CombineHandlers(previous, value);
                // The write goes to cheerReceivedHandler, the field named in the summary, with the
                // same retry on contention.
                current = Interlocked.CompareExchange(ref cheerReceivedHandler, combined, previous);
            } while (current != previous);
        }
        remove
        {
            var current = cheerReceivedHandler;
            EventHandler<CheerEventArgs> previous;
            do
            {
                previous = current;
                var reduced = (EventHandler<CheerEventArgs>)RemoveHandler(previous, value);
                current = Interlocked.CompareExchange(ref cheerReceivedHandler, reduced, previous);
            } while (current != previous);
        }
    }

    /// <summary>
    /// Same lock-free add/remove loop, over extensionReceivedHandler.
    /// </summary>
    public event EventHandler<ExtensionEventArgs> ExtensionReceived
    {
        add
        {
            var current = extensionReceivedHandler;
            EventHandler<ExtensionEventArgs> previous;
            do
            {
                previous = current;
                var combined = (EventHandler<ExtensionEventArgs>)CombineHandlers(previous, value);
                // The last event follows the same steps, publishing to extensionReceivedHandler
                // only if the field is unchanged since the snapshot.
                current = Interlocked.CompareExchange(ref extensionReceivedHandler, combined, previous);
            } while (current != previous);
        }
        remove
        {
            var current = extensionReceivedHandler;
            EventHandler<ExtensionEventArgs> previous;
            do
            {
                previous = current;
                // The reduced list is rebuilt from previous on every pass, so a removal never
                // publishes a list computed from a value another thread has already replaced.
                var reduced = (EventHandler<ExtensionEventArgs>)RemoveHandler(previous, value);
                current = Interlocked.CompareExchange(ref extensionReceivedHandler, reduced, previous);
            } while (current != previous);
        }
    }
    #endregion
}
