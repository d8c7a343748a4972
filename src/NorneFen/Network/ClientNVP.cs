/*
 * Sends requests to the game server over HTTP by batching them into packets, each posted as one
 * JSON array in the "Packet" form field. SendRequest builds a header dictionary, merges the
 * request data into it and queues it as a unit on the newest open packet. Update then starts a
 * SendPacket coroutine for each packet that CheckPacket lets through. Reply entries are matched to
 * units by PacketId, turned into response objects and passed to the inherited OnReceive, and
 * answered units leave their packet. A packet whose post fails stays queued and is resent after
 * packetDelay until its units are answered or expire.
 */
using UnityEngine;
using MiniJSON;
using System.Collections;
using System.Collections.Generic;
using System;
using NorneFen.SNS;

namespace NorneFen.Network
{
	public class ClientNVP : ClientApi
	{
		/// <summary>
		/// Seconds a post may go without any change in download progress before SendPacket stops
		/// waiting and records "No Response".
		/// </summary>
		public float responseThreshold = 5.0f; // second
		
		/// <summary>
		/// Sent in every packet header by PreparePacket; LogOut sets it back to 0.
		/// </summary>
		int mSessionId;
		
		/// <summary>
		/// Read once when the component is created, so a later change to GameConfig.gameUrl does
		/// not reach this client.
		/// </summary>
		string serverURL = GameConfig.gameUrl;
		/// <summary>
		/// Seconds after a post began before CheckPacket counts another attempt and resends; it is
		/// measured from sentTime, which SendPacket sets when the post starts.
		/// </summary>
		public float packetDelay = 10.0f;
		
		/// <summary>
		/// QueuePacket opens a new packet once the newest one holds this many units; with 10, the
		/// 11th pending request goes into a second packet.
		/// </summary>
		public int maxUnitsInPacket = 10;
		/// <summary>
		/// Packets in send order; QueuePacket only ever adds units to the last one, and packets
		/// leave when emptied, answered, or cleared by LogIn and LogOut.
		/// </summary>
		List<Packet> mSendQueue = new List<Packet>();
        WWW mWWW; 
		public override string clientType { get { return "NorneFen_NVP"; } }
		
		/// <summary>
		/// One request inside a packet: its header-plus-data dictionary, its request, and a link
		/// back to the packet that owns it.
		/// </summary>
		public class PacketUnit
		{
			public Packet packet;
			public _RequestPacketBase request;
			
			public float queueTime;
			
			/// <summary>
			/// Counts retry windows, not posts: the first post of a fresh packet returns before
			/// CheckPacket's expiry loop, so it is never counted.
			/// </summary>
			public int sentCount;
			
			public Dictionary<string,object> json;
			public object arg;
			
			
			/// <summary>
			/// Adds one attempt first when addCount is set, then compares with the handler's
			/// maxSendCount. With maxSendCount 3 the unit is posted once, retried twice, and
			/// expires at the third elapsed delay; a maxSendCount of 0 or less never expires.
			/// </summary>
			public bool IsExpired (bool addCount)
			{
				if (addCount)
				{
					sentCount++;
				}
				
				// ここで送信回数のチェック
				if(request.handler.maxSendCount > 0 && sentCount >=  request.handler.maxSendCount)
				{
					Logger.LogError("XXXXXX: TimeOut");
					return true;
				}
				return false;
			}
		}
		
		/// <summary>
		/// A batch of units posted together, holding the transport state of the current post and
		/// the counts of past results.
		/// </summary>
		public class Packet
		{
			public WWW www;
			public string responseError;
			public string responseText;
			
			public float queueTime;
			public float sentTime;
			public int sentCount;
			/// <summary>
			/// True while a SendPacket coroutine owns the packet; Update skips it and QueuePacket
			/// won't add to it, so the posted JSON can't change mid-flight.
			/// </summary>
			public bool isProcessing;
			
			public List<PacketUnit> packetUnits = new List<PacketUnit>();
			/// <summary>
			/// The same units keyed by request packetId, so reply entries can be matched to them.
			/// </summary>
			public Dictionary<int,PacketUnit> packetUnitDict = new Dictionary<int,PacketUnit>();
			public WWWForm form = new WWWForm(); 
			
			/// <summary>
			/// Set by SetDirty whenever units are added or removed, so the json property rebuilds
			/// the array only on the first read after a change.
			/// </summary>
			bool mIsDirty;
			string mJson;
			
			/// <summary>
			/// Counts of posts that came back without or with a transport error; only OnSendResult
			/// updates them.
			/// </summary>
			public int serverOKCount;
			public int serverErrorCount;
			
