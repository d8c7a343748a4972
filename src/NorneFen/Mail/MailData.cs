/*
 * Holds one mail's fields (guid, sent time, status, sender, receiver, content) and marks the
 * observable ones for the data system. Every update and observer call is passed to the DataManager
 * singleton with this mail as the container, and does nothing while no DataManager instance
 * exists.
 */
using System;
using NorneFen;
using NorneFen.SNS;

namespace NorneFen.Mail
{
	public class MailData : IDataContainer
	{
		private DataManager.DataClass	mDataClass;

		public string					guid;				// GUID

		[DataObservable]
		public DateTime					sentTime;			// SENT TIME

		[DataObservable]
		public MailStatus				status;				// STATUS

		[DataObservable]
		public SNSUser					sender;				// SENDER

		[DataObservable]
		public SNSUser					receiver;			// RECEIVER

		[DataObservable]
		public MailContentBase			content
		{
			get 
			{ 
				return mContent; 
			}
			set 
			{ 
				mContent = value;
				// Links the content back to its owning mail. Null content is stored without a
				// link.
				if(mContent != null) mContent.mailData = this;
			}
		}

		public string					rawString;			// FOR FUTURE EXTENSION

		private MailContentBase			mContent;

		public DataManager.DataClass	dataClass
		{
			get
			{
				// Looked up once and cached. It stays null while no DataManager instance exists,
				// so a later read tries again.
				if(mDataClass == null && ManagerBase<DataManager>.instance)
				{
					mDataClass = ManagerBase<DataManager>.instance.GetDataClass(this);
				}
				
				return mDataClass;
			}
		}

		public string[]	dataNames
		{
			// Needs dataClass to be resolved. Without a DataManager instance, dataClass is null at
			// this point.
			get { return dataClass.dataNames; }
		}

		
		public void UpdateData()
		{
			if(ManagerBase<DataManager>.instance)
				ManagerBase<DataManager>.instance.UpdateData(this);
		}
		
		public void UpdateData(string dataName)
		{
			if(ManagerBase<DataManager>.instance)
				ManagerBase<DataManager>.instance.UpdateData(this, dataName);
		}
		
		public void UpdateData(string dataName, object dataValue)
		{
			if(ManagerBase<DataManager>.instance)
				ManagerBase<DataManager>.instance.UpdateData(this, dataName, dataValue);
		}
		
		/// <summary>
		/// Hands the from/to range, delay and duration to DataManager together with this mail.
		/// </summary>
		public void UpdateData(string dataName, double fromValue, double toValue, float delay, float duration)
		{
			if(ManagerBase<DataManager>.instance)
				ManagerBase<DataManager>.instance.UpdateData(this, dataName, fromValue, toValue, delay, duration);
		}

		public void RegisterObserver(string dataName, IDataObserver dataObserver)
		{
			if(ManagerBase<DataManager>.instance)
				ManagerBase<DataManager>.instance.RegisterObserver(this, dataName, dataObserver);
		}

		public void UnregisterObserver(string dataName, IDataObserver dataObserver)
		{
			if(ManagerBase<DataManager>.instance)
				ManagerBase<DataManager>.instance.UnregisterObserver(this, dataName, dataObserver);
		}
	}
}
