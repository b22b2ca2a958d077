/*
 * Provides the subscription side of several WebSocketClient events, each backed by its own private
 * delegate field in the class. Every add and remove accessor runs the same lock-free loop. It
 * snapshots the field, builds a new handler list from that snapshot with CombineHandlers or
 * RemoveHandler, and stores it with Interlocked.CompareExchange only if the field has not changed
 * in the meantime. Each event has a separate field, so a subscription change on one event never
 * makes another event's loop retry. Subscribers may add or remove from any thread without a lock,
 * and no accessor needs another to be called first.
 */
using System;
using System.Threading;
using TwitchLib.PubSub.Models.Responses;

public partial class WebSocketClient
{
	/// <summary>
	/// Subscribers for this event are held in hypeTrainUpdatedHandler. These accessors only change
	/// that field by swapping in a whole new value built by CombineHandlers or RemoveHandler.
	/// </summary>
	public event EventHandler<ProgressArgs> HypeTrainUpdated
	{
		// Each pass does one combine and one exchange. A pass repeats only when another thread
		// changed the field between the snapshot and the exchange.
		add
		{
			EventHandler<ProgressArgs> previous = null;
			// A plain read is enough here. If the value is stale, the exchange below fails and
			// returns the real value, and the loop retries from that. A stale read costs one extra
			// pass, not a lost handler.
			EventHandler<ProgressArgs> current = hypeTrainUpdatedHandler;
			while (true)
			{
				previous = current;
				// The new list is built from the snapshot, not the live field, so it matches
				// exactly the value the exchange tests against. A list built from an outdated
				// snapshot is thrown away on the retry.
				EventHandler<ProgressArgs> combined = (EventHandler<ProgressArgs>)CombineHandlers(previous, value);
				// Stores combined only if the field still holds the snapshot. Either way, it returns
				// what the field held.
				current = Interlocked.CompareExchange(ref hypeTrainUpdatedHandler, combined, previous);
				// A match means no other thread got in first, so the store took effect. Otherwise
				// current already holds the newer list, and the next pass rebuilds from it
				// without rereading the field. Example: threads A and B both snapshot list L. A
				// stores L+a, so B's exchange returns L+a instead of L. B then retries and stores
				// L+a+b, so handler a is kept.
				if (current == previous)
				{
					// This is the only way out of the loop. There is no retry limit, so under
					// steady contention it keeps going until a pass wins.
					break;
				}
			}
		}
		// Mirrors add, with RemoveHandler in place of CombineHandlers, so removals and additions
		// race under the same rule.
		remove
		{
			EventHandler<ProgressArgs> previous = null;
			EventHandler<ProgressArgs> current = hypeTrainUpdatedHandler;
			while (true)
			{
				previous = current;
				// Computed from the snapshot for the same reason as combined in add.
				EventHandler<ProgressArgs> remaining = (EventHandler<ProgressArgs>)RemoveHandler(previous, value);
				// Example: the field holds L+a, and thread X removes a while thread Y adds c. If Y
				// stores L+a+c first, X's exchange returns L+a+c instead of L+a. X then retries
				// and stores L+c, so c survives the removal of a.
				current = Interlocked.CompareExchange(ref hypeTrainUpdatedHandler, remaining, previous);
				if (current == previous)
				{
					break;
				}
			}
		}
	}

	/// <summary>
	/// Same add/remove retry pattern as HypeTrainUpdated, on loadedHandler.
	/// </summary>
	public event EventHandler<LoadedArgs> Loaded
	{
		add
		{
			EventHandler<LoadedArgs> previous = null;
			EventHandler<LoadedArgs> current = loadedHandler;
			while (true)
			{
				previous = current;
				// The cast gives combined the field's exact type, which the generic
				// Interlocked.CompareExchange needs for both the new value and the comparand.
				EventHandler<LoadedArgs> combined = (EventHandler<LoadedArgs>)CombineHandlers(previous, value);
				current = Interlocked.CompareExchange(ref loadedHandler, combined, previous);
				if (current == previous)
				{
					break;
				}
			}
		}
		remove
		{
			EventHandler<LoadedArgs> previous = null;
			EventHandler<LoadedArgs> current = loadedHandler;
			while (true)
			{
				previous = current;
				EventHandler<LoadedArgs> remaining = (EventHandler<LoadedArgs>)RemoveHandler(previous, value);
				current = Interlocked.CompareExchange(ref loadedHandler, remaining, previous);
				if (current == previous)
				{
					break;
				}
			}
		}
	}

