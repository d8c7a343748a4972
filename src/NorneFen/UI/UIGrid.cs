using UnityEngine;
using System;
using System.Collections.Generic;
using NorneFen.Util;

namespace NorneFen.UI {
	/// <summary>
	/// <para> UIGrid uses 2 camera <code>itemCamera</code>, <code>UIRoot.uiCamera</code> </para>
	/// <para> and 2 transform <code>templatePosition</code>, <code>mTemplateTransform</code> </para>
	/// <para> origin of <code>itemCamera</code> takes usually left-top of <code>UIRoot.uiCamera</code> like below figure. </para>
	/// <para> </para>
	/// <para> - <code>templatePosition</code> relates with <code>UIRoot.uiCamera</code> and usually left-top item's position </para>
	/// <para> - <code>mTemplateTransform</code> is a same value with <code>templatePosition</code> as default, but can be applied pivot </para>
	/// <para> </para>
	/// <para>
	///			---------------------------
	///			|UIRoot.uiCamera           >
	/// 		|-------------------------   >
	///			|UIGrid.itemCamera      |   >
	///			|-----------------      |   >
	///			|mTemplateTransform       | 
	///			-----------------|-------   >
	///			|                v         >
	///			-------------------------   >
	///			|                          >
	///			v                          >
	///			--------------------------->>
	/// </para>
	/// </summary> 
	public class UIGrid : DataContainer, IDragMover {
		/// <summary> camera of item object </summary> 
		public Camera itemCamera;
		/// <summary> for camera moving </summary> 
		[NonSerialized]
		public UIDraggableCamera2 draggableCamera;
		/// <summary> reference slider to show relative position </summary> 
		public UISlider verticalSlider;
		/// <summary> reference slider to show relative position </summary> 
		public UISlider horizontalSlider;

		// item count each axis
		[SerializeField, HideInInspector]
		private int mRows = 10;
		[SerializeField, HideInInspector]
		private int mColumns = 10;
		/// <summary> ignore all input(ex. drag) </summary> 
		private bool mIgnoreInput = false;
		
		// ================== data serialization ==================
		[DataSerializable()]
		public bool noClipping = false;
		[DataSerializable()]
		public bool itemDraggable = false;
		[DataSerializable()]
		public bool dragFree = false;
		[DataSerializable()]
		public bool dragReplacable = false;
		[DataSerializable()]
		public bool dropReplacable = false;
		[DataSerializable()]
		public bool dragInList = false;
		//==========================================================

		/// <summary> use spring motion when camera stop moving </summary> 
		public bool moveWithSpring = false;
		/// <summary> camera scrolling is only occurred when user touch pad, not item </summary> 
		public bool scrollOnlyPad = false;
		/// <summary> pad controls items without dragging item </summary> 
		public UIBtnDragPad dragPad;
		/// <summary> template item </summary> 
		public UIGridItem itemTemplate;
		/// <summary> if there is no grid line(backTemplate==null), don't worry about it. </summary> 
		public UIGridItemBack backTemplate;
		/// <summary> position of template item : do not reference mTemplateTransform !!! </summary> 
		public UIWidget.Pivot pivot = UIWidget.Pivot.Left;

		public float backZ = 0.1f;
		/// <summary> the size of item </summary> 
		public Vector2 itemSize = new Vector2(500f, 100f);
		public Vector2 iTweenTime = new Vector2(0.5f, 0.5f);
		public iTween.EaseType iTweenEaseType = iTween.EaseType.easeInOutSine;

		/// <summary> visible items list shown in current camera </summary> 
		protected List<UIGridItem> mVisibleItems = new List<UIGridItem>();
		/// <summary> invisible items but not destroyed </summary> 
		protected List<UIGridItem> mSpareItems = new List<UIGridItem>();
		/// <summary> invisible </summary> 
		protected List<UIGridItemBack> mSpareBacks = new List<UIGridItemBack>();
		protected List<UIGridItem> mMovers = new List<UIGridItem>();
		protected Dictionary<ulong, List<UIGridItem>> mMoverDict = new Dictionary<ulong, List<UIGridItem>>();

		/// <summary> (min&max) scrolling range of grid vertically </summary> 
		[NonSerialized]
		public Vector2 scrollRowRange = Vector2.zero;
		/// <summary> (min&max) scrolling range of grid horizontally </summary> 
		[NonSerialized]
		public Vector2 scrollColRange = Vector2.zero;

		/// <summary> ignore all input(ex. drag) </summary> 
		public bool ignoreInput {
			get {
				return mIgnoreInput;
			}
			set {
				mIgnoreInput = value;
				if (draggableCamera) {
					draggableCamera.ignoreInput = mIgnoreInput;
				}
			}
		}
		/// <summary> total row </summary> 
		[DataSerializable()]
		public int rows {
			get {
				return mRows;
			}
			set {
				// Rows may only change before InitList. After initialization the setter throws,
				// but the new value has already been stored.
				if (mRows == value) return;
				mRows = value;
				mForceUpdate = true;
				if (mInitialized) {
					throw new Exception("NorneFen.UI.UIGrid.rows error : already initialized !!!");
				}
			}
		}
		/// <summary> total column </summary> 
		[DataSerializable()]
		public int columns {
			get {
				return mColumns;
			}
			set {
				// Same rule as rows: set columns before InitList.
				if (mColumns == value) return;
				mColumns = value;
				mForceUpdate = true;
				if (mInitialized) {
					throw new Exception("NorneFen.UI.UIGrid.rows error : already initialized !!!");
				}
			}
		}
		
