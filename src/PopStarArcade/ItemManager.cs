/*
 * Keeps the player's item counts as one ItemInstance per item template, keyed by the template
 * guid, and connects those counts to billing and login. Every lookup, add, set or remove first
 * calls CheckItemInstance, so a missing entry is created with its start count before it is read.
 * Store purchases arrive through OnItemBought and feed AddItem. Diamonds (the SNS coin) added
 * while online skip the local count. They build up in a pending count saved to PlayerPrefs and are
 * sent to the server one request at a time, and whatever remains is resent after each response
 * until it reaches zero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using NorneFen;

namespace PopStarArcade{
	
				
	//~  Item Manager
	//~  - Áþ·ù, ÀÌ¹ÌÁö¿¡ µû¸¥ Item ±¸Á¶ º¯°æ 
	public class ItemManager : ItemManagerBase<ItemType> 
	{
		/// <summary>
		/// Casts the shared base singleton to this subclass; the result is null when that instance
		/// is not an ItemManager.
		/// </summary>
		public static ItemManager instance {
			get {
				return NorneFen.ItemManager.instance as ItemManager;
			}
		}
		
		//! Test ¿ë ¾ÆÀÌÅÛ °³¼ö
		public int testItemCount = 0;
		
		//! ½Ã¹Ä·¹ÀÌ¼Ç Áß¿¡´Â ¾ÆÀÌÅÛÀ» »ç¿ëÇÏÁö ¸øÇÏ°Ô¸¸¸¦ ¼³Á¤
		public bool ignoreItemInput {
			// True while any caller holds ignoreCountItemInput above zero. Nested blocks each add
			// one, and input returns only when the counter is back to zero.
			get {
				return ignoreCountItemInput > 0; 
			}
		} 
		public bool useCoin = true; 
		
		[System.NonSerialized]
		public int ignoreCountItemInput = 0;
		
		//! Server ·Î ÀüÃ¼ Á¡¼öÃÖÁ¾ Àü¼Û ½Ã ÀÏ½ÃÀû ¾î±Ä ¸·±â À§ÇÑ Undo ¾ÆÀÌÅÛ
		ItemInstance mUndoItem = null;
		/// <summary>
		/// Set by CheckItemInstance to the first Undo game item instance it creates; stays null
		/// until such an instance exists.
		/// </summary>
		public ItemInstance undoItem { get { return mUndoItem; } }
		
		//! ÄÚÀÎ attributes
		public SingleItem<CoinItem> coinItem { 
			// Chooses which coin slot is the current coin: the SNS coin in SNS games, and the
			// single coin in every other game type.
			get { 
				if (GameManager.instance.gameType == GameType.SNS) {
					return snsCoinItem; 	
				}
				return singleCoinItem; 
			} 
		} 
		
		[HideInInspector]
		[DataSerializable( "User" )]
		public ItemDictionary itemDictionary = new ItemDictionary();
		
		//! over ÇÏÆ® : HeatItem Single Type À¸·Î¸¸ Áöµµ (save ¾ÆÀÌÅÛÀº °³¼ö¸¦ Ãâ·Â)
		[DataObservable]
		public HeartItem heart { get { 
			return heartItem.itemTemplate; 	
		}}
		
		// 리소스 타입별 Item Instantiate 
		
		public SingleTypeItem<RetryItem> retryItem = new SingleTypeItem<RetryItem>(ItemType.Retry);
		public SingleTypeItem<ResurrectItem> resurrectItem = new SingleTypeItem<ResurrectItem>(ItemType.Resurrect);
		public SingleTypeItem<SaveItem> saveItem = new SingleTypeItem<SaveItem>(ItemType.Save);
		public SingleCoinItem<CoinItem> singleCoinItem = new SingleCoinItem<CoinItem>(CoinItem.CoinType.Single); 
		public SingleCoinItem<CoinItem> snsCoinItem = new SingleCoinItem<CoinItem>(CoinItem.CoinType.SNS); 
		public SingleTypeItem<HeartItem> heartItem = new SingleTypeItem<HeartItem>(ItemType.Heart);
	
#region DiamondCount
		//! ³²¾ÆÀÖ´Â ´ÙÀÌ¾Æ¸óµå ¼ö
		int mUnprocessedDiamondCount = 0;
		/// <summary>
		/// Stops a second diamond request from going out while one is still in flight.
		/// </summary>
		bool mRequestingDiamondCount = false;
		/// <summary>
		/// Set by AddItem so that a failed response shows the error dialog once; later retries stay
		/// silent until the next AddItem.
		/// </summary>
		bool mShowDiamondErrorDialog = false;
		/// <summary>
		/// Holds diamonds added while online that the server has not confirmed yet. The setter
		/// ignores an unchanged value. Otherwise it saves the value to PlayerPrefs, so the pending
		/// amount survives a restart, and it publishes processingDiamondCount.
		/// </summary>
		public int unprocessedDiamondCount { 
			get { return mUnprocessedDiamondCount; }
			set { 
				if (mUnprocessedDiamondCount == value) {
					return;
				}
				mUnprocessedDiamondCount = value;
				PlayerPrefs.SetInt( DataStoragePlayerPrefs.MakeKey("UnprocessedDiamondCount"), mUnprocessedDiamondCount );
				this.UpdateData("processingDiamondCount", processingDiamondCount);
			}
		}
		[DataObservable]
		public bool processingDiamondCount { get { return unprocessedDiamondCount > 0; } }
#endregion


		/// <summary>
		/// Maps each item type to the template class it uses; this runs in the constructor, so the
		/// mapping exists before Awake.
		/// </summary>
		public ItemManager() {
			SetTemplateList( ItemType.Game, typeof(GameItem) );
			SetTemplateList( ItemType.Retry, typeof(RetryItem) );
			SetTemplateList( ItemType.Save, typeof(SaveItem) );
			SetTemplateList( ItemType.Coin, typeof(CoinItem) );
			SetTemplateList( ItemType.Heart, typeof(HeartItem) );
			SetTemplateList( ItemType.Resurrect, typeof(ResurrectItem) );
		}
		
		protected override void Awake() {
			base.Awake();
			
			//! ¾ÆÀÌÅÛ °øÀÏ½Ã ÇöÀç ±¸¸ÅÇÑ ¾ÆÀÌÅÛ¸¸ ÁöÁ¤µÇ¾î Item instance ·Î¸¸ »ý¼ºµÇµµ·Ï ÇÔ. ÀÏ½ÃÀû Clear£¬ ¸¸¾à ½ÇÇèÀû ÀÇ¿ï °úÀüÀÌ ÇÊ¿äÇÒ °æ¿ì º¯°æÇÔ 
			if (NorneFen.Billing.BillingManager.instance) {
				// Registers every sale entry that has a product id with billing so the store can
				// sell it, then routes completed purchases to OnItemBought. Entries with an empty
				// product id are not registered.
				var templates = GetAllItemTemplates();
				for (int i=0; i<templates.Length; ++i) {
					ItemTemplate template = (ItemTemplate)templates[i];
					foreach (var item in template.saleData) {
						if (!string.IsNullOrEmpty(item.productId)) {
							NorneFen.Billing.BillingManager.instance.AddProduct( item );
						}
					}
				}
				NorneFen.Billing.BillingManager.instance.onProductPurchased.Add( OnItemBought );
			}
			
			// Pending diamonds are reloaded and resent on each login through OnLoggedIn.
			if (LoginManager.instance) {
				LoginManager.instance.onLoggedIn.Add( OnLoggedIn );
			}
		}
		
		/// <summary>
		/// Resets each template's count to its initCount.
		/// </summary>
		public override void ClearLogin() {
			foreach( ItemTemplate template in GetAllItemTemplates() ) {
				var item = GetItem( template );
				if (!template) continue;
				item.itemCount = template.initCount;
			}
		}
		
		/// <summary>
		/// Removes the handlers added in Awake, so billing and login callbacks no longer reach this
		/// manager after it is destroyed.
		/// </summary>
		protected virtual void OnDestroy() {
			if (NorneFen.Billing.BillingManager.instance) {
				NorneFen.Billing.BillingManager.instance.onProductPurchased.Remove( OnItemBought );
			}
			if ( LoginManager.instance ) {
				LoginManager.instance.onLoggedIn.Remove(OnLoggedIn);
			}
		}
		
		void OnLoggedIn() {
			// Reloads the pending diamonds written by the unprocessedDiamondCount setter, then
			// resends them; the count is zero when the key is missing. The field is set directly,
			// bypassing the setter, so nothing is saved again.
			var key = DataStoragePlayerPrefs.MakeKey("UnprocessedDiamondCount");
			if (PlayerPrefs.HasKey(key)) {
				mUnprocessedDiamondCount = PlayerPrefs.GetInt(key);	
			}
			else {
				mUnprocessedDiamondCount = 0;
			}
			
			RequestUnprocessedDiamondCount();
		}
		
		public void CheckItemInstance( string guid ) {CheckItemInstance( GetTemplateByGuid( guid ) );}
		public void CheckItemInstance( NorneFen.ItemTemplate template ) {
			
			// Creates an entry only once per guid; counts that already exist are left untouched.
			if (itemDictionary.ContainsKey(template.guid) == false) {
					ItemInstance item = new ItemInstance(template);
					if (item.gameItem && 
						item.gameItem.itemFunction == GameItemFunction.Undo && 
						mUndoItem == null) {
							mUndoItem = item;
					}
					
					itemDictionary.Add( template.guid, item );
					
				// In debug builds a positive testItemCount overrides initCount for new entries.
				// Otherwise a non-positive initCount leaves the count as the new instance set it.
				if (Debug.isDebugBuild && testItemCount > 0) {
					item.itemCount = testItemCount;
				} else if (item.itemTemplate.initCount > 0) {
						item.itemCount = item.itemTemplate.initCount;
				}
			}
		}
		
		
		
		public void AddItem( string guid, int count ) {AddItem( GetTemplateByGuid( guid ), count ); }
		public override bool AddItem( NorneFen.ItemTemplate template, int count ) {
			
			if (!template) return false;
		
			Logger.Log("ItemManager.AddItem() : Item(" + template.itemName + ") , Count(" + count + ")");
			
			CheckItemInstance(template);
			
			// Online diamonds go to the pending count instead of the local count. For example,
			// adding 30 with nothing pending sets the pending count to 30 and sends a request for
			// 30.
			if (LoginManager.instance.isOnline && template == snsCoinItem.itemTemplate) {
				unprocessedDiamondCount += count;
				mShowDiamondErrorDialog = true;
				RequestUnprocessedDiamondCount();
			}
			else {
				ItemInstance item = itemDictionary[ template.guid ];
				item.itemCount += count;
			}
			
			return true;
		}
		
		/// <summary>
		/// Clears the in-flight flag first so the follow-up request below can go out. On success it
		/// subtracts the amount that request carried and keeps any diamonds added meanwhile: if 30
		/// were sent and 10 were added during the call, 40 minus 30 leaves 10, which is requested
		/// again at once. On failure the whole amount stays pending and is retried after one
		/// second.
		/// </summary>
		public void OnResponseAddDiamond(DiamondCountRequest request, DiamondCountResponse response) {
			mRequestingDiamondCount = false;
			this.UpdateData("processingDiamondCount", processingDiamondCount);
			
			if (response.errorCode == NorneFen.Network.ErrorCode.OK) {
				unprocessedDiamondCount -= request.DiffCount;
			}
			else if (mShowDiamondErrorDialog) {
				mShowDiamondErrorDialog = false;
				NorneFen.UI.UIDlgCommon dlg = UIManager.instance.OpenErrorDialog();
				dlg.title = "Dialog/Error/DiamondCount/Title";
				dlg.text = "Dialog/Error/DiamondCount/Content";
			}
			
			if (unprocessedDiamondCount != 0) {
				if (response.errorCode != NorneFen.Network.ErrorCode.OK) {
					StartCoroutine( ProcessRequestUnprocessedDiamondCount(1) );
				}
				else {
					RequestUnprocessedDiamondCount();	
				}
			}
		}
		/// <summary>
		/// Waits the given number of seconds, then retries the request.
		/// </summary>
		System.Collections.IEnumerator ProcessRequestUnprocessedDiamondCount(float delay) {
			yield return new WaitForSeconds(delay);
			
			RequestUnprocessedDiamondCount();
		}
		void RequestUnprocessedDiamondCount() {
			// Sends nothing when nothing is pending or a request is already out. The response
			// handler picks up any amount added in the meantime.
			if (unprocessedDiamondCount != 0 && mRequestingDiamondCount == false) {
				mRequestingDiamondCount = true;
				this.UpdateData("processingDiamondCount", processingDiamondCount);
				
				PHDiamondCount.instance.RequestDiamondCount(unprocessedDiamondCount, OnResponseAddDiamond);
			}
		}
		
		public void SetItemCount( string guid, int count ) {SetItemCount( GetTemplateByGuid( guid ), count ); }
		/// <summary>
		/// Overwrites the count directly, with no clamping.
		/// </summary>
		public void SetItemCount( NorneFen.ItemTemplate template, int count ) {
 			
			CheckItemInstance( template );
			
			ItemInstance item = itemDictionary[ template.guid ];
			item.itemCount = count;
		}
		
		public void RemoveItem( string guid, int count ) {RemoveItem( GetTemplateByGuid( guid ), count );}
		public void RemoveItem( NorneFen.ItemTemplate template, int count ) {
			
			CheckItemInstance( template );
			
			// Clamps at zero, so removing 5 from 3 leaves 0 instead of a negative count.
			itemDictionary[ template.guid ].itemCount = Mathf.Max(0, itemDictionary[ template.guid ].itemCount - count);
		}
		
		public ItemInstance GetItem( string guid ) {return GetItem(GetTemplateByGuid(guid));}
		public ItemInstance GetItem( NorneFen.ItemTemplate template ) {
			CheckItemInstance( template );
			
			ItemInstance item;
			if ( itemDictionary.TryGetValue(template.guid, out item) == false) return null;		
			
			return item;
		}
					
		public int CountItem( string guid ) { return CountItem( GetTemplateByGuid( guid ) ); }
		public int CountItem( NorneFen.ItemTemplate template ) {
			return GetItem(template).itemCount;
		}
		
		public void UpdateItemCounts() {
			// Republishes every stored count through each instance's own UpdateData.
			foreach( var item in itemDictionary ) {
				item.Value.UpdateData( "itemCount", item.Value.itemCount );
			}
		}
		
		#region Item Purchase
		
		void OnItemBought( NorneFen.Billing.IProduct product ) {
			Logger.Log("ItemManager.OnItemBought() info : '" + product.productId + "'");
			
			// A bare ItemTemplate product grants one item. An ItemSaleData grants its own count of
			// its own template.
			int count = 1;
			
			ItemTemplate itemTemplate = product as ItemTemplate;
			ItemSaleData saleData = product as ItemSaleData;
			
			if (saleData != null) {
				count = saleData.count;
				itemTemplate = saleData.itemTemplate as ItemTemplate;
			}
			
			if (itemTemplate == null) {
				Logger.LogError("ItemManager.OnItemBought() error : product '" + product.ToString() + "' is not ItemTemplate or ItemSaleData !!!");
				return ;
			}
			
			CheckItemInstance(itemTemplate);
			
			    			
            AddItem(itemTemplate, count);
			
			// Logs the purchase along with the local count held afterwards. For online diamonds
			// that count is unchanged, because AddItem sent them to the pending count.
			NorneFen.Network.PHLogCount.instance.RequestLogCount(itemTemplate.itemName, "PurchaseItem", "Billing", count, instance.GetItem(itemTemplate.guid).itemCount);
		}
		
		public void OpenPurchaseItem(ItemInstance itemInstance) {
			UIDlgPurchaseItem dlg = UIManager.instance.OpenDialog(DialogType.PurchaseItem) as UIDlgPurchaseItem;
			// Adds a Cancel button only when the dialog has no close button, so it can still be
			// dismissed.
			if (!dlg.showCloseButton) {
				dlg.AddLabelButton("Button/Cancel", "Blue", true, null);
			}
			dlg.onPurchaseItem += OnBuyItem;
			dlg.itemInstance = itemInstance;
		}
		
		public void OnBuyItem( NorneFen.UI.UIDialogBase dlg, object arg ) {
			var item = (dlg as NorneFen.UI.UIDlgItem).itemTemplate;
			// Debug builds report the purchase straight to the billing manager, which grants the
			// item without a store transaction. Other builds start a store purchase by store id.
			if (Debug.isDebugBuild) {
				NorneFen.Billing.BillingManager.instance.OnProductPurchased(item.storeId);
			}
			else if (NorneFen.Billing.BillingManager.instance) {
				NorneFen.Billing.BillingManager.instance.PurchaseProduct( item.storeId, null );
			}
		}
		
		/// <summary>
		/// Follows the same purchase path as the overload above, but buys the store id of the given
		/// sale entry.
		/// </summary>
		public void OnBuyItem( NorneFen.UI.UIDialogBase dlg, object arg, ItemSaleData saleData ) {
			if (Debug.isDebugBuild) {
				NorneFen.Billing.BillingManager.instance.OnProductPurchased(saleData.storeId);
			}
			else if (NorneFen.Billing.BillingManager.instance) {
				NorneFen.Billing.BillingManager.instance.PurchaseProduct( saleData.storeId, null );
			}
		}
		
		#endregion
	}
}
