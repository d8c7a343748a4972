/*
 * Calls each handler with the same three arguments, in order, over a copy of the list.
 */
using System;

namespace NorneFen
{
	public class EventDelegates3<T1, T2, T3> : EventDelegatesBase<Action<T1, T2, T3>>
	{
		public void Invoke(T1 arg1, T2 arg2, T3 arg3)
		{
			foreach(Action<T1, T2, T3> handler in GetCopy()) handler(arg1, arg2, arg3);
		}
	}
}