			public string json
			{
				get
				{
					if (mIsDirty) { UpdateJson(); }
					return mJson;
				}
			}
			
			public void UpdateJson ()
			{
				List<object> list = new List<object>();
				
				foreach (PacketUnit packetUnit in packetUnits)
				{
					list.Add(packetUnit.json);
				}
				
				mJson = Json.Serialize(list);
				mIsDirty = false;
			}
			
			public void SetDirty ()
			{
				mIsDirty = true;
			}
		}
		
		protected virtual void Awake ()
		{
			
		}
		
		/// <summary>
		/// Any queued packets are discarded before the login is reported.
		/// </summary>
		public override void LogIn ()
		{
			ClearPackets();
			
			OnLoggedIn();
		}
		
		public override void LogOut ()
		{
			// Requests made after logout carry session 0 in their header.
			mSessionId = 0;
			
			ClearPackets();
			
			OnLoggedOut();
		}
		
		/// <summary>
		/// Nothing is posted here; the unit waits in the queue until the next Update picks up its
		/// packet.
		/// </summary>
		public override void SendRequest (_RequestPacketBase request)
		{
			Dictionary<string,object> json = PreparePacket(request.packetType, request.packetId);
			Converter.SerializeClass(json, request.packetDataBase);
			QueuePacket(json, request);
		}
		
		protected virtual void Update ()
		{
			if (mSendQueue.Count == 0) { return; }
			
			for( int i = 0; i < mSendQueue.Count ; i++)
			{
				// SendPacket clears isProcessing only after OnSendResult has run, so a packet is
				// never posted twice at once.
				if(mSendQueue[i].isProcessing)
				{


				  continue;
                }

				
				bool bDrop;
				if(CheckPacket(mSendQueue[i],out bDrop))
				{
					// StartCoroutine runs SendPacket up to its first yield right away, so
					// isProcessing and sentTime are already set before the loop moves on.
					StartCoroutine(SendPacket(mSendQueue[i]));
				}
				else
				{
					if(bDrop)
					{
						// Stepping i back keeps the loop from skipping the packet that slides into
						// this slot.
						mSendQueue.RemoveAt(i--);
					}
				}


			}

		}

		/// <summary>
		/// A zero sentTime marks a packet that has never been sent since its last change, so it
		/// goes out at once. Otherwise, once packetDelay has passed since its last send, each unit
		/// is counted as one more send, and expired units get their delegates invoked and are
		/// removed. A packet left empty is dropped. A packet that still has units is then resent.
		/// </summary>
		bool CheckPacket(Packet packet,out bool drop)
		{
		   drop = false;

		   // QueuePacket resets sentTime to 0 each time it adds a unit, so a packet that gained a
		   // request goes out on the next Update.
		   if(packet.sentTime == 0)
		   {
		   	 // 送信すべけてきたパケットです
		   	 return true;
		   }


		   for(int i=0; i < packet.packetUnits.Count; i++)
		   {
		   	  // The count goes up only after packetDelay has passed, and the resend that follows
		   	  // resets sentTime, so each unit gains at most one count per delay window.
		   	  if(packet.packetUnits[i].IsExpired(Time.time - packet.sentTime >= packetDelay))
		   	  {
                Logger.LogWarning("ClientNVP.Update() warning : packet dropped '" + packet.packetUnits[i].request.packetType.ToString() + "'");
				
				packet.packetUnits[i].request.InvokeDelegates();

				// Removal shifts later units down, so stepping i back visits the one now at this
				// index; the packet is also marked dirty, so a retry posts only the units left.
				RemovePacketUnit(packet.packetUnits[i--]);

		   	  	
		   	  }
		   }

		   if(packet.packetUnits.Count == 0)
		   {
		   	  // 送信するリクエストがなくなった
		   	  drop = true;
		   	  // An emptied packet is reported as dropped, so Update removes it from the queue.
		   	  return false;
		   }

		   if(Time.time - packet.sentTime >= packetDelay)
		   {
		   	 // リトライの送信です。
		   	 return true;
		   }

		   // 送信すべきではないです。送らないようにするというほうです。
		   return false;


		}
		
		/// <summary>
		/// Only json and queueTime are set here; QueuePacket fills in packet and request before the
		/// unit is used.
		/// </summary>
		protected PacketUnit MakePacketUnit (Dictionary<string,object> json)
		{
			return new PacketUnit () {
				json = json,
				queueTime = Time.time
			};
		}
		
