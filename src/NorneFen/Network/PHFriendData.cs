/*
 * Asks for stored data of several friends, sending their ids as one comma-joined string along with
 * a keys string. Each response item holds a friend's UserId, a key-to-value map and mail send
 * records.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace NorneFen.Network
{
	public class FriendDataRequest : PacketDataBase
	{
		public string Friends;
		public string Keys;
	}
	
	public class FriendDataResponse : ResponsePacketDataBase
	{
		public List<FriendDataItem> Datas = new List<FriendDataItem>();
		
		public class FriendDataItem
		{
			public string UserId;
			
			public Dictionary<string,DataItem> Datas = new Dictionary<string, DataItem>();
			
			public List<MailSendInfo> MailSendInfos = new List<MailSendInfo>();
		}
		
		public class DataItem
		{
			public string Value;
		}

		public class MailSendInfo
		{
			public string ContentType;
			
			/// <summary>
			/// Stays at DateTime.MinValue unless the response fills in a send date.
			/// </summary>
			public DateTime SendDate = DateTime.MinValue;
		}
	}
	
	public partial class PHFriendData : PacketHandler<FriendDataRequest,FriendDataResponse>
	{
		public void RequestFriendData (string[] friends, string keys)
		{
			RequestFriendData(friends, keys, null);
		}
		
		public void RequestFriendData (string[] friends, string keys, Action<FriendDataRequest,FriendDataResponse> onResponse)
		{
			RequestPacketBase<FriendDataRequest,FriendDataResponse> request = NewRequest (onResponse);
			
			// Join example: {"a","b","c"} gives "a,b,c" and an empty array gives "". Leading empty
			// ids add nothing, but later ones leave a double comma: {"a","","c"} gives "a,,c".
			request.packetData.Friends = string.Empty;
			foreach (string friend in friends)
			{
				if (!string.IsNullOrEmpty(request.packetData.Friends)) { request.packetData.Friends += ","; }
				request.packetData.Friends += friend;
			}
			
			request.packetData.Keys = keys;
			
			network.SendRequest(request);
		}
	}
}
