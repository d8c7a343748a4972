/*
 * Defines the base a network client derives from: it must log in, log out and send request
 * packets. It reports login results and responses back to NetworkManager through protected
 * helpers, and the login helpers do nothing while the component is disabled. ClientDummy logs in
 * and out immediately. It answers each request locally by building the response packet whose type
 * is the request type plus one, then passing that packet straight to OnReceive.
 */
using NorneFen;
using NorneFen.SNS;
using UnityEngine;
using fastJSON;


namespace NorneFen.Network
{
	public abstract class ClientApi : MonoBehaviour
	{
		public virtual  bool	isDummy { get { return false; } }
		public virtual	bool	ignoreDownload { get { return false; } }
		protected		string	mSelfId { get { return SNSManager.instance.selfId; } }
		protected		string	mGameName { get { return AppManager.instance.appName; } }

		public abstract	string	clientType { get; }
		
		public	abstract	void	LogIn();
		public	abstract	void	LogOut();
		
		public	abstract	void	SendRequest(_RequestPacketBase request);

		protected void OnLoggedIn()
		{			
			// Gating on enabled keeps a disabled client component from changing NetworkManager's
			// login state.
			if(enabled) NetworkManager.instance.OnLoggedIn();
		}

		protected void OnLoginFailed()
		{
			if(enabled) NetworkManager.instance.OnLoginFailed();
		}

		protected void	OnLoggedOut()
		{
			if(enabled) NetworkManager.instance.OnLoggedOut();
		}


		public _ResponsePacketBase NewResponsePacket(int responsePacketType, _RequestPacketBase request)
		{
			return NetworkManager.instance.NewResponsePacket(responsePacketType, request);
		}

		public bool	OnReceive(_ResponsePacketBase response)
		{
			return NetworkManager.instance.OnReceive(response);
		}
	}

	// Mark only.
	public class ClientAttribute : PropertyAttribute {}

	public class ClientDummy : ClientApi
	{
		public override string clientType { get { return "Dummy"; } }
		public override bool isDummy { get { return true; } }

		public override void LogIn()
		{
			OnLoggedIn();
		}

		public override void LogOut()
		{
			OnLoggedOut();
		}

		public override void SendRequest(_RequestPacketBase request)
		{
			// Relies on each response packet type being numbered one above its request type.
			_ResponsePacketBase		response = NewResponsePacket(request.packetType + 1, request);

			OnReceive(response);
		}
	}
}
