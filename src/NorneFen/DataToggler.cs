/*
 * Toggle component that observes one named value in a DataContainer and shows or hides itself by
 * comparing that value to targetValue with the chosen operator. It registers on initialize during
 * play and unregisters from DataManager on destroy. A null value restores the default visibility.
 */
using UnityEngine;
using System;
using System.Collections;

namespace NorneFen
{
	//--------------------------------------------------
	public class DataToggler : Toggler, IDataObserver
	{
		public enum Comparer
		{
			Equal,
			NotEqual,
			Less,
			LessOrEqual,
			More,
			MoreOrEqual,
			
			/// <summary>
			/// Max matches no case in the switch, so choosing it leaves the toggle off.
			/// </summary>
			Max,
		}
		public DataContainer dataContainer;
		
		[HideInInspector]
		public string dataName;
		public Comparer comparer;
		public string targetValue;
		
		//--------------------------------------------------
		protected override void OnInitialize ()
		{
			base.OnInitialize ();
			
			if (Application.isPlaying == false) return;
			
			if (dataContainer != null)
			{
				dataContainer.RegisterObserver(dataName, this);
			}
		}
		
		//--------------------------------------------------
		protected virtual void OnDestroy()
		{
			if (Application.isPlaying == false) return;
			
			if (ManagerBase<DataManager>.instance != null)
			{
				ManagerBase<DataManager>.instance.UnregisterObserver(this);
			}
		}
		
		//--------------------------------------------------
		public void OnUpdateData (IDataContainer container, string dataName, System.Object dataValue, Type dataType)
		{
			if (Application.isPlaying == false) return;
			if (debug == true) Logger.Log("DataToggler.OnUpdateData (" + name + ") : '" + dataName + "' - '" + ((dataValue == null) ? "null" : dataValue.ToString()) + "'");
			
			if (dataValue == null)
			{
				Toggle(defaultShow);
				return;
			}
			
			// Enum values are compared by name: both sides become strings, so targetValue must
			// spell the member name.
			if (dataType.IsSubclassOf(typeof(Enum)) == true)
			{
				dataValue = dataValue.ToString();
				dataType = dataValue.GetType();
			}
			
			var compare = dataValue as IComparable;
			
			// The targetValue text is converted to the data's type. For example, int 5 with target
			// "3" and More gives CompareTo > 0, so the toggle turns on.
			var target = Convert.ChangeType(targetValue, dataType) as IComparable; // convert to dataValue type
			
			var result = compare.CompareTo(target);
			var toggle = false;
			switch (comparer)
			{
			case Comparer.Equal : 		toggle = (result == 0); 	break;
			case Comparer.NotEqual : 	toggle = (result != 0);		break;
			case Comparer.Less : 		toggle = (result < 0);		break;
			case Comparer.LessOrEqual : toggle = (result <= 0);		break;
			case Comparer.More : 		toggle = (result > 0);		break;
			case Comparer.MoreOrEqual : toggle = (result >= 0);		break;
			}
			
			Toggle(toggle);
		}
		
	}
}
