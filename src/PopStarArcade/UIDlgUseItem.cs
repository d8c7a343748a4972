/*
 * Dialog that asks whether to use an item. Yes checks the diamond count with the server first when
 * online, then UseItem consumes an owned item, or buys one with coins when that is allowed and
 * affordable, or otherwise opens a purchase dialog. In the consuming branches the item is deducted
 * and logged only when onUseItem returns true. No, and the close button when shown, fire
 * onCancelItem.
 */
namespace PopStarArcade
{
	using UnityEngine;
	using NorneFen;
	using NorneFen.UI;
	using NorneFen.Network;

	public class UIDlgUseItem : UIDlgItem
	{
		/// <summary>
		/// Returning true tells the dialog the item was used and must be deducted.
		/// </summary>
		public delegate bool UseItemDelegate(UIDlgUseItem dialog);

		public UIDlgUseItem.UseItemDelegate onUseItem;
		public EventDelegates1<UIDlgUseItem> onCancelItem = new EventDelegates1<UIDlgUseItem>();

		/// <summary>
		/// Typed views of the base item fields; setting either refreshes the display.
		/// </summary>
		[DataObservable]
		public ItemTemplate itemTemplate2
		{
			get { return itemTemplate as ItemTemplate; }
			set
			{
				itemTemplate = value;
				RefreshItem();
			}
		}

		[DataObservable]
		public ItemInstance itemInstance2
		{
			get { return itemInstance as ItemInstance; }
			set
			{
				itemInstance = value;
				RefreshItem();
			}
		}

		protected override void Start()
		{
			base.Start();

			if (showCloseButton)
			{
				buttonClose.onClick.Add(this.OnUseNo);
			}

			AddLabelButton("Button/No", "Blue", true, this.OnUseNo);
			AddLabelButton("Button/Yes", "Yellow", false, this.OnUseYes);
		}

		private void OnUseNo(UIDialogBase dlg, object arg)
		{
			Logger.Log("UIDlgUseItem.OnUseNo()");

			if (onCancelItem != null)
			{
				onCancelItem.Invoke(this);
			}
		}

		// 사용 버튼 클릭 시 불림.
		private void OnUseYes(UIDialogBase dlg, object arg)
		{
			Logger.Log("UIDlgUseItem.OnUseYes()");
			if (ManagerLogic<LoginManager, LoginStatus>.instance.isOnline)
			{
				PHDiamondCount.instance.RequestDiamondCount(0, this.OnResponseDiamondCount);
			}
			else
			{
				UseItem();
			}
		}

		private void OnResponseDiamondCount(DiamondCountRequest request, DiamondCountResponse response)
		{
			// Only a successful diamond count check lets the item be used; any other code shows an
			// error dialog.
			if (response.errorCode == ErrorCode.OK)
			{
				UseItem();
			}
			else
			{
				UIDlgCommon dialog = UIManager.instance.OpenErrorDialog();
				dialog.title = "Dialog/Error/CheckDiamond/Title";
				dialog.text = "Dialog/Error/CheckDiamond/Content";
			}
		}

		private void UseItem()
		{
			Logger.Log("UIDlgUseItem.UseItem()");
			// With two owned the dialog closes, the callback runs, and on true the count drops to
			// one.
			if (itemInstance2.itemCount > 0)
			{
				CloseDialog();

				if (onUseItem != null && onUseItem(this))
				{
					// 아이템을 차감합니다.
					itemInstance2.itemCount--;
					PHLogCount.instance.RequestLogCount(itemTemplate2.itemName, "UseItem", "FromDialog", 1, itemInstance2.itemCount);
				}
			}
			else
			{
				// Priced at 10 coins with 15 owned: coins drop to 5 and the item goes 0 to 1, then
				// back to 0 if the callback accepts.
				if (itemTemplate2.purchaseByCoin && ItemManager.instance.coinItem.itemCount >= itemTemplate2.coins)
				{
					// 아이템을 가지고 있지는 않지만 코인으로 구매할 수 있는 아이템이므로
					CloseDialog();

					// 코인 acount 하드 바인딩...
					ItemManager.instance.coinItem.itemCount -= itemTemplate2.coins;
					itemInstance2.itemCount++;

					if (onUseItem != null && onUseItem(this))
					{
						// 아이템을 차감합니다.
						itemInstance2.itemCount--;
						PHLogCount.instance.RequestLogCount(itemTemplate2.itemName, "UseItem", "FromDialog", 1, itemInstance2.itemCount);
					}

				}
				else
				{
					// 아이템을 가지고 있지 않으므로 부족한 아이템을 구매하는 다이얼로그를 표시합니다.
					UIDlgPurchaseItem dialog = UIManager.instance.OpenDialog<UIDlgPurchaseItem>(DialogType.PurchaseItem);
					// For coin-bought items the purchase dialog offers coins; otherwise it offers
					// the item itself.
					dialog.itemInstance = itemInstance2.itemTemplate.purchaseByCoin ? ItemManager.instance.coinItem.itemInstance : itemInstance2;
					if (dialog.showCloseButton)
					{
						dialog.buttonClose.onClick.Add(this.OnCancelBuy);
					}
					else
					{
						dialog.AddLabelButton("Button/Cancel", true, this.OnCancelBuy);
					}
					// A purchase closes that dialog and hands the sale to ItemManager.OnBuyItem.
					dialog.onPurchaseItem += this.OnBuyItem;

					// 여기서는 dlgUseItem에서 구매창으로 넘어가기 때문에 OpenDialog(dialog)를 호출하지 않습니다.
				}
			}
		}

		private void OnCancelBuy(UIDialogBase dlg, object arg)
		{
			Logger.Log("UIDlgUseItem.OnCancelBuy()");
		}

		private void OnBuyItem(UIDialogBase dlg, object arg, ItemSaleData saleData)
		{
			Logger.Log("UIDlgUseItem.OnBuyItem()");

			// 구매 창 닫기...
			dlg.CloseDialog();

			ItemManager.instance.OnBuyItem(dlg, arg, saleData);
		}
	}
}