	/// <summary>
	/// Same retry pattern, on goalUpdatedHandler.
	/// </summary>
	public event EventHandler<GoalUpdatedArgs> CommunityGoalUpdated
	{
		add
		{
			EventHandler<GoalUpdatedArgs> previous = null;
			EventHandler<GoalUpdatedArgs> current = goalUpdatedHandler;
			while (true)
			{
				previous = current;
				EventHandler<GoalUpdatedArgs> combined = (EventHandler<GoalUpdatedArgs>)CombineHandlers(previous, value);
				current = Interlocked.CompareExchange(ref goalUpdatedHandler, combined, previous);
				if (current == previous)
				{
					break;
				}
			}
		}
		remove
		{
			EventHandler<GoalUpdatedArgs> previous = null;
			EventHandler<GoalUpdatedArgs> current = goalUpdatedHandler;
			while (true)
			{
				previous = current;
				EventHandler<GoalUpdatedArgs> remaining = (EventHandler<GoalUpdatedArgs>)RemoveHandler(previous, value);
				current = Interlocked.CompareExchange(ref goalUpdatedHandler, remaining, previous);
				if (current == previous)
				{
					break;
				}
			}
		}
	}

	/// <summary>
	/// Same retry pattern, on goalDeletedHandler.
	/// </summary>
	public event EventHandler<GoalDeletedArgs> CommunityGoalDeleted
	{
		add
		{
			EventHandler<GoalDeletedArgs> previous = null;
			EventHandler<GoalDeletedArgs> current = goalDeletedHandler;
			while (true)
			{
				previous = current;
				EventHandler<GoalDeletedArgs> combined = (EventHandler<GoalDeletedArgs>)CombineHandlers(previous, value);
				current = Interlocked.CompareExchange(ref goalDeletedHandler, combined, previous);
				if (current == previous)
				{
					break;
				}
			}
		}
		remove
		{
			EventHandler<GoalDeletedArgs> previous = null;
			EventHandler<GoalDeletedArgs> current = goalDeletedHandler;
			while (true)
			{
				previous = current;
				EventHandler<GoalDeletedArgs> remaining = (EventHandler<GoalDeletedArgs>)RemoveHandler(previous, value);
				current = Interlocked.CompareExchange(ref goalDeletedHandler, remaining, previous);
				if (current == previous)
				{
					break;
				}
			}
		}
	}

	/// <summary>
	/// Same retry pattern, on goalCreatedHandler.
	/// </summary>
	public event EventHandler<GoalCreatedArgs> CommunityGoalCreated
	{
		add
		{
			EventHandler<GoalCreatedArgs> previous = null;
			EventHandler<GoalCreatedArgs> current = goalCreatedHandler;
			while (true)
			{
				previous = current;
				EventHandler<GoalCreatedArgs> combined = (EventHandler<GoalCreatedArgs>)CombineHandlers(previous, value);
				current = Interlocked.CompareExchange(ref goalCreatedHandler, combined, previous);
				if (current == previous)
				{
					break;
				}
			}
		}
		remove
		{
			EventHandler<GoalCreatedArgs> previous = null;
			EventHandler<GoalCreatedArgs> current = goalCreatedHandler;
			while (true)
			{
				previous = current;
				EventHandler<GoalCreatedArgs> remaining = (EventHandler<GoalCreatedArgs>)RemoveHandler(previous, value);
				current = Interlocked.CompareExchange(ref goalCreatedHandler, remaining, previous);
				if (current == previous)
				{
					break;
				}
			}
		}
	}

	/// <summary>
	/// PollReceived applies the same add/remove retry pattern to pollHandler.
	/// </summary>
	public event EventHandler<PollEventArgs> PollReceived
	{
		add
		{
			EventHandler<PollEventArgs> previous = null;
			EventHandler<PollEventArgs> current = pollHandler;
			while (true)
			{
				previous = current;
				EventHandler<PollEventArgs> combined = (EventHandler<PollEventArgs>)CombineHandlers(previous, value);
				current = Interlocked.CompareExchange(ref pollHandler, combined, previous);
				if (current == previous)
				{
					break;
				}
			}
		}
		remove
		{
			EventHandler<PollEventArgs> previous = null;
			EventHandler<PollEventArgs> current = pollHandler;
			while (true)
			{
				previous = current;
				EventHandler<PollEventArgs> remaining = (EventHandler<PollEventArgs>)RemoveHandler(previous, value);
				current = Interlocked.CompareExchange(ref pollHandler, remaining, previous);
				if (current == previous)
				{
					break;
				}
			}
		}
	}

