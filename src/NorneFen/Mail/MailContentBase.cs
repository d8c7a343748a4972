/*
 * Abstract base for one mail attachment that also acts as an observable data container. Subclasses
 * supply a type tag, a text value, the observable receivable and hasMessage flags, and the receive
 * and send actions. Each data call is forwarded with this object to the DataManager singleton and
 * is skipped while no such manager exists.
 */
using UnityEngine;

namespace NorneFen.Mail {
public abstract class MailContentBase : IDataContainer
{
	public abstract string contentType { get; }
	public abstract string contentValue { get; set; }

	[DataObservable]
	public abstract bool receivable { get; }
	[DataObservable]
	public abstract bool hasMessage { get; }

	//-------------------------------------------------------------------------
	public DataManager.DataClass dataClass {
		get {
			// The lookup is cached only once it returns non-null, so it is retried on each access
			// until a DataManager exists, and null is returned until then.
			if (mDataClass == null && ManagerBase<DataManager>.instance) {
				mDataClass = ManagerBase<DataManager>.instance.GetDataClass(this);
			}
			return mDataClass;
		}
	}
	public string[] dataNames { get { return dataClass.dataNames; } }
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
	/// <summary>
	/// Sends the manager a start and end value together with a delay and a duration for this data
	/// name.
	/// </summary>
	public void UpdateData(string dataName, double fromValue, double toValue, float delay, float duration) {
		if (ManagerBase<DataManager>.instance) {
			ManagerBase<DataManager>.instance.UpdateData(this, dataName, fromValue, toValue, delay, duration);
		}
	}
	public void RegisterObserver(string dataName, IDataObserver dataObserver) {
		if (ManagerBase<DataManager>.instance) {
			ManagerBase<DataManager>.instance.RegisterObserver(this, dataName, dataObserver);
		}
	}
	public void UnregisterObserver(string dataName, IDataObserver dataObserver) {
		if (ManagerBase<DataManager>.instance) {
			ManagerBase<DataManager>.instance.UnregisterObserver(this, dataName, dataObserver);
		}
	}

	//-------------------------------------------------------------------------
	public abstract bool ReceiveContent();
	public abstract void SendContent();

	//-------------------------------------------------------------------------
	public EventDelegates1<MailData>	onReceived = new EventDelegates1<MailData>();
	/// <summary>
	/// Set by the owner of the mail, then handed to onReceived listeners when content is received.
	/// </summary>
	public MailData						mailData = null;

	//-------------------------------------------------------------------------
	protected MailContentBase() {}

	//-------------------------------------------------------------------------
	private DataManager.DataClass mDataClass = null;
}
}
