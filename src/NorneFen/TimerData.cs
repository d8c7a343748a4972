/*
 * Moves a double from startValue to endValue over the span from startTime to endTime, and
 * publishes its progress through DataManager. Start fixes the span and calls Setup, which resets
 * elapsed, remaining and value. Each later UpdateTime, run per frame by TimerManager for
 * registered timers, reads the clock, recomputes those fields and decides whether to Notify.
 * Notify raises onNotify and then pushes the fields that the notify flags select. Changing a range
 * property also restarts progress through Setup.
 */
using UnityEngine;
using System;

namespace NorneFen {
	public class TimerData : IDataContainer {

		DataManager.DataClass mDataClass;
		/// <summary>
		/// Fetched from DataManager on first read and cached once found. While no DataManager
		/// instance exists it stays null and is fetched again on each later read.
		/// </summary>
		public DataManager.DataClass dataClass {
			get {
				if (mDataClass == null && ManagerBase<DataManager>.instance) {
					mDataClass = ManagerBase<DataManager>.instance.GetDataClass(this);
				}
				return mDataClass;
			}
		}
		public string[] dataNames { get { return dataClass.dataNames; } }
		/// <summary>
		/// Every UpdateData overload forwards to DataManager and does nothing when no instance
		/// exists.
		/// </summary>
		public void UpdateData() {
			if (ManagerBase<DataManager>.instance) {
				ManagerBase<DataManager>.instance.UpdateData(this);
			}
		}
		public void UpdateData(string dataName) {
			if (ManagerBase<DataManager>.instance) {
				ManagerBase<DataManager>.instance.UpdateData(this, dataName);
			}
		}
		public void UpdateData(string dataName, object dataValue) {
			if (ManagerBase<DataManager>.instance) {
				ManagerBase<DataManager>.instance.UpdateData(this, dataName, dataValue);
			}
		}
		public void UpdateData(string dataName, double fromValue, double toValue, float delay, float duration) {
			if (ManagerBase<DataManager>.instance) {
				ManagerBase<DataManager>.instance.UpdateData(this, dataName, fromValue, toValue, delay, duration);
			}
		}

		DateTime mStartTime = Clock.Now;
		public DateTime startTime {
			get { return mStartTime; }
			set {
				// An unchanged value returns early. A change resets progress through Setup, which
				// recomputes the current value only while the timer is active.
				if (mStartTime == value) { return; }
				mStartTime = value;
				Setup(isActive);
			}
		}

		double mStartValue;
		public double startValue {
			set {
				if (mStartValue == value) { return; }
				mStartValue = value;
				Setup(isActive);
			}
			get { return mStartValue; }
		}

		DateTime mEndTime = DateTime.MaxValue;
		public DateTime endTime {
			get { return mEndTime; }
			set {
				if (mEndTime == value) { return; }
				mEndTime = value;
				Setup(isActive);
			}
		}

		double mEndValue;
		public double endValue {
			set {
				if (mEndValue == value) { return; }
				mEndValue = value;
				Setup(isActive);
			}
			get { return mEndValue; }
		}

		public bool isActive;
		public bool useUtc;
		public bool notifyRemainTime;
		public bool notifyElapsedTime;
		public bool notifyValue;

		/// <summary>
		/// A negative gap disables that rule and zero notifies on every UpdateTime. A positive gap
		/// notifies when elapsed milliseconds or value cross into another multiple of it.
		/// </summary>
		public double notifyValueGap = -1;
		public double notifyMSecGap = -1;

		public TimeSpan remainTime {
			get {
				return mEndTime - (useUtc ? Clock.UtcNow : Clock.Now);
			}
		}

		DateTime mLastTime = Clock.Now;
		public DateTime lastTime { get { return mLastTime; } }

		DateTime mNow = Clock.Now;
		public DateTime now { get { return mNow; } }

		double mLastValue;
		public double lastValue { get { return mLastValue; } }

		double mValue;
		[DataObservable]
		public double value { get { return mValue; } }

		double mTotalMilliseconds;
		[DataObservable]
		public double totalMilliseconds { get { return mTotalMilliseconds; } }

		double mElapsedMilliseconds;
		[DataObservable]
		public double elapsedMilliseconds { get { return mElapsedMilliseconds; } }

		double mRemainMilliseconds;
		[DataObservable]
		public double remainMilliseconds { get { return mRemainMilliseconds; } }

