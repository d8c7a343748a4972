/*
 * Toolbar of in-game items shown as a single row. Clicking a slot sets pendingUseItem. Its setter
 * shows or hides the use-item objects, the confirm panel and this toolbar, and restores the BGM
 * volume when the item is cleared. An item then reaches ConfirmUseItem or CancelUseItem by one of
 * three paths: directly, through the confirm panel, or by tapping the cursor's cell. The tap
 * arrives through PSALogic's onPreOpenCell callback. Online coin-priced items first check the
 * diamond count on the server. Start registers the event and PSALogic handlers, and OnDestroy
 * removes them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NorneFen;
using NorneFen.Util;
using NorneFen.FX;
using NorneFen.Network;
using NorneFen.UI;

namespace PopStarArcade
{
	public class UIItemInventory : UIItemStorage
	{
		/// <summary>
		/// Every live inventory is added in Awake and removed in OnDestroy, so UpdateUsables can
		/// reach all of them.
		/// </summary>
		public	static	HashSet<UIItemInventory>	instances = new HashSet<UIItemInventory>();
		
		public	GameObject[]		useItemObjects = new GameObject[0];
		public	GameObject			useItemConfirm;
		/// <summary>
		/// Factor applied to the BGM volume while an item is pending; the volume returns to 1 when
		/// the item is cleared.
		/// </summary>
		public	float				volumeScale = 0.3f;
		public	bool				needConfirm = true;
		
		private	bool				mIsPlaying = false;
		
		protected	ItemInstance	mPendingUseItem = null;
		[DataObservable] public ItemInstance	pendingUseItem
		{
			get { return mPendingUseItem; }
			set
			{
				mPendingUseItem = value;
				if (mPendingUseItem != null)
				{
					// Setting a non-null item refreshes the observed data. Each assignment, even
					// of the same value, runs the whole setter again.
					UpdateData();
				}
				else
				{
					SoundManager.instance.ScaleVolume(SoundType.BGM, 1, 1);
				}
				
				// All of the visibility changes below happen only when at least one use-item
				// object is configured.
				if (useItemObjects.Length > 0)
				{
					foreach (GameObject item in useItemObjects)
					{
						iTweenDebut		itemDebut = item.GetComponent<iTweenDebut>();
						if (itemDebut)
						{
							if (!item.activeSelf) { item.SetActive(true); }
							itemDebut.enabled = true;
							if (mPendingUseItem == null)
							{
								// Objects that have an iTweenDebut are activated and enabled, and
								// are hidden through the tween when the item is cleared. Objects
								// without one are simply toggled.
								itemDebut.Hide();
							}
						}
						else
						{
							item.SetActive(mPendingUseItem != null);
						}
					}
					
					if (needConfirm && useItemConfirm)
					{
						iTweenDebut		confirmDebut = useItemConfirm.GetComponent<iTweenDebut>();
						if (confirmDebut)
						{
							if (!useItemConfirm.activeSelf) { useItemConfirm.SetActive(true); }
							confirmDebut.enabled = true;
							if (mPendingUseItem == null)
							{
								confirmDebut.Hide();
							}
						}
						else
						{
							useItemConfirm.SetActive(mPendingUseItem != null);
						}
					}
					
					// The toolbar itself does the opposite: it hides while an item is pending, and
					// only in confirm mode.
					if (needConfirm)
					{
						if (mDebutThis)
						{
							if (!gameObject.activeSelf) { gameObject.SetActive(true); }
							mDebutThis.enabled = true;
							if (mPendingUseItem != null)
							{
								mDebutThis.Hide();
							}
						}
						else
						{
							gameObject.SetActive(mPendingUseItem == null);
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Board cursor for items that target a cell. It exists only between PlayPendingFX and a
		/// confirm or cancel, which remove it from the grid.
		/// </summary>
		protected	PSACellCursor	mCursor = null;
		
		public static void	UpdateUsables()
		{
			foreach (UIItemInventory inventory in instances)
			{
				if (inventory) { inventory.UpdateUsable(); }
			}
		}
		
		protected override void	Awake()
		{
			instances.Add(this);
			base.Awake();
		}
		
		// Called only once at the beginning
		protected override void	Start()
		{
			base.Start();
			
			RefreshItems();
			
			foreach (GameObject item in useItemObjects)
			{
				item.SetActive(false);
			}
			if (useItemConfirm)
			{
				useItemConfirm.SetActive(false);
			}
			mDebutThis = GetComponent<iTweenDebut>();
			
			// Message filter
			EventManagerBase<EventType>.instance.RegisterHandler(EventType.InventoryUpdate, OnUpdateInventory);
			
			PSALogic.instance.onPreOpenCell.Add(OnPreOpenCell);
			PSALogic.instance.onChangeStatus.Add(OnChangeLogicStatus);
		}
		
		protected override void	OnDestroy()
		{
			instances.Remove(this);
			base.OnDestroy();

			if (EventManagerBase<EventType>.instance)
			{
				EventManagerBase<EventType>.instance.UnregisterHandler(EventType.InventoryUpdate, OnUpdateInventory);
			}
			if (PSALogic.instance)
			{
				PSALogic.instance.onPreOpenCell.Remove(OnPreOpenCell);
				PSALogic.instance.onChangeStatus.Remove(OnChangeLogicStatus);
			}
		}
		
		public void		UpdateCursor()
		{
			if (mCursor && Input.GetMouseButton(0))
			{
				int			row, column;
				UIGridItemData	cellData;
				// The last UI hit point is converted into the grid parent's local space before the
				// cell lookup. The cursor follows the pointer only onto non-empty cells while the
				// button is held.
				Vector3		gridPoint = PSALogic.instance.gameGrid.itemTemplate.transform.parent.InverseTransformPoint(UICamera.lastHit.point);
				if (PSALogic.instance.gameGrid.GetItemData(gridPoint, out row, out column, out cellData))
				{
					var     cell = cellData as PSACellInfo;
					if (!cell.isEmpty)
					{
						mCursor.MoveToItem(row, column, 10);
					}
				}
			}
		}
		
		// Message handling
		
		void	OnUpdateInventory(EventType eventType, object arg)
		{
			if (eventType == EventType.InventoryUpdate)
			{
				RefreshItems();
			}
		}
		
		public void		ConfirmUseItem(bool checkCoin)
		{
			// Nothing happens while the toolbar's show or hide tween is running.
			if (pendingUseItem == null || mDebutThis.hiding || mDebutThis.showing) { return; }
			
			if (checkCoin)
			{
				if (LoginManager.instance.isOnline && pendingUseItem.itemTemplate.useCoin)
				{
					// For online coin-priced items, the item is not used here. OnResponseCheckCoin
					// calls back with checkCoin false after the server replies. Offline, or for
					// items not priced in coins, one unit is taken from the local count instead.
					PHDiamondCount.instance.RequestDiamondCount(-pendingUseItem.itemTemplate.coins, OnResponseCheckCoin);
					return;
				}
				else
				{
					pendingUseItem.itemCount--;
				}
			}
			
			Logger.Log("ConfirmUseItem() : " + pendingUseItem.template.itemName);
			
			{
				switch ((pendingUseItem.gameItem as GameItem).itemFunction)
				{
				case GameItemFunction.Undo:
					AlvaraHelper.EventCount("chexiao");
					break;
					
				case GameItemFunction.Shuffle:
					AlvaraHelper.EventCount("chongpai");
					break;
				case GameItemFunction.Hammer:
					AlvaraHelper.EventCount("chuizi");
					break;
				}
			}
			pendingUseItem.gameItem.useFX.Stop();
			pendingUseItem.gameItem.loopFX.Stop();
			if (pendingUseItem.gameItem.loopFX.particleSystem2) { pendingUseItem.gameItem.loopFX.particleSystem2.Clear(); }
			// The item is applied to the cell under the cursor, or to no cell when there is no
			// cursor.
			pendingUseItem.UseItem(mCursor ? PSALogic.instance.GetCellInfo(mCursor.row, mCursor.column) : null);
			pendingUseItem = null;
			if (mCursor)
			{
				PSALogic.instance.gameGrid.RemoveMover(mCursor);
				mCursor = null;
			}
		}
		
		void	OnResponseCheckCoin(DiamondCountRequest request, DiamondCountResponse response)
		{
			if (response.errorCode == ErrorCode.OK)
			{
				// A zero difference returns without using the item, so it stays pending.
				if (response.ResultDiff == 0) { return; }
				ConfirmUseItem(false);
			}
			else
			{
				CancelUseItem();
				UIDlgCommon		dlg = UIManager.instance.OpenErrorDialog();
				dlg.title = "Dialog/Error/CheckDiamond/Title";
				dlg.text = "Dialog/Error/CheckDiamond/Content";
			}
		}
		
		public void		CancelUseItem()
		{
			if (pendingUseItem == null || mDebutThis.hiding || mDebutThis.showing) { return; }

			Logger.Log("CancelUseItem() : " + pendingUseItem.template.itemName);
			pendingUseItem.gameItem.useFX.Stop();
			pendingUseItem.gameItem.loopFX.Stop();
			if (pendingUseItem.gameItem.loopFX.particleSystem2) { pendingUseItem.gameItem.loopFX.particleSystem2.Clear(); }
			pendingUseItem = null;
			if (mCursor)
			{
				PSALogic.instance.gameGrid.RemoveMover(mCursor);
				mCursor = null;
			}
		}
		
		/// <summary>
		/// Each slot's instance is cast to ItemInstance.
		/// </summary>
		public void		UpdateUsable()
		{
			foreach (var item in mItemInstances)
			{
				var item2 = item as ItemInstance;
				item2.UpdateUsable();
			}
		}
		
		private void	OnChangeLogicStatus(NorneFen.GGame.GameLogicStatus prevStatus, NorneFen.GGame.GameLogicStatus nextStatus)
		{
			UpdateUsable();
		}
		
		/// <summary>
		/// Runs before PSALogic opens a cell and can veto the opening through open. A null cell
		/// cancels the pending item, but only when confirm is not required. While an item is
		/// pending, cells never open. In no-confirm mode, tapping the cell under the cursor uses
		/// the item, with the coin check.
		/// </summary>
		private void	OnPreOpenCell(PSACellInfo cellInfo, ref bool open)
		{
			if (cellInfo == null)
			{
				if (!needConfirm && pendingUseItem != null)
				{
					CancelUseItem();
				}
				
				return;
			}
			
			if (pendingUseItem == null) { return; }
			
			open = false;
			if (mCursor)
			{
				if (!needConfirm &&
					mCursor.row == cellInfo.row && mCursor.column == cellInfo.column)
				{
					ConfirmUseItem(true);
				}
			}
		}
		
		private void	RefreshItems()
		{
			NorneFen.ItemTemplate[]	item = ItemManager.instance.GetItemTemplates(ItemType.Game);
			List<GameItem>		validGameItems = new List<GameItem>();
			foreach (ItemTemplate element in item)
			{
				// Null and hidden templates are skipped, so the column count equals the number of
				// remaining game items.
				if (element == null || element.hidden) { continue; }
				validGameItems.Add(element as GameItem);
			}
			rows = 1;
			columns = validGameItems.Count;
			mItemInstances = new ItemInstance[rows, validGameItems.Count];
			
			for (int column = 0; column < validGameItems.Count; column++)
			{
				mItemInstances[0, column] = ItemManager.instance.GetItem(validGameItems[column]);
				if (mItemInstances[0, column] == null)
				{
					// A template the player does not own yet still gets a slot through a new
					// instance.
					mItemInstances[0, column] = new ItemInstance(validGameItems[column]);
				}
			}
			
			// The list is cleared and rebuilt so that the widgets match the new row and column
			// counts.
			ClearList();
			InitList();
		}
		
		public override void	OnClickItem(UIStorageItem item)
		{
			if (ItemManager.instance.ignoreItemInput) { return; }
			
			// Clicks count only while the game is Playing and the board is not popping or busy.
			if (PSALogic.instance.status != NorneFen.GGame.GameLogicStatus.Playing || PSALogic.instance.isPopping || PSALogic.instance.gameGrid.isBusy) { return; }
			
			if (pendingUseItem != null)
			{
				// A second click while an item is pending cancels it, whichever slot is clicked.
				CancelUseItem();
				return;
			}
			
			if (mDebutThis.hiding || mDebutThis.showing) { return; }
			
			Logger.Log("OnClickItem() : " + item.itemInstance.template.itemName);
			
			// The clicked slot is stored because PlayPendingFX may parent the particle effects to
			// it.
			mClickedItem = item;
			ItemInstance	itemInstance = item.itemInstance as ItemInstance;
			if (!itemInstance.isUsable) { return; }
			
			pendingUseItem = itemInstance;
			// With none left, the purchase flow runs first. Otherwise, confirm mode and
			// cell-targeting items wait with effects playing, and other items are used at once.
			if (itemInstance.itemCount <= 0)
			{
				ItemManager.instance.StartCoroutine(ProcessPurchase());
			}
			else if (needConfirm)
			{
				pendingUseItem = itemInstance;
				PlayPendingFX();
			}
			else if ((itemInstance.template as GameItem).needCell)
			{
				pendingUseItem = itemInstance;
				PlayPendingFX();
			}
			else
			{
				pendingUseItem = itemInstance;
				ConfirmUseItem(true);
			}
		}
		
		private	NorneFen.UI.iTweenDebut	mDebutThis = null;
		private	UIStorageItem	mClickedItem = null;
		
		// Quick purchase
		System.Collections.IEnumerator	ProcessPurchase()
		{
			UIDlgPurchaseCoin	dialog = UIManager.instance.OpenDialog<UIDlgPurchaseCoin>(DialogType.PurchaseCoin);
			// The coroutine waits until no dialog remains open. It then clears the item if the
			// count is still zero or less, or continues with the same choice OnClickItem makes.
			while (Generic.topDialog) { yield return null; }
			
			if (pendingUseItem.itemCount <= 0)
			{
				pendingUseItem = null;
				yield break;
			}
			
			if (!needConfirm && !pendingUseItem.gameItem.needCell)
			{
				ConfirmUseItem(true);
				yield break;
			}
			
			PlayPendingFX();
		}
		
		void	OnClosePurchase(UIDialogBase dlg)
		{
			dlg.CloseDialog();
		}

		// Pending
		private void	PlayPendingFX()
		{
			if (pendingUseItem == null) { return; }
			
			// The BGM is lowered while the item is pending. The pendingUseItem setter restores it
			// when the item is set back to null.
			SoundManager.instance.ScaleVolume(SoundType.BGM, volumeScale, 1);
			pendingUseItem.gameItem.useFX.parent = GameFXManager.instance.fxPanelCell.transform;
			pendingUseItem.gameItem.useFX.fxPanel = GameFXManager.instance.fxPanelCell;
			// The secondary particles attach to the confirm panel in confirm mode when that panel
			// exists, and otherwise to the clicked slot.
			pendingUseItem.gameItem.useFX.psParent2 = needConfirm && useItemConfirm ? useItemConfirm.transform : mClickedItem.transform;
			pendingUseItem.gameItem.useFX.psPanel2 = GameFXManager.instance.fxPanelCell;
			pendingUseItem.gameItem.loopFX.parent = GameFXManager.instance.fxPanelCell.transform;
			pendingUseItem.gameItem.loopFX.fxPanel = GameFXManager.instance.fxPanelCell;
			pendingUseItem.gameItem.loopFX.psParent2 = needConfirm && useItemConfirm ? useItemConfirm.transform : mClickedItem.transform;
			pendingUseItem.gameItem.loopFX.psPanel2 = GameFXManager.instance.fxPanelCell;
			// Only the loop effect is started here. Both effects are stopped on confirm or cancel.
			pendingUseItem.gameItem.loopFX.Play(GameFXManager.instance);
			
			if (pendingUseItem.gameItem.needCell && pendingUseItem.gameItem.cursor)
			{
				SpawnCursor(pendingUseItem.gameItem.cursor);
			}
		}
		
		/// <summary>
		/// Moves row and col to the nearest Normal star cell by Manhattan distance; on a tie, the
		/// first cell in row-major order is kept. For example, from (9,0), a candidate at (8,0)
		/// with distance 1 beats one at (9,2) with distance 2. At least one such cell must exist,
		/// because the result is read from neighbor.
		/// </summary>
		private void	GetCursorCell(ref int row, ref int col)
		{
			var		gameGrid = PSALogic.instance.gameGrid;
			PSACellInfo		neighbor = null;
			int				len = int.MaxValue;
			for (int r = 0; r < gameGrid.rows; r++)
			{
				for (int c = 0; c < gameGrid.columns; c++)
				{
					var		cell = gameGrid.GetCellInfo(r, c);
					if (cell == null || cell.cellStatus != GameCellStatus.Normal || !cell.isStar)
					{
						continue;
					}
					
					var		thisLen = Mathf.Abs(row - cell.row) + Mathf.Abs(col - cell.column);
					if (neighbor == null || len > thisLen)
					{
						neighbor = cell;
						len = thisLen;
					}
				}
			}
			
			row = neighbor.row;
			col = neighbor.column;
		}
		
		private bool	checkCellType(PSACellInfo cell)
		{
			return cell != null && cell.cellStatus == GameCellStatus.Normal && cell.isStar;
		}

		/// <summary>
		/// Looks for a lone plain Star with at most one neighbour whose upper cell is a star of a
		/// different type. For each candidate it counts the left, right and lower cells that match
		/// the upper type or are Weather or Letter cells. For example, a red cell with blue above,
		/// blue on the left and weather below counts 2. The highest count wins, and ties keep the
		/// first one found. With no candidate, row and col are left unchanged.
		/// </summary>
		private void	GetCurrentBestCell(ref int row, ref int col)
		{
			var		gameGrid = PSALogic.instance.gameGrid;
			PSACellInfo		neighbor = null;
			int				count = -1;
			// Scanning starts at row 1 so that row - 1 is always a real row.
			for (int r = 1; r < gameGrid.rows; r++)
			{
				for (int c = 0; c < gameGrid.columns; c++)
				{
					var		cell = gameGrid.GetCellInfo(r, c);
					if (cell == null || cell.cellStatus != GameCellStatus.Normal || !cell.isStar)
					{
						continue;
					}
					
					if(cell.neighborCount > 1 || cell.cellType != GameCellType.Star){
						continue;
					}
					
					
					int				thisCnt = 0;
					
					var thisCell = gameGrid.GetCellInfo(cell.row-1, cell.column);
					
					//First, check type
					if (!checkCellType(thisCell))
					{
						continue;
					}
					int star_type = thisCell.starType;
					if(star_type == cell.starType)
					{
						continue;
					}
					
					var tempCell = gameGrid.GetCellInfo(cell.row, cell.column-1);
					if (checkCellType(tempCell)){
						if(tempCell.starType == star_type || tempCell.cellType == GameCellType.Weather || tempCell.cellType == GameCellType.Letter)
							thisCnt ++;
					}
					
					tempCell = gameGrid.GetCellInfo(cell.row, cell.column + 1);
					if (checkCellType(tempCell)){
						if(tempCell.starType == star_type || tempCell.cellType == GameCellType.Weather || tempCell.cellType == GameCellType.Letter)
							thisCnt ++;
					}	
					
					tempCell = gameGrid.GetCellInfo(cell.row + 1, cell.column);
					if (checkCellType(tempCell))
					{
						if(tempCell.starType == star_type || tempCell.cellType == GameCellType.Weather || tempCell.cellType == GameCellType.Letter)
							thisCnt ++;
					}		
					
					if (neighbor == null || thisCnt > count)
					{
						neighbor = cell;
						count = thisCnt;
					}
					
				}
			}
			
			if (neighbor != null)
			{
				row = neighbor.row;
				col = neighbor.column;
			}
		}
		
		private void	SpawnCursor(UIGridItem cursorTemplate)
		{
			var		gameGrid = PSALogic.instance.gameGrid;

			// Start position (9,0). If the best-cell search leaves a cell that is not a Normal
			// star, the nearest valid cell to that position is used instead.
			int			row = 9;
			int			column = 0;
			GetCurrentBestCell(ref row, ref column);
			if (!checkCellType(gameGrid.GetCellInfo(row, column)))
			{
				GetCursorCell(ref row, ref column);
			}
			
			mCursor = gameGrid.SpawnMover(cursorTemplate, row, column) as PSACellCursor;
			// The cursor is drawn with the cell FX panel's material so that it shows on the board
			// layer.
			mCursor.gameObject.SetUIMaterial(GameFXManager.instance.fxPanelCell, 0);
		}
	}
}
