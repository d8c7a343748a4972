/*
 * Stores one E per enum member in values and keeps that array sized to the enum. CheckInit fills
 * the type tables when needed and then allocates or resizes values. It runs on Awake and, in the
 * editor outside play mode, on every Update, so changes to the enum are picked up.
 */
using System;
using UnityEngine;

namespace NorneFen.GDK
{
	public abstract class ObjectContainerEnumBase<E> : ObjectContainerBase
	{
		[HideInInspector]
		public E[] values = new E[0];

		public override Type objectType { get { return typeof(E); } }

		protected virtual void _Init()
		{}

		protected virtual void Awake()
		{
			CheckInit();
		}

		protected virtual void Update()
		{
			if(!Application.isPlaying) CheckInit();
		}

		public override void Init()
		{
			// Replaces the array with a fresh default-filled one, discarding stored values, and
			// then lets subclasses size companion arrays in _Init.
			values = new E[enumValues.Length];

			_Init();
		}

		public override object GetObject(int index)
		{
			// An out-of-range index returns default(E) instead of throwing.
			if(index < 0 || index >= values.Length)
				return default(E);

			return values[index];
		}

		public override void SetObject(int index, object obj)
		{
			if(index < 0 || index >= values.Length) return;

			// Unboxing needs the exact type: for a float container, passing a boxed double throws
			// InvalidCastException.
			values[index] = (E)obj;
		}

		public void CheckInit()
		{
			if(!typeIntialized) InitType();
			// An empty array gets a full Init, while an array of the wrong length is resized and
			// keeps its leading entries. Growing from 3 to 4 members keeps the first three and
			// adds a default fourth; _Init is not called on that path.
			if(values.Length == 0) Init();
			else if(values.Length != enumValues.Length) Array.Resize(ref values, enumValues.Length);
		}
	}
}
