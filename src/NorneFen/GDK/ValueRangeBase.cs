/*
 * Holds a minimum and a maximum float per enum member in two parallel arrays, with the enum tables
 * supplied by subclasses as in the containers. It implements IDataContainer itself and hands each
 * notification and observer registration to the DataManager singleton, doing nothing while that
 * singleton is absent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NorneFen.GDK
{
	[ExecuteInEditMode()]
	public abstract class ValueRangeBase : IDataContainer
	{
		[HideInInspector]
		public float[] minValues = new float[0];
		public float[] maxValues = new float[0];

		DataManager.DataClass mDataClass = null;
		public DataManager.DataClass dataClass
		{
			get
			{
				// The data class is fetched from the DataManager once and cached; it stays null,
				// and is retried, while no manager exists.
				if(mDataClass == null && ManagerBase<DataManager>.instance) 
					mDataClass = ManagerBase<DataManager>.instance.GetDataClass(this);

				return mDataClass;
			}
		}

		/// <summary>
		/// This dereferences dataClass, so it throws NullReferenceException when no DataManager is
		/// present.
		/// </summary>
		public string[] dataNames { get { return dataClass.dataNames; } }

		public abstract bool typeIntialized { get; }

		public abstract Array enumValues { get; }
		public abstract string[] enumNames { get; }

		public abstract Dictionary<string, int> enumNameIndexes { get; }

		public void UpdateData() { if(ManagerBase<DataManager>.instance) ManagerBase<DataManager>.instance.UpdateData(this); }

		public void UpdateData(string dataName) { if(ManagerBase<DataManager>.instance) ManagerBase<DataManager>.instance.UpdateData(this, dataName); }

		public void UpdateData(string dataName, object dataValue) { if(ManagerBase<DataManager>.instance) ManagerBase<DataManager>.instance.UpdateData(this, dataName, dataValue); }

		public void UpdateData(string dataName, double fromValue, double toValue, float delay, float duration) { if(ManagerBase<DataManager>.instance) ManagerBase<DataManager>.instance.UpdateData(this, dataName, fromValue, toValue, delay, duration); }

		public void RegisterObserver(string dataName, IDataObserver dataObserver) { if(ManagerBase<DataManager>.instance) ManagerBase<DataManager>.instance.RegisterObserver(this, dataName, dataObserver); }

		public void UnregisterObserver(string dataName, IDataObserver dataObserver) { if(ManagerBase<DataManager>.instance) ManagerBase<DataManager>.instance.UnregisterObserver(this, dataName, dataObserver); }

		protected virtual void _Init()
		{}

		public void Init()
		{
			// Both arrays are replaced with fresh zeroed ones, discarding earlier bounds, before
			// the subclass hook runs.
			minValues = new float[enumValues.Length];
			maxValues = new float[enumValues.Length];

			_Init();
		}

		public abstract void InitType();

		public void CheckInit()
		{
			if(!typeIntialized) InitType();
			// An empty minValues array counts as not yet initialized; arrays of another size are
			// resized to the enum.
			if(minValues.Length == 0) Init();
			else if(minValues.Length != enumValues.Length) Array.Resize(ref minValues, enumValues.Length);
			// maxValues is resized on its own and keeps its leading entries: growing the enum from
			// 2 to 3 members turns [5, 6] into [5, 6, 0].
			if(maxValues.Length != enumValues.Length) Array.Resize(ref maxValues, enumValues.Length);
		}
	}
}
