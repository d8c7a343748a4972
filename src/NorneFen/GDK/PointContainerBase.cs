/*
 * Pairs each current point in values with a maximum in maxValues, both indexed by the members of
 * T. Maxima are allocated together with values in _Init, so a recompute zeroes both before
 * affectors are summed in. ApplyValues adds an affector's maxima alongside its current points.
 */
using System;
using UnityEngine;

namespace NorneFen.GDK
{
	public abstract class PointContainerBase<T> : ValueContainerEnum<T>, IPointContainer
		where T : struct, IComparable, IConvertible, IFormattable
	{
		[HideInInspector]
		public float[] maxValues = new float[0];

		public float[] points { get { return values; } }
		public float[] maxPoints { get { return maxValues; } }

		protected override void _Init()
		{
			base._Init();

			// maxValues has the same length as values, and Init calls this, so each full recompute
			// resets every maximum to zero.
			maxValues = new float[values.Length];
		}

		protected override void ApplyValues(ValueContainerBase affector)
		{
			if(affector is PointContainerBase<T>)
			{
				PointContainerBase<T> pointContainerBase = affector as PointContainerBase<T>;

				// Maxima are summed before the base call, so they are added even when
				// base.ApplyValues rejects an affector whose runtime type differs; the affector's
				// maxValues must be at least as long as this one's.
				for(int i = 0; i < maxValues.Length; ++i)
					maxValues[i] += pointContainerBase.maxPoints[i];
			}

			base.ApplyValues(affector);
		}

		public void SetMaxValue(T valueType, float value)
		{
			SetMaxValue(valueType, value, null);
		}

		public void SetMaxValue(T valueType, float value, string updateData)
		{
			CheckInit();
			// CheckInit may only resize values and leave maxValues at its old length, so maxValues
			// is brought to the same length here.
			if(maxValues.Length != values.Length) Array.Resize(ref maxValues, values.Length);

			maxValues[enumValueIndexes[valueType]] = value;

			if(!string.IsNullOrEmpty(updateData)) UpdateData(updateData, value);
		}
	}
}
