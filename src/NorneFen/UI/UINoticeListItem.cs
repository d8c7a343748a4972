/*
 * Displays one notice row. InitItem looks up the notice for its row index and shows it, or shows a
 * loading state and asks the list for the next page unless that row is already being fetched. The
 * list calls RefreshItem again when a page arrives. ReadContent records the notice as read and
 * hides the new marker.
 */
using UnityEngine;
using NorneFen.Notice;
using NorneFen.Network;

namespace NorneFen.UI
{
///////////////////////////////////////////////////////////////
//
//  Class UINoticeListItem
//
///////////////////////////////////////////////////////////////

	public class UINoticeListItem : UIGridItem
	{
		[DataObservable] public NoticeData noticeData;

		protected UINoticeList mList;
		public UILabel labelTime;
		public UILabel labelSubject;
		public GameObject objectNew;
		public string timeFormat = "MM/dd";

		protected override void InitItem()
		{
			base.InitItem();
			mList = mGrid as UINoticeList;

			noticeData = mList.GetNoticeData(itemData.index);
			if (noticeData != null)
			{
				RefreshItem();
			}
			else
			{
				if (!mList.IsRequestingList(itemData.index))
				{
					//	request new page!
					mList.RequestNextNoticeList();
				}
				SetLoading();
			}
		}

		protected override void ReleaseItem()
		{
			base.ReleaseItem();
			// Clearing the reference keeps a recycled item from holding the previous row's notice.
			noticeData = null;
		}
	    
		protected override void UpdateItem()
		{
			base.UpdateItem();
		}

		public void SetLoading()
		{
			if (labelTime)
			{
				labelTime.text = string.Empty;
			}
			if (labelSubject)
			{
				labelSubject.text = "Loading...";
			}
			if (objectNew)
			{
				objectNew.SetActive(false);
			}
		}

		public void RefreshItem()
		{
			noticeData = mList.GetNoticeData(itemData.index);
			if (noticeData == null)
			{
				return;
			}
			if (labelTime)
			{
				// The stored time is converted to local time and formatted with timeFormat, which
				// shows month/day by default.
				labelTime.text = noticeData.noticedTime.ToLocalTime().ToString(timeFormat);
			}
			if (labelSubject)
			{
				labelSubject.text = noticeData.subject;
			}
			if (objectNew)
			{
				// Uses the list's copy of the base time, taken before the dialog moved it to now,
				// so notices newer than the previous visit stay marked.
				objectNew.SetActive(mList.newBaseTime < noticeData.noticedTime);
			}
		}

		public virtual void ReadContent()
		{
			// Needs a loaded row, since noticeData is dereferenced here.
			mList.readNotices.Add(noticeData.noticeId);
			if (objectNew)
			{
				objectNew.SetActive(false);
			}
		}
	}
}
