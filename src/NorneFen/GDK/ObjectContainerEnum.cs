/*
 * Binds the enum-driven container to enum T while storing slots of type E. Its lookup tables are
 * static, so all containers with the same E and T share them. InitType rebuilds those tables from
 * Enum.GetValues and Enum.GetNames.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NorneFen.GDK
{
	public class ObjectContainerEnum<E, T> : ObjectContainerEnumBase<E>
		where T : struct, IComparable, IConvertible, IFormattable
	{
		private static Array mEnumValues = null;
		private static string[] mEnumNames = null;

		private static Dictionary<T, int> mEnumValueIndexes = new Dictionary<T, int>();
		private static Dictionary<string, int> mEnumNameIndexes = new Dictionary<string, int>();

		protected static HashSet<Type> mAffectorTypes = new HashSet<Type>();

		public override bool typeIntialized { get { return mEnumValues != null && mEnumNames != null; } }

		public override Array enumValues { get { return mEnumValues; } }
		public override string[] enumNames { get { return mEnumNames; } }

		public override Dictionary<string, int> enumNameIndexes { get { return mEnumNameIndexes; } }

		public Dictionary<T, int> enumValueIndexes { get { return mEnumValueIndexes; } }

		public override void InitType()
		{
			if(!typeof(T).IsEnum)
				Logger.LogException(new Exception("ValueContainerBase.Init() exception : '" + typeof(T).ToString() + "' is not Enum !!!"));

			mEnumValues = Enum.GetValues(typeof(T));
			mEnumNames = Enum.GetNames(typeof(T));
			mEnumValueIndexes.Clear();
			mEnumNameIndexes.Clear();

			// This records the runtime type of the container that runs InitType. CheckInit calls
			// InitType only while the static arrays are unset, so normally only the first
			// container of this closed type to initialize adds itself.
			mAffectorTypes.Add(GetType());

			// Value i and name i refer to the same member because GetValues and GetNames list
			// members in the same order.
			for(int i = 0; i < mEnumValues.Length; ++i)
			{
				mEnumValueIndexes.Add((T)mEnumValues.GetValue(i), i);
				mEnumNameIndexes.Add(mEnumNames[i], i);
			}
		}
	}
}
