/*
 * Chooses how each cell looks from CellData entries keyed by status, sub-status, type and subtype.
 * BuildDictionary, run at Start, arranges the enabled entries into nested lookups; an entry marked
 * default at a level answers every key missing below it. FindCellData walks these levels and falls
 * back to the nearest default on a miss. UpdateCellVisual applies the entry it finds to the cell's
 * sprite, selection marker, count label and spawned object. The manager also keeps per-type random
 * subtype ranges that cell records use to fill unset subtypes, and BuildDictionary has to run
 * again after the lists change.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;
using NorneFen.UI;
using NorneFen.Util;

namespace NorneFen.GGame
{
	public abstract class GameCellManager : MonoBehaviour
	{
	}

	public abstract class GameCellManagerBase<STATUS, TYPE> : GameCellManager where STATUS : struct, IComparable, IConvertible, IFormattable where TYPE : struct, IComparable, IConvertible, IFormattable
	{
		[Serializable]
		public class CellData
		{
			public bool disabled;
			public STATUS cellStatus;
			public bool statusDefault;
            public int subStatus = -1;
			public bool subStatusDefault;
			public TYPE cellType;
			public bool typeDefalult;
            public int subType = -1;
			public bool noSprite;
			public string cellSprite;
			public GameObject cellObject;
			public UIPanel renderQueuePanel;
			public int renderQueueOffset;
		}

		/// <summary>
		/// Innermost level: maps subtype to entry, with defaultData for subtypes that are not
		/// listed.
		/// </summary>
		public class Typed
		{
			public CellData defaultData;
			public Dictionary<int, CellData> dict = new Dictionary<int, CellData>();
		}

		public class SubStatused
		{
			public CellData defaultData;
			public Dictionary<TYPE, Typed> dict = new Dictionary<TYPE, Typed>();
		}

		public class Statused
		{
			public CellData defaultData;
			public Dictionary<int, SubStatused> dict = new Dictionary<int, SubStatused>();
		}
		
		[Serializable]
		public class RandomCellType
		{
			public TYPE cellType;
			public int minSubType = 1;
			public int maxSubType = 2;
		}

		public UIAtlas atlas;
		public abstract IList randomCellTypes { get; }
		public abstract IList cellData { get; }
		public abstract CellData NewCellData();

		protected Dictionary<TYPE, RandomCellType> mRandomTypes = new Dictionary<TYPE, RandomCellType>();
		protected Dictionary<STATUS, Statused> mCellDict = new Dictionary<STATUS, Statused>();
		
		void Start()
		{
			BuildDictionary();
		}
		
		public void BuildDictionary()
		{
			mRandomTypes.Clear();
			// Dictionary.Add rejects a second entry for the same cellType.
			foreach(RandomCellType r in randomCellTypes)
				mRandomTypes.Add(r.cellType, r);
			
			mCellDict.Clear();
			foreach(CellData data in cellData)
			{
				if(data.disabled)
					continue;

				Statused statused;
				if(!mCellDict.TryGetValue(data.cellStatus, out statused))
				{
					statused = new Statused();
					mCellDict.Add(data.cellStatus, statused);
				}

				// A status default stops here, so its sub-status, type and subtype fields play no
				// part in the lookup; the sub-status and type defaults below stop at their own
				// levels in the same way.
				if(data.statusDefault)
				{
					if(statused.defaultData != null)
						Logger.LogException(new Exception("GameCellManager.BuildDictionary() error : already exists statused default '" + data.cellStatus.ToString() + "' !!!"));
					statused.defaultData = data;
					continue;
				}

				SubStatused subStatused;
				if(!statused.dict.TryGetValue(data.subStatus, out subStatused))
				{
					subStatused = new SubStatused();
					statused.dict.Add(data.subStatus, subStatused);
				}
				if(data.subStatusDefault)
				{
					if(subStatused.defaultData != null)
						Logger.LogException(new Exception("GameCellManager.BuildDictionary() error : already exists subStatused default '" + data.cellStatus.ToString() + "/" + data.subStatus.ToString() + "' !!!"));
					subStatused.defaultData = data;
					continue;
				}

				Typed typed;
				if(!subStatused.dict.TryGetValue(data.cellType, out typed))
				{
					typed = new Typed();
					subStatused.dict.Add(data.cellType, typed);
				}
				if(data.typeDefalult)
				{
					// A duplicate default is logged but not skipped, so the later entry replaces
					// the earlier one.
					if(typed.defaultData != null)
						Logger.LogException(new Exception("GameCellManager.BuildDictionary() error : already exists typed default '" + data.cellStatus.ToString() + "/" + data.subStatus.ToString() + "/" + data.cellType.ToString() + "' !!!"));
					typed.defaultData = data;
					continue;
				}

				// A repeated key is logged, and the later entry overwrites the earlier one.
				if(typed.dict.ContainsKey(data.subType))
					Logger.LogException(new Exception("GameCellManager.BuildDictionary() error : already exists subTyped '" + data.cellStatus.ToString() + "/" + data.subStatus.ToString() + "/" + data.cellType.ToString() + "/" + data.subType.ToString() + "' !!!"));
				typed.dict[data.subType] = data;
			}
		}

		/// <summary>
		/// Creates an entry when the type has none, or else overwrites its bounds. Cell records
		/// read this range when their subtype is -1.
		/// </summary>
		public void SetRandomCellTypes(TYPE cellType, int minSubType, int maxSubType)
		{
			RandomCellType randomCellType = FindRandomType(cellType);
			if(randomCellType == null)
			{
				randomCellType = new RandomCellType();
				randomCellType.cellType = cellType;
				mRandomTypes.Add(cellType, randomCellType);
			}
			randomCellType.minSubType = minSubType;
			randomCellType.maxSubType = maxSubType;
		}

		public RandomCellType FindRandomType(TYPE cellType)
		{
			RandomCellType randomCell;
			if(mRandomTypes.TryGetValue(cellType, out randomCell))
				return randomCell;
			return null;
		}
		
		public CellData FindCellData(STATUS cellStatus, int subStatus, TYPE cellType, int subType)
		{
			Statused statused;
			// An unknown status has no default to fall back on, so the result is null.
			if(!mCellDict.TryGetValue(cellStatus, out statused))
				return null;
			
			SubStatused subStatused;
			if(!statused.dict.TryGetValue(subStatus, out subStatused))
				return statused.defaultData;
			
			Typed typed;
			if(!subStatused.dict.TryGetValue(cellType, out typed))
				return subStatused.defaultData;
			
			CellData cellData;
			// A subtype with no entry tries the -1 entry, then the type default. For example,
			// subtype 5 with entries for -1 and 2 returns the -1 entry.
			if(!typed.dict.TryGetValue(subType, out cellData))
			{
				subType = -1;
				if(!typed.dict.TryGetValue(subType, out cellData))
					return typed.defaultData;
			}
			return cellData;
		}
		
		public virtual void UpdateCellVisual(GameCellBase<STATUS, TYPE> cell)
		{
			var cellData = FindCellData(cell.cellInfo.cellStatus, cell.cellInfo.subStatus, cell.cellInfo.cellType, cell.cellInfo.subType);
			string spriteName = string.Empty;
			GameObject cellObject = null;
			if(cellData != null)
			{
				// noSprite or a missing entry leaves the name empty, and an empty name hides the
				// sprite.
				spriteName = cellData.noSprite ? string.Empty : cellData.cellSprite;
				cellObject = cellData.cellObject;
			}

			if(cell.cellSprite)
			{
				if(spriteName == string.Empty)
				{
					cell.cellSprite.gameObject.SetActive(false);
				}
				else 
				{
					cell.cellSprite.gameObject.SetActive(true);
					cell.cellSprite.atlas = atlas;
					cell.cellSprite.spriteName = spriteName;
					cell.cellSprite.MakePixelPerfect();
					cell.cellSprite.transform.localScale = new Vector3(cell.cellSpriteScale.x, cell.cellSpriteScale.y, 1);
				}
			}

			if(cell.selectionSprite)
				cell.selectionSprite.gameObject.SetActive(cell.cellInfo.isSelected);

			if(cell.labelCount)
			{
				// Text takes priority. Otherwise a count shows only when the record's stackCount
				// is above 1, and the label prints the view's stackCount, which the view can
				// override.
				if(!string.IsNullOrEmpty(cell.cellInfo.text))
				{
					cell.labelCount.gameObject.SetActive(true);
					cell.labelCount.text = cell.cellInfo.text;
				}
				else if(cell.cellInfo.stackCount > 1)
				{
					cell.labelCount.gameObject.SetActive(true);
					cell.labelCount.text = cell.stackCount.ToString();
				}
				else
				{
					cell.labelCount.gameObject.SetActive(false);
				}
			}

			// Instances are replaced only when the prefab differs, so repeated refreshes keep the
			// same spawned object; the old instance goes back to the pool first.
			if(cellObject != cell.cellObject)
			{
				cell.cellObject = cellObject;
				if(cell.cellObjectInstance != null)
				{
					ManagerBase<ObjectCacheManager>.instance.Return(cell.cellObjectInstance);
					cell.cellObjectInstance = null;
				}

				if(cellObject != null)
				{
					cell.cellObjectInstance = ManagerBase<ObjectCacheManager>.instance.Instantiate(cellObject, cell.transform);
					// The spawned object takes the cell's layer. When the entry names a
					// renderQueuePanel, that panel and the entry's offset are passed to
					// Generic.SetUIMaterial.
					NGUITools.SetLayer(cell.cellObjectInstance, cell.gameObject.layer);
					if(cellData.renderQueuePanel)
						Generic.SetUIMaterial(cell.cellObjectInstance, cellData.renderQueuePanel, cellData.renderQueueOffset);
				}
			}
		}
	}
}
