/*
 * Sends one mail built from a MailData, using packet types 77 and 78. The request carries the
 * flattened mail fields and also a reference to the mail's content object. When the reply arrives,
 * OnReceive uses the request rather than the response. It stamps the receiver's send time for that
 * content type and calls SendContent on the content.
 */
using System;

namespace NorneFen.Network
{
	public class SendMailRequest : PacketDataBase
	{
		public string Name;
        public int Status;
        public string SentTime;
		public string ReceiverType;
		public string ReceiverId;
		public string ContentType;
        public string MailValue;

        /// <summary>
        /// Stored on the request so that OnReceive can call SendContent on the same content object
        /// that was sent.
        /// </summary>
        private Mail.MailContentBase mContent;
        public Mail.MailContentBase content { get { return mContent; } set { mContent = value; } }
    }

	public class SendMailResponse : ResponsePacketDataBase
	{
		public string Name;
	}

    public class PHSendMail : PacketHandler<SendMailRequest, SendMailResponse>
	{
        public PHSendMail()
            : base()
		{
		}

        public static PHSendMail instance { get { return PacketHandler<SendMailRequest, SendMailResponse>.instance as PHSendMail; } }

        #region override

        public override int requestPacketType { get { return 77; } }
        public override int responsePacketType { get { return 78; } }

        public override bool OnReceive(RequestPacketBase<SendMailRequest, SendMailResponse> request, ResponsePacketBase<SendMailRequest, SendMailResponse> response)
        {
            // The reply's Name is not read. The receiver id and content type come from the stored
            // request, and the send time is the local UTC clock at reply time, not SentTime.
            var user = ManagerLogic<SNS.SNSManager, SNS.Status>.instance.GetUser(request.packetData.ReceiverId);

            if (user != null)
                user.SetMailSentTime(request.packetData.ContentType, Clock.UtcNow);

            if (request.packetData.content != null)
                request.packetData.content.SendContent();

            return true;
        }

        #endregion override

		public void RequestSendMail(Mail.MailData mailData)
		{
			RequestSendMail(mailData, null);
		}
		
		/// <summary>
		/// mailData, its receiver and its content are all dereferenced, so none of them can be
		/// null. ReceiverType becomes the System or User name, matching the strings that PHMailList
		/// parses with Enum.Parse.
		/// </summary>
		public void RequestSendMail(Mail.MailData mailData, Action<SendMailRequest, SendMailResponse> onResponse)
		{
			var newRequest = NewRequest(onResponse);
			
			newRequest.packetData.Name = mailData.guid;
            newRequest.packetData.Status = (int)mailData.status;
            // SentTime is the current UTC time as ToString text and does not depend on any time
            // stored on mailData.
            newRequest.packetData.SentTime = Clock.UtcNow.ToString();
            newRequest.packetData.ReceiverType = mailData.receiver.systemUser ? Mail.MailUserType.System.ToString() : Mail.MailUserType.User.ToString();
            newRequest.packetData.ReceiverId = mailData.receiver.id;
			newRequest.packetData.ContentType = mailData.content.contentType;
			newRequest.packetData.MailValue = mailData.content.contentValue;
            newRequest.packetData.content = mailData.content;
			
			network.SendRequest(newRequest);
		}
	}
}
