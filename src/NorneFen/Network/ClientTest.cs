/*
 * Test client with no transport: login and logout finish at once, and each request is answered
 * after a random 0.1 to 1.0 second delay with a response built but never filled from a server.
 */
using UnityEngine;
using System.Collections;

namespace NorneFen.Network
{
	public class ClientTest : ClientApi
	{
		public override string clientType { get { return "Test"; } }
		
		public override void LogIn ()
		{
			OnLoggedIn();
		}
		
		public override void LogOut ()
		{
			OnLoggedOut();
		}
		
		public override void SendRequest (_RequestPacketBase request)
		{
			StartCoroutine(ProcessResponse(request));
		}
		
		IEnumerator ProcessResponse (_RequestPacketBase request)
		{
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 1.0f));
			
			// Without a handler the response type is the request type plus one, so the handler
			// registered for that type must exist or NewResponsePacket returns null.
			_ResponsePacketBase response = NewResponsePacket(request.handler != null ? request.handler.responsePacketType : request.packetType + 1, request);
			
			OnReceive(response);
		}
	}
}