		/// <summary>
		/// Appends to the newest packet when it is idle and below maxUnitsInPacket, otherwise
		/// starts a new one. Adding resets the packet's sentTime and sentCount, so a packet that
		/// was waiting to retry goes out again at once with the new unit.
		/// </summary>
		protected virtual PacketUnit QueuePacket(Dictionary<string,object> json, _RequestPacketBase request)
		{
			PacketUnit newPacketUnit = MakePacketUnit(json);
			Packet newPacket = null;
			
			if (mSendQueue.Count > 0)
			{
				newPacket = mSendQueue[mSendQueue.Count - 1];
				
				if(newPacket.isProcessing || 
					newPacket.packetUnits.Count >= maxUnitsInPacket )
				{
					newPacket = null;
				}
			}
			
			if (newPacket == null)
			{
				// Make the new packet
				newPacket = new Packet();
				newPacket.queueTime = Time.time;
				
				mSendQueue.Add(newPacket);
			}
			
			newPacketUnit.packet = newPacket;
			newPacketUnit.request = request;
			
			newPacket.sentTime = 0.0f;
			newPacket.packetUnits.Add(newPacketUnit);
			// Throws ArgumentException if this packet already holds a unit with the same packetId.
			newPacket.packetUnitDict.Add(newPacketUnit.request.packetId, newPacketUnit);
			newPacket.sentCount = 0;
			newPacket.SetDirty();
			
			return newPacketUnit;
		}
		
		/// <summary>
		/// Detaches the unit from both collections of its packet; the packet itself stays queued
		/// until CheckPacket finds it empty or OnSendResult removes it.
		/// </summary>
		protected void RemovePacketUnit (PacketUnit packetUnit)
		{
			packetUnit.packet.packetUnits.Remove(packetUnit);
			packetUnit.packet.packetUnitDict.Remove(packetUnit.request.packetId);
			packetUnit.packet.SetDirty();
		}
		
		protected void RemovePacket (Packet packet)
		{
			mSendQueue.Remove(packet);
		}
		
		/// <summary>
		/// Posts the packet's current JSON and checks for completion once per frame, then records
		/// the error and body and hands the packet to OnSendResult.
		/// </summary>
		protected virtual IEnumerator SendPacket (Packet packet)
		{
			_Debug.Log("ClientNVP.SendPacket() : " + packet.json);
			
			packet.isProcessing = true;
			packet.sentTime = Time.time;
			
			// A new form on each post means a retry sends only the units that remain at that
			// moment.
			packet.form = new WWWForm();
			packet.form.AddField("Packet", packet.json);

			packet.www = new WWW(serverURL, packet.form);

			Logger.LogWarning("serverURL:" + serverURL);
			
			
			
			// elapsed grows only while progress stays the same and resets when it moves; with
			// responseThreshold 5, five seconds without progress end the wait even though the
			// request is still running.
			float elapsed = 0.0f;
			float progress = 0.0f;
			
			while (true)
			{
				yield return null;
				
				if (packet.www.isDone) { break; }
				
				if (progress == packet.www.progress)
				{
					elapsed += Time.deltaTime;
					if (elapsed >= responseThreshold) { break; }
				}
				else
				{
					elapsed = 0.0f;
				}
				
				progress = packet.www.progress;
			}

			
			// A request given up by the stall check gets "No Response" unless WWW already reported
			// an error, and an empty body.
			if (packet.www.isDone == false)
			{
				packet.responseError = string.IsNullOrEmpty(packet.www.error) ? "No Response" : packet.www.error;
				packet.responseText = string.Empty;
			}
			else
			{
				// リクエストのエラー
				packet.responseError = packet.www.error;
				packet.responseText = packet.www.text;
			}
			
			packet.www.Dispose();
			packet.www = null;
			// isProcessing is cleared only after this call returns, so Update can't resend the
			// packet while its reply is being applied.
			OnSendResult(packet);
			
			packet.isProcessing = false;
		}
		
		protected void ClearPackets ()
		{
			mSendQueue.Clear();
		}
		
		/// <summary>
		/// PacketId in this header is what each reply entry must carry back, so OnReceive can find
		/// the matching unit.
		/// </summary>
		protected Dictionary<string,object> PreparePacket (int packetType, int packetId)
		{
			Dictionary<string,object> newPacket = new Dictionary<string,object>();
			newPacket.Add("Type", packetType);
			newPacket.Add("PacketId", packetId);
			newPacket.Add("SNS", SNSManager.instance.snsType);
            newPacket.Add("GameName", this.mGameName);
            newPacket.Add("UserId", mSelfId);
            newPacket.Add("SessionId", mSessionId);
			return newPacket;
		}
		
