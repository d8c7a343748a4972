/*
 * Defines the file-delete request, which carries a Url, and its empty response, with a handler
 * using types 43 and 44. The handler accepts every response without acting on it.
 */
using UnityEngine;
using System;

namespace NorneFen.Network
{
	public class DeleteFileRequest : PacketDataBase
	{
		public string Url;
	}
	
	public class DeleteFileResponse : ResponsePacketDataBase
	{
	}
	
	public class PHDeleteFile : PacketHandler<DeleteFileRequest,DeleteFileResponse>
	{
		public static new PHDeleteFile instance { get { return PacketHandler<DeleteFileRequest,DeleteFileResponse>.instance as PHDeleteFile; } }
		
		public override int requestPacketType { get { return 43; } }
		public override int responsePacketType { get { return 44; } }
		
		public override bool OnReceive (RequestPacketBase<DeleteFileRequest,DeleteFileResponse> request, ResponsePacketBase<DeleteFileRequest,DeleteFileResponse> response)
		{

			// Returning true lets NetworkManager drop the pending request once the response is OK.
			return true;
		}
		
		public void RequestDeleteFile (string url)
		{
			RequestDeleteFile(url, null);
		}
		
		public void RequestDeleteFile (string url, Action<DeleteFileRequest,DeleteFileResponse> onResponse)
		{
			RequestPacketBase<DeleteFileRequest,DeleteFileResponse> request = NewRequest (onResponse);
			
			request.packetData.Url = url;
			
			// Sent through the manager, which fails the request at once with NOAPI when no api is
			// selected.
			network.SendRequest(request);
		}
	}
}
