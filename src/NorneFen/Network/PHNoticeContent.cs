/*
 * Requests the body text of one notice by id, using packet types 65 and 66. On reply, the returned
 * content is written into the NoticeManager entry with the response's Id, and UpdateData is called
 * on that entry.
 */
using System;

namespace NorneFen.Network
{
    public class NoticeContentRequest : PacketDataBase
    {
		public string NoticeId;
    }

    public class NoticeContentResponse : ResponsePacketDataBase
    {
		public string Id;
		public string Content;
    }

    public class PHNoticeContent : PacketHandler<NoticeContentRequest, NoticeContentResponse>
    {
        public PHNoticeContent()
            : base()
		{
		}

        public static PHNoticeContent instance { get { return PacketHandler<NoticeContentRequest, NoticeContentResponse>.instance as PHNoticeContent; } }

        #region override

        public override int requestPacketType { get { return 65; } }
        public override int responsePacketType { get { return 66; } }

        public override bool OnReceive(RequestPacketBase<NoticeContentRequest, NoticeContentResponse> request, ResponsePacketBase<NoticeContentRequest, NoticeContentResponse> response)
        {
			// The result is used without a null check, so this step relies on GetNoticeData
			// returning an entry for Id. PHNoticeList.OnReceive creates such entries through
			// AddNoticeData.
			var notice = ManagerBase<Notice.NoticeManager>.instance.GetNoticeData(response.packetData.Id);
			notice.content = response.packetData.Content;
			notice.UpdateData();

            return true;
        }

        #endregion override

		public void RequestNoticeContent(string noticeId)
		{
			RequestNoticeContent(noticeId, null);
		}
		
		public void RequestNoticeContent(string noticeId, Action<NoticeContentRequest, NoticeContentResponse> onResponse)
		{
			var newRequest = NewRequest(onResponse);
			
			newRequest.packetData.NoticeId = noticeId;
			
			network.SendRequest(newRequest);
		}
    }
}
