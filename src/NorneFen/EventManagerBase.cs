using System;
using System.Collections.Generic;

namespace NorneFen
{
	/// <summary>
	/// Event hub for events of type T: handlers registered for an event are called with the event
	/// and the argument it was thrown with.
	/// </summary>
	public class EventManagerBase<T> : ManagerBase<EventManagerBase<T>>
	{
		private Dictionary<T, EventDelegates2<T, object>>	mHandlers = new Dictionary<T, EventDelegates2<T, object>>();

		public void RegisterHandler(T eventType, Action<T, object> handler)
		{
			EventDelegates2<T, object> handlers;
			if(!mHandlers.TryGetValue(eventType, out handlers))
			{
				handlers = new EventDelegates2<T, object>();
				mHandlers.Add(eventType, handlers);
			}
			handlers.Add(handler);
		}

		public void UnregisterHandler(T eventType, Action<T, object> handler)
		{
			EventDelegates2<T, object> handlers;
			if(mHandlers.TryGetValue(eventType, out handlers)) handlers.Remove(handler);
		}

		public void ThrowEvent(T eventType, object arg = null)
		{
			EventDelegates2<T, object> handlers;
			if(mHandlers.TryGetValue(eventType, out handlers)) handlers.Invoke(eventType, arg);
		}
	}
}
