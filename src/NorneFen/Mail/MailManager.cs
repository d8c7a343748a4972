/*
 * Keeps the client's mail in a dictionary keyed by guid and in a list in the order it was added.
 * It builds mail and content objects from registered content type names, and talks to the server
 * through four packet handlers created in Awake. Each request (count, list, send, status change)
 * carries a callback; the callback updates local state and then invokes the matching
 * EventDelegates2 so the UI can react. A Deleted reply removes the mail and sets isDirty, which
 * the next Update turns into a recount and a list event. Counts are published through UpdateData
 * under their property names.
 */
using System;
using System.Collections.Generic;
using NorneFen;
using NorneFen.Network;
using NorneFen.SNS;
using NorneFen.UI;

namespace NorneFen.Mail
{
	public class MailManager : ManagerBase<MailManager>
	{
		public	int								expirationDay;
		/// <summary>
		/// Set from the status callback and cleared by Update. NonSerialized keeps this public
		/// field out of Unity serialization.
		/// </summary>
		[NonSerialized]
		public	bool							isDirty;

		/// <summary>
		/// When true, mail whose content has been received is deleted on the server instead of
		/// kept. This applies both in SetMailData and after a successful content receive.
		/// </summary>
		public	bool							deleteContentReceived = true;

		public EventDelegates2<MailCountRequest, MailCountResponse>		onRefreshMailCount			= new EventDelegates2<MailCountRequest, MailCountResponse>();
		public EventDelegates2<MailListRequest, MailListResponse>		onRefreshMailList			= new EventDelegates2<MailListRequest, MailListResponse>();

		public EventDelegates2<SendMailRequest, SendMailResponse>		onSendMail					= new EventDelegates2<SendMailRequest, SendMailResponse>();
		public EventDelegates2<MailStatusRequest, MailStatusResponse>	onReceiveContent			= new EventDelegates2<MailStatusRequest, MailStatusResponse>();

		/// <summary>
		/// Written either from the server's count in OnRefreshCount or by counting local mail in
		/// CalcMailCount, whichever runs last.
		/// </summary>
		private int								mUnreceivedCount;

		[DataObservable]
		public int unreceivedCount
		{
			get { return mUnreceivedCount; }
		}

		[DataObservable]
		public int mailCount
		{
			get { return mailDataList.Count; }
		}

		/// <summary>
		/// Maps a content type name, as passed to NewMailContent, to a MailContentBase subclass.
		/// RegisterContentType uses Dictionary.Add, so registering the same name twice throws.
		/// </summary>
		public Dictionary<string, Type>			mailContentTypes	= new Dictionary<string, Type>();
		/// <summary>
		/// AddMailData, RemoveMailData and ClearMailData keep the list and the dictionary in step.
		/// SetMailData writes only the dictionary.
		/// </summary>
		public List<MailData>					mailDataList		= new List<MailData>();
		public Dictionary<string, MailData>		mailDatas			= new Dictionary<string, MailData>();

		private PHMailCount						mPHMailCount;
		private PHMailList						mPHMailList;
		private PHSendMail						mPHSendMail;
		private PHMailStatus					mPHMailStatus;

		protected override void Awake()
		{
			// base.Awake marks this object as a live instance and has DataManager put it in place
			// of the prefab container.
			base.Awake();
			mPHMailCount		= new PHMailCount();
			mPHMailList			= new	PHMailList();
			mPHSendMail			= new PHSendMail();
			mPHMailStatus		= new PHMailStatus();

			// Register MailContentItem.
			RegisterContentType<MailContentItem>("Item");
		}

		/// <summary>
		/// The count of mail not yet claimed is asked for at each login, for the menu's count.
		/// </summary>
		protected virtual void Start()
		{
			LoginManager.instance.onLoggedIn.Add(() => RefreshMailCount());
		}

		protected virtual void OnDestroy()
		{
		}

		protected virtual void Update()
		{
			// Deferring the work to Update means several deletes in one frame cause a single
			// recount and a single event. That event carries a null request and response, which
			// listeners must accept.
			if(isDirty)
			{
				isDirty = false;
				CalcMailCount();

				if(onRefreshMailList != null) onRefreshMailList.Invoke(null, null);
			}
		}

		/// <summary>
		/// Returns null only when a non-empty content type is not registered. A null or empty type
		/// gives a mail with no content, which SendMail relies on before assigning its own.
		/// </summary>
		public MailData		NewMailData(string guid, string contentType)
		{
			MailData	mailData = new MailData();
			mailData.guid		= guid;

			if(!string.IsNullOrEmpty(contentType))
			{
				mailData.content = NewMailContent(contentType);
				if(mailData.content == null) return null;
			}

			return mailData;
		}

