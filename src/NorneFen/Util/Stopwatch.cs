/*
 * Measures elapsed milliseconds with Clock.UtcNow, starting from construction. An endTime of
 * DateTime.MinValue means still running, so ElapsedMilliseconds reads the live clock until Stop
 * fixes the end.
 */
using System;

namespace NorneFen.Util
{
///////////////////////////////////////////////////////////////////////
//
//  Class Stopwatch
//
///////////////////////////////////////////////////////////////////////

	public class Stopwatch
	{
		[NonSerialized] public DateTime startTime = Clock.UtcNow;
		[NonSerialized] public DateTime endTime = DateTime.MinValue;

		public int ElapsedMilliseconds
		{
			get
			{
				// With Stop called 1.5 s after the start, this returns 1500; the cast drops
				// fractional milliseconds.
				if (endTime == DateTime.MinValue)
					return (int)(Clock.UtcNow - startTime).TotalMilliseconds;
				return (int)(endTime - startTime).TotalMilliseconds;
			}
		}

		public void Start ()
		{
			startTime = Clock.UtcNow;
			endTime = DateTime.MinValue;
		}

		/// <summary>
		/// Does the same as Start: restarts timing from now and clears the stop time.
		/// </summary>
		public void Reset ()
		{
			startTime = Clock.UtcNow;
			endTime = DateTime.MinValue;
		}

		public void Stop ()
		{
			endTime = Clock.UtcNow;
		}
	}
}