		/// <summary> item bounds on world </summary> 
		private Bounds mItemWorldBounds;
		/// <summary> scroll range of camera. if this bounds is applied, item on grid line doesn't entered. </summary> 
		private Bounds mCameraBounds;
		/// <summary> item bounds on world </summary> 
		public Bounds itemWorldBounds { get { return mItemWorldBounds; } }
		/// <summary> scroll range of camera. if this bounds is applied, item on grid line doesn't entered. </summary> 
		public Bounds cameraBounds { get { return mCameraBounds; } }
		/// <summary> itemsCamera의 viewport 크기 </summary> 
		private Vector2 mViewportSize;
		/// <summary> itemsCamera의 viewport 크기 </summary> 
		public Vector2 viewportSize { get { return mViewportSize; } }
		/// <summary> the scroll amount of camera normalized from 0 to 1 </summary> 
		public Vector2 cameraScroll {
			get {
				// X is measured from the max edge and y from the min edge. A zero-size range
				// divides by zero and yields a non-finite value, whereas UpdateList checks for
				// that case before dividing.
				return new Vector2((mCameraBounds.max.x - mCameraPosition.x) / (mCameraBounds.max.x - mCameraBounds.min.x),
								   1f - (mCameraBounds.max.y - mCameraPosition.y) / (mCameraBounds.max.y - mCameraBounds.min.y));
			}
		}
		/// <summary> grid bounds on local position of mRoot </summary> 
		private Bounds mGridBounds;
		/// <summary> grid bounds on local position of mRoot </summary> 
		public Bounds gridBounds { get { return mGridBounds; } }
		protected UnityEngine.Camera mCamera;
		protected Transform mCameraTransform;
		/// <summary> all needed data. </summary> 
		protected UIGridItemData[,] mDataArray;
		/// <summary>
		/// itemize data array into 1-dimensional array to serialized and format.
		/// mDataArray values may be changed because of allocated object.
		/// </summary> 
		[JSONField("0")]
		public UIGridItemData[,] dataArray { get { return mDataArray; } }
		/// <summary> all backgroung object for grid line. </summary> 
		protected UIGridItemBack[,] mBackArray;
		protected Vector2 mScreenToWorld;
		/// <summary> the rect of camera </summary> 
		protected Rect mCameraRect;
		public Rect cameraRect { get { return mCameraRect; } }
		protected Rect mVisibleRect;
		/// <summary> total row count be able to show in current camera </summary> 
		protected int mVisibleRows;
		/// <summary> total column count be able to show in current camera </summary> 
		protected int mVisibleColumns;
		protected bool mInitialized = false;
		private bool mForceUpdate = false;
		/// <summary> strength of spring motion when camera stop moving </summary> 
		public float moveStrength {
			get {
				return mCameraSpring ? mCameraSpring.strength : 0f;
			}
			set {
				if (mCameraSpring) {
					mCameraSpring.strength = value;
				}
			}
		}
		/// <summary> use spring motion when camera stop moving </summary> 
		protected SpringPosition mCameraSpring;
		/// <summary> the position of camera transform.localPosition </summary> 
		private Vector3 mCameraPosition;
		/// <summary> local position of mTemplateTransform </summary> 
		public Vector3 templatePosition;
		/// <summary> template transform of item included any pivot </summary> 
		protected Transform mTemplateTransform;
		protected Transform mBackTemplateTransform;
		protected UIRoot mRoot;
		UIDummyWidget mHeadWidget;
		UIDummyWidget mTailWidget;
		
		/// <summary> constraint scroll range to scrollRowRange ~ scrollColRange </summary> 
		protected bool mConstraintScroll = false;
		/// <summary> constraint scroll range to scrollRowRange ~ scrollColRange </summary> 
		public bool constraintScroll {
			get {
				return mConstraintScroll;
			}
		}

		/// <summary>
		/// Packs row into the high 32 bits and column into the low 32 bits as a dictionary key for
		/// movers. The uint cast keeps a negative column from sign-extending over the row bits.
		/// Example: (2, 3) gives 0x0000000200000003.
		/// </summary>
		static public ulong MakeULong(int h, int l) {
			ulong u64 = (ulong)h;
			u64 = (u64 << 32) | (uint)l;
			return u64;
		}
		
		#region Unity Callback Functions
		
		/// <summary> callback of UIGridItem </summary> 
		virtual public void OnMoverMoved(UIGridItem mover, int prevRow, int prevColumn) { }
		/// <summary> callback of Init </summary> 
		virtual protected void OnPreInitList() { }
		/// <summary> callback of Init </summary> 
		virtual protected void OnPostInitList() { }
		virtual protected UIGridItemData NewGridItemData() {
			return new UIGridItemData();
		}

		virtual protected void Awake() {
			// The template and the item camera are required; everything else is looked up from
			// them.
			if(!(itemTemplate)) 	throw new Exception("Item Template can't be null !!!");
			if(!(itemCamera))		throw new Exception("Item Camera can't be null !!!");

			mRoot = NGUITools.FindInParents<UIRoot>(itemCamera.gameObject);

			draggableCamera = itemCamera.GetComponent<UIDraggableCamera2>();
			if (draggableCamera) {
				mCameraSpring = draggableCamera.GetComponent<SpringPosition>();
			}
			mCameraTransform = itemCamera.transform;

			// cache template item reference data
			itemTemplate.gameObject.SetActive(false);
			mTemplateTransform = itemTemplate.transform;
			templatePosition = mTemplateTransform.localPosition;
			if (backTemplate != null) {
				backTemplate.gameObject.SetActive(false);
				mBackTemplateTransform = backTemplate.transform;
			}
		}
		virtual protected void Start() {
			if (!mRoot) {
				mRoot = NGUITools.FindInParents<UIRoot>(itemCamera.gameObject);
			}
			RefreshDragInfo();
		}
		virtual protected void OnEnable() {
			if (dragPad) dragPad.RegisterMover(this);
		}
		virtual protected void OnDisable() {
			if (dragPad) dragPad.UnregisterMover(this);
		}
		virtual protected void OnDestroy() {
		}

		#endregion