		public MailContentBase	NewMailContent(string contentType)
		{
			Type	type;
			// Rejects names that are not registered and types that do not derive from
			// MailContentBase. Activator.CreateInstance needs the type to have a public
			// parameterless constructor.
			if(!mailContentTypes.TryGetValue(contentType, out type) || !type.IsSubclassOf(typeof(MailContentBase)))
			{
				Logger.LogException(new System.Exception("MailManager.NewMailContent() error : content type '" + contentType + "' is not registered !!!"));
				return null;
			}

			return (MailContentBase)Activator.CreateInstance(type);
		}

		public void		AddMailData(MailData mailData)
		{
			// Mail without a guid is ignored. Removing first lets a duplicate guid replace the old
			// entry, which then moves to the end of the list.
			if(string.IsNullOrEmpty(mailData.guid)) return;

			RemoveMailData(mailData.guid);
			mailDatas.Add(mailData.guid, mailData);
			mailDataList.Add(mailData);
		}

		/// <summary>
		/// NewMailData can return null for an unknown content type, in which case nothing is added
		/// and null is returned.
		/// </summary>
		public MailData	AddMailData(string guid, string contentType)
		{
			MailData	mailData = NewMailData(guid, contentType);
			if(mailData != null) AddMailData(mailData);
			return mailData;
		}

		public void		RemoveMailData(string guid)
		{ 
			MailData	mailData = null;
			if(!mailDatas.TryGetValue(guid, out mailData)) return;

			mailDataList.Remove(mailData);
			mailDatas.Remove(mailData.guid);
		}

		public void		ClearMailData()
		{
			mailDatas.Clear();
			mailDataList.Clear();
		}

		public void		RegisterContentType<T>(string contentType) where T : MailContentBase
		{
			mailContentTypes.Add(contentType, typeof(T));
		}

		public MailData	GetMailData(string guid)
		{
			MailData	mailData = null;
			if(!mailDatas.TryGetValue(guid, out mailData)) return null;
			return mailData;
		}

		public void		SetMailData(MailData mailData)
		{
			// Mail already in ContentReceived status is not stored but sent for deletion.
			// Otherwise only the dictionary entry is set or added; mailDataList, which drives
			// mailCount and UIMailList, is left unchanged.
			if(deleteContentReceived && mailData.status == MailStatus.ContentReceived)
			{
				DeleteMail(mailData, false);
			}
			else if(mailDatas.ContainsKey(mailData.guid))
			{
				mailDatas[mailData.guid] = mailData;
			}
			else
			{
				mailDatas.Add(mailData.guid, mailData);
			}
		}

		public void		CalcMailCount()
		{
			mUnreceivedCount = 0;

			foreach(KeyValuePair<string, MailData> pair in mailDatas)
			{
				// Example: statuses Received, ContentReceived, Received give a count of 2.
				if(pair.Value.status != MailStatus.ContentReceived) mUnreceivedCount++;
			}

			// Update data.
			UpdateData("unreceivedCount", unreceivedCount);
			// Both counts are pushed so that observers of unreceivedCount and mailCount refresh.
			UpdateData("mailCount", mailCount);
		}

		public bool			RefreshMailCount()
		{
			// Returns false without sending a request when not logged in, so callers can undo
			// anything they started, as UIMailList does with its waiting dialog.
			if(NetworkManager.instance.status != ClientStatus.LoggedIn) return false;
			mPHMailCount.RequestMailCount(new Action<MailCountRequest, MailCountResponse>(OnRefreshCount));
			return true;
		}

		private void		OnRefreshCount(MailCountRequest request, MailCountResponse response)
		{
			// On an error the previous count stays, but listeners are still told and receive the
			// response holding the error.
			if(response.errorCode == 0)
			{
				mUnreceivedCount = response.Count;

				// Update data.
				UpdateData("unreceivedCount", unreceivedCount);
			}

			if(onRefreshMailCount != null) onRefreshMailCount.Invoke(request, response);
		}

		public bool			RefreshMails()
		{
			if(NetworkManager.instance.status != ClientStatus.LoggedIn) return false;
			mPHMailList.RequestMailList(new Action<MailListRequest, MailListResponse>(OnRefreshList));
			return true;
		}

		/// <summary>
		/// Ignores the response's error code. It recounts from the mail held locally and passes
		/// both packets on, leaving error handling to listeners such as UIMailList.
		/// </summary>
		private void		OnRefreshList(MailListRequest request, MailListResponse response)
		{
			CalcMailCount();
			if(onRefreshMailList != null) onRefreshMailList.Invoke(request, response);
		}
		
