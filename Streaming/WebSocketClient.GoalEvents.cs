using System;
using System.Threading;
using TwitchLib.PubSub.Models.Responses;

public partial class WebSocketClient
{
	/// <summary>
	/// Every event in this file uses the same lock-free accessor pattern. Any thread can add or
	/// remove handlers without taking a lock, and one caller's change never overwrites another's.
	/// </summary>
	public event EventHandler<ProgressArgs> HypeTrainUpdated
	{
		add
		{
			EventHandler<ProgressArgs> eventHandler = null;
			// Snapshot of the backing field. The new list is built only from this copy, never from
			// the live field.
			EventHandler<ProgressArgs> eventHandler2 = hypeTrainUpdatedHandler;
			// There is no retry limit. The loop repeats only while other threads keep changing
			// this same field between the snapshot and the exchange.
			while (true)
			{
				eventHandler = eventHandler2;
				// This result reflects the snapshot only. If another thread has changed the field
				// since then, it is stale and must not be stored.
				EventHandler<ProgressArgs> value2 = (EventHandler<ProgressArgs>)CombineHandlers(eventHandler, value);
				// Stores value2 only if the field still holds the snapshot. Either way, it returns
				// what the field held.
				eventHandler2 = Interlocked.CompareExchange(ref hypeTrainUpdatedHandler, value2, eventHandler);
				// A match means no other thread got in first, so the store took effect. Otherwise
				// eventHandler2 already holds the newer list, and the next pass rebuilds from it
				// without rereading the field. Example: threads A and B both snapshot list L. A
				// stores L+a, so B's exchange returns L+a instead of L. B then retries and stores
				// L+a+b, so handler a is kept.
				if (eventHandler2 == eventHandler)
				{
					break;
				}
			}
		}
		// This is the same retry loop as add, with RemoveHandler in place of CombineHandlers. A
		// removal that races with an add is retried against the list that already includes that
		// add.
		remove
		{
			EventHandler<ProgressArgs> eventHandler = null;
			EventHandler<ProgressArgs> eventHandler2 = hypeTrainUpdatedHandler;
			while (true)
			{
				eventHandler = eventHandler2;
				EventHandler<ProgressArgs> value2 = (EventHandler<ProgressArgs>)RemoveHandler(eventHandler, value);
				eventHandler2 = Interlocked.CompareExchange(ref hypeTrainUpdatedHandler, value2, eventHandler);
				if (eventHandler2 == eventHandler)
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
			EventHandler<LoadedArgs> eventHandler = null;
			EventHandler<LoadedArgs> eventHandler2 = loadedHandler;
			while (true)
			{
				eventHandler = eventHandler2;
				EventHandler<LoadedArgs> value2 = (EventHandler<LoadedArgs>)CombineHandlers(eventHandler, value);
				eventHandler2 = Interlocked.CompareExchange(ref loadedHandler, value2, eventHandler);
				if (eventHandler2 == eventHandler)
				{
					break;
				}
			}
		}
		remove
		{
			EventHandler<LoadedArgs> eventHandler = null;
			EventHandler<LoadedArgs> eventHandler2 = loadedHandler;
			while (true)
			{
				eventHandler = eventHandler2;
				EventHandler<LoadedArgs> value2 = (EventHandler<LoadedArgs>)RemoveHandler(eventHandler, value);
				eventHandler2 = Interlocked.CompareExchange(ref loadedHandler, value2, eventHandler);
				if (eventHandler2 == eventHandler)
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
			EventHandler<GoalUpdatedArgs> eventHandler = null;
			EventHandler<GoalUpdatedArgs> eventHandler2 = goalUpdatedHandler;
			while (true)
			{
				eventHandler = eventHandler2;
				EventHandler<GoalUpdatedArgs> value2 = (EventHandler<GoalUpdatedArgs>)CombineHandlers(eventHandler, value);
				eventHandler2 = Interlocked.CompareExchange(ref goalUpdatedHandler, value2, eventHandler);
				if (eventHandler2 == eventHandler)
				{
					break;
				}
			}
		}
		remove
		{
			EventHandler<GoalUpdatedArgs> eventHandler = null;
			EventHandler<GoalUpdatedArgs> eventHandler2 = goalUpdatedHandler;
			while (true)
			{
				eventHandler = eventHandler2;
				EventHandler<GoalUpdatedArgs> value2 = (EventHandler<GoalUpdatedArgs>)RemoveHandler(eventHandler, value);
				eventHandler2 = Interlocked.CompareExchange(ref goalUpdatedHandler, value2, eventHandler);
				if (eventHandler2 == eventHandler)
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
			EventHandler<GoalDeletedArgs> eventHandler = null;
			EventHandler<GoalDeletedArgs> eventHandler2 = goalDeletedHandler;
			while (true)
			{
				eventHandler = eventHandler2;
				EventHandler<GoalDeletedArgs> value2 = (EventHandler<GoalDeletedArgs>)CombineHandlers(eventHandler, value);
				eventHandler2 = Interlocked.CompareExchange(ref goalDeletedHandler, value2, eventHandler);
				if (eventHandler2 == eventHandler)
				{
					break;
				}
			}
		}
		remove
		{
			EventHandler<GoalDeletedArgs> eventHandler = null;
			EventHandler<GoalDeletedArgs> eventHandler2 = goalDeletedHandler;
			while (true)
			{
				eventHandler = eventHandler2;
				EventHandler<GoalDeletedArgs> value2 = (EventHandler<GoalDeletedArgs>)RemoveHandler(eventHandler, value);
				eventHandler2 = Interlocked.CompareExchange(ref goalDeletedHandler, value2, eventHandler);
				if (eventHandler2 == eventHandler)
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
			EventHandler<GoalCreatedArgs> eventHandler = null;
			EventHandler<GoalCreatedArgs> eventHandler2 = goalCreatedHandler;
			while (true)
			{
				eventHandler = eventHandler2;
				EventHandler<GoalCreatedArgs> value2 = (EventHandler<GoalCreatedArgs>)CombineHandlers(eventHandler, value);
				eventHandler2 = Interlocked.CompareExchange(ref goalCreatedHandler, value2, eventHandler);
				if (eventHandler2 == eventHandler)
				{
					break;
				}
			}
		}
		remove
		{
			EventHandler<GoalCreatedArgs> eventHandler = null;
			EventHandler<GoalCreatedArgs> eventHandler2 = goalCreatedHandler;
			while (true)
			{
				eventHandler = eventHandler2;
				EventHandler<GoalCreatedArgs> value2 = (EventHandler<GoalCreatedArgs>)RemoveHandler(eventHandler, value);
				eventHandler2 = Interlocked.CompareExchange(ref goalCreatedHandler, value2, eventHandler);
				if (eventHandler2 == eventHandler)
				{
					break;
				}
			}
		}
	}

	/// <summary>
	/// Same retry pattern, on pollHandler.
	/// </summary>
	public event EventHandler<PollEventArgs> PollReceived
	{
		add
		{
			EventHandler<PollEventArgs> eventHandler = null;
			EventHandler<PollEventArgs> eventHandler2 = pollHandler;
			while (true)
			{
				eventHandler = eventHandler2;
				EventHandler<PollEventArgs> value2 = (EventHandler<PollEventArgs>)CombineHandlers(eventHandler, value);
				eventHandler2 = Interlocked.CompareExchange(ref pollHandler, value2, eventHandler);
				if (eventHandler2 == eventHandler)
				{
					break;
				}
			}
		}
		remove
		{
			EventHandler<PollEventArgs> eventHandler = null;
			EventHandler<PollEventArgs> eventHandler2 = pollHandler;
			while (true)
			{
				eventHandler = eventHandler2;
				EventHandler<PollEventArgs> value2 = (EventHandler<PollEventArgs>)RemoveHandler(eventHandler, value);
				eventHandler2 = Interlocked.CompareExchange(ref pollHandler, value2, eventHandler);
				if (eventHandler2 == eventHandler)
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
			EventHandler<GoalContributionArgs> eventHandler = null;
			EventHandler<GoalContributionArgs> eventHandler2 = goalContributionHandler;
			while (true)
			{
				eventHandler = eventHandler2;
				EventHandler<GoalContributionArgs> value2 = (EventHandler<GoalContributionArgs>)CombineHandlers(eventHandler, value);
				eventHandler2 = Interlocked.CompareExchange(ref goalContributionHandler, value2, eventHandler);
				if (eventHandler2 == eventHandler)
				{
					break;
				}
			}
		}
		remove
		{
			EventHandler<GoalContributionArgs> eventHandler = null;
			EventHandler<GoalContributionArgs> eventHandler2 = goalContributionHandler;
			while (true)
			{
				eventHandler = eventHandler2;
				EventHandler<GoalContributionArgs> value2 = (EventHandler<GoalContributionArgs>)RemoveHandler(eventHandler, value);
				eventHandler2 = Interlocked.CompareExchange(ref goalContributionHandler, value2, eventHandler);
				if (eventHandler2 == eventHandler)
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
			EventHandler<RaidEventArgs> eventHandler = null;
			EventHandler<RaidEventArgs> eventHandler2 = raidCancelledHandler;
			while (true)
			{
				eventHandler = eventHandler2;
				EventHandler<RaidEventArgs> value2 = (EventHandler<RaidEventArgs>)CombineHandlers(eventHandler, value);
				eventHandler2 = Interlocked.CompareExchange(ref raidCancelledHandler, value2, eventHandler);
				if (eventHandler2 == eventHandler)
				{
					break;
				}
			}
		}
		remove
		{
			EventHandler<RaidEventArgs> eventHandler = null;
			EventHandler<RaidEventArgs> eventHandler2 = raidCancelledHandler;
			while (true)
			{
				eventHandler = eventHandler2;
				EventHandler<RaidEventArgs> value2 = (EventHandler<RaidEventArgs>)RemoveHandler(eventHandler, value);
				eventHandler2 = Interlocked.CompareExchange(ref raidCancelledHandler, value2, eventHandler);
				if (eventHandler2 == eventHandler)
				{
					break;
				}
			}
		}
	}

	/// <summary>
	/// Same retry pattern, on failedHandler.
	/// </summary>
	public event EventHandler<FailedEventArgs> Failed3
	{
		add
		{
			EventHandler<FailedEventArgs> eventHandler = null;
			EventHandler<FailedEventArgs> eventHandler2 = failedHandler;
			while (true)
			{
				eventHandler = eventHandler2;
				EventHandler<FailedEventArgs> value2 = (EventHandler<FailedEventArgs>)CombineHandlers(eventHandler, value);
				eventHandler2 = Interlocked.CompareExchange(ref failedHandler, value2, eventHandler);
				if (eventHandler2 == eventHandler)
				{
					break;
				}
			}
		}
		remove
		{
			EventHandler<FailedEventArgs> eventHandler = null;
			EventHandler<FailedEventArgs> eventHandler2 = failedHandler;
			while (true)
			{
				eventHandler = eventHandler2;
				EventHandler<FailedEventArgs> value2 = (EventHandler<FailedEventArgs>)RemoveHandler(eventHandler, value);
				eventHandler2 = Interlocked.CompareExchange(ref failedHandler, value2, eventHandler);
				if (eventHandler2 == eventHandler)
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
			EventHandler<CommerceEventArgs> eventHandler = null;
			EventHandler<CommerceEventArgs> eventHandler2 = commerceHandler;
			while (true)
			{
				eventHandler = eventHandler2;
				EventHandler<CommerceEventArgs> value2 = (EventHandler<CommerceEventArgs>)CombineHandlers(eventHandler, value);
				eventHandler2 = Interlocked.CompareExchange(ref commerceHandler, value2, eventHandler);
				if (eventHandler2 == eventHandler)
				{
					break;
				}
			}
		}
		remove
		{
			EventHandler<CommerceEventArgs> eventHandler = null;
			EventHandler<CommerceEventArgs> eventHandler2 = commerceHandler;
			while (true)
			{
				eventHandler = eventHandler2;
				EventHandler<CommerceEventArgs> value2 = (EventHandler<CommerceEventArgs>)RemoveHandler(eventHandler, value);
				eventHandler2 = Interlocked.CompareExchange(ref commerceHandler, value2, eventHandler);
				if (eventHandler2 == eventHandler)
				{
					break;
				}
			}
		}
	}
}
