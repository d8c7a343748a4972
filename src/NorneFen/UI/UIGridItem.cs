using System;
using System.Collections;
using UnityEngine;

namespace NorneFen.UI
{
	/// <summary>
	/// The object showing one cell of a UIGrid. The grid gives it a cell's data with _InitItem and
	/// takes it back with _ReleaseItem, so one object shows many cells while scrolling. It turns
	/// NGUI's press, click and drag into the grid's item callbacks.
	/// </summary>
	public class UIGridItem : DataContainer
	{
		[NonSerialized]
		protected UIGrid	mGrid;
		[NonSerialized]
		protected UIGridItemData	mItemData;

		/// <summary>
		/// An invulnerable item is kept when it scrolls out of view.
		/// </summary>
		[NonSerialized]
		public bool	invulnerable;
		[NonSerialized]
		public bool	mover;

		/// <summary>
		/// Moves go by iTween over a time between iTweenTime.x and .y; otherwise by spring when a
		/// spring strength is given.
		/// </summary>
		public bool		iTweenMove;
		public Vector2	iTweenTime = new Vector2(0.3f, 0.3f);

		private Transform	mTransform;
		private BoxCollider	mBoxCollider;
		private bool		mDragging;
		private bool		mSpringing;
		private float		mMoveEndTime;

		public UIGrid grid { get { return mGrid; } }
		public UIGridItemData itemData { get { return mItemData; } }
		public int row { get { return mItemData.row; } }
		public int column { get { return mItemData.column; } }
		public int index { get { return mItemData.index; } }

		public Transform cachedTransform
		{
			get
			{
				if(!mTransform) mTransform = transform;
				return mTransform;
			}
		}

		public BoxCollider boxCollider
		{
			get
			{
				if(!mBoxCollider) mBoxCollider = GetComponent<BoxCollider>();
				return mBoxCollider;
			}
		}

		/// <summary>
		/// How far the item stands from its cell's place.
		/// </summary>
		public Vector3 draggingOffset { get { return cachedTransform.localPosition - mGrid.GetOriginPosition(row, column); } }

		public bool isMoving { get { return mSpringing || Time.time < mMoveEndTime; } }

		//--------------------------------------
		#region Grid calls

		public void _InitItem(UIGrid grid, UIGridItemData itemData)
		{
			mGrid = grid;
			mItemData = itemData;
			mItemData.gridItem = this;
			// Subclasses take their data after the base's InitItem, so the item shows it once they all have.
			InitItem();
			UpdateItem();
		}

		public void _ReleaseItem()
		{
			ReleaseItem();
			if(mItemData != null && mItemData.gridItem == this) mItemData.gridItem = null;
			mItemData = null;
			mDragging = false;
		}

		protected virtual void Awake()
		{
		}

		protected virtual void InitItem()
		{
		}

		protected virtual void UpdateItem()
		{
			UpdateData();
		}

		protected virtual void ReleaseItem()
		{
		}

		protected virtual void OnClickItem()
		{
		}

		protected virtual void OnPressItem(bool pressed)
		{
		}

		/// <summary>
		/// Called after the item's data was swapped with the data at (row, column), its old place.
		/// </summary>
		public virtual void OnReplaced(int row, int column)
		{
		}

		/// <summary>
		/// Whether the item may be dragged onto the cell (row, column).
		/// </summary>
		public virtual bool IsDraggableTo(int row, int column)
		{
			return true;
		}

		#endregion

		//--------------------------------------
		#region Moving

		public void SetPosition(Vector3 position)
		{
			StopMove();
			cachedTransform.localPosition = position;
		}

		/// <summary>
		/// A mover takes the cell it is sent to.
		/// </summary>
		public void MoveToItem(int row, int column, int springStrength)
		{
			if(mover) SetMoverCell(row, column);
			MoveToPosition(mGrid.GetOriginPosition(row, column), springStrength);
		}