	/// <summary>
	/// Same retry pattern, on goalContributionHandler.
	/// </summary>
	public event EventHandler<GoalContributionArgs> CommunityGoalContribution
	{
		add
		{
			EventHandler<GoalContributionArgs> previous = null;
			EventHandler<GoalContributionArgs> current = goalContributionHandler;
			while (true)
			{
				previous = current;
				EventHandler<GoalContributionArgs> combined = (EventHandler<GoalContributionArgs>)CombineHandlers(previous, value);
				current = Interlocked.CompareExchange(ref goalContributionHandler, combined, previous);
				if (current == previous)
				{
					break;
				}
			}
		}
		remove
		{
			EventHandler<GoalContributionArgs> previous = null;
			EventHandler<GoalContributionArgs> current = goalContributionHandler;
			while (true)
			{
				previous = current;
				EventHandler<GoalContributionArgs> remaining = (EventHandler<GoalContributionArgs>)RemoveHandler(previous, value);
				current = Interlocked.CompareExchange(ref goalContributionHandler, remaining, previous);
				if (current == previous)
				{
					break;
				}
			}
		}
	}

	/// <summary>
	/// Same retry pattern, on raidCancelledHandler.
	/// </summary>
	public event EventHandler<RaidEventArgs> RaidCancelled
	{
		add
		{
			EventHandler<RaidEventArgs> previous = null;
			EventHandler<RaidEventArgs> current = raidCancelledHandler;
			while (true)
			{
				previous = current;
				EventHandler<RaidEventArgs> combined = (EventHandler<RaidEventArgs>)CombineHandlers(previous, value);
				current = Interlocked.CompareExchange(ref raidCancelledHandler, combined, previous);
				if (current == previous)
				{
					break;
				}
			}
		}
		remove
		{
			EventHandler<RaidEventArgs> previous = null;
			EventHandler<RaidEventArgs> current = raidCancelledHandler;
			while (true)
			{
				previous = current;
				EventHandler<RaidEventArgs> remaining = (EventHandler<RaidEventArgs>)RemoveHandler(previous, value);
				current = Interlocked.CompareExchange(ref raidCancelledHandler, remaining, previous);
				if (current == previous)
				{
					break;
				}
			}
		}
	}

	/// <summary>
	/// Failed3 applies the same add/remove retry pattern to failedHandler.
	/// </summary>
	public event EventHandler<FailedEventArgs> Failed3
	{
		add
		{
			EventHandler<FailedEventArgs> previous = null;
			EventHandler<FailedEventArgs> current = failedHandler;
			while (true)
			{
				previous = current;
				EventHandler<FailedEventArgs> combined = (EventHandler<FailedEventArgs>)CombineHandlers(previous, value);
				current = Interlocked.CompareExchange(ref failedHandler, combined, previous);
				if (current == previous)
				{
					break;
				}
			}
		}
		remove
		{
			EventHandler<FailedEventArgs> previous = null;
			EventHandler<FailedEventArgs> current = failedHandler;
			while (true)
			{
				previous = current;
				EventHandler<FailedEventArgs> remaining = (EventHandler<FailedEventArgs>)RemoveHandler(previous, value);
				current = Interlocked.CompareExchange(ref failedHandler, remaining, previous);
				if (current == previous)
				{
					break;
				}
			}
		}
	}

	/// <summary>
	/// Same retry pattern, on commerceHandler.
	/// </summary>
	public event EventHandler<CommerceEventArgs> CommerceReceived
	{
		add
		{
			EventHandler<CommerceEventArgs> previous = null;
			EventHandler<CommerceEventArgs> current = commerceHandler;
			while (true)
			{
				previous = current;
				EventHandler<CommerceEventArgs> combined = (EventHandler<CommerceEventArgs>)CombineHandlers(previous, value);
				current = Interlocked.CompareExchange(ref commerceHandler, combined, previous);
				if (current == previous)
				{
					break;
				}
			}
		}
		remove
		{
			EventHandler<CommerceEventArgs> previous = null;
			EventHandler<CommerceEventArgs> current = commerceHandler;
			while (true)
			{
				previous = current;
				EventHandler<CommerceEventArgs> remaining = (EventHandler<CommerceEventArgs>)RemoveHandler(previous, value);
				current = Interlocked.CompareExchange(ref commerceHandler, remaining, previous);
				if (current == previous)
				{
					break;
				}
			}
		}
	}
}