		#region Public Utilities Functions
		/// <summary> refresh drag factor </summary> 
		public void RefreshDragInfo() {
			if (!mRoot) return;

			// convert drag delta(screen-scale) to item's world-scale
			Vector3 origin = itemCamera.ScreenToWorldPoint(Vector3.zero);
			Vector3 position = itemCamera.ScreenToWorldPoint(new Vector3(1f, 1f, 0f));
			mScreenToWorld = position - origin;
			mScreenToWorld.x /= mRoot.transform.localScale.x;
			mScreenToWorld.y /= mRoot.transform.localScale.x;
			
			if (draggableCamera) {
				// make bound of grid on world-space to arrange camera's bounds
				Vector3 top = mConstraintScroll ? GetOriginPosition(scrollRowRange.y - 1f, scrollColRange.x) - new Vector3(itemSize.x, itemSize.y) / 2f : GetOriginPosition(rows - 1, 0) - new Vector3(itemSize.x, itemSize.y) / 2f;
				Vector3 bottom = mConstraintScroll ? GetOriginPosition(scrollRowRange.x, scrollColRange.y - 1f) + new Vector3(itemSize.x, itemSize.y) / 2f : GetOriginPosition(0, columns - 1) + new Vector3(itemSize.x, itemSize.y) / 2f;

				top = draggableCamera.transform.parent.TransformPoint(top);
				bottom = draggableCamera.transform.parent.TransformPoint(bottom);

				Vector3 center = (top + bottom) / 2f;
				Vector2 v0 = itemCamera.ViewportToWorldPoint(Vector3.zero);
				Vector2 v1 = itemCamera.ViewportToWorldPoint(new Vector3(1f, 1f, 0f));
				mViewportSize = v1 - v0;
				// Size is twice the half-extent from center to bottom, so the box is symmetric
				// around the midpoint of the two corners.
				Bounds gridBound = new Bounds(center, (bottom - center) * 2f);
				draggableCamera.rootForBounds = mBackTemplateTransform != null ? mBackTemplateTransform.parent : mTemplateTransform.parent;
				draggableCamera.UpdateBounds();
				draggableCamera.ForceBounds(gridBound);
				UpdateBounds(mConstraintScroll);
			}
		}
		public void SetConstraintScroll(Vector2 rangeRow, Vector2 rangeCol) {
			mConstraintScroll = true;
			scrollRowRange = rangeRow;
			scrollColRange = rangeCol;
			RefreshDragInfo();
		}
		public void ResetConstraintScroll() {
			mConstraintScroll = false;
			RefreshDragInfo();
		}
		public void ChangeItemCamera(Camera cam) {
			itemCamera = cam;
			draggableCamera = itemCamera.GetComponent<UIDraggableCamera2>();
			if (draggableCamera) {
				mCameraSpring = draggableCamera.GetComponent<SpringPosition>();
			}
			mCameraTransform = itemCamera.transform;
			RefreshDragInfo();
		}
		/// <summary> if your item data is modified you can regenerate all data </summary> 
		public virtual void InitData() {
			ClearData();
			mDataArray = new UIGridItemData[rows, columns];
			mBackArray = new UIGridItemBack[rows, columns];
			for (int i = 0; i < rows; i++) {
				for (int j = 0; j < columns; j++) {
					mDataArray[i, j] = NewGridItemData();
					mDataArray[i, j]._InitItem(this, i, j);
				}
			}
		}
		/// <summary> all data is destroyed </summary> 
		public virtual void ClearData() {
			if (mDataArray == null) return;
			foreach (UIGridItemData d in mDataArray) {
				d._ReleaseItem();
			}
			mDataArray = null;
		}
		/// <summary> all alive items are freed, but not includes 'Mover' items </summary> 
		public virtual void InitList() {
			PerfTimer.Start("UIGrid.InitList");

			// no data exist yet!
			if (mDataArray == null) {
				InitData();
			}
			// reset item list if already initialized
			if (mInitialized) {
				ResetList();
				return;
			}
			PerfTimer.AddItem("InitData,ResetList", "UIGrid.InitList");

			// grid variables
			UICameraScaler scaler = itemCamera.GetComponent<UICameraScaler>();
			if (scaler) {
				scaler.Align(false);
			}
			// Camera rect height is taken as Screen.height times orthographicSize, and width
			// follows from the aspect ratio.
			mCameraRect.height = Screen.height * itemCamera.orthographicSize;
			mCameraRect.width = mCameraRect.height * itemCamera.aspect;
			mCameraRect.center = mCameraTransform.localPosition;
			mCameraPosition = mCameraTransform.localPosition;

			// Two extra cells cover the partly shown cells at both edges. Example: width 1000 with
			// 500-wide items gives 2 + 2 = 4 columns.
			mVisibleColumns = (int)(mCameraRect.width / itemSize.x) + 2;
			mVisibleRows = (int)(mCameraRect.height / itemSize.y) + 2;
			mGridBounds.center = mTemplateTransform.localPosition;
			mGridBounds.size = Vector3.zero;

			ApplyPivot();
			OnPreInitList();
			PerfTimer.AddItem("Pivot,OnPreInitList", "UIGrid.InitList");
		
			// add items
			if (noClipping) {
				for (int i = 0; i < rows; i++) {
					for (int j = 0; j < columns; j++) {
						AddItem(i, j);
					}
				}
			}
			// add dummy objects(in grid size) to adjust camera bounds
			else if (rows != 0 && columns != 0) {
				if (!mHeadWidget) mHeadWidget = new GameObject("HeadWidget").AddComponent<UIDummyWidget>();
				mHeadWidget.transform.parent = mTemplateTransform.parent;
				mHeadWidget.transform.localPosition = GetOriginPosition(0, 0);
				mHeadWidget.transform.localScale = new Vector3(1, 1, 1);
				mHeadWidget.SetDimensions((int)itemSize.x, (int)itemSize.y);
				mHeadWidget.gameObject.layer = itemTemplate.gameObject.layer;

				// A 1x1 grid needs only the head widget, because the tail would sit on the same
				// cell.
				if (rows - 1 != 0 || columns - 1 != 0) {
					if (!mTailWidget) mTailWidget = new GameObject("TailWidget").AddComponent<UIDummyWidget>();
					mTailWidget.transform.parent = mTemplateTransform.parent;
					mTailWidget.transform.localPosition = GetOriginPosition(rows - 1, columns - 1);
					mTailWidget.transform.localScale = new Vector3(1, 1, 1);
					mTailWidget.SetDimensions((int)itemSize.x, (int)itemSize.y);
					mTailWidget.gameObject.layer = itemTemplate.gameObject.layer;
				}
			}
			PerfTimer.AddItem("AddItem", "UIGrid.InitList");
			
			// The visible rect is the camera rect grown by one item on every side. Cells are
			// therefore created one step before they scroll into view and kept one step after they
			// leave. Example: a 1000x600 camera with 500x100 items gives a 2000x800 visible rect.
			mVisibleRect = mCameraRect;
			mVisibleRect.width += itemSize.x * 2;			// 화면을 4등분하여 가운데에 위치(실제보다 더 크게 그림)
			mVisibleRect.height += itemSize.y * 2;
			mVisibleRect.x -= itemSize.x;
			mVisibleRect.y -= itemSize.y;

			if (draggableCamera) {
				RefreshDragInfo();
			}
			PerfTimer.AddItem("DraggableCamera", "UIGrid.InitList");
			// mInitialized must be set before MoveToStart and UpdateList, because UpdateList
			// returns at once while it is false. mForceUpdate makes the first pass run even if the
			// camera did not move.
			mInitialized = true;
			MoveToStart();
			mForceUpdate = true;
			// 가장 mVisibleRect에 보이는 최초의 아이템을 만듬
			UpdateList();
			
			OnPostInitList();
			PerfTimer.AddItem("UpdateList,OnPostInitList", "UIGrid.InitList");
		}

