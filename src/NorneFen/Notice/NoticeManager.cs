/*
 * Caches notices by id in a dictionary and in a list kept sorted by descending seq. It also keeps
 * the "new" base time, persisted as JSON under KEY_NewInfo. At Start, and on every later login, it
 * loads the base time and asks the server how many notices are newer than it. List, content and
 * new-count requests go through packet handlers created in Awake. Each reply first updates the
 * cache and then fires the matching public event, so subscribers already see the updated data.
 */
using System;
using System.Collections.Generic;
using NorneFen.Network;

namespace NorneFen.Notice
{
///////////////////////////////////////////////////////////////
//
//  Class NoticeManager
//
///////////////////////////////////////////////////////////////

	public class NoticeManager : ManagerBase<NoticeManager>
	{
		public const string KEY_NewInfo = "NoticeNewInfo";

		public EventDelegates2<NoticeListRequest, NoticeListResponse> onNoticeList = 
			new EventDelegates2<NoticeListRequest, NoticeListResponse>();

		public EventDelegates2<NoticeContentRequest, NoticeContentResponse> onNoticeContent = 
			new EventDelegates2<NoticeContentRequest, NoticeContentResponse>();

		public EventDelegates2<NoticeNewCountRequest, NoticeNewCountResponse> onNoticeNewCount = 
			new EventDelegates2<NoticeNewCountRequest, NoticeNewCountResponse>();

		private Dictionary<string, NoticeData> mNoticeDict = new Dictionary<string, NoticeData>();
		private List<NoticeData> mNoticeList = new List<NoticeData>();

		public List<NoticeData> noticeList { get { return mNoticeList; } }
		
		private int mNewCount;
		/// <summary>
		/// The setter pushes the value through UpdateData, so observers of "newCount" are notified.
		/// </summary>
		[DataObservable] public int newCount { get { return mNewCount; } set { mNewCount = value; UpdateData("newCount", newCount); }}
		private DateTime mNewBaseTime = DateTime.MinValue;
		public DateTime newBaseTime { get { return mNewBaseTime; } }

		private PHNoticeList mPHNoticeList;
		private PHNoticeContent mPHNoticeContent;
		private PHNoticeNewCount mPHNoticeNewCount;
		
		protected override void Awake()
	    {
	        base.Awake();
			mPHNoticeList = new PHNoticeList();
			mPHNoticeContent = new PHNoticeContent();
			mPHNoticeNewCount = new PHNoticeNewCount();
	    }

		protected virtual void Start ()
		{
			// This covers a login that finished before Start; the subscription below covers later
			// logins.
			if (LoginManager.instance.isLoggedIn)
			{
				OnLoggedIn();
			}
			LoginManager.instance.onLoggedIn.Add(OnLoggedIn);
		}
		
		private void OnLoggedIn()
		{
			LoadNewInfo();
			RefreshNewCount(false);
		}
	    
		public void LoadNewInfo()
		{
			var savedString = DataStorageManager.instance.LoadString(KEY_NewInfo);
			// The base time is set to now first. A missing, unparseable or BaseTime-less stored
			// value ends in SaveNewInfo, which writes the current time; otherwise ParseDateTime
			// replaces it with the saved time. On a first run, nothing older than this moment
			// counts as new.
			mNewBaseTime = Clock.UtcNow;
			if (!savedString.isValid || string.IsNullOrEmpty(savedString.parsed))
			{
				SaveNewInfo();
				return;
			}
			
			var dict = MiniJSON.Json.Deserialize(savedString.parsed) as Dictionary<string, object>;
			if (dict == null) {
				SaveNewInfo();
				return;
			}
			
			if (!MiniJSON.Util.ParseDateTime(dict, "BaseTime", ref mNewBaseTime)) {
				SaveNewInfo();
				return;
			}
		}

		public void RefreshNewCount(bool updateTime)
		{
			if (updateTime)
			{
				// With updateTime set, the base moves to now and is saved before the count is
				// requested, so the count restarts from this moment.
				SaveNewInfo();
			}
			RequestNoticeNewCount();
		}

