/*
 * Calls each handler with the same two arguments, over a copy of the list.
 */
using System;

namespace NorneFen
{
	public class EventDelegates2<T1, T2> : EventDelegatesBase<Action<T1, T2>>
	{
		public void Invoke(T1 arg1, T2 arg2)
		{
			foreach(Action<T1, T2> handler in GetCopy()) handler(arg1, arg2);
		}
	}
}