		/// <summary> Calculate bounds ! </summary> 
		public void UpdateBounds(bool useForceBounds) {
			if (!draggableCamera) return;

			mItemWorldBounds = new Bounds();
			// 0,0 index' top-left ~ rows-1,columns-1 index' bottom-right
			Vector3 a = GetOriginPosition(0, 0) + new Vector3(-itemSize.x / 2f, itemSize.y / 2f);
			// Opposite corner: bottom-right of the last cell. Together with a, this spans the
			// whole grid in world space.
			Vector3 b = GetOriginPosition(rows - 1, columns - 1) + new Vector3(itemSize.x / 2f, -itemSize.y / 2f);
			a = mTemplateTransform.parent.transform.TransformPoint(a);
			b = mTemplateTransform.parent.transform.TransformPoint(b);
			mItemWorldBounds.Encapsulate(a);
			mItemWorldBounds.Encapsulate(b);
			// A grid shorter or narrower than the viewport is stretched from its top-left corner
			// to one viewport size. This keeps the camera from being clamped to a range smaller
			// than what it shows.
			if (mItemWorldBounds.size.y < mViewportSize.y) {
				mItemWorldBounds.Encapsulate(a + Vector3.down * mViewportSize.y);
			}
			if (mItemWorldBounds.size.x < mViewportSize.x) {
				mItemWorldBounds.Encapsulate(a + Vector3.right * mViewportSize.x);
			}

			// update grid camera bounds
			if (!useForceBounds) {
				draggableCamera.UpdateBounds();
			}
			else {
				draggableCamera.ForceBounds(mItemWorldBounds);
			}

			// update constrain camera bounds
			// get local-space bounds of camera
			Vector3 originPos = mCameraTransform.localPosition;

			// calc max boundary
			mCameraTransform.localPosition = GetOriginPosition(rows - 1, columns - 1);
			draggableCamera.ConstrainToBounds(true);
			Vector3 max = mCameraTransform.localPosition;

			// calc min boundary
			mCameraTransform.localPosition = GetOriginPosition(0, 0);
			draggableCamera.ConstrainToBounds(true);
			Vector3 min = mCameraTransform.localPosition;

			// Row index grows downward (y = -row * itemSize.y), so the probe at row 0 has the
			// larger y. Swapping y gives SetMinMax a true min and max.
			float temp = min.y;
			min.y = max.y;
			max.y = temp;
			mCameraBounds.SetMinMax(min, max);
			mCameraTransform.localPosition = originPos;
		}

		/// <summary> All items are refreshed with data changed </summary> 
		public void ResetList() {
			foreach (UIGridItem item in mVisibleItems) {
				item._InitItem(this, GetItemData(item.row, item.column));
			}
		}
		/// <summary> All items are destroyed, but not includes 'Mover' items. </summary> 
		public virtual void ClearList() {
			ClearList(true);
		}
		/// <summary> A specific condition(DataManager destroy) </summary> 
		public virtual void ClearList(bool includeSpare) {
			// data array removing
			ClearData();
			
			// visible objects to be spare
			if (!includeSpare) {
				// spared
				foreach (UIGridItem item in mVisibleItems) {
					// Kept for reuse: released, hidden and pooled as spares rather than returned
					// to the cache.
					item._ReleaseItem();
					item.gameObject.SetActive(false);
					mSpareItems.Add(item);
				}
				if (mBackArray != null) {
					foreach (UIGridItemBack item in mBackArray) {
						if (item == null) continue;
						item.gameObject.SetActive(false);
						mSpareBacks.Add(item);
					}
				}
			}
			// destroy all items
			else {
				foreach (UIGridItem item in mVisibleItems) {
					item._ReleaseItem();
					// Everything goes back to the object cache, spares included, and both spare
					// lists are emptied.
					ManagerBase<ObjectCacheManager>.instance.Return(item.gameObject);
				}
				if (mBackArray != null) {
					foreach (UIGridItemBack item in mBackArray) {
						if (item != null) {
							ManagerBase<ObjectCacheManager>.instance.Return(item.gameObject);
						}
					}
				}
				
				// destoryed spare items
				foreach (UIGridItem item in mSpareItems) {
					ManagerBase<ObjectCacheManager>.instance.Return(item.gameObject);
				}
				mSpareItems.Clear();
				foreach (UIGridItemBack item in mSpareBacks) {
					ManagerBase<ObjectCacheManager>.instance.Return(item.gameObject);
				}
				mSpareBacks.Clear();
			}
			mVisibleItems.Clear();
			// Clearing marks the grid uninitialized, so the next InitList rebuilds data and layout
			// from scratch.
			mDataArray = null;
			mBackArray = null;

			mInitialized = false;
		}

		#endregion

