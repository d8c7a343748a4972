/*
 * Keeps one Factor per value of the enum T, each tracking a value that moves from its init toward
 * an ordered list of goals. Factors are built in SetupFactor, from Awake or lazily, and addressed
 * by the enum's integer value, so T must number its values 0, 1, 2… with an int underlying type.
 * Setting a used factor's value publishes value and rate through DataManager. For each further
 * goal crossed in the direction away from init, it calls ThrowFactorGoal, which records
 * goaledIndex and raises onFactorGoal. Unused factors ignore value changes.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using NorneFen.UI;

namespace NorneFen.GGame
{
	public class GameFactors<T> : DataContainer where T : struct, IComparable, IConvertible, IFormattable
	{
		[SerializeField]
		protected List<Factor> mFactors = new List<Factor>();

		public Factor this[T type]
		{
			// The (int)(object) unboxing throws unless T's underlying type is int, and the result
			// indexes mFactors directly.
			get { return mFactors[(int)(object)type]; }
		}

		public EventDelegates2<Factor, int> onFactorGoal = new EventDelegates2<Factor, int>();

		//==== methods ====

		public static bool TryParse(string factorName, ref object factorType)
		{
			// Case-insensitive name lookup. factorType receives the boxed enum, and any parse
			// failure, including an unknown or null name, yields false.
			try
			{
				factorType = Enum.Parse(typeof(T), factorName, true);
				return true;
			}
			catch(Exception)
			{
				return false;
			}
		}

		protected virtual void Awake()
		{
			SetupFactor();
		}
		
		public virtual void SetupFactor()
		{
			// A non-empty list is kept, so repeated calls never append duplicates.
			if(mFactors.Count != 0)
				return;
			
			for(int i = 0; i < Enum.GetValues(typeof(T)).Length; ++i)
			{
				var _FactorType = new Factor();
				
				// Index i doubles as the enum value, matching the indexer's lookup.
				_FactorType.type = (T)(object)i;
				_FactorType.gameFactors = this;
				mFactors.Add(_FactorType);
			}
		}

		public void ResetFactors()
		{
			if(mFactors.Count == 0)
				SetupFactor();

			for(int i = 0; i < Enum.GetValues(typeof(T)).Length; ++i)
			{
				// Only marks factors unused; values, goals and goaledIndex are left as they were.
				mFactors[i].useFactor = false;
			}
		}

		public void InitFactors()
		{
			InitFactors(true);
		}

		public void InitFactors(bool initValue)
		{
			if(mFactors.Count == 0)
				SetupFactor();
			
			for(int i = 0; i < Enum.GetValues(typeof(T)).Length; ++i)
			{
				// The value is assigned through its setter, so this affects only used factors, and
				// value equal to init crosses no goal. goaledIndex is reset afterwards so every
				// goal can fire again.
				if(initValue)
					mFactors[i].value = mFactors[i].init;

				mFactors[i].goaledIndex = -1;
			}
		}

		public void InitFactor(T type, float init, params float[] goal)
		{
			// Marks the factor used and replaces its goals; UpdateData("goal") publishes the new
			// first goal. The value itself is not reset here.
			int i = (int)(object)type;

			mFactors[i].useFactor = true;
			mFactors[i].init = init;
			mFactors[i].goalList.Clear();
			if(goal != null)
				mFactors[i].goalList.AddRange(goal);
			mFactors[i].goaledIndex = -1;
			mFactors[i].UpdateData("goal");
		}

		/// <summary>
		/// Same as the float overload, with each int goal widened to float.
		/// </summary>
		public void InitFactor(T type, float init, params int[] goal)
		{
			int i = (int)(object)type;
			
			mFactors[i].useFactor = true;
			mFactors[i].init = init;
			mFactors[i].goalList.Clear();
			if(goal != null)
				for(int j = 0; j < goal.Length; ++j)
				{
					mFactors[i].goalList.Add((float)goal[j]);
				}
			mFactors[i].goaledIndex = -1;
			mFactors[i].UpdateData("goal");
		}

		public Factor GetFactor(T type)
		{
			return mFactors[(int)(object)type];
		}

		public List<Factor> GetUsableFactors()
		{
			var _UsableFactor = new List<Factor>();

			foreach(var factor in mFactors)
			{
				if(factor.useFactor)
					_UsableFactor.Add(factor);
			}

			return _UsableFactor;
		}

		public List<Factor> GetScoringFactors()
		{
			var _ScoringFactor = new List<Factor>();

			foreach(var factor in mFactors)
			{
				if(factor.useFactor && factor.score != 0)
					_ScoringFactor.Add(factor);
			}
			
			return _ScoringFactor;
		}

		public void AddValue(T type, float delta)
		{
			AddValue(type, delta, 0);
		}

		public void AddValue(T type, float delta, float time)
		{
			// Additions to unused factors are ignored, as the value setter would drop them anyway.
			if(!mFactors[(int)(object)type].useFactor)
				return;

			// A time of 0 applies delta at once; otherwise ProcessAddValue spreads it over time
			// seconds.
			if(time == 0)
				mFactors[(int)(object)type].value += delta;
			else
			{
				StartCoroutine(ProcessAddValue(type, delta, time));
			}
		}

		IEnumerator ProcessAddValue(T type, float delta, float time)
		{
			var _Elapsed = 0f;
			// Each frame adds perSecond × frame time and subtracts it from the remaining delta.
			// After the loop the remainder is added, negative if the last frame overshot, so the
			// total equals delta. Example: delta 10 over 2 s at 0.5 s frames adds 2.5 four times
			// with remainder 0.
			var _DeltaPerSecond = delta / time;
			while(_Elapsed < time)
			{
				yield return null;
				_Elapsed += Time.deltaTime;
				var _DeltaValue = _DeltaPerSecond * Time.deltaTime;
				delta -= _DeltaValue;
				mFactors[(int)(object)type].value += _DeltaValue;
			}
			mFactors[(int)(object)type].value += delta;
		}

		public void ThrowFactorGoal(Factor factor, int index)
		{
			// goaledIndex is set before listeners run, so they already see successOnGoal as true.
			factor.goaledIndex = index;
			if(onFactorGoal != null)
				onFactorGoal.Invoke(factor, index);
		}

		public List<Factor> GetFailureFactors()
		{
			var _List = new List<Factor>();

			foreach(var factor in mFactors)
			{
				if(!factor.useFactor)
					continue;

				// Collects used factors that have reached no goal yet.
				if(!factor.successOnGoal)
					_List.Add(factor);
			}

			return _List;
		}

		//==== class ====
		public class Factor : IDataContainer
		{
			/// <summary>
			/// Fetched lazily from DataManager on first access; it stays null while no DataManager
			/// instance exists and is retried on the next access.
			/// </summary>
			DataManager.DataClass mDataClass;
			public DataManager.DataClass dataClass
			{
				get
				{
					if(mDataClass == null)
						if(ManagerBase<DataManager>.instance)
							mDataClass = ManagerBase<DataManager>.instance.GetDataClass(this);

					return mDataClass;
				}
			}
			
			public string[] dataNames
			{
				get { return dataClass.dataNames; }
			}

			public void UpdateData()
			{
				if(ManagerBase<DataManager>.instance)
					ManagerBase<DataManager>.instance.UpdateData(this);
			}
			
			public void UpdateData(string dataName)
			{
				if(ManagerBase<DataManager>.instance)
					ManagerBase<DataManager>.instance.UpdateData(this, dataName);
			}
			
			public void UpdateData(string dataName, object dataValue)
			{
				if(ManagerBase<DataManager>.instance)
					ManagerBase<DataManager>.instance.UpdateData(this, dataName, dataValue);
			}
			
			public void UpdateData(string dataName, double fromValue, double toValue, float delay, float duration)
			{
				if(ManagerBase<DataManager>.instance)
					ManagerBase<DataManager>.instance.UpdateData(this, dataName, fromValue, toValue, delay, duration);
			}

			//==========

			[HideInInspector]
			public string typeName;
			private T mType;
			/// <summary>
			/// Setting type also caches its name in typeName.
			/// </summary>
			public T type
			{
				get { return mType; }
				set
				{
					mType = value;
					typeName = mType.ToString();
				}
			}

			[HideInInspector]
			public GameFactors<T> gameFactors;

			[DataSerializable]
			public int score;

			public bool successOnGoal
			{
				// True once any goal has been thrown, since goaledIndex starts at -1 and
				// InitFactors resets it there.
				get { return goaledIndex != -1; }
			}
			
			bool mUseFactor;
			[DataSerializable]
			[DataObservable]
			public bool useFactor
			{
				get { return mUseFactor; }
				set
				{
					mUseFactor = value;
					UpdateData("useFactor", value);
				}
			}

			float mValue;
			[DataObservable]
			[DataSerializable(GameDataType.PLAY)]
			public float value
			{
				get { return mValue; }
				set
				{
					// Writes to an unused factor are dropped, including those made by InitFactors.
					if(!useFactor)
						return;

					mValue = value;
					UpdateData("value", value);
					UpdateData("rate", rate);
					// Scans goals after the last reached one, in order, firing each one crossed in
					// the direction away from init and stopping at the first one not crossed.
					// Example: init 0, goals 10, 20, 30 and value 25 fire indices 0 and 1. A goal
					// equal to init ends the scan.
					for(int i = goaledIndex+1; i < mGoalList.Count; ++i)
					{
						if(init < mGoalList[i] && value >= mGoalList[i])
							gameFactors.ThrowFactorGoal(this, i);
						else if(init > mGoalList[i] && value <= mGoalList[i])
							gameFactors.ThrowFactorGoal(this, i);
						else
							break;
					}
						
				}
			}

			float mInit;
			[DataObservable]
			[DataSerializable]
			public float init
			{
				get { return mInit; }
				set
				{
					mInit = value;
					UpdateData("init", value);
				}
			}

			[DataObservable]
			public float rate
			{
				get
				{
					// Progress toward the last goal, not the first. With init 0, goals 10 and 20
					// and value 5, the rate is 0.25. It is 0 when there are no goals.
					if(mGoalList.Count == 0)
						return 0;

					int goaledIndex = mGoalList.Count - 1;
					return (value - init) / (mGoalList[goaledIndex] - init);
				}
			}

			List<float> mGoalList = new List<float>();
			public List<float> goalList
			{
				get { return mGoalList; }
			}

			[DataSerializable]
			public string goals
			{
				get
				{
					// Comma-joined goal list, written with a dot as decimal separator in any culture.
					var _String = string.Empty;
					foreach(var goal in mGoalList)
					{
						if(_String != string.Empty)
							_String += ",";
						_String += goal.ToString(System.Globalization.CultureInfo.InvariantCulture);
					}
					return _String;
				}
				set
				{
					// Tokens that fail invariant-culture parsing are skipped, so "10,x,2.5" yields
					// 10 and 2.5. The first goal, or 0 for an empty list, is then published as
					// "goal".
					var _FloatStrings = value.Split(',');
					
					mGoalList.Clear();
					foreach(var floatString in _FloatStrings)
					{
						float _Float;
						if(float.TryParse(floatString, System.Globalization.NumberStyles.Float,
							System.Globalization.CultureInfo.InvariantCulture, out _Float))
							mGoalList.Add(_Float);
					}

					if(mGoalList.Count == 0)
						UpdateData("goal", 0);
					else
						UpdateData("goal", mGoalList[0]);
				}
			}
			
			[DataObservable]
			public float goal
			{
				// goal is the first entry of the goal list; setting it replaces that entry or adds
				// it to an empty list.
				get { return mGoalList.Count == 0 ? 0 : mGoalList[0]; }
				set
				{
					if(mGoalList.Count == 0)
						mGoalList.Add(value);
					else
						mGoalList[0] = value;

					UpdateData("goal", value);
				}
			}

			[HideInInspector]
			public int goaledIndex = -1;
		}
	}
}