		public void SaveNewInfo()
		{
			var dict = new Dictionary<string, object>();
			
			mNewBaseTime = Clock.UtcNow;
			// DateTime.ToString() uses the current culture's default format; LoadNewInfo reads it
			// back through MiniJSON.Util.ParseDateTime.
			dict.Add("BaseTime", mNewBaseTime.ToString());
			DataStorageManager.instance.SaveString(KEY_NewInfo, MiniJSON.Json.Serialize(dict));
		}

		public NoticeData AddNoticeData(string noticeId, int noticeSeq)
		{
			return AddNoticeData(noticeId, noticeSeq, true);
		}

		public NoticeData AddNoticeData(string noticeId, int noticeSeq, bool sort)
		{
			NoticeData data;
			// For an existing id only noticeSeq changes, and the list is re-sorted only when seq
			// changed and sort is true.
			if (mNoticeDict.TryGetValue(noticeId, out data))
			{
				if (data.noticeSeq != noticeSeq)
				{
					data.noticeSeq = noticeSeq;
					if (sort)
					{
						mNoticeList.Sort(CompareNotice);
					}
				}
				return data;
			}

			data = new NoticeData();
			data.noticeId = noticeId;
			data.noticeSeq = noticeSeq;
			mNoticeDict.Add(noticeId, data);
			mNoticeList.Add(data);
			// Passing sort false lets a batch add many notices and sort once, as
			// OnResponseNoticeList does.
			if (sort)
			{
				mNoticeList.Sort(CompareNotice);
			}
			return data;
		}

		private int CompareNotice(NoticeData data1, NoticeData data2)
		{
			// Sorts by descending seq: for seqs 5 and 9, 9 - 5 = 4 > 0, so the notice with seq 9
			// comes first.
			return data2.noticeSeq - data1.noticeSeq;
		}

		public NoticeData GetNoticeData(string noticeId)
		{
			NoticeData data;
			if (!mNoticeDict.TryGetValue(noticeId, out data))
				return null;
			return data;
		}

		public void ClearNoticeData()
		{
			mNoticeDict.Clear();
			mNoticeList.Clear();
		}

        public void RequestNoticeList(int noticeSeq, int count, bool wait)
        {
	        if (wait) UI.UIManager.instance.StartWaiting("NoticeList");
			mPHNoticeList.RequestNoticeList(noticeSeq, count, OnResponseNoticeList);
        }

		private void OnResponseNoticeList(NoticeListRequest request, NoticeListResponse response)
        {
	        UI.UIManager.instance.EndWaiting("NoticeList");

			// On an error the cache is left as it was, but the sort and the event still run, so
			// listeners also see failures.
			if (response.errorCode == ErrorCode.OK)
			{
				foreach (var item in response.List)
				{
					var notice = NoticeManager.instance.AddNoticeData(item.Id, item.Seq, false);
					notice.subject = item.Subject;
					notice.noticedTime = item.Time;
				}
			}
			mNoticeList.Sort(CompareNotice);
			
			onNoticeList.Invoke(request, response);
		}

        public void RequestNoticeContent(string noticeId, bool wait)
        {
	        if (wait) UI.UIManager.instance.StartWaiting("NoticeContent");
			mPHNoticeContent.RequestNoticeContent(noticeId, OnResponseNoticeContent);
        }

		private void OnResponseNoticeContent(NoticeContentRequest request, NoticeContentResponse response)
        {
	        UI.UIManager.instance.EndWaiting("NoticeContent");
			if (response.errorCode == ErrorCode.OK)
			{
				// Content is stored only for a notice already cached, for example by a list reply.
				// The event still carries the content either way.
				var notice = NoticeManager.instance.GetNoticeData(response.Id);
				if (notice != null)
				{
					notice.content = response.Content;
				}
			}
			
			onNoticeContent.Invoke(request, response);
		}

        public void RequestNoticeNewCount()
        {
			// The server counts notices after newBaseTime. The count is not stored here;
			// subscribers read it from the response.
			mPHNoticeNewCount.RequestNoticeNewCount(newBaseTime, OnResponseNoticeNewCount);
        }

		private void OnResponseNoticeNewCount(NoticeNewCountRequest request, NoticeNewCountResponse response)
        {
			onNoticeNewCount.Invoke(request, response);
		}
	}
}
