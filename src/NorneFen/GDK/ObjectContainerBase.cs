/*
 * Abstract contract for containers that hold one slot per enum member. InitType fills the per-type
 * tables of values, names and name-to-index entries, Init allocates the per-object storage, and
 * GetObject and SetObject reach slots by index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NorneFen.GDK
{
	[ExecuteInEditMode()]
	public abstract class ObjectContainerBase : DataContainer
	{
		public abstract Type objectType { get; }

		public abstract bool typeIntialized { get; }

		public abstract Array enumValues { get; }
		public abstract string[] enumNames { get; }

		public abstract Dictionary<string, int> enumNameIndexes { get; }

		public abstract void Init();
		public abstract void InitType();

		public abstract object GetObject(int index);
		public abstract void SetObject(int index, object obj);
	}
}
