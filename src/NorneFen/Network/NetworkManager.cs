/*
 * Picks one ClientApi from apis by clientType, runs the login status sequence, and routes requests
 * and responses between packet handlers and that api. Requests are kept by packetId until a
 * handler accepts their response, and handlers are looked up by response packet type. Login moves
 * through LoggingIn and LoadingInfo, where self and friend data are fetched together, and reaches
 * LoggedIn only after both succeed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using NorneFen.Network;
using NorneFen.SNS;

namespace NorneFen.Network
{
	public class NetworkManager : ManagerLogic<NetworkManager, ClientStatus>
	{
		public EventDelegates0 onChangedClientType = new EventDelegates0();
		
		/// <summary>
		/// Candidate transports; only the selected one stays enabled, and RefreshClientApis refills
		/// the array from child components.
		/// </summary>
		public ClientApi[] apis = new ClientApi[0];
		/// <summary>
		/// -1 means nothing is selected, which makes api null until clientType is given a matching
		/// type.
		/// </summary>
		protected int mSelectedApi = -1;
		
		public string keyMailInfos = "mailSendInfos";
		
		int mPacketCount;
		
		PHSelfData mPHSelfData;
		PHUploadSelfData mPHUploadSelfData;
		PHDeleteSelfData mPHDeleteSelfData;
		PHFriendData mPHFriendData;
		PHLogCount mPHLogCount;
		
		bool mLoadedSelfData;
		bool mLoadedFriendData;
		
		ErrorCode mErrorCode;
		
		public string clientType
		{
			get
			{
				return api != null ? api.clientType : string.Empty;
			}
			// A new type logs out the current api if its status isn't None, enables only the api
			// whose clientType matches, then refreshes data and notifies listeners. With apis NVP
			// and Test, setting "Test" selects index 1 and disables index 0.
			set
			{
				if (api != null && api.clientType == value) { return; }
				
				if (api != null && status != ClientStatus.None)
				{
					LogOut();
					
					EnterStatus(ClientStatus.None);
				}
				
				for (int i = 0; i < apis.Length; i++)
				{
					if (apis[i].clientType == value)
					{
						mSelectedApi = i;
						
						apis[i].enabled = true;
					}
					else
					{
						apis[i].enabled = false;
					}
				}
				
				UpdateData();
				
				onChangedClientType.Invoke();
			}
		}
		[DataObservable]
		public bool isDummy { get { return api != null ? api.isDummy : true; } }
		
		public ClientApi api { get { return mSelectedApi < 0 || mSelectedApi >= apis.Length ? null : apis[mSelectedApi]; } }
		
		public int packetCount { get { return mPacketCount; } }
		
		/// <summary>
		/// Pre-increments, so the first id is 1 and every read uses up a number; read it once per
		/// request.
		/// </summary>
		public int newPacketId { get { return ++mPacketCount; } }
		
		public ErrorCode errorCode { get { return mErrorCode; } }
		
		string mErrorString = string.Empty;
		
		
		/// <summary>
		/// Pending requests by packetId; an entry is removed only when its handler accepts an OK
		/// response.
		/// </summary>
		Dictionary<int,_RequestPacketBase> mRequestPackets = new Dictionary<int, _RequestPacketBase>();
		
		/// <summary>
		/// Handlers by response packet type; a second handler for the same type is logged and
		/// ignored, so the first one stays.
		/// </summary>
		Dictionary<int,PacketHandlerBase> mPacketHandlers = new Dictionary<int,PacketHandlerBase>();
		
		
		public string errorString { get { return mErrorString; } }
		
		protected override void Awake ()
		{
			base.Awake();
			
			mPHSelfData = new PHSelfData();
			mPHUploadSelfData = new PHUploadSelfData();
			mPHDeleteSelfData = new PHDeleteSelfData();
			mPHFriendData = new PHFriendData();
			mPHLogCount = new PHLogCount();
			
			for (int i = 0; i < apis.Length; i++)
			{
				if (apis[i] == null) { continue; }
			
				// With mSelectedApi still -1 here, every api starts disabled.
				apis[i].enabled = mSelectedApi == i;
			}
		}
		
		protected override void Start ()
		{
			base.Start();

			EnterLogic();
		}
			
		/// <summary>
		/// Returns the status unchanged, so status moves only through explicit EnterStatus calls.
		/// </summary>
		public override ClientStatus GetNextStatus (ClientStatus status)
		{
			return status;
		}
		
		public void LogIn ()
		{
			mLoadedSelfData = false;
			mLoadedFriendData = false;
			
			EnterStatus(ClientStatus.LoggingIn);
			
			api.LogIn();
		}
		
		public void OnLoggedIn ()
		{
			EnterStatus(ClientStatus.LoadingInfo);
		}
		
		public void OnLoginFailed ()
		{
			EnterStatus(ClientStatus.LoginFailed);
		}
		
		public void LogOut ()
		{
			EnterStatus(ClientStatus.LoggingOut);
			
			api.LogOut();
		}
		
		public void OnLoggedOut ()
		{
			mLoadedSelfData = false;
			mLoadedFriendData = false;
			
			EnterStatus(ClientStatus.None);
		}
		
		protected virtual void OnEnterNone ()
		{
			
		}
		
		protected virtual void OnEnterLoadingInfo ()
		{
			// An api that skips downloads goes straight to LoggedIn; otherwise both requests run
			// at once and their callbacks decide the next status.
			if (api.ignoreDownload)
			{
				EnterStatus(ClientStatus.LoggedIn);
				return;
			}
			
			mPHSelfData.RequestSelfData(string.Empty, OnResponseSelfData);
			mPHFriendData.RequestFriendData(SNSManager.instance.GetFriendIds(true), string.Empty, OnResponseFriendData);
		}
		
		/// <summary>
		/// Success enters LoggedIn only if friend data has already arrived, so whichever reply
		/// comes second completes the login. If both replies fail, the status check lets only the
		/// first one enter LoadInfoFailed.
		/// </summary>
		void OnResponseSelfData (SelfDataRequest request, SelfDataResponse response)
		{
			mErrorCode = response.errorCode;
			mErrorString = response.errorString;
			
			if (response.errorCode == ErrorCode.OK)
			{
				mLoadedSelfData = true;
				
				if (mLoadedFriendData)
				{
					EnterStatus(ClientStatus.LoggedIn);
				}
			}
			else if (status != ClientStatus.LoadInfoFailed)
			{
				EnterStatus(ClientStatus.LoadInfoFailed);
			}
		}
		
		/// <summary>
		/// Same pattern as OnResponseSelfData for the friend list; both overwrite the manager's
		/// last error code and string.
		/// </summary>
		void OnResponseFriendData (FriendDataRequest request, FriendDataResponse response)
		{
			mErrorCode = response.errorCode;
			mErrorString = response.errorString;
				
			if (response.errorCode == ErrorCode.OK)
			{
				mLoadedFriendData = true;
				
				if (mLoadedSelfData)
				{
					EnterStatus(ClientStatus.LoggedIn);
				}
			}
			else if (status != ClientStatus.LoadInfoFailed)
			{
				EnterStatus(ClientStatus.LoadInfoFailed);
			}
		}
		
		protected virtual void OnEnterLoginFailed ()
		{
			
		}
		
		protected virtual void OnEnterLoggedIn ()
		{
			
		}
		
		
		/// <summary>
		/// Without an api the request fails at once with NOAPI. A duplicate packetId is logged and
		/// the request is not sent. If the api throws, the error is logged but the request stays
		/// registered.
		/// </summary>
		public void SendRequest (_RequestPacketBase packet)
		{
			if (api == null)
			{
				packet.InvokeDelegates(ErrorCode.NOAPI, "NetworkManager is not ready");
				
				return;
			}

			
			try
			{
				mRequestPackets.Add(packet.packetId, packet);
			}
			catch (Exception exception)
			{
				Logger.LogError("NetworkManager.SendRequest() exception : already added PacketId '" + packet.packetId.ToString() + "' !!!");
				Logger.LogException(exception);
				
				return;
			}

			
			try
			{
				api.SendRequest(packet);
			}
			catch (Exception exception)
			{
				Logger.LogError("NetworkManager.SendRequest() exception : packet type '" + packet.packetId.ToString() + "' !!!");
				Logger.LogException(exception);
			}
		}
		
		public _RequestPacketBase GetRequest (int packetId)
		{
			_RequestPacketBase request;
			
			if (mRequestPackets.TryGetValue(packetId, out request))
			{
				return request;
			}
			
			return null;
		}
		
		public void RemoveRequest (int packetId)
		{
			mRequestPackets.Remove(packetId);
		}
		
		public void RegisterPacketHandler (PacketHandlerBase handler)
		{
			try
			{
				mPacketHandlers.Add(handler.responsePacketType, handler);
			}
			catch (Exception exception)
			{
				Logger.LogError("NetworkManager.RegisterPacketHandler() exception : already added PacketType '" + handler.responsePacketType.ToString() + "' !!!");
				Logger.LogException(exception);
			}
		}
		
		public _ResponsePacketBase NewResponsePacket (int responsePacketType, _RequestPacketBase request)
		{
			PacketHandlerBase handler;
			
			// Returns null when no handler serves this type; ClientNVP's reply parser treats that
			// as a rejected entry.
			if (!mPacketHandlers.TryGetValue(responsePacketType, out handler)) { return null; }
			
			_ResponsePacketBase response = handler.NewResponse();
			
			// Links request and response both ways; the request keeps every response it has
			// received.
			if (request != null)
			{
				response.request = request;
				
				request.responses.Add(response);
			}
			
			return response;
		}
		
		/// <summary>
		/// Copies the response's error into the manager's last error. An error response only runs
		/// its callbacks; otherwise the handler processes it before the callbacks run, and the
		/// request is dropped only if the handler returned true and left the code OK.
		/// </summary>
		public bool OnReceive (_ResponsePacketBase response)
		{
			// 通信のエラーをチェックします。
			mErrorCode = response.errorCode;
			mErrorString = response.errorString;
			
			if (response.errorCode != ErrorCode.OK)
			{
				response.InvokeDelegates();
				
				return false;
			}

			{
				bool ret = response.handler.ReceiveResponse(response);
				
				response.InvokeDelegates();
				
				if (ret && response.errorCode == ErrorCode.OK)
				{
					RemoveRequest(response.packetId);
				}
				
				return ret;
			}
		}
		
		public void RefreshClientApis ()
		{
			// Replaces the array without touching mSelectedApi, so the selected index now points
			// into the new order.
			apis = GetComponentsInChildren<ClientApi>();
		}
	}
}
