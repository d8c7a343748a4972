using System;
using System.Collections.Generic;

namespace NorneFen
{
	/// <summary>
	/// A list of handlers called in the order they were added. A handler is held once; Invoke runs
	/// over a copy, so handlers may add or remove handlers while being called.
	/// </summary>
	public class EventDelegatesBase<D> where D : class
	{
		protected List<D>	mDelegates = new List<D>();

		public void Add(D handler)
		{
			if(handler == null || mDelegates.Contains(handler)) return;
			mDelegates.Add(handler);
		}

		public void Remove(D handler)
		{
			mDelegates.Remove(handler);
		}

		public void Clear()
		{
			mDelegates.Clear();
		}

		public void CopyFrom(EventDelegatesBase<D> other)
		{
			if(other == null) return;
			foreach(D handler in other.mDelegates) Add(handler);
		}

		protected D[] GetCopy()
		{
			return mDelegates.ToArray();
		}
	}
}