		/// <summary>
		/// Set by a Start that activates the timer and cleared by the next UpdateTime that runs, so
		/// it is true during that Start's Notify.
		/// </summary>
		bool mJustStarted;
		public bool justStarted { get { return mJustStarted; } }

		public EventDelegates1<TimerData> onNotify = new EventDelegates1<TimerData>();

		public void Start(TimeSpan duration, double startValue, double endValue) {
			Start(useUtc ? Clock.UtcNow : Clock.Now, duration, startValue, endValue);
		}

		public void Start(DateTime startTime, TimeSpan duration, double startValue, double endValue) {
			mStartValue = startValue;
			mEndValue = endValue;
			Start(startTime, duration);
		}
		
		public void Start(TimeSpan duration) {
			Start(useUtc ? Clock.UtcNow : Clock.Now, duration);
		}
		
		/// <summary>
		/// Setup runs before isActive is set, so for a valid range it only recomputes if the timer was
		/// already active. A start in the future or a zero or negative duration notifies once and leaves
		/// the timer inactive.
		/// </summary>
		public void Start(DateTime startTime, TimeSpan duration) {
			DateTime now = useUtc ? Clock.UtcNow : Clock.Now;
			mStartTime = startTime;
			mEndTime = mStartTime.Add(duration);
			Setup(now >= mStartTime && mEndTime > mStartTime);
			if (now < mStartTime || mEndTime <= mStartTime) {
				isActive = false;
				Notify();
				return;
			}
			isActive = true;
			mJustStarted = true;
			Notify();
		}
		
		public void Stop() {
			isActive = false;
		}
		
		public void UpdateTime() {
			if (!isActive) { return; }
			mJustStarted = false;
			mLastTime = mNow;
			mNow = useUtc ? Clock.UtcNow : Clock.Now;
			double prevElapsedMilliseconds = mElapsedMilliseconds;
			mElapsedMilliseconds = (mNow - startTime).TotalMilliseconds;
			mRemainMilliseconds = mTotalMilliseconds - mElapsedMilliseconds;
			bool complete = false;
			// With a total of 4000 ms, 1000 ms elapsed, start 0 and end 10, rate is 0.25 and value
			// 2.5. Rate is clamped at 1, which completes the timer.
			double rate = mElapsedMilliseconds / mTotalMilliseconds;
			if (rate >= 1) {
				rate = 1;
				complete = true;
			}
			mLastValue = mValue;
			mValue = mStartValue + (mEndValue - mStartValue) * rate;
			
			if (complete) {
				isActive = false;
				Notify();
			} else if(notifyMSecGap == 0 || notifyValueGap == 0){
				Notify();
			} else if (notifyMSecGap > 0) {
				// With a 1000 ms gap, going from 1950 to 2010 ms turns bucket 1 into bucket 2 and
				// notifies.
				if ((int)(prevElapsedMilliseconds / notifyMSecGap) != (int)(mElapsedMilliseconds / notifyMSecGap)) {
					Notify();
				}
			} else if (notifyValueGap > 0) {
				// The int cast truncates toward zero, so with a gap of 1 both -0.5 and 0.5 fall in
				// bucket 0.
				if ((int)(mLastValue / notifyValueGap) != (int)(mValue / notifyValueGap)) {
					Notify();
				}
			}
		}
		
		protected void Setup(bool calcNow) {
			mNow = mStartTime;
			mLastTime = mNow;
			mTotalMilliseconds = (endTime - startTime).TotalMilliseconds;
			mElapsedMilliseconds = 0;
			mRemainMilliseconds = mTotalMilliseconds;
			// totalMilliseconds is published on every Setup, regardless of the notify flags.
			UpdateData("totalMilliseconds", totalMilliseconds);
			mValue = mStartValue;
			mLastValue = mValue;
			if (calcNow) {
				UpdateTime();
			}
		}
		
		protected void Notify() {
			// Handlers run before the selected data fields are pushed to DataManager.
			if (onNotify != null) {
				onNotify.Invoke(this);
			}
			if (notifyRemainTime) {
				UpdateData("remainMilliseconds", remainMilliseconds);
			}
			if (notifyElapsedTime) {
				UpdateData("elapsedMilliseconds", elapsedMilliseconds);
			}
			if (notifyValue) {
				UpdateData("value", value);
			}
		}
	}
}
