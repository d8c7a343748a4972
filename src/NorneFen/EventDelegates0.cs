/*
 * Calls each handler with no arguments, over a copy of the list.
 */
using System;

namespace NorneFen
{
	public class EventDelegates0 : EventDelegatesBase<Action>
	{
		public void Invoke()
		{
			foreach(Action handler in GetCopy()) handler();
		}
	}
}
