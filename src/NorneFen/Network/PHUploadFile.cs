/*
 * Uploads a file's bytes, file name and MIME type together with a target Url, and the response
 * carries a Url back. Types are 41 and 42, and the handler accepts every response without storing
 * anything.
 */
using UnityEngine;
using System;

namespace NorneFen.Network
{
	public class UploadFileRequest : PacketDataBase
	{
		public string Url;
		/// <summary>
		/// Created with the request so RequestUploadFile can fill its fields directly.
		/// </summary>
		public PacketBinaryData UploadFile = new PacketBinaryData();
	}
	
	public class UploadFileResponse : ResponsePacketDataBase
	{
		/// <summary>
		/// Not kept by the handler; read it in the onResponse callback.
		/// </summary>
		public string Url;
	}
	
	public class PHUploadFile : PacketHandler<UploadFileRequest,UploadFileResponse>
	{
		public static new PHUploadFile instance { get { return PacketHandler<UploadFileRequest,UploadFileResponse>.instance as PHUploadFile; } }
		
		public override int requestPacketType { get { return 41; } }
		public override int responsePacketType { get { return 42; } }
		
		public override bool OnReceive (RequestPacketBase<UploadFileRequest,UploadFileResponse> request, ResponsePacketBase<UploadFileRequest,UploadFileResponse> response)
		{

			return true;
		}
		
		public void RequestUploadFile (string url, byte[] bytes,string fileName,string mimeType)
		{
			RequestUploadFile(url, bytes, fileName ,mimeType, null);
		}
		
		public void RequestUploadFile (string url, byte[] bytes,string fileName ,string mimeType, Action<UploadFileRequest,UploadFileResponse> onResponse)
		{
			RequestPacketBase<UploadFileRequest,UploadFileResponse> request = NewRequest (onResponse);

			request.packetData.Url = url;
			request.packetData.UploadFile.bytes = bytes;
			request.packetData.UploadFile.fileName = fileName;
			request.packetData.UploadFile.mimeType = mimeType;

			network.SendRequest(request);
		}
	}
}