		#region Private Utilities Functions
		/// <summary> local position of mTemplateTransform </summary> 
		private void ApplyPivot() {
			// Shifts the template from its stored position so the pivot picks which part of the
			// grid sits at templatePosition. Example: 5 columns of 100 with pivot Center gives x
			// -200, which centres the grid horizontally. A positive y moves the first row up.
			Vector2 leftTop = new Vector2(itemSize.x * (columns - 1), itemSize.y * (rows - 1));

			if (pivot == UIWidget.Pivot.Top || pivot == UIWidget.Pivot.Center || pivot == UIWidget.Pivot.Bottom) {
				leftTop.x *= -0.5f;
			}
			else if (pivot == UIWidget.Pivot.TopRight || pivot == UIWidget.Pivot.Right || pivot == UIWidget.Pivot.BottomRight) {
				leftTop.x *= -1f;
			}
			else {
				leftTop.x = 0f;
			}

			if (pivot == UIWidget.Pivot.Left || pivot == UIWidget.Pivot.Center || pivot == UIWidget.Pivot.Right) {
				leftTop.y *= 0.5f;
			}
			else if (pivot == UIWidget.Pivot.BottomLeft || pivot == UIWidget.Pivot.Bottom || pivot == UIWidget.Pivot.BottomRight) {
				leftTop.y *= 1f;
			}
			else {
				leftTop.y = 0f;
			}

			mTemplateTransform.localPosition = templatePosition + new Vector3(leftTop.x, leftTop.y);
		}
		
		/// <summary>
		/// Camera target in fractional cell units for the chosen pivot. For left/top pivots, the
		/// camera centre is set half a screen in from cell 0. Example: a 1000-wide camera with
		/// 500-wide items gives col 0.5.
		/// </summary>
		public void MoveToStart() {
			float row = 0f;
			float col = 0f;
			float colNum = mCameraRect.width / itemSize.x;
			float rowNum = mCameraRect.height / itemSize.y;

			// 피벗에 따라 카메라가 보여주는 위치를 계산하여 이동(위 함수와 달리 강제적 이동)
			if (pivot == UIWidget.Pivot.Top || pivot == UIWidget.Pivot.Center || pivot == UIWidget.Pivot.Bottom) {
				col = (columns - 1) / 2f;
			}
			else if (pivot == UIWidget.Pivot.TopRight || pivot == UIWidget.Pivot.Right || pivot == UIWidget.Pivot.BottomRight) {
				col = columns - (colNum - 1f) / 2f;
			}
			else {
				col = (colNum - 1f) / 2f;
			}

			if (pivot == UIWidget.Pivot.Left || pivot == UIWidget.Pivot.Center || pivot == UIWidget.Pivot.Right) {
				row = (rows - 1) / 2f;
			}
			else if (pivot == UIWidget.Pivot.BottomLeft || pivot == UIWidget.Pivot.Bottom || pivot == UIWidget.Pivot.BottomRight) {
				row = rows - (rowNum - 2f) / 2f;
			}
			else {
				row = (rowNum - 1f) / 2f;
			}

			// Teleports with no animation, so the first UpdateList builds cells around the final
			// position.
			MoveToItem(row, col, true);
		}
		#endregion

		#region CRUD
		/// <summary> Add item </summary> 
		public UIGridItem AddItem(int row, int col) {
			return AddItem(row, col, false);
		}
		/// <summary> Add item </summary> 
		public UIGridItem AddItem(int row, int col, bool invulnerable) {
			return AddItem(row, col, invulnerable, true);
		}
		/// <summary> Add item </summary> 
		public UIGridItem AddItem(int index, bool invulnerable) {
			// A flat index is laid out row by row. Example: with 4 columns, index 9 is row 2,
			// column 1.
			return AddItem(index / columns, index % columns, invulnerable);
		}
		/// <summary> Add item </summary> 
		public UIGridItem AddItem(int row, int col, bool invulnerable, bool addToArray) {
			if (Application.isPlaying == false) {
				throw new Exception("UIGrid.AddItem() is called in Editor Mode");
			}
			PerfTimer.Start("UIGrid.AddItem");
			UIGridItem spawn = null;
			if (mSpareItems.Count != 0) {
				spawn = mSpareItems[0];
				mSpareItems.RemoveAt(0);
			}
			else {
				spawn = ManagerBase<ObjectCacheManager>.instance.Instantiate<UIGridItem>(itemTemplate, mTemplateTransform.parent);
			}
			PerfTimer.AddItem("Instantiate", "UIGrid.AddItem");

			Transform trans = spawn.transform;
			spawn.gameObject.SetActive(true);
			spawn.SetPosition(GetOriginPosition(row, col));
			spawn.invulnerable = invulnerable;
			spawn._InitItem(this, GetItemData(row, col));
			mGridBounds.Encapsulate(trans.localPosition);
			PerfTimer.AddItem("Activate,InitItem", "UIGrid.AddItem");

			// 화면에 보이는 아이템 리스트에 등록
			if (addToArray) {
				mVisibleItems.Add(spawn);
				if (mBackArray != null && mBackArray[row, col] == null) {
					UIGridItemBack back = null;
					// 아이템 캐싱
					if (mSpareBacks.Count != 0) {
						back = mSpareBacks[0];
						mSpareBacks.RemoveAt(0);
					}
					else if (backTemplate != null) {
						back = ManagerBase<ObjectCacheManager>.instance.Instantiate<UIGridItemBack>(backTemplate);
					}
					if (back != null) {
						InitItemBack(back, row, col);
					}
					mBackArray[row, col] = back;
				}
			}
			PerfTimer.AddItem("ItemBack", "UIGrid.AddItem");
			return spawn;
		}
		protected void InitItemBack(UIGridItemBack back, int row, int column) {
			Transform xform = back.transform;
			back.gameObject.SetActive(true);
			Vector3 pos = GetOriginPosition(row, column);
			pos.z = backZ;
			xform.localPosition = pos;
			back._InitBack(this, row, column);
		}
		/// <summary> Only items on camera update exist. </summary> 
		protected void UpdateList() {
			if (!mInitialized) return;
			// Rebuilding is skipped while the camera has not moved, unless a forced refresh was
			// requested.
			if (!mForceUpdate && mCameraPosition == mCameraTransform.localPosition) return;
			mForceUpdate = false;
			mCameraPosition = mCameraTransform.localPosition;
			
			// update scrollbar
			if (verticalSlider) {
				if (mCameraBounds.max.y == mCameraBounds.min.y) {
					verticalSlider.value = 0f;
				}
				else {
					verticalSlider.value = 1f -
										   (mCameraBounds.max.y - mCameraPosition.y) /
										   (mCameraBounds.max.y - mCameraBounds.min.y);
				}
			}
			if (horizontalSlider) {
				if (mCameraBounds.max.x == mCameraBounds.min.x) {
					horizontalSlider.value = 0f;
				}
				else {
					horizontalSlider.value = (mCameraBounds.max.x - mCameraPosition.x) /
											 (mCameraBounds.max.x - mCameraBounds.min.x);
				}
			}
			
			mCameraRect.center = mCameraTransform.localPosition;
			mVisibleRect.center = new Vector2(mCameraPosition.x, mCameraPosition.y);
			
			// noClipping이면 지울 것이 없다. 모두 보인다.
			if (noClipping) return;
			
			// 리스트에 있는 아이템이 보이지 않는 곳에 위치하면 캐싱(메모리에서 해제, Spare List에 등록)
			for (int i = 0; i < mVisibleItems.Count; i++) {
				UIGridItem item = mVisibleItems[i];
				// not invulnerable and 
				if (item.invulnerable) continue;
				// not visible position
				if (mVisibleRect.Contains(GetOriginPosition(item.row, item.column))) continue;
				// The data's link to its object is cleared first, so the creation loop below sees
				// the cell as empty and can refill it later.
				item.itemData.gridItem = null;
				mVisibleItems.RemoveAt(i--);
				mSpareItems.Add(item);
				UIGridItemBack removeBack = mBackArray[item.row, item.column];
				if (removeBack != null) {
					removeBack.gameObject.SetActive(false);
					mSpareBacks.Add(removeBack);
					mBackArray[item.row, item.column] = null;
				}
				item._ReleaseItem();
				item.gameObject.SetActive(false);
			}
			
			// row, column의 시작과 끝
			int rowBegin = (int)Mathf.Clamp((mTemplateTransform.localPosition.y - mVisibleRect.y - mVisibleRect.height) / itemSize.y + 1f, 0f, rows);
			int colBegin = (int)Mathf.Clamp(((-mTemplateTransform.localPosition.x + mVisibleRect.x)) / itemSize.x + 1f, 0, columns);
			int rowEnd = Mathf.Min(rowBegin + mVisibleRows, rows);
			int colEnd = Mathf.Min(colBegin + mVisibleColumns, columns);

			// 화면에 보이는 곳 중 생성 안된 아이템은 생성이 필요
			for (int i = rowBegin; i < rowEnd; i++) {
				for (int j = colBegin; j < colEnd; j++) {
					// Cells that already have an object, including invulnerable ones kept off
					// screen, are not created twice.
					if (GetItemData(i, j).gridItem != null) continue;
					Vector3 itemLocalPos = mTemplateTransform.localPosition + new Vector3(j * itemSize.x, -i * itemSize.y);
					if (mVisibleRect.Contains(itemLocalPos)) {
						AddItem(i, j);
					}
				}
			}
		}

