/*
 * MonoBehaviour base that routes each data operation on itself to the DataManager singleton,
 * passing itself as the container. Each call is skipped silently when no DataManager instance
 * exists. The data class is looked up lazily and cached after the first lookup that returns a
 * value.
 */
using System;
using UnityEngine;

using NorneFen;

namespace NorneFen
{
	public class DataContainer : MonoBehaviour, IDataContainer
	{
		#region Public Data Members

		DataManager.DataClass mDataClass = null;

		#endregion
				
		#region MonoBehaviour Functions

		#endregion
		
		#region Public Functions

		#region Implementation of IDataContainer

		public virtual DataManager.DataClass dataClass
		{
			get
			{
				// The lookup is retried on every access while the result is still null, so a
				// container read before the DataManager exists can pick up its class later.
				if(mDataClass == null)
				{
					if(ManagerBase<DataManager>.instance != null)
						mDataClass = ManagerBase<DataManager>.instance.GetDataClass(this);
				}
				return mDataClass; 
			}
		}

		public virtual string[] dataNames
		{
			get
			{
				// This needs a resolved data class; while dataClass is still null, reading it here
				// fails.
				return dataClass.dataNames;
			}
		}

		public virtual void UpdateData()
		{
			if(ManagerBase<DataManager>.instance != null)
				ManagerBase<DataManager>.instance.UpdateData(this);
		}

		public virtual void UpdateData(string dataName)
		{
			if(ManagerBase<DataManager>.instance != null)
				ManagerBase<DataManager>.instance.UpdateData(this, dataName);
		}

		public virtual void UpdateData(string dataName, object dataValue)
		{
			if(ManagerBase<DataManager>.instance != null)
				ManagerBase<DataManager>.instance.UpdateData(this, dataName, dataValue);
		}

		public virtual void UpdateData(string dataName, double fromValue, double toValue, float delay, float duration)
		{
			// Forwards a change of the named value from fromValue to toValue, along with the delay
			// and duration, to DataManager.
			if(ManagerBase<DataManager>.instance != null)
				ManagerBase<DataManager>.instance.UpdateData(this, dataName, fromValue, toValue, delay, duration);
		}

		public virtual void RegisterObserver(string dataName, IDataObserver dataObserver)
		{
			try
			{
				if(ManagerBase<DataManager>.instance != null)
					ManagerBase<DataManager>.instance.RegisterObserver(this, dataName, dataObserver);
			}
			catch(Exception e)
			{
				// An exception from registration is logged rather than rethrown. The log includes
				// the hierarchy path of this object and, when the observer is a MonoBehaviour, of
				// the observer as well, so the failing pair can be found.
				MonoBehaviour mb = dataObserver as MonoBehaviour;
				Logger.LogException(e);
				Logger.LogError("DataContainer.RegisterObserver() error : exception ("+NGUITools.GetHierarchy(this.gameObject)+") / ("+(mb != null ? NGUITools.GetHierarchy(mb.gameObject) : string.Empty)+") !!!");
			}
		}

		public virtual void UnregisterObserver(string dataName, IDataObserver dataObserver)
		{
			if(ManagerBase<DataManager>.instance != null)
				ManagerBase<DataManager>.instance.UnregisterObserver(this, dataName, dataObserver);
		}

		#endregion

		#endregion
	}
}
