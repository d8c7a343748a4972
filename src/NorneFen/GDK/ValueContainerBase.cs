/*
 * Float containers linked into graphs of affectors and affectees, where a container with affectors
 * has its values rebuilt as the sum of what they supply. Links are edited in the serialized
 * affectors and affectees lists and copied into runtime sets in Awake during play; AffectsTo and
 * UnAffectsTo change only those sets. Setting dirty flows down to affectees. In play mode, Update
 * recomputes a dirty container, recomputing each of its affectors first. ValueContainerEnum<T>
 * binds the slots to enum T, limits affector types through a static set and writes slots by enum
 * value, while ToJSON and FromJSON map slots to member names.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NorneFen.GDK
{
	[ExecuteInEditMode()]
	public abstract class ValueContainerBase : ObjectContainerEnumBase<float>
	{
		/// <summary>
		/// These are the serialized link lists: CheckRecursion, CheckAffectorType and edit-mode
		/// dirty propagation walk them, while play-mode code uses the sets below.
		/// </summary>
		public List<ValueContainerBase> affectees = new List<ValueContainerBase>();
		public List<ValueContainerBase> affectors = new List<ValueContainerBase>();

		/// <summary>
		/// Runtime copies built in Awake, in which duplicate list entries collapse into one.
		/// </summary>
		private HashSet<ValueContainerBase> mAffectees = new HashSet<ValueContainerBase>();
		private HashSet<ValueContainerBase> mAffectors = new HashSet<ValueContainerBase>();

		private bool mDirty = false;
		/// <summary>
		/// Only setting true propagates; setting false clears this container alone.
		/// </summary>
		public bool dirty
		{
			get { return mDirty; }
			set
			{
				mDirty = value;
				// Dirtiness spreads down the affectees, so a cycle between containers would
				// recurse without end.
				if(mDirty) foreach(var affectee in Application.isPlaying ? (IEnumerable<ValueContainerBase>)mAffectees : affectees) affectee.dirty = true;
			}
		}

		/// <summary>
		/// By default only a container of the identical runtime type may feed this one.
		/// </summary>
		public virtual bool CanBeAffector(Type affectorType)
		{
			return GetType() == affectorType;
		}

		protected override void Awake()
		{
			base.Awake();

			// base.Awake has already sized values. Marking dirty here also dirties every affectee,
			// so the whole downstream graph recomputes on its next Update.
			if(Application.isPlaying)
			{
				mAffectors = new HashSet<ValueContainerBase>(affectors);
				mAffectees = new HashSet<ValueContainerBase>(affectees);
				dirty = true;
			}
		}

		protected override void Update()
		{
			base.Update();
			// Recomputing happens only in play mode; in the editor, base.Update only keeps the
			// arrays sized.
			if(Application.isPlaying && dirty) UpdateValues();
		}

		/// <summary>
		/// Each of these four methods touches one side of a link; AffectsTo and UnAffectsTo keep
		/// both sides in step.
		/// </summary>
		public void _AddAffector(ValueContainerBase affectee)
		{
			mAffectors.Add(affectee);
		}

		public void _RemoveAffector(ValueContainerBase affectee)
		{
			mAffectors.Remove(affectee);
		}

		public void _AddAffectee(ValueContainerBase affectee)
		{
			mAffectees.Add(affectee);
		}

		public void _RemoveAffectee(ValueContainerBase affectee)
		{
			mAffectees.Remove(affectee);
		}

		public void AffectsTo(ValueContainerBase affectee)
		{
			// The affectee decides, based on this container's runtime type; a refused link is
			// logged and nothing changes.
			if(!affectee.CanBeAffector(GetType()))
			{
				Logger.LogException(new Exception("ValueContainerBase.CheckAffectorType() exception : '" + GetType().ToString() + "' can't be affector of '" + affectee.GetType().ToString() + " !!!"));
				return;
			}

			_AddAffectee(affectee);
			affectee._AddAffector(this);
			// Marking the affectee dirty makes its next Update fold in this container's values.
			affectee.dirty = true;
		}

		public void UnAffectsTo(ValueContainerBase affectee)
		{
			// Unlinking does no type check; removing a missing link leaves the sets unchanged but
			// still marks the affectee dirty.
			_RemoveAffectee(affectee);
			affectee._RemoveAffector(this);
			affectee.dirty = true;
		}

		public void UpdateValues()
		{
			UpdateValues(true);
		}

		public void UpdateValues(bool force)
		{
			if(force) dirty = true;

			// A container without affectors keeps the values set on it directly and only clears
			// the flag.
			if(mAffectors.Count == 0 || !dirty)
			{
				dirty = false;
				return;
			}

			// Init replaces values with zeros, so anything written directly into a container that
			// has affectors is lost on each recompute.
			Init();

			// Each affector is forced to recompute first and is then summed in: with same-type
			// affectors holding [1, 2] and [3, 0], this container ends at [4, 2].
			foreach(var affector in mAffectors)
			{
				affector.UpdateValues();
				ApplyValues(affector);
			}

			dirty = false;
		}

		protected virtual void ApplyValues(ValueContainerBase affector)
		{
			// Only an identical runtime type is summed here; subclasses override this to map other
			// types, as TestPointContainer does.
			if(affector.GetType() != GetType())
			{
				Logger.LogException(new Exception("ValueContainerBase.ApplyValues() exception : affectee '" + GetType().ToString() + "' / affector '" + affector.GetType().ToString() + "' different types !!!"));
				return;
			}

			// The loop runs over this container's length, so the affector's array must be at least
			// as long.
			for(int i = 0; i < values.Length; ++i)
				values[i] += affector.values[i];
		}

		/// <summary>
		/// A depth-first walk over the serialized lists that looks for parent, following affectees
		/// when reverse is true and affectors otherwise; null or destroyed entries are skipped. If
		/// A lists B as an affector and B lists A, then A.CheckRecursion(A, false) reaches B, finds
		/// A, logs and returns false.
		/// </summary>
		public bool CheckRecursion(ValueContainerBase parent, bool reverse)
		{
			if(reverse)
			{
				foreach(var affectee in affectees)
				{
					if(!affectee) continue;

					if(affectee == parent) 
					{
						Logger.LogException(new Exception("ValueContainerBase.Update() exception : infinite recursion detected '" + name + "', '" + parent.name + "' !!!"));
						return false;
					}
					else if(!affectee.CheckRecursion(parent, reverse))
						return false;
				}
			}
			else
			{
				foreach(var affector in affectors)
				{
					if(!affector) continue;

					if(affector == parent) 
					{
						Logger.LogException(new Exception("ValueContainerBase.Update() exception : infinite recursion detected '" + name + "', '" + parent.name + "' !!!"));
						return false;
					}
					else if(!affector.CheckRecursion(parent, reverse))
						return false;
				}
			}

			return true;
		}

		public bool CheckAffectorType()
		{
			// Checks that this container accepts each listed affector's type and that each listed
			// affectee accepts this type, logging and returning false at the first mismatch; null
			// entries are skipped.
			foreach(var affector in affectors)
			{
				if(affector && !CanBeAffector(affector.GetType()))
				{
					Logger.LogException(new Exception("ValueContainerBase.CheckAffectorType() exception : '" + affector.GetType().ToString() + "' can't be affector of '" + GetType().ToString() + " !!!"));
					return false;
				}
			}

			foreach(var affectee in affectees)
			{
				if(affectee && !affectee.CanBeAffector(GetType()))
				{
					Logger.LogException(new Exception("ValueContainerBase.CheckAffectorType() exception : '" + affectee.GetType().ToString() + "' can't be affectee of '" + GetType().ToString() + " !!!"));
					return false;
				}
			}

			return true;
		}

		public void CheckValidation()
		{
		}

		public bool isMatch(ValueContainerBase other)
		{
			return other == this;
		}

		public Dictionary<string, object> ToJSON()
		{
			Dictionary<string, object> collection = new Dictionary<string, object>();

			for(int i = 0; i < values.Length; ++i)
			{
				// Zero slots are omitted, and FromJSON starts from zeros, so a round trip restores
				// them. Names [STR, DEX, INT] with values [0, 5, 0] give {"DEX": 5}.
				if(values[i] == 0.0f) continue;
				collection.Add(enumNames[i], values[i]);
			}

			return collection;
		}

		public bool FromJSON(Dictionary<string, object> dict)
		{
			bool result = true;
			// Init clears every slot first, so members missing from dict come back as zero.
			Init();

			foreach(var e in dict)
			{
				int index;
				// An unknown name makes the result false, but the remaining entries are still
				// applied.
				if(!enumNameIndexes.TryGetValue(e.Key, out index))
				{
					result = false;
					continue;
				}

				// Convert.ChangeType accepts a boxed int, long, double or numeric string, and
				// throws on null or on a value it cannot convert.
				values[index] = (float)Convert.ChangeType(e.Value, typeof(float));
			}

			return result;
		}
	}

	/// <summary>
	/// The static fields below exist once per closed T and are shared by every container of that
	/// enum, subclasses included.
	/// </summary>
	public class ValueContainerEnum<T> : ValueContainerBase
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

			// CheckInit calls InitType only while the static arrays are unset, so normally only
			// the first container of this T to initialize adds its runtime type; subclasses add
			// further types by overriding InitType.
			mAffectorTypes.Add(GetType());

			for(int i = 0; i < mEnumValues.Length; ++i)
			{
				mEnumValueIndexes.Add((T)mEnumValues.GetValue(i), i);
				mEnumNameIndexes.Add(mEnumNames[i], i);
			}
		}

		public override bool CanBeAffector(Type affectorType)
		{
			// Checks membership in the static set, which every container of this closed T shares.
			return mAffectorTypes.Contains(affectorType);
		}

		public void SetValue(T valueType, float value)
		{
			SetValue(valueType, value, null);
		}

		public void SetValue(T valueType, float value, string updateData)
		{
			CheckInit();

			// dirty is left untouched, and a container that has affectors overwrites this slot on
			// its next recompute.
			values[mEnumValueIndexes[valueType]] = value;

			if(!string.IsNullOrEmpty(updateData)) UpdateData(updateData, value);
		}
	}
}
