/*
 * Empty serializable class; it declares no fields or methods.
 */
using System;
using UnityEngine;

namespace NorneFen.GDK
{
	[Serializable]
	public class AbilityBase
	{
	}
}
