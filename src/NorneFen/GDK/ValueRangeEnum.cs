/*
 * Provides a value-range container whose entries are named by the members of enum T. InitType
 * reads T's values and names and builds lookups from each value and each name to its position. The
 * setters turn an enum member into that position and write the min and max entries held by the
 * base class. The tables are static, so all instances with the same T share them, and the setters
 * call CheckInit before any lookup. An optional non-empty key string on a setter also passes the
 * written number to UpdateData.
 */
using System;
using System.Collections.Generic;

namespace NorneFen.GDK
{
	public class ValueRangeEnum<T> : ValueRangeBase where T : struct, IComparable, IConvertible, IFormattable
	{
		/// <summary>
		/// Because this is a static field in a generic class, there is one copy per closed type T,
		/// not one per instance.
		/// </summary>
		static Array mEnumValues;
		static string[] mEnumNames;
		static Dictionary<T, int> mEnumValueIndexes = new Dictionary<T, int>();
		static Dictionary<string, int> mEnumNameIndexes = new Dictionary<string, int>();
	
		public override bool typeIntialized
		{
			get { return mEnumValues != null && mEnumNames != null; }
		}

		public override Array enumValues
		{
			get { return mEnumValues; }
		}

		public override string[] enumNames
		{
			get { return mEnumNames; }
		}

		public override Dictionary<string, int> enumNameIndexes
		{
			get { return mEnumNameIndexes; }
		}

		public Dictionary<T, int> enumValueIndexes
		{
			get { return mEnumValueIndexes; }
		}

		public override void InitType()
		{
			if(!typeof(T).IsEnum)
				Logger.LogException(new Exception("ValueContainerBase.Init() exception : '" + typeof(T).ToString() + "' is not Enum !!!"));

			mEnumValues = Enum.GetValues(typeof(T));
			mEnumNames = Enum.GetNames(typeof(T));
			
			// The dictionaries are cleared before refilling, so a repeated InitType call rebuilds
			// them instead of adding keys twice, which Dictionary.Add would reject.
			mEnumValueIndexes.Clear();
			mEnumNameIndexes.Clear();
			for(int i = 0; i < mEnumValues.Length; i++)
			{
				mEnumValueIndexes.Add((T)mEnumValues.GetValue(i), i);
				mEnumNameIndexes.Add(mEnumNames[i], i);
			}
		}

		public void SetMinValue(T valueType, float minValue)
		{
			SetMinValue(valueType, minValue, null);
		}

		public void SetMinValue(T valueType, float minValue, string updateDataMin)
		{
			CheckInit();
			// The indexer throws KeyNotFoundException if valueType is not among the values read by
			// InitType.
			int i = mEnumValueIndexes[valueType];
			minValues[i] = minValue;
			if(!string.IsNullOrEmpty(updateDataMin))
				UpdateData(updateDataMin, minValue);
		}

		public void SetMaxValue(T valueType, float maxValue)
		{
			SetMaxValue(valueType, maxValue, null);
		}

		public void SetMaxValue(T valueType, float maxValue, string updateDataMax)
		{
			CheckInit();
			int i = mEnumValueIndexes[valueType];
			maxValues[i] = maxValue;
			if(!string.IsNullOrEmpty(updateDataMax))
				UpdateData(updateDataMax, maxValue);
		}

		public void SetValue(T valueType, float minValue, float maxValue)
		{
			SetValue(valueType, minValue, maxValue, null, null);
		}

		public void SetValue(T valueType, float minValue, float maxValue, string updateDataMin, string updateDataMax)
		{
			CheckInit();
			int i = mEnumValueIndexes[valueType];
			minValues[i] = minValue;
			maxValues[i] = maxValue;
			if(!string.IsNullOrEmpty(updateDataMin))
				UpdateData(updateDataMin, minValue);
			if(!string.IsNullOrEmpty(updateDataMax))
				UpdateData(updateDataMax, maxValue);
		}
	}
}
