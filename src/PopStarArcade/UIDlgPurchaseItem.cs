/*
 * Shows an item's shop icon and builds one purchase button per sale entry of its template, by
 * cloning a template button and stacking the clones vertically. Each clone carries its sale count
 * as its click argument. A click maps that count back to a sale entry. That entry is either paid
 * from the coin item's balance or passed to AlvaraHelper.buyProduct as a product purchase.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using NorneFen;
using NorneFen.Network;
using NorneFen.Util;
using NorneFen.UI;
using NorneFen.FX;

namespace PopStarArcade
{
	public class UIDlgPurchaseItem : UIDlgItem
	{
		// Purchase buttons
		public float							purchaseButtonGap	= 10;
		/// <summary>
		/// Clones made by AddPurchaseButton, kept in creation order; that order sets each clone's
		/// vertical slot in AlignPurchaseButtons.
		/// </summary>
		protected List<UIDlgPurchaseButton>		mPurchaseButtons	= new List<UIDlgPurchaseButton>();
		public UIDlgPurchaseButton				purchaseButton;
		protected ItemSaleData[]				saleData;
		public UISprite							spriteItem;
		// Events
		public System.Action<UIDialogBase, object, ItemSaleData>
												onPurchaseItem;

		protected override void Start()
		{
			base.Start();
			// Turn off the dummy purchase buttons
			if (purchaseButton)
				purchaseButton.gameObject.SetActive(false);
		}
		
		protected override void RefreshItem()
		{
			base.RefreshItem();
			// Instantiate purchase buttons
			if (itemTemplate)
			{
				// Icon
				if (spriteItem)
					spriteItem.spriteName	= ((ItemTemplate)itemTemplate).shopIconName;
				// Purchase buttons
				saleData	= ((ItemTemplate)itemTemplate).saleData;
				// Without the template button no clones can be made, so the icon is still set but
				// no purchase buttons appear.
				if (purchaseButton)
					foreach (ItemSaleData sale in saleData)
						AddPurchaseButton(((ItemTemplate)itemTemplate).shopSmallIconName, sale.count, sale.price, sale.comment, sale.useCoin);
			}
		}

		public UIDlgPurchaseButton AddPurchaseButton(string spriteName, int count, float price, string comment, bool useCoin)
		{
			UIDlgPurchaseButton purchase	= Generic.Instantiate<UIDlgPurchaseButton>(purchaseButton);
			purchase.gameObject.SetActive(true);
			purchase.useCoin				= useCoin;
			purchase.spriteItem.spriteName	= spriteName;
			purchase.spriteItem.MakePixelPerfect();
			purchase.count					= count;
			if (useCoin)
			{
				purchase.price				= price.ToString("N0");
			}
			else
			{
				// Single-digit prices get two extra spaces after the sign, so 6 shows as "￥  6"
				// while 12 shows as "￥12".
				if (price < 10)
					purchase.price			= "￥  " + price.ToString("N0");
				else
					purchase.price			= "￥" + price.ToString("N0");
			}
			purchase.comment				= comment;
			// The sale count doubles as the click argument, which OnClickPurchase uses to find the
			// sale entry again.
			purchase.clickArg				= count;
			purchase.onClick.Add(OnClickPurchase);
			// Save to list
			mPurchaseButtons.Add(purchase);
			// Align purchase buttons
			AlignPurchaseButtons();
			return purchase;
		}
		
		/**
		 * Event handlers.
		 */
		void OnClickPurchase(UIDialogBase dlg, object arg)
		{
			int count	= (int)arg;
			// The first sale with a matching count wins, so two entries with the same count both
			// buy the first one; no match does nothing.
			foreach (ItemSaleData sale in saleData)
				if (sale.count == count)
				{
					PurchaseSaleData(sale);
					break;
				}
		}

		/**
		 * Sub-routines.
		 */
		void PurchaseSaleData(ItemSaleData sale)
		{
			if (sale.useCoin)
			{
				// With too few coins nothing is spent, and the purchase dialog for the coin item
				// itself opens instead.
				if (ItemManager.instance.coinItem.itemCount >= sale.price)
				{
					CloseDialog();
					ItemManager.instance.coinItem.itemCount	-= (int)sale.price;
					itemInstance.itemCount	+= sale.count;
				}
				else
				{
					ItemManager.instance.OpenPurchaseItem(ItemManager.instance.coinItem.itemInstance);
				}
			}
			else
			{
				PurchaseProduct(sale.productId);
				// turn off in-game dialog
				if (Application.loadedLevelName != "GamePlay" && Application.loadedLevelName != "SingleGame")
				{
					CloseDialog();
				}
			}
		}
		
		void PurchaseProduct(string productId)
		{
			// Purchase by ZPAY
			AlvaraHelper.buyProduct(productId);
		}
		
		// SNS
		void OnResponseBillingType(BillingTypeRequest request, BillingTypeResponse response)
		{
			// On success the product id returned by the response is bought; otherwise an error
			// dialog shows the billing-type keys.
			if (response.errorCode == ErrorCode.OK)
			{
				AlvaraHelper.buyProduct(response.ProductId);
			}
			else
			{
				UIDlgCommon dlg	= UIManager.instance.OpenErrorDialog();
				dlg.title	= "Dialog/Error/BillingType/Title";
				dlg.text	= "Dialog/Error/BillingType/Content";
			}
		}
		
		public void OnClickPurchaseSNS()
		{
			PurchaseProduct(itemTemplate.productId);
			// turn off in-game dialog
			if (Application.loadedLevelName != "GamePlay" || Application.loadedLevelName != "SingleGame")
			{
				CloseDialog();
			}
		}
		
		public virtual void AlignPurchaseButtons()
		{
			// calculate purchase button heights
			Vector2 size	= NGUIMath.CalculateRelativeWidgetBounds(purchaseButton.transform).size;
			// Align
			Vector3 position		= purchaseButton.transform.localPosition;
			for (int i = 0; i < mPurchaseButtons.Count; i++)
			{
				mPurchaseButtons[i].transform.localPosition	= position;
				// Each next button moves down by the template's height plus the gap: height 80 and
				// gap 10 give y, y-90, y-180. This runs after every added button, so all buttons
				// are repositioned each time.
				position.y			-= size.y + purchaseButtonGap;
			}
		}
	}
}
