/*
 * Runs in edit mode; an ObjectContainerEnum of ActionBase keyed by T.
 */
using System;
using UnityEngine;

namespace NorneFen.GDK
{
	[ExecuteInEditMode]
	public class ActionSetEnum<T> : ObjectContainerEnum<ActionBase, T> where T : struct, IComparable, IConvertible, IFormattable
	{
	}
}
