/*
 * Copies the stored base time into the list before RefreshNewCount(true) moves it to now, so
 * notices newer than the previous visit stay marked while the new count restarts from this moment.
 */
using UnityEngine;
using NorneFen.UI;

namespace NorneFen.UI
{
///////////////////////////////////////////////////////////////
//
//  Class UIDlgNoticeList
//
///////////////////////////////////////////////////////////////

	public class UIDlgNoticeList : UIDialogBase
	{
		public UINoticeList noticeList;

		protected override void Start()
		{
			noticeList.newBaseTime = Notice.NoticeManager.instance.newBaseTime;
			Notice.NoticeManager.instance.RefreshNewCount(true);
			
			base.Start();
		}
	}
}
