/*
 * Shows the manager's mail in a grid, one mail per row, leaving out system or non-system senders
 * according to two flags. Start subscribes to the manager's list event and requests a refresh.
 * Each list event clears the grid and, unless the response carries an error, rebuilds mailData
 * from mailDataList and reinitialises the grid. Grid items read their mail from mailData by index.
 */
using System;
using System.Collections.Generic;
using NorneFen.Mail;
using NorneFen.Network;

namespace NorneFen.UI
{
	public class UIMailList : UIGrid
	{
		/// <summary>
		/// Localization key whose text is formatted with the server's error string. When it is
		/// empty, errors show no dialog.
		/// </summary>
		public string				refreshErrorKey;

		[DataObservable]
		public bool					excludeFriends;

		[DataObservable]
		public bool					excludeSystem;

		[DataObservable]
		public bool					isEmpty;

		public List<MailData>		mailData = new List<MailData>();

		protected override void Start()
		{
			base.Start();
			// The waiting dialog opens before the request, whose answer may come at once, and closes
			// again if no request was sent, so it is never left open while offline.
			MailManager.instance.onRefreshMailList.Add(new Action<MailListRequest,MailListResponse>(OnRefreshMailList));
			
			UIManager.instance.StartWaiting("RefreshMail");
			if(!MailManager.instance.RefreshMails()) UIManager.instance.EndWaiting("RefreshMail");
		}
		
		protected override void OnDestroy()
		{
			base.OnDestroy();
			// The check is needed because MailManager.instance can be null or destroyed by the
			// time this list is torn down.
			if(MailManager.instance) MailManager.instance.onRefreshMailList.Remove(new Action<MailListRequest,MailListResponse>(OnRefreshMailList));
		}

		protected virtual bool IsExcludedMail(MailData mailData)
		{
			// Setting both flags hides all mail; setting neither shows all of it.
			if(mailData.sender.systemUser && excludeSystem)
			{
				return true;
			}
			else if(!mailData.sender.systemUser && excludeFriends)
			{
				return true;
			}

			return false;
		}

		private void OnRefreshMailList(MailListRequest request, MailListResponse response)
		{
			// 대기창 닫기.
			UIManager.instance.EndWaiting("RefreshMail");

			ClearList();

			// A null response comes from MailManager.Update after local deletes and is treated as
			// success.
			if(response == null || response.errorCode == 0)
			{
				RefreshMailList();
			}
			else if(!string.IsNullOrEmpty(refreshErrorKey))
			{
				UIDlgCommon	dlgError = UIManager.instance.OpenErrorDialog();
				dlgError.text = string.Format(LocalizationManager.instance.Get(refreshErrorKey), response.errorString);
			}
		}

		public void RefreshMailList()
		{
			ClearList();

			// A new list is created rather than the old one cleared, so any holder of the old list
			// keeps the old mail.
			mailData = new List<MailData>();
			
			foreach(MailData data in MailManager.instance.mailDataList)
			{
				if(!IsExcludedMail(data)) mailData.Add(data);
			}

			// One column and one row per mail. For example, five mails kept after filtering give
			// rows 5 and isEmpty false.
			columns = 1;
			rows 	= mailData.Count;
			isEmpty	= rows == 0;

			InitList();
			UpdateData();
		}

		public void ReceiveContentAll()
		{
			// Iterates the filtered list, so excluded mail is not claimed. Each call may open its
			// own wait dialog.
			foreach(MailData data in mailData)
			{
				MailManager.instance.ReceiveContent(data.guid, true);
			}
		}
	}
}