		/// <summary> Update. what you want to change the grid size etc.. </summary> 
		virtual protected void Update() {
			// dirty camera reference
			if (!mRoot) {
				mRoot = NGUITools.FindInParents<UIRoot>(itemCamera.gameObject);
				RefreshDragInfo();
			}
			
			UpdateList();
		}

		#endregion

		#region Move Functions
		/// <summary> move to a specific item position, set immediate to true to teleport instantly </summary> 
		public void MoveToItem(float row, float col, bool immediate) {
			MoveToPosition(GetOriginPosition(row, col), immediate, false, -1f);
		}
		public void MoveToItem(float row, float col, bool immediate, float duration) {
			MoveToPosition(GetOriginPosition(row, col), immediate, false, duration);
		}
		public void MoveToItem(float row, float col, bool immediate, bool freeMove, float duration) {
			MoveToPosition(GetOriginPosition(row, col), immediate, freeMove, duration);
		}
		public void MoveToItem(int row, int col, bool immediate) {
			MoveToPosition(GetOriginPosition(row, col), immediate, false, -1f);
		}
		public void MoveToItem(int row, int col, bool immediate, float duration) {
			MoveToPosition(GetOriginPosition(row, col), immediate, false, duration);
		}
		public void MoveToItem(int row, int col, bool immediate, bool freeMove, float duration) {
			MoveToPosition(GetOriginPosition(row, col), immediate, freeMove, duration);
		}
		public void MoveToWorldPosition(Vector3 position, bool immediate, bool freeMove, float duration) {
			MoveToPosition(mCameraTransform.parent.InverseTransformPoint(position), immediate, freeMove, duration);
		}
		/// <summary> center to center </summary> 
		public void MoveToPosition(Vector3 position, bool immediate, float duration) {
			MoveToPosition(position, immediate, false, duration);
		}
		/// <summary> center to center </summary> 
		public void MoveToPosition(Vector3 position, bool immediate, bool freeMove, float duration) {
			// The requested position is applied at once and clamped. Unless freeMove is set, the
			// axis the camera does not scroll on is held fixed. For animated moves, the clamped
			// result becomes the target and the camera is put back where it started.
			if (!draggableCamera) return;
			Vector3 constraint = mCameraTransform.localPosition;
			if (!freeMove && draggableCamera) {
				if (draggableCamera.scrollType == UIDraggableCamera2.ScrollType.Horizontal) {
					position.y = constraint.y;
				}
				else if (draggableCamera.scrollType == UIDraggableCamera2.ScrollType.Vertical) {
					position.x = constraint.x;
				}
			}
			mCameraTransform.localPosition = position;
			if (draggableCamera) {
				draggableCamera.ConstrainToBounds(!freeMove);
			}
			// Any spring or iTween move still running is stopped so it cannot fight the new
			// target.
			StopMove();
			if (immediate) return;
			if (moveWithSpring && mCameraSpring) {
				if (immediate) {
					mCameraSpring.enabled = false;
				}
				else {
					position = mCameraTransform.position;
					mCameraTransform.localPosition = constraint;
					mCameraSpring.target = position;
					// The spring target is in world space because it was read from
					// transform.position.
					mCameraSpring.worldSpace = true;
					mCameraSpring.enabled = true;
				}
			}
			else {
				position = mCameraTransform.localPosition;
				mCameraTransform.localPosition = constraint;
				iTween.MoveTo(mCameraTransform.gameObject, iTween.Hash("position", position,
																	   "islocal", true,
																	   "time", duration <= 0f ? UnityEngine.Random.Range(iTweenTime.x, iTweenTime.y) : duration,
																	   "easeType", iTweenEaseType.ToString()));
			}
		}
		public void StopMove() {
			if (mCameraSpring) {
				mCameraSpring.enabled = false;
			}
			if (draggableCamera) {
				iTween.Stop(draggableCamera.gameObject, "move");
			}
		}
		public void UpdatePositions() {
			foreach (UIGridItem item in mVisibleItems) {
				item.SetPosition(GetOriginPosition(item.row, item.column));
			}
		}
		public Vector3 GetOriginPosition(float row, float col) {
			// The offset hook receives truncated indices, so fractional positions share the offset
			// of the cell they start in.
			return mTemplateTransform.localPosition + new Vector3(col * itemSize.x, -row * itemSize.y) + GetOriginPositionOffset((int)row, (int)col);
		}
		public Vector3 GetOriginPosition(int row, int col) {
			return mTemplateTransform.localPosition + new Vector3(col * itemSize.x, -row * itemSize.y) + GetOriginPositionOffset(row, col);
		}
		virtual public Vector3 GetOriginPositionOffset(int row, int col) { return Vector3.zero; }
		#endregion

