/*
 * Attribute that marks a field or property as observable; observable is true unless the bool
 * constructor is given false.
 */
using System;
using UnityEngine;

namespace NorneFen
{
	// Apply to Field/Property
	[AttributeUsage(
		AttributeTargets.Field|
		AttributeTargets.Property)]
	public class DataObservable : System.Attribute
	{
		public readonly bool observable = true;

		public DataObservable()
		{
		}

		public DataObservable(bool observable)
		{
			this.observable = observable;
		}	
	}
}
