/*
 * Calls each handler with one argument, over a copy of the list.
 */
using System;

namespace NorneFen
{
	public class EventDelegates1<T> : EventDelegatesBase<Action<T>>
	{
		public void Invoke(T arg)
		{
			foreach(Action<T> handler in GetCopy()) handler(arg);
		}
	}
}
