/*
 * Shows one notice's content. On Start it subscribes to NoticeManager's content event and requests
 * the content of the assigned notice with the waiting indicator shown. Successful replies go to
 * DisplayContent, which subclasses override to render the text.
 */
using UnityEngine;
using NorneFen.Notice;
using NorneFen.Network;

namespace NorneFen.UI
{
///////////////////////////////////////////////////////////////
//
//  Class UIDlgNoticeContent
//
///////////////////////////////////////////////////////////////

	public class UIDlgNoticeContent : NorneFen.UI.UIDlgCommon
	{
		private NoticeData mNoticeData;

		public NoticeData noticeData
		{
			get { return mNoticeData; }
			set
			{
				if (mNoticeData == value)
					return;

				mNoticeData = value;
				// Assigning a different notice pushes all of its fields to observers.
				if (mNoticeData != null) mNoticeData.UpdateData();
			}
		}

		protected virtual void DisplayContent(string content)
		{
		}

		protected override void Start()
		{
			base.Start();

			NoticeManager.instance.onNoticeContent.Add(OnResponseNoticeContent);
			// noticeData must be set before Start runs. The subscription receives every content
			// reply, not only the one for this notice.
			NoticeManager.instance.RequestNoticeContent(noticeData.noticeId, true);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			if (NoticeManager.instance != null)
				NoticeManager.instance.onNoticeContent.Remove(OnResponseNoticeContent);
		}

		private void OnResponseNoticeContent(NoticeContentRequest request, NoticeContentResponse response)
		{
			if (response.errorCode == ErrorCode.OK)
			{
				DisplayContent(response.Content);
			}
		}
	};
}