		public void MoveToPosition(Vector3 position, int springStrength = 0)
		{
			StopMove();
			if(iTweenMove || springStrength <= 0 || !gameObject.activeInHierarchy)
			{
				float time = UnityEngine.Random.Range(iTweenTime.x, iTweenTime.y);
				if(time <= 0f || !gameObject.activeInHierarchy)
				{
					cachedTransform.localPosition = position;
					return;
				}
				mMoveEndTime = Time.time + time;
				iTween.MoveTo(gameObject, iTween.Hash("position", position, "islocal", true, "time", time));
			}
			else
			{
				StartCoroutine(ProcessSpring(position, springStrength));
			}
		}

		void StopMove()
		{
			mSpringing = false;
			mMoveEndTime = 0f;
			iTween.Stop(gameObject, "move");
		}

		IEnumerator ProcessSpring(Vector3 target, float strength)
		{
			mSpringing = true;
			while(mSpringing)
			{
				Vector3 position = cachedTransform.localPosition;
				position += (target - position) * (1f - Mathf.Exp(-strength * Time.deltaTime));
				if((target - position).sqrMagnitude < 0.01f)
				{
					position = target;
					mSpringing = false;
				}
				cachedTransform.localPosition = position;
				if(mSpringing) yield return null;
			}
		}

		#endregion

		//--------------------------------------
		#region NGUI Events

		bool ignoreInput { get { return !mGrid || mItemData == null || mGrid.ignoreInput; } }

		/// <summary>
		/// Drags move the item when the grid's items are draggable (movers always); otherwise they
		/// scroll the grid's camera unless only the pad scrolls it.
		/// </summary>
		bool dragsItem { get { return mover || mGrid.itemDraggable; } }

		void OnClick()
		{
			if(ignoreInput || mDragging) return;
			OnClickItem();
		}

		void OnPress(bool pressed)
		{
			if(ignoreInput) return;

			if(!dragsItem && !mGrid.scrollOnlyPad && mGrid.draggableCamera)
			{
				mGrid.draggableCamera.Press(pressed);
				if(!pressed) mGrid.OnScrollEnd(this);
			}

			OnPressItem(pressed);

			if(!pressed && mDragging)
			{
				mDragging = false;
				if(mover) UpdateMoverCell();
				mGrid.OnDropItem(this, gameObject);
			}
		}

		void OnDrag(Vector2 delta)
		{
			if(ignoreInput) return;

			if(!dragsItem)
			{
				if(!mGrid.scrollOnlyPad && mGrid.draggableCamera) mGrid.draggableCamera.Drag(delta);
				return;
			}

			mDragging = true;
			StopMove();
			Vector3 move = mGrid.CalcScreenPoint(delta);
			if(!mGrid.dragFree)
			{
				// Without free dragging the item keeps to its row or its column, whichever it
				// moves along most.
				Vector3 offset = draggingOffset + move;
				if(Mathf.Abs(offset.x) >= Mathf.Abs(offset.y)) move.y = -draggingOffset.y;
				else move.x = -draggingOffset.x;
			}
			Vector3 position = cachedTransform.localPosition + move;
			if(mGrid.dragInList)
			{
				Vector3 first = mGrid.GetOriginPosition(0, 0);
				Vector3 last = mGrid.GetOriginPosition(mGrid.rows - 1, mGrid.columns - 1);
				position.x = Mathf.Clamp(position.x, Mathf.Min(first.x, last.x), Mathf.Max(first.x, last.x));
				position.y = Mathf.Clamp(position.y, Mathf.Min(first.y, last.y), Mathf.Max(first.y, last.y));
			}
			cachedTransform.localPosition = position;

			if(mover) mGrid.OnDragMover(this, delta);
			else mGrid.OnDragItem(this, delta);
		}

		/// <summary>
		/// A dropped mover takes the cell it was dropped on.
		/// </summary>
		void UpdateMoverCell()
		{
			int newRow, newColumn;
			UIGridItemData data;
			mGrid.GetItemData(cachedTransform.localPosition, out newRow, out newColumn, out data);
			if(data != null) SetMoverCell(newRow, newColumn);
		}

		void SetMoverCell(int newRow, int newColumn)
		{
			if(newRow == row && newColumn == column) return;

			int prevRow = row;
			int prevColumn = column;
			mItemData.row = newRow;
			mItemData.column = newColumn;
			mGrid.MoverMoved(this, prevRow, prevColumn);
		}

		#endregion
	}
}
