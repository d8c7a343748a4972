/*
 * Holds one notice's fields as observable data. Each update and observer call forwards to
 * DataManager and does nothing while no DataManager instance exists. isNew compares the notice
 * time with NoticeManager's base time.
 */
using UnityEngine;

using System;

namespace NorneFen.Notice
{
///////////////////////////////////////////////////////////////
//
//  Class NoticeData
//
///////////////////////////////////////////////////////////////

	public class NoticeData : IDataContainer
	{
		private DataManager.DataClass mDataClass;

		[DataObservable] public int noticeSeq;
		[DataObservable] public string noticeId;
		[DataObservable] public DateTime noticedTime;
		[DataObservable] public string subject;
		[DataObservable] public string content;

		public DataManager.DataClass dataClass
		{ 
			get { 
				// Caches the data class on first use. While DataManager is missing this returns
				// null, and dataNames then throws.
				if (mDataClass == null && DataManager.instance)
					mDataClass = DataManager.instance.GetDataClass (this); 
				return mDataClass; 
			} 
		}

		public string[] dataNames { get {  return dataClass.dataNames; } }

        public void UpdateData ()
        {
	        if (DataManager.instance) DataManager.instance.UpdateData (this);
		}
		
        public void UpdateData (string dataName)
        {
	        if (DataManager.instance) DataManager.instance.UpdateData (this, dataName);
		}

        public void UpdateData (string dataName, object dataValue)
        {
	        if (DataManager.instance) DataManager.instance.UpdateData (this, dataName, dataValue);
		}

		public void UpdateData (string dataName, double fromValue, double toValue, float delay, float duration)
        {
	        if (DataManager.instance) DataManager.instance.UpdateData (this, dataName, fromValue, toValue, delay, duration);
		}

        public void RegisterObserver (string dataName, IDataObserver dataObserver)
        {
	        if (DataManager.instance) DataManager.instance.RegisterObserver (this, dataName, dataObserver);
		}

        public void UnregisterObserver (string dataName, IDataObserver dataObserver)
        {
	        if (DataManager.instance) DataManager.instance.UnregisterObserver (this, dataName, dataObserver);
		}

		/// <summary>
		/// Needs NoticeManager.instance. newBaseTime stays DateTime.MinValue until LoadNewInfo
		/// runs, so before then any notice with a later time counts as new.
		/// </summary>
		[DataObservable] public bool isNew { get { return NoticeManager.instance.newBaseTime < noticedTime; } }
	};
}
