/*
 * Holds a count of one item template and reports changes to the DataManager so that bound views
 * can follow them. Setting itemCount to a new value stores it, sends the new value under
 * "itemCount", and then calls OnChangeItemCount for subclasses.
 */
using System;

namespace NorneFen
{
	/// <summary>
	/// The player's stock of one item kind: its template and an observable count.
	/// </summary>
	public class ItemInstance : IDataContainer
	{
		private ItemTemplate	mTemplate;
		private int				mItemCount;
		private DataManager.DataClass	mDataClass;

		public ItemInstance(ItemTemplate template)
		{
			mTemplate = template;
		}

		[DataObservable]
		public ItemTemplate template { get { return mTemplate; } }

		[DataObservable]
		public int itemCount
		{
			get { return mItemCount; }
			set
			{
				// Setting the same count sends nothing and skips OnChangeItemCount.
				if(mItemCount == value) return;
				mItemCount = value;
				UpdateData("itemCount", mItemCount);
				OnChangeItemCount();
			}
		}

		protected virtual void OnChangeItemCount()
		{
		}

		//--------------------------------------
		#region IDataContainer

		public DataManager.DataClass dataClass
		{
			get
			{
				// The data class is looked up lazily and cached once found; while no DataManager
				// exists it stays null and is asked for again on the next access.
				if(mDataClass == null && ManagerBase<DataManager>.instance != null)
					mDataClass = ManagerBase<DataManager>.instance.GetDataClass(this);
				return mDataClass;
			}
		}

		public string[] dataNames { get { return dataClass.dataNames; } }

		public void UpdateData()
		{
			// Each UpdateData overload does nothing when there is no DataManager.
			if(ManagerBase<DataManager>.instance != null) ManagerBase<DataManager>.instance.UpdateData(this);
		}

		public void UpdateData(string dataName)
		{
			if(ManagerBase<DataManager>.instance != null) ManagerBase<DataManager>.instance.UpdateData(this, dataName);
		}

		public void UpdateData(string dataName, object dataValue)
		{
			if(ManagerBase<DataManager>.instance != null) ManagerBase<DataManager>.instance.UpdateData(this, dataName, dataValue);
		}

		public void UpdateData(string dataName, double fromValue, double toValue, float delay, float duration)
		{
			if(ManagerBase<DataManager>.instance != null) ManagerBase<DataManager>.instance.UpdateData(this, dataName, fromValue, toValue, delay, duration);
		}

		#endregion
	}
}