		/// <summary>
		/// After a clean transport result the body is parsed; when OnReceive returns true, any
		/// units still in the packet get NORESPONSE and the packet is removed. A transport error is
		/// only counted, leaving the packet queued for CheckPacket to retry. Exceptions are logged
		/// and not rethrown, so SendPacket still clears isProcessing.
		/// </summary>
		protected virtual void OnSendResult (Packet packet)
		{
			try
			{
				if (string.IsNullOrEmpty(packet.responseError))
				{
					_Debug.Log("ClientNVP.OnSendResult() ok returned : " + packet.responseText);
					
					packet.serverOKCount++;
					
					// エラーじゃない場合、返却値があるかをチェックします
					if (OnReceive(packet) &&  packet.queueTime != 0.0f)
					{
						foreach (PacketUnit packetUnit in packet.packetUnits)
						{
							_Debug.LogWarning("ClientNVP.OnSendResult() warning : packet unit is not empty '" + Json.Serialize(packetUnit.json) + "' !!!");
							packetUnit.request.InvokeDelegates(ErrorCode.NORESPONSE, "No Response");
						}
						
						RemovePacket(packet);
					}
				}
				else
				{
					Logger.LogWarning("ClientNVP.OnSendResult() warning : error returned - " + packet.responseError);
					
					packet.serverErrorCount++;
				}
			}
			catch (Exception exception)
			{
				Logger.LogError("ClientNVP.OnSendResult() exception !!!");
				Logger.LogException(exception);
			}
		}
		
		/// <summary>
		/// Expects a JSON array of reply objects; any other body returns false, so OnSendResult
		/// keeps the packet queued.
		/// </summary>
		bool OnReceive (Packet packet)
		{
			bool bProcessed = true;
			
			string responseText = packet.responseText;
			_Debug.Log("OnReceive:" + responseText);
			object rootNode = Json.Deserialize(responseText);

			

			List<object> packetList = rootNode as List<object>;
			
			if (packetList == null)
			{
				_Debug.LogError("ClientNVP.OnReceive() error : can't parse packet '" + packet.responseText + "' !!!");
				
				return false;
			}
			
			for (int i = 0; i < packetList.Count; i++)
			{
				Dictionary<string,object> childNode = packetList[i] as Dictionary<string,object>;
				// JSONのノードのデータ
				if (childNode == null)
				{
				 bProcessed = false;
				}
				else
				{
					if (OnReceive(packet, childNode))
					{
					bProcessed = false;
                    }
				}
			}
			
			return bProcessed;
		}
        /// <summary>
        /// The entry needs PacketId, Type and Result, or it is rejected. It must also match a unit
        /// of this packet, and its Type must have a registered handler. A Result other than "OK"
        /// turns it into a SERVER error response. The unit is removed once answered, whatever
        /// NetworkManager.OnReceive returns.
        /// </summary>
        bool OnReceive(Packet packet, Dictionary<string, object> data)
        {
            int pid = 0;
            int ptype = 0;
            string error = string.Empty;

            if (!MiniJSON.Util.ParseInt(data, "PacketId", ref pid)||
                !MiniJSON.Util.ParseInt(data, "Type", ref ptype)||
                !MiniJSON.Util.ParseString(data, "Result", ref error))
            {
                _Debug.LogError("ClientNVP.OnReceive() error : can't parse packet '" + Json.Serialize(data) + "' !!!");

                return false;
            }
            // ハッシュテーブルにパケットはない
            PacketUnit packetUnit;
            if (!packet.packetUnitDict.TryGetValue(pid, out packetUnit))
            {
                _Debug.LogError("ClientNVP.OnReceive() error : can't find PacketUnit '" + Json.Serialize(data) + "' ," + pid.ToString() + " !!!");
                
                return false;
            }

            // パケットの形にして叩く。
            _ResponsePacketBase response = NewResponsePacket(ptype, packetUnit.request);
            if (response == null)
            {
                _Debug.LogError("ClientNVP.OnReceive() error : NewResponsePacket() failed '" + Json.Serialize(data) + "' ," + ptype.ToString() + " !!!");
                
                return false;
            }
            // Data fields are filled in before the Result check, so an error response still
            // carries whatever the server sent.
            Converter.DeserializeClass(data, response.packetDataBase);
            if (error != "OK")
            {
                response.errorCode = ErrorCode.SERVER;
                response.errorString = (error == null) ? "<null>" : error;
            }

            

            
            bool rt = OnReceive(response);
            // Removal marks the packet dirty, so a later retry of this packet no longer includes
            // this request.
            RemovePacketUnit(packetUnit);
            return rt;
        }
	}
}
