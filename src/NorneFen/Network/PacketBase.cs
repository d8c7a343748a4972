/*
 * Wraps request and response payloads for the network layer and routes each server reply back to
 * the callbacks of the request that caused it. A typed handler is built once per RQ/RS pair and
 * registers itself with NetworkManager in its constructor. NewRequest stamps a request with the
 * handler's packet type, a fresh id from the network and an optional callback. NewResponse builds
 * an empty response whose payload points back at its wrapper. ReceiveResponse runs the subclass's
 * OnReceive and turns any exception into a HANDLER error, returning false. The typed response
 * reads its callbacks through its request field, so that field must hold a request of the same
 * RQ/RS types.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace NorneFen.Network
{
///////////////////////////////////////////////////////////////
//
//  Class PacketBinaryData
//
///////////////////////////////////////////////////////////////

	public class PacketBinaryData
	{
		public byte[] bytes;
		public string fileName;
		public string mimeType;
	}

///////////////////////////////////////////////////////////////
//
//  Class PacketBase
//
///////////////////////////////////////////////////////////////

	public abstract class PacketBase
	{
		/// <summary>
		/// NewRequest fills packetType from the handler's requestPacketType and packetId from
		/// network.newPacketId.
		/// </summary>
		public int packetType;
		public int packetId;

		public abstract PacketDataBase packetDataBase { get; }
	}

///////////////////////////////////////////////////////////////
//
//  Class _RequestPacketBase
//
///////////////////////////////////////////////////////////////

	public abstract class _RequestPacketBase : PacketBase
	{
		public PacketHandlerBase handler;
		public List<_ResponsePacketBase> responses = new List<_ResponsePacketBase> ();

		/// <summary>
		/// This overload lets callers finish a request with an error when no server reply exists,
		/// so callbacks still run once with an error-marked response.
		/// </summary>
		public abstract void InvokeDelegates (ErrorCode errorCode, string errorString);
		public abstract void InvokeDelegates ();
	}

///////////////////////////////////////////////////////////////
//
//  Class RequestPacketBase<RQ, RS>
//
///////////////////////////////////////////////////////////////

	public class RequestPacketBase<RQ, RS> : _RequestPacketBase
	where RQ : PacketDataBase, new()
	where RS : ResponsePacketDataBase, new()
	{
		public RQ packetData;
		public EventDelegates2<RQ, RS> delegates = new EventDelegates2<RQ, RS>();

		public override PacketDataBase packetDataBase { get { return (PacketDataBase)packetData; } }

		public override void InvokeDelegates (ErrorCode errorCode, string errorString)
        {
			var response = new RS ();
			// A fresh RS is used because there is no real reply to fill; only its error code and
			// text carry meaning here.
			response.SetCustomError (errorCode, errorString);
			delegates.Invoke (packetData, response);
		}

		public override void InvokeDelegates ()
        {
			// Callbacks receive a default RS with no error set.
			var response = new RS ();
			delegates.Invoke (packetData, response);
		}
	}

///////////////////////////////////////////////////////////////
//
//  Class _ResponsePacketBase
//
///////////////////////////////////////////////////////////////

	public abstract class _ResponsePacketBase : PacketBase
	{
		public PacketHandlerBase handler;
		/// <summary>
		/// The typed subclass reads this with an `as` cast. A request of other RQ/RS types makes
		/// its request property null, and ClearDelegates or InvokeDelegates then throw
		/// NullReferenceException.
		/// </summary>
		public _RequestPacketBase request;
		public ErrorCode errorCode;
		public string errorString;

		public abstract void ClearDelegates ();
		public abstract void InvokeDelegates ();
	}

///////////////////////////////////////////////////////////////
//
//  Class ResponsePacketBase<RQ, RS>
//
///////////////////////////////////////////////////////////////

	public class ResponsePacketBase<RQ, RS> : _ResponsePacketBase
	where RQ : PacketDataBase, new()
	where RS : ResponsePacketDataBase, new()
	{
		public RS packetData;

		public override PacketDataBase packetDataBase { get { return (PacketDataBase)packetData; } }

		public new RequestPacketBase<RQ, RS> request { get { return base.request as RequestPacketBase<RQ, RS>; } }

		public override void ClearDelegates ()
        {
			// After this, InvokeDelegates on either side of this pair reaches no callbacks.
			request.delegates.Clear ();
		}

		public override void InvokeDelegates ()
        {
			// Runs the callbacks added to the request in NewRequest, passing the request payload
			// and this reply's payload.
			request.delegates.Invoke ((RQ)request.packetData, packetData);
		}
	}

///////////////////////////////////////////////////////////////
//
//  Class PacketHandlerBase
//
///////////////////////////////////////////////////////////////

	public abstract class PacketHandlerBase
	{
		protected NetworkManager mNetwork;

		public abstract int requestPacketType { get; }
		public abstract int responsePacketType { get; }

		public abstract _ResponsePacketBase NewResponse ();
		public abstract bool ReceiveResponse (_ResponsePacketBase response);

		public virtual int maxSendCount { get { return 10; } }

		public NetworkManager network
		{
			get
			{
				// Fetches NetworkManager.instance lazily and fetches it again whenever the cached
				// reference tests false.
				if (!mNetwork)
					mNetwork = NetworkManager.instance;
				return mNetwork;
			}
		}
	}

///////////////////////////////////////////////////////////////
//
//  Class PacketHandler<RQ, RS>
//
///////////////////////////////////////////////////////////////

	public abstract class PacketHandler<RQ, RS> : PacketHandlerBase
	where RQ : PacketDataBase, new()
	where RS : ResponsePacketDataBase, new()
	{
		static private PacketHandler<RQ, RS> mInstance;
		static public PacketHandler<RQ, RS> instance { get { return mInstance; } }

		public PacketHandler ()
        {
			// The static slot exists once per closed PacketHandler<RQ, RS> type, so two handler
			// classes built on the same RQ/RS pair share it, and the second constructor throws.
			if (mInstance != null)
				throw new Exception ("PacketHandler() exception : PacketHandler is singleton '" + GetType ().ToString () + " !!!");

			mInstance = this;

			// If NetworkManager.instance is absent at construction, the handler stays unregistered
			// until RegisterHandler is called again.
			RegisterHandler ();
		}

		public void RegisterHandler ()
        {
			if (NetworkManager.instance)
				NetworkManager.instance.RegisterPacketHandler (this);
		}

		public virtual RequestPacketBase<RQ, RS> NewRequest (Action<RQ, RS> onResponse)
        {
			var request = new RequestPacketBase<RQ, RS> ();
			request.packetType = requestPacketType;
			request.handler = this;
			request.packetId = network.newPacketId;
			request.packetData = new RQ ();

			// A null callback is allowed; the request then has no callbacks until some are added
			// to delegates.
			if (onResponse != null)
				request.delegates.Add (onResponse);

			return request;
		}

		public override _ResponsePacketBase NewResponse ()
        {
			var response = new ResponsePacketBase<RQ, RS> ();
			response.handler = this;
			response.packetData = new RS ();
			// The payload keeps a back-reference so code that holds only the response data can
			// reach its wrapper.
			response.packetData.packet = response;
			return response;
		}

		public override bool ReceiveResponse (_ResponsePacketBase _response)
        {
			// Expects a response made by this handler's NewResponse, with its request field
			// already set.
			var response = _response as ResponsePacketBase<RQ, RS>;

			try
            {
				// Returns true only when OnReceive reports success; a false result or an exception
				// both end in false.
				if (OnReceive (response.request, response))
					return true;
			}
			catch (Exception exc)
            {
				// The failure is recorded on the response as HANDLER with the full exception text,
				// so callers can report it.
				response.errorCode = ErrorCode.HANDLER;
				response.errorString = exc.ToString ();

				//	이곳에 exception log를 남긴다.
				Logger.LogException (exc);
				Logger.LogError ("PacketHandler.ReceiveResponse() error : OnReceive() throw exception PacketType (" + response.request.packetType + ") !!!");
			}

			return false;
		}

		public abstract bool OnReceive (RequestPacketBase<RQ, RS> request, ResponsePacketBase<RQ, RS> response);
	}
}
