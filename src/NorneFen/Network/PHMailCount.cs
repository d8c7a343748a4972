/*
 * Asks the server for a mail count with packet types 73 and 74. The number from each reply is
 * stored in the public mailCount field, which is 0 until the first reply arrives.
 */
using System;

namespace NorneFen.Network
{
	public class MailCountRequest : PacketDataBase
	{
	}

	public class MailCountResponse : ResponsePacketDataBase
	{
		public int Count;
	}

	public class PHMailCount : PacketHandler<MailCountRequest, MailCountResponse> 
	{
		public int mailCount = 0;

		public PHMailCount() : base()
		{
		}

		public static PHMailCount instance { get { return PacketHandler<MailCountRequest, MailCountResponse>.instance as PHMailCount; } }

        #region override
		
		public override int requestPacketType { get { return 73; } }
		public override int responsePacketType { get { return 74; } }
		
		public override bool OnReceive(RequestPacketBase<MailCountRequest, MailCountResponse> request, ResponsePacketBase<MailCountRequest, MailCountResponse> response)
		{
			// The field is overwritten rather than added to, so it holds only the count from the
			// most recent reply.
			mailCount = response.packetData.Count;
			return true;
		}

        #endregion override

		public void RequestMailCount()
		{
			RequestMailCount(null);
		}

		public void RequestMailCount(Action<MailCountRequest, MailCountResponse> onResponse)
		{
			var newRequest = NewRequest(onResponse);
			
			network.SendRequest(newRequest);
		}
	}
}
