/*
 * Holds two notice handlers. PHNoticeList requests notices by a sequence number and a count. For
 * each returned item it gets or adds the entry through AddNoticeData(Id, Seq), sets its time and
 * subject, and calls UpdateData. PHNoticeNewCount sends a base time and stores the count from the
 * reply in NoticeManager.newCount.
 */
using System;
using System.Collections.Generic;

namespace NorneFen.Network
{
    public class NoticeListRequest : PacketDataBase
    {
		public int NoticeSeq;
		public int Count;
    }

    public class NoticeListResponse : ResponsePacketDataBase
    {
        /// <summary>
        /// Starts as an empty list. OnReceive walks it without the null check the other handlers
        /// use on their lists.
        /// </summary>
        public List<NoticeItem> List = new List<NoticeItem>();

        public class NoticeItem
        {
            public int     Seq;
            public string  Id;
            public DateTime   Time;
            public string  Subject;
        }
    }

    public class PHNoticeList : PacketHandler<NoticeListRequest, NoticeListResponse>
    {
        public PHNoticeList()
            : base()
		{
		}

        public static PHNoticeList instance { get { return PacketHandler<NoticeListRequest, NoticeListResponse>.instance as PHNoticeList; } }

        #region override

        public override int requestPacketType { get { return 61; } }
        public override int responsePacketType { get { return 62; } }

        public override bool OnReceive(RequestPacketBase<NoticeListRequest, NoticeListResponse> request, ResponsePacketBase<NoticeListRequest, NoticeListResponse> response)
        {
			foreach(var e in response.packetData.List)
			{
				// Each item goes through AddNoticeData with its id and sequence, then receives its
				// time and subject. The body text is filled separately by PHNoticeContent.
				var notice = ManagerBase<Notice.NoticeManager>.instance.AddNoticeData(e.Id, e.Seq);
				notice.noticedTime = e.Time;
				notice.subject = e.Subject;
				notice.UpdateData();
			}

            return true;
        }

        #endregion override

		public void RequestNoticeList(int noticeSeq, int count)
		{
			RequestNoticeList(noticeSeq, count, null);
		}
		
		/// <summary>
		/// noticeSeq and count are sent unchanged.
		/// </summary>
		public void RequestNoticeList(int noticeSeq, int count, Action<NoticeListRequest, NoticeListResponse> onResponse)
		{
			var newRequest = NewRequest(onResponse);

			newRequest.packetData.NoticeSeq = noticeSeq;
			newRequest.packetData.Count = count;
			
			network.SendRequest(newRequest);
		}
    }

	public class NoticeNewCountRequest : PacketDataBase
	{
		public DateTime BaseTime;
	}
	
	public class NoticeNewCountResponse : ResponsePacketDataBase
	{
		public int Count;
	}
	
	public class PHNoticeNewCount : PacketHandler<NoticeNewCountRequest, NoticeNewCountResponse> 
	{
		private int mNewCount = 0;

		public PHNoticeNewCount() : base()
		{
		}

		public static PHNoticeNewCount instance { get { return PacketHandler<NoticeNewCountRequest, NoticeNewCountResponse>.instance as PHNoticeNewCount; } }

        #region override
		
		public override int requestPacketType { get { return 63; } }
		public override int responsePacketType { get { return 64; } }

		public int newCount { get { return mNewCount; } }
		
		public override bool OnReceive(RequestPacketBase<NoticeNewCountRequest, NoticeNewCountResponse> request, ResponsePacketBase<NoticeNewCountRequest, NoticeNewCountResponse> response)
		{
			// The count from the reply is stored on NoticeManager.
			ManagerBase<Notice.NoticeManager>.instance.newCount = response.packetData.Count;
			return true;
		}

        #endregion override

		public void RequestNoticeNewCount(DateTime baseTime)
		{
			RequestNoticeNewCount(baseTime, null);
		}
		
		/// <summary>
		/// baseTime is sent exactly as the caller gives it, including its DateTime kind.
		/// </summary>
		public void RequestNoticeNewCount(DateTime baseTime, Action<NoticeNewCountRequest, NoticeNewCountResponse> onResponse)
		{
			var newRequest = NewRequest(onResponse);
			
			newRequest.packetData.BaseTime = baseTime;
			
			network.SendRequest(newRequest);
		}
	}
}
