/*
 * Offers a resurrection after a failed game. Start fills the coin-cost text once. Retrying first
 * confirms the diamond count when online. DoRetry then uses an owned resurrect item, or buys one
 * with coins and uses it at once, or opens the coin purchase dialog when neither is possible.
 * Closing asks for confirmation: OK closes all dialogs, while Cancel retries.
 */
using System.Collections;
using UnityEngine;
using NorneFen;
using NorneFen.Network;
using NorneFen.UI;

namespace PopStarArcade
{
	public class UIDlgResurrection : UIDlgCommon
	{
		public UILabel		labelCoin;

		protected override void Start()
		{
			base.Start();
			StartCoroutine(ProcessResult());
		}

		IEnumerator ProcessResult()
		{
			if (labelText)
				labelText.text	= string.Format(LocalizationManager.instance.Get((GameManager.instance.gameType == GameType.Single) ? "Dialog/Resurrect/Content" : "Dialog/Resurrect/ContentSNS"),
					ItemManager.instance.resurrectItem.itemTemplate.coins.ToString());
			if (labelCoin)
				labelCoin.text	= ItemManager.instance.resurrectItem.itemTemplate.coins.ToString();
			// Done
			yield break;
		}

		public virtual void OnClickClose()
		{
			UIDlgExitGame	exitDialog	= UIManager.instance.OpenDialog<UIDlgExitGame>(DialogType.ExitGame);
			exitDialog.text			= "Dialog/ExitGame/Content";
			exitDialog.buttonOK.onClick.Add(OnClickExitOK);
			exitDialog.buttonCancel.onClick.Add(OnClickExitCancel);
		}

		void OnClickExitOK(UIDialogBase dlg, object arg)
		{
			UIManager.instance.CloseAllDialogs();
		}

		void OnClickExitCancel(UIDialogBase dlg, object arg)
		{
			// Cancel closes the exit dialog and then continues exactly as the Retry button does.
			dlg.CloseDialog();
			OnClickRetry();
		}

		public virtual void OnClickRetry()
		{
			if (LoginManager.instance.isOnline)
			{
				// check present diamond count
				PHDiamondCount.instance.RequestDiamondCount(0, OnResponseDiamondCount);
			}
			else
			{
				DoRetry();
			}
		}

		void OnResponseDiamondCount(DiamondCountRequest request, DiamondCountResponse response)
		{
			// The returned diamond count is not read; only success matters, and a failure shows an
			// error dialog without retrying.
			if (response.errorCode == ErrorCode.OK)
			{
				DoRetry();
			}
			else
			{
				UIDlgCommon	dlg	= UIManager.instance.OpenErrorDialog();
				dlg.title	= "Dialog/Error/CheckDiamond/Title";
				dlg.text	= "Dialog/Error/CheckDiamond/Content";
			}
		}

		void DoRetry()
		{
			StageLogic.instance.isGameResult	= true;
			ItemInstance	resurrect	= ItemManager.instance.resurrectItem.itemInstance;
			ItemTemplate	template	= ItemManager.instance.resurrectItem.itemTemplate;
			// An owned item takes priority over coins, so with one item and enough coins no coins
			// are spent.
			if (resurrect.itemCount > 0)
			{
				// Close dialogs
				UIManager.instance.CloseAllDialogs();
				// Use given item
				if (StageLogic.instance.OnUseRetryItem(null))
				{
					// The item is consumed only when StageLogic accepts the retry; otherwise the
					// count is untouched.
					resurrect.itemCount--;
					// Log
					PHLogCount.instance.RequestLogCount(template.itemName, "UseItem", "FromDialog", 1, resurrect.itemCount);
					// statistics
					if (PSADataManager.instance.gameData.gameLog != null)
					{
						PSADataManager.instance.gameData.gameLog.resurrected	+= 1;
						PSADataManager.instance.gameData.gameLog.SaveLog();
					}

				}
			}
			else if (template.purchaseByCoin && ItemManager.instance.coinItem.itemCount >= template.coins)
			{
				// Close dialogs
				UIManager.instance.CloseAllDialogs();
				// Purchase by coin
				ItemManager.instance.coinItem.itemCount	-= template.coins;
				// Coins are spent and the item granted before use: 50 coins at cost 30 leaves 20
				// coins and raises the count from 0 to 1. The count drops back to 0 if the retry
				// is accepted, or stays 1 if not.
				resurrect.itemCount						+= 1;
				// Use given item
				if (StageLogic.instance.OnUseRetryItem(null))
				{
					resurrect.itemCount--;
					// Log
					PHLogCount.instance.RequestLogCount(template.itemName, "UseItem", "FromDialog", 1, resurrect.itemCount);
					// statistics
					if (PSADataManager.instance.gameData.gameLog != null)
					{
						PSADataManager.instance.gameData.gameLog.resurrected	+= 1;
						PSADataManager.instance.gameData.gameLog.SaveLog();
					}
				}
			}
			else
			{
				UIDlgPurchaseCoin	dlg	= UIManager.instance.OpenDialog<UIDlgPurchaseCoin>(DialogType.PurchaseCoin);
				dlg.onCloseDialog.Add(OnClosePurchase);
			}
			// Counted on every path, including the one that only opens the coin purchase dialog.
			AlvaraHelper.EventCount("fuhuocundang");
		}

		void OnClosePurchase(UIDialogBase dlg)
		{
		}

		void OnCancelBuy(UIDialogBase dlg, object arg)
		{
			Logger.Log("UIDlgResurrection.OnCancelBuy()");
		}

		void OnBuyItem(UIDialogBase dlg, object arg, ItemSaleData saleData)
		{
			// Closes the given dialog before passing the purchase on to ItemManager.
			Logger.Log("UIDlgResurrection.OnBuyItem()");
			dlg.CloseDialog();
			ItemManager.instance.OnBuyItem(dlg, arg, saleData);
		}
	}
}
