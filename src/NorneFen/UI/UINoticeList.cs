/*
 * Pages notices into a one-column grid on demand. Start clears the shared cache, subscribes and
 * requests from seq 0. The first successful reply sets the row count to the highest seq, and rows
 * that still lack data later ask for the page just below the lowest seq loaded. mRequestCount
 * counts outstanding requests, and dragging is paused while one is pending.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using NorneFen.Util;
using NorneFen.Notice;
using NorneFen.Network;

namespace NorneFen.UI
{
///////////////////////////////////////////////////////////////
//
//  Class UINoticeList
//
///////////////////////////////////////////////////////////////

	public class UINoticeList : UIGrid
	{
		public int requestCount = 20;
		public string errorTitle, errorContent;
		private int mNoticeCount;
		private int mRequestCount;
		/// <summary>
		/// Lowest seq loaded so far, taken from the last item of the descending list.
		/// </summary>
		private int mLastNoticeSeq;
		/// <summary>
		/// Start seq of the latest request. It is 0 until the first reply, then set to top + 1.
		/// </summary>
		private int mRequestingSeq;
		public DateTime newBaseTime;
		public HashSet<string> readNotices = new HashSet<string>();

		public int noticeCount { get { return mNoticeCount; } }
		public bool isRequesting { get { return (mRequestCount != 0); } }
		public int lastNoticeSeq { get { return mLastNoticeSeq; } }

		protected override void Start ()
		{
			base.Start ();

			NoticeManager.instance.onNoticeList.Add(OnNoticeList);
			NoticeManager.instance.ClearNoticeData();
			RequestNoticeList(0);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			if (NoticeManager.instance)
			{
				NoticeManager.instance.onNoticeList.Remove(OnNoticeList);
			}
		}
		
		public void RequestNextNoticeList()
		{
			// mRequestingSeq is also 0 before the first reply arrives, so no extra page is
			// requested then.
			if (mRequestingSeq == 0)
			{
				//	마지막 페이지
				return;
			}
			// While a request is pending, the next page starts requestCount + 1 below it: with 20
			// and 101 that is 80. Otherwise it starts one below the lowest seq loaded: 81 gives
			// 80.
			if (isRequesting)	RequestNoticeList(mRequestingSeq - requestCount - 1);
			else				RequestNoticeList(mLastNoticeSeq - 1);
		}
		
		public void RequestNoticeList(int noticeSeq)
		{
			// The seq is part of the waiting key, so overlapping page requests each keep their own
			// entry; OnNoticeList ends it by request.NoticeSeq.
			UIManager.instance.StartWaiting("NoticeList_"+noticeSeq.ToString());
			mRequestCount++;
			mRequestingSeq = noticeSeq;
			if (draggableCamera)
			{
				draggableCamera.isPaused = true;
			}
			NoticeManager.instance.RequestNoticeList(noticeSeq, requestCount, true);
		}

		public NoticeData GetNoticeData(int itemIndex)
        {
			if (itemIndex >= NoticeManager.instance.noticeList.Count)
			{
				return null;
			}
			return NoticeManager.instance.noticeList[itemIndex];
		}

		public bool IsRequestingList(int itemIndex)
		{
			// Before any data exists, rows are treated as already requested so they don't start
			// more requests.
			if (mRequestingSeq == 0 || mLastNoticeSeq == 0)
			{
				return true;
			}
			// Maps a row to a seq, assuming seqs run down from noticeCount: with 100, row 30 is
			// seq 70. With a lowest loaded seq of 81, a requesting seq of 80 and a count of 20,
			// seq 70 is inside (60, 81), so the row counts as requested.
			var noticeSeq = noticeCount - itemIndex;
			return (noticeSeq < mLastNoticeSeq && noticeSeq > mRequestingSeq - requestCount);
		}

		private void OnNoticeList(NoticeListRequest request, NoticeListResponse response)
		{
			UIManager.instance.EndWaiting("NoticeList_"+request.NoticeSeq.ToString());
			// The decrement happens on errors too, so isRequesting clears.
			mRequestCount--;
			if (draggableCamera)
			{
				draggableCamera.isPaused = false;
			}
			
			if (response.errorCode == ErrorCode.OK)
			{
				if (NoticeManager.instance.noticeList.Count != 0)
				{
					// The list is sorted by descending seq, so its last entry holds the lowest
					// seq.
					mLastNoticeSeq = NoticeManager.instance.noticeList[NoticeManager.instance.noticeList.Count-1].noticeSeq;
					if (mRequestingSeq == 0)
					{
						mNoticeCount = NoticeManager.instance.noticeList[0].noticeSeq;
						// On the first page the newest seq sets the row count, one row per seq.
						// top + 1 makes mRequestingSeq nonzero, which enables paging.
						mRequestingSeq = mNoticeCount + 1;
						columns = 1;
	            		rows = mNoticeCount;
	            		InitList();
					}
					//	Refresh any loading visible item
					for (int i = 0; i < NoticeManager.instance.noticeList.Count; i++)
					{
						var item = GetItem(i, 0) as UINoticeListItem;
						if (!item)
						{
							continue;
						}
						item.RefreshItem();
					}
				}
			}
			else if (!string.IsNullOrEmpty(errorContent))
			{
				var dlg = UIManager.instance.OpenErrorDialog();
				dlg.title = errorTitle;
				dlg.text = string.Format(LocalizationManager.instance.Get(errorContent), response.errorString);
			}
		}
	}
}