		public void			SendMail(MailUserType receiverType, string receiverId, MailContentBase content, bool waitWhileSending)
		{
			if(waitWhileSending) UIManager.instance.StartWaiting("SendMail");

			// A fresh GUID names the outgoing mail. With a null content type, NewMailData cannot
			// return null here.
			MailData	data = NewMailData(Guid.NewGuid().ToString(), null);
			
			// A System receiver maps to SNSManager's systemUser; any other type looks the user up
			// by receiverId.
			data.receiver	= receiverType == MailUserType.System ? SNSManager.instance.systemUser : SNSManager.instance.GetUser(receiverId);
			data.content	= content;
			
			mPHSendMail.RequestSendMail(data, new Action<SendMailRequest, SendMailResponse>(OnSendMail));
		}

		/// <summary>
		/// Ends the "SendMail" wait whether or not SendMail opened one, then relays both packets to
		/// the onSendMail listeners.
		/// </summary>
		private void		OnSendMail(SendMailRequest request, SendMailResponse response)
		{
			// 대기창 닫기.
			UIManager.instance.EndWaiting("SendMail");
			
			if(onSendMail != null) onSendMail.Invoke(request, response);
		}

		public void			ReceiveContentAll(bool wait)
		{
			// Each mail goes through ReceiveContent, so mail in the wrong status or without
			// receivable content is logged or skipped one at a time.
			foreach(KeyValuePair<string, MailData> pair in mailDatas)
			{
				ReceiveContent(pair.Key, wait);
			}
		}

		public void			ReceiveContent(string guid, bool wait)
		{
			Logger.Log("MailManager.ReceiveContent() : guid(" + guid + ")");
			
			MailData	mailData = GetMailData(guid);
			if(mailData == null)
			{
				Logger.LogError("MailManager.ReceiveContent() error : not exist guid '" + guid +"' !!!");
				return;
			}
			
			// Only mail in Received status can have its content claimed. Mail in any other status
			// is logged and left as it is.
			if(mailData.status != MailStatus.Received)
			{
				Logger.LogError("MailManager.ReceiveContent() error : status is '" + mailData.status.ToString() + "' !!!");
				return;
			}
			
			// Missing or non-receivable content is skipped silently, with no request and no
			// waiting dialog.
			if(mailData.content != null && mailData.content.receivable)
			{
				// 대기창 열기.
				if(wait) UIManager.instance.StartWaiting("Mail_" + guid);

				// The wait key "Mail_"+guid matches the key OnMailStatus closes using the
				// response's Name, so the reply must carry the guid in Name.
				mPHMailStatus.RequestMailStatus(guid, (int)MailStatus.ContentReceived, new Action<MailStatusRequest, MailStatusResponse>(OnMailStatus));
			}
		}

		/// <summary>
		/// A guid not held locally yields null, which the overload below logs and drops.
		/// </summary>
		public void			DeleteMail(string guid, bool wait) { DeleteMail(GetMailData(guid), wait); }
		public void			DeleteMail(MailData data, bool wait)
		{
			if(data == null)
			{
				Logger.LogError("MailManager.ReceiveContent() error : mail data is null !!!");
				return;
			}
			
			// Deletion is accepted from Received or ContentReceived. Any other status is logged
			// and no request is sent.
			if(data.status != MailStatus.Received && data.status != MailStatus.ContentReceived)
			{
				Logger.LogError("MailManager.ReceiveContent() error : status is '" + data.status.ToString() + "' !!!");
				return;
			}

			// 대기창 열기.
			if(wait) UIManager.instance.StartWaiting("Mail_" + data.guid);

			mPHMailStatus.RequestMailStatus(data.guid, (int)MailStatus.Deleted, new Action<MailStatusRequest, MailStatusResponse>(OnMailStatus));
		}
		
		/// <summary>
		/// Handles replies to both content-receive and delete requests, telling them apart by the
		/// status the server echoes back.
		/// </summary>
		private void		OnMailStatus(MailStatusRequest request, MailStatusResponse response)
		{
			// 대기창 닫기.
			UIManager.instance.EndWaiting("Mail_" + response.Name);

			MailData	mailData = GetMailData(response.Name);
			// A reply for a mail that is no longer held locally only closes its wait.
			if(mailData == null) return;

			if((MailStatus)response.Status == MailStatus.ContentReceived)
			{
				// The content applies itself. Only on success are listeners told and, when
				// deleteContentReceived is set, a delete request follows without a wait dialog.
				bool	ret = mailData.content.ReceiveContent();
				if(!ret)
				{
					Logger.LogError("MailManager.OnResponseReceivedContent() error : mail '" + mailData.ToString() + "' is not received !!!");
				}
				else
				{
					if(onReceiveContent != null) onReceiveContent.Invoke(request, response);
					if(deleteContentReceived) DeleteMail(mailData, false);
				}
			}
			else if((MailStatus)response.Status == MailStatus.Deleted)
			{
				// The mail is removed at once, but the recount and list event wait for Update
				// through isDirty.
				RemoveMailData(response.Name);
				isDirty = true;
			}
		}
	}
}
