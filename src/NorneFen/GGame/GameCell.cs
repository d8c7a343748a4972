/*
 * Grid item views for game cells. GameCellBase binds itself to a typed grid and cell record when
 * the item is initialised, and on each update it hands its look to the grid's cell manager. On
 * release it returns any spawned object to the ObjectCacheManager pool and stops sprite animation.
 * Clicks go to the grid's game logic along with the cell record. Sprite animation uses a
 * UIAnimation component found on cellSprite at Awake; without that component, the animation calls
 * return at once.
 */
using System;
using UnityEngine;
using System.Collections;
using NorneFen.UI;
using NorneFen.Util;

namespace NorneFen.GGame
{
	public abstract class GameCell : UIGridItem
	{
	}

	public abstract class GameCellBase<STATUS, TYPE> : GameCell where STATUS : struct, IComparable, IConvertible, IFormattable where TYPE : struct, IComparable, IConvertible, IFormattable
	{
		public GameGridBase<STATUS, TYPE> gameGrid;
		public GameCellInfoBase<STATUS, TYPE> cellInfo;
		public UISprite cellSprite;
		public Vector2 cellSpriteScale = new Vector2(1.0f, 1.0f);
		public UISprite selectionSprite;
		public UILabel labelCount;
		protected UIAnimation mSpriteAnimation;
		public GameObject cellObject;
		public GameObject cellObjectInstance;
		public float positionUpdateTime = 0;

		protected int mStackCount = -1;
		public int stackCount
		{
			// A positive override wins, and -1 (the default) or 0 falls back to the record's
			// count. For example, mStackCount 3 gives 3, while mStackCount -1 gives
			// cellInfo.stackCount.
			get { return mStackCount > 0 ? mStackCount : cellInfo.stackCount; }
			set { mStackCount = value; }
		}

		protected override void Awake()
		{
			base.Awake();
			if(cellSprite)
				mSpriteAnimation = cellSprite.GetComponent<UIAnimation>();
		}

		protected override void InitItem()
		{
			// These casts run before base.InitItem; each gives null when the grid or the data is
			// not of the matching STATUS/TYPE pair.
			gameGrid = mGrid as GameGridBase<STATUS, TYPE>;
			cellInfo = mItemData as GameCellInfoBase<STATUS, TYPE>;

			base.InitItem();
		}

		protected override void UpdateItem()
		{
			base.UpdateItem();
			UpdateCell();
		}

		protected override void ReleaseItem()
		{
			base.ReleaseItem();

			// Clearing cellObject makes the next UpdateCellVisual see the prefab as changed, so it
			// spawns a fresh instance for the recycled item.
			cellObject = null;
			if(cellObjectInstance)
			{
				ManagerBase<ObjectCacheManager>.instance.Return(cellObjectInstance);
				cellObjectInstance = null;
			}
			StopAnimation();
		}

		protected override void OnClickItem()
		{
			gameGrid.gameLogic.ClickCell(cellInfo);
		}

		public virtual void OnSelectItem(bool isSelected)
		{
		}

		public virtual void UpdateCell()
		{
			gameGrid.cellManager.UpdateCellVisual(this);
		}

		public void StopAnimation()
		{
			if(mSpriteAnimation)
				mSpriteAnimation.enabled = false;
		}

		public void PlayAnimation(string[] spriteNames, bool loop)
		{
			if(!mSpriteAnimation)
				return;
			mSpriteAnimation.spriteNames = spriteNames;
			mSpriteAnimation.loop = loop;
			mSpriteAnimation.Reset();
			mSpriteAnimation.enabled = true;
		}

		public void PlayAnimation(string prefix, bool loop)
		{
			if(!mSpriteAnimation)
				return;
            mSpriteAnimation.prefix = prefix;
			mSpriteAnimation.loop = loop;
			mSpriteAnimation.Reset();
			mSpriteAnimation.enabled = true;
		}

		/// <summary>
		/// Coroutine form: plays prefix once without looping, then yields each frame until the
		/// animation reports it is no longer playing.
		/// </summary>
		public IEnumerator ProcessAnimation(string prefix)
		{
			if(!mSpriteAnimation)
				yield break;
            
            PlayAnimation(prefix, false);
            while(mSpriteAnimation.isPlaying)
                yield return null;
		}
	}
}