		#region Query Functions
		/// <summary> 위치가 row, col인 아이템 데이터를 가져옴 </summary> 
		public UIGridItemData GetItemData(int row, int col) {
			if (row < 0 || row >= rows || col < 0 || col >= columns) {
				return null;
			}
			return mDataArray[row, col];
		}
		/// <summary> 위치가 index(0 ~ rows*columns-1)인 아이템 데이터를 가져옴 </summary> 
		public UIGridItemData GetItemData(int index) { return GetItemData(index / columns, index % columns); }
		/// <summary> 위치가 row, col인 아이템을 가져옴 </summary> 
		public UIGridItem GetItem(int row, int col) {
			if (row < 0 || row >= rows || col < 0 || col >= columns) {
				return null;
			}
			return mDataArray[row, col].gridItem;
		}
		/// <summary> 위치가 index(0 ~ rows*columns-1)인 아이템을 가져옴 </summary> 
		public UIGridItem GetItem(int index) { return GetItem(index / columns, index % columns); }

		/// <summary> 위치가 row, col인이 아이템 배경을 가져옴 </summary> 
		public UIGridItemBack GetItemBack(int row, int col) {
			if (row < 0 || row >= rows || col < 0 || col >= columns) {
				return null;
			}
			return mBackArray[row, col];
		}
		
		public UIGridItem[] GetMover(int row, int col) {
			ulong hash = MakeULong(row, col);
			if (mMoverDict.ContainsKey(hash)) {
				return mMoverDict[hash].ToArray();
			}
			return null;
		}

		/// <summary> Local Position을 기준으로 계산. (UIGridItemData를 위해 UIGridItemData내 GetItemRowColumn 함수 참조) </summary> 
		public bool GetItemData(Vector2 position, out int row, out int col, out UIGridItemData item) {
			Vector2 pos = position - new Vector2(mTemplateTransform.localPosition.x, mTemplateTransform.localPosition.y);
			// 반올림 처리
			col = (int)(pos.x / itemSize.x + 0.5f);
			// Y falls as rows grow, so it is negated. Example: y -140 with 100-tall items gives
			// row 1.
			row = (int)-(pos.y / itemSize.y - 0.5f);
			if (row >= 0 && row < rows && col >= 0 && col < columns) {
				item = mDataArray[row, col];
				return true;
			}
			item = null;
			return false;
		}
		#endregion

		#region Data Management Functions
		public virtual void ReplaceItems(UIGridItemData item1, UIGridItemData item2, bool immediate, int springStrength) {
			ReplaceItems(item1, item2, immediate, true, true, springStrength);
		}
		public virtual void ReplaceItems(UIGridItemData item1, UIGridItemData item2, bool immediate, bool move1, bool move2, int springStrength) {
			// store previous index
			int row = item1.row;
			int col = item1.column;
			// if item(s) are not allocated, create item object
			if (item1.gridItem == null && mVisibleRect.Contains(GetOriginPosition(item2.row, item2.column))) {
				AddItem(item1.row, item1.column);
			}
			if (item2.gridItem == null && mVisibleRect.Contains(GetOriginPosition(item1.row, item1.column))) {
				AddItem(item2.row, item2.column);
			}
			
			// replace
			item1.row = item2.row;
			item1.column = item2.column;
			item2.row = row;
			item2.column = col;
			// Each data object is written back at its new cell, so the array and each item's
			// row/column stay in agreement.
			mDataArray[item1.row, item1.column] = item1;
			mDataArray[item2.row, item2.column] = item2;

			// replace back
			if (mBackArray != null) {
				if (mBackArray[item1.row, item1.column] != null) {
					mBackArray[item1.row, item1.column].itemData = item1;
				}
				if (mBackArray[item2.row, item2.column] != null) {
					mBackArray[item2.row, item2.column].itemData = item2;
				}
			}

			// reposition or move
			if (immediate) {
				if (item1.gridItem && move1) {
					item1.gridItem.SetPosition(GetOriginPosition(item1.row, item1.column));
				}
				if (item2.gridItem && move2) {
					item2.gridItem.SetPosition(GetOriginPosition(item2.row, item2.column));
				}
			}
			else {
				if (item1.gridItem && move1) {
					item1.gridItem.MoveToPosition(GetOriginPosition(item1.row, item1.column), springStrength);
				}
				if (item2.gridItem && move2) {
					item2.gridItem.MoveToPosition(GetOriginPosition(item2.row, item2.column), springStrength);
				}
			}
			OnReplaceItems(item1, item2);
		}
		/// <summary>
		/// <para> replace grid data </para>
		/// </summary>
		public void ReplaceItems(UIGridItemData item1, UIGridItemData item2, bool immediate) {
			ReplaceItems(item1, item2, immediate, 0);
		}
		#endregion

