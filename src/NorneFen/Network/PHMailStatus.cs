/*
 * Reports a mail's new status to the server by mail name, using packet types 75 and 76. When the
 * reply arrives, the status the server returns is copied onto the matching MailManager entry. This
 * handler overrides maxSendCount with 5.
 */
using System;

namespace NorneFen.Network
{
	public class MailStatusRequest : PacketDataBase
	{
		public string Name;
		public int Status;
	}

	public class MailStatusResponse : ResponsePacketDataBase
	{
		public string Name;
		public int Status;
	}

    public class PHMailStatus : PacketHandler<MailStatusRequest, MailStatusResponse>
	{
        public PHMailStatus()
            : base()
		{
		}

        public static PHMailStatus instance { get { return PacketHandler<MailStatusRequest, MailStatusResponse>.instance as PHMailStatus; } }

        #region override

        public override int requestPacketType { get { return 75; } }
        public override int responsePacketType { get { return 76; } }
        public override int maxSendCount { get { return 5; } }

        public override bool OnReceive(RequestPacketBase<MailStatusRequest, MailStatusResponse> request, ResponsePacketBase<MailStatusRequest, MailStatusResponse> response)
        {
            // The status comes from the response, not from the request, so the server's value is
            // the one kept. A name with no stored mail is ignored.
            var mailData = ManagerBase<Mail.MailManager>.instance.GetMailData(response.packetData.Name);
            if (mailData != null)
            {
                mailData.status = (Mail.MailStatus)response.packetData.Status;
            }

            return true;
        }

        #endregion override

		public void RequestMailStatus(string name, int status)
		{
			RequestMailStatus(name, status, null);
		}

        /// <summary>
        /// Callers such as PHMailList pass the mail's guid as the name and the integer form of
        /// MailStatus as the status.
        /// </summary>
        public void RequestMailStatus(string name, int status, Action<MailStatusRequest, MailStatusResponse> onResponse)
        {
            var newRequest = NewRequest(onResponse);

            newRequest.packetData.Name = name;
            newRequest.packetData.Status = status;

            network.SendRequest(newRequest);
        }
	}
}
