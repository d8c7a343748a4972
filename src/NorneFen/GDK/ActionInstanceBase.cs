/*
 * Holds one run of an ActionBase: the action, its source and target actors, an argument, and the
 * flags its execute and stop coroutines set and poll. Data calls go to DataManager.instance and
 * are skipped when no manager exists.
 */
using UnityEngine;

namespace NorneFen.GDK
{
	public class ActionInstanceBase : IDataContainer
	{
		/// <summary>
		/// Backing field of the dataClass property.
		/// </summary>
		DataManager.DataClass mDataClass = null;

		public ActionBase action;
		public ActorBase source;
		public ActorBase target;
		public object arg;

		/// <summary>
		/// Stop sets requestStop and stopping together; executing clears only when ProcessExecute
		/// finishes, and the stop coroutine waits for that before running ProcessStop.
		/// </summary>
		public bool requestStop;
		public bool executing;
		public bool stopping;

		#region IDataContainer implementation

		public DataManager.DataClass dataClass
		{
			get
			{
				// Looked up once and cached; while no DataManager exists it stays null and the
				// lookup is retried on the next read.
				if (mDataClass == null && DataManager.instance != null)
					mDataClass = DataManager.instance.GetDataClass(this);
				return mDataClass;
			}
		}
		
		public string[] dataNames
		{
			get{return dataClass.dataNames;}
		}
		
		public void UpdateData()
		{
			if (DataManager.instance != null)
				DataManager.instance.UpdateData(this);
		}
		
		public void UpdateData(string dataName)
		{
			if (DataManager.instance != null)
				DataManager.instance.UpdateData(this, dataName);
		}
		
		public void UpdateData(string dataName, object dataValue)
		{
			if (DataManager.instance != null)
				DataManager.instance.UpdateData(this, dataName, dataValue);
		}

		public void UpdateData(string dataName, double fromValue, double toValue, float delay, float duration)
		{
			if (DataManager.instance != null)
				DataManager.instance.UpdateData(this, dataName, fromValue, toValue, delay, duration);
		}
		
		public void RegisterObserver(string dataName, IDataObserver dataObserver)
		{
			if (DataManager.instance != null)
				DataManager.instance.RegisterObserver(this, dataName, dataObserver);
		}
		
		public void UnregisterObserver(string dataName, IDataObserver dataObserver)
		{
			if (DataManager.instance != null)
				DataManager.instance.UnregisterObserver(this, dataName, dataObserver);
		}
		#endregion
		
		/// <summary>
		/// True while either the execute or the stop coroutine is still running.
		/// </summary>
		public bool playing
		{
			get{return executing || stopping;}
		}
	}
}