		#region Drag & Drop Callback Functions
		/// <summary> callback of UIGridItem. 아이템 드래그시 적용됨 </summary> 
		virtual public void OnDragItem(UIGridItem item, Vector2 delta) {
			if (dragReplacable) {
				// Each pass moves the item at most one row and one column toward the drag offset.
				// The loop ends when the clamped target is the current cell, the item refuses that
				// cell, or the cell has no data.
				while (true) {
					int row = item.row;
					int col = item.column;
					Vector3 off = item.draggingOffset;
					
					if (off.x > itemSize.x / 2f) {
						col++;
					}
					else if (off.x < -itemSize.x / 2f) {
						col--;
					}
					if (off.y > itemSize.y / 2f) {
						row--;
					}
					else if (off.y < -itemSize.y / 2f) {
						row++;
					}
					
					row = Mathf.Clamp(row, 0, rows - 1);
					col = Mathf.Clamp(col, 0, columns - 1);
					
					if (row == item.row && col == item.column) break;
					if (!item.IsDraggableTo(row, col)) break;

					UIGridItemData otherItem = GetItemData(row, col);
					if (otherItem == null) break;
					ReplaceItems(item.itemData, otherItem, false);
				}
			}
		}
		/// <summary> callback of UIBtnDragPad. 패드를 조정함에 따라 적용됨. </summary> 
		public void OnMovePad(Vector2 dragDelta, Vector2 dragSum) {
			// 한번에 cameraBounds의 1.5배수 만큼 이동
			Vector3 delta = new Vector3(-dragDelta.x * cameraBounds.size.x * 1.5f, -dragDelta.y * cameraBounds.size.y * 1.5f, 0f);
			MoveToPosition(mCameraTransform.localPosition + delta, true, 0f);
		}
		/// <summary> for update item in drag pad </summary> 
		virtual public void OnDragMover(UIGridItem mover, Vector2 delta) { }
		public Vector2 CalcScreenPoint(Vector2 point) {
			point.x *= mScreenToWorld.x;
			point.y *= mScreenToWorld.y;
			return point;
		}
		virtual public bool OnDropItem(UIGridItem item, GameObject drop) {
			// Movers are never swapped by a drop and always snap back to their own cell.
			if (item.mover) {
				item.MoveToItem(item.row, item.column, 10);
				return true;
			}
			if (dropReplacable) {
				int row, col;
				UIGridItemData dropItem = null;
				// A drop onto its own cell is not a swap; the item springs back instead.
				if (GetItemData(item.transform.localPosition, out row, out col, out dropItem) && dropItem != item.itemData) {
					ReplaceItems(item.itemData, dropItem, false);
					return true;
				}
				item.MoveToItem(item.row, item.column, 10);
			}
			else {
				item.MoveToItem(item.row, item.column, 10);
			}
			return false;
		}
		/// <summary> callback of UIGridItem. </summary> 
		virtual public void OnScrollEnd(UIGridItem item) { }
		virtual public void OnReplaceItems(UIGridItemData item1, UIGridItemData item2) {
			item1.OnReplaced(item2.row, item2.column);
			item2.OnReplaced(item1.row, item1.column);
			if (item1.gridItem) {
				item1.gridItem.OnReplaced(item2.row, item2.column);
			}
			if (item2.gridItem) {
				item2.gridItem.OnReplaced(item1.row, item1.column);
			}
		}
		#endregion		// Callback Functions

		#region Mover Management Functions
		/// <summary> callback of UIGridItem </summary> 
		public void MoverMoved(UIGridItem mover, int prevRow, int prevColumn) {
			ulong prevHash = MakeULong(prevRow, prevColumn);
			// The mover must already be listed under its previous cell, or the dictionary lookup
			// throws.
			List<UIGridItem> prevMoverList = mMoverDict[prevHash];
			for (int i = 0; i < prevMoverList.Count; ++i ) {
				if (prevMoverList[i] == mover) {
					prevMoverList.RemoveAt(i--);
				}
			}
		
			ulong hash = MakeULong(mover.row, mover.column);
			if (!mMoverDict.ContainsKey(hash)) {
				mMoverDict.Add(hash, new List<UIGridItem>());
			}
			mMoverDict[hash].Add(mover);
			OnMoverMoved(mover, prevRow, prevColumn);
		}
		public UIGridItem SpawnMover(UIGridItem template, int row, int col) {
			if (Application.isPlaying == false) {
				throw new Exception("UIGrid.SpawnMover() is called in Editor Mode");
			}
			if (template == null) {
				template = itemTemplate;
			}
			// Movers are created under the template's parent, so they share the grid's local
			// space.
			UIGridItem spawn = ManagerBase<ObjectCacheManager>.instance.Instantiate<UIGridItem>(template, itemTemplate.transform.parent, true);
			if (spawn == null) {
				throw new Exception("NorneFen.UI.UIGrid.SpawnMover() error : failed to instantiate !!!");
			}
			// Movers get their own data object flagged as mover and are not stored in the data
			// array. They are tracked by cell in mMoverDict instead.
			UIGridItemData data = NewGridItemData();
			data.mover = true;
			data._InitItem(this, row, col);

			spawn.mover = true;
			spawn._InitItem(this, data);
			mMovers.Add(spawn);

			ulong hash = MakeULong(row, col);
			if (!mMoverDict.ContainsKey(hash)) {
				mMoverDict.Add(hash, new List<UIGridItem>());
			}
			mMoverDict[hash].Add(spawn);
			return spawn;
		}
		public void RemoveMover(UIGridItem mover) {
			List<UIGridItem> moverList;
			if (mMoverDict.TryGetValue(MakeULong(mover.row, mover.column), out moverList)) moverList.Remove(mover);
			mover.itemData._ReleaseItem();
			mover._ReleaseItem();
			// The mover is taken out of mMovers here, and out of its mMoverDict entry above.
			mMovers.Remove(mover);
			ManagerBase<ObjectCacheManager>.instance.Return(mover.gameObject);
		}
		#endregion
	}
}
