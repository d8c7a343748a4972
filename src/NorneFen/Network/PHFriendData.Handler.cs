/*
 * Holds two request handlers. PHFriendData asks for stored data of friends. On reply it parses
 * each value into a DataStorageValue and writes it into the matching SNS friend's dataDict. It
 * also records the mail send time for each content type the server reports. Friends that
 * SNSManager does not know are logged and skipped. GetFriendData keeps a separate dictionary per
 * user that the receive path never fills. PHLogCount sends one counter record tagged with a fresh
 * GUID and treats any reply as success.
 */
using NorneFen.SNS;
using System.Collections.Generic;
using UnityEngine;
using System;

namespace NorneFen.Network
{
    public partial class PHFriendData : PacketHandler<FriendDataRequest, FriendDataResponse>
    {
        /// <summary>
        /// Maps a user id to a dictionary of key to value. Only GetFriendData reads or adds entries
        /// here, so this cache stays apart from the dataDict that OnReceive writes.
        /// </summary>
        protected Dictionary<string, Dictionary<string, DataStorageValue>> mFriendData = new Dictionary<string, Dictionary<string, DataStorageValue>>();

        public PHFriendData()
            : base()
        { }

        public static PHFriendData instance { get { return PacketHandler<FriendDataRequest, FriendDataResponse>.instance as PHFriendData; } }

        #region implement PacketHandler

        public override int requestPacketType { get { return 31; } }
        public override int responsePacketType { get { return 32; } }

        public override bool OnReceive(RequestPacketBase<FriendDataRequest, FriendDataResponse> request, ResponsePacketBase<FriendDataRequest, FriendDataResponse> response)
        {
            // A reply with a null Datas list changes nothing and is still reported as handled.
            if (response.packetData.Datas != null)
            {
                foreach (var data in response.packetData.Datas)
                {

					// The user is looked up among SNS friends only. A user the server returns but
					// SNS does not hold as a friend is logged as an error and skipped, never
					// created.
					var friend = ManagerLogic<SNSManager, SNS.Status>.instance.GetFriend (data.UserId);
                    if(friend == null)
                    {
                        Logger.LogError("PHFriendData.OnReceive() error : user '"+data.UserId+"' is friend, but not in SNS Friend !!!");
                        continue;
                    }
					// Parsed values go into the friend object's own dataDict, not into
					// mFriendData.
					var dataDict = friend.dataDict;

					// Data

                    if (data.Datas != null)
                    {
                        foreach (var d in data.Datas)
                        {
                            DataStorageValue dataStorageValue = new DataStorageValue ();
                            // When TryParseValue rejects a raw value, a warning is logged and the
                            // key keeps whatever value it had before.
                            if (!DataStorageValue.TryParseValue(d.Value.Value, ref dataStorageValue))
                            {
                                Logger.LogWarning("PHFriendData.OnReceive() warning : can't parse data '" + d.Value.Value + "' !!!");
                                continue;
                            }
                            // An existing key is overwritten and a new key is added, so an update
                            // replaces the old value instead of throwing on a duplicate Add.
                            if (dataDict.ContainsKey(d.Key))
                            {
                                dataDict[d.Key] = dataStorageValue;
                            }
                            else
                            {
                                dataDict.Add(d.Key, dataStorageValue);
                            }
                        }
                    }

					// MailSent

                    if (data.MailSendInfos != null)
                    {
                        // Each send record is stored on the friend through SetMailSentTime, under
                        // its content type and with the date the server gives.
                        foreach (var info in data.MailSendInfos)
                            friend.SetMailSentTime(info.ContentType, info.SendDate);
                    }
                }
            }

            return true;
        }

        #endregion implement PacketHandler

        public void RequestFriendData(string friendIds, string keys)
        {
            RequestFriendData(friendIds, keys, null);
        }

        /// <summary>
        /// Friend ids and keys are copied into the request as given, with no splitting or checks.
        /// </summary>
        public void RequestFriendData(string friendIds, string keys, Action<FriendDataRequest, FriendDataResponse> onResponse)
        {
            var newRequest = NewRequest(onResponse);

            newRequest.packetData.Friends = friendIds;
            newRequest.packetData.Keys = keys;

            network.SendRequest(newRequest);
        }

        /// <summary>
        /// Returns the cached dictionary for userId. When there is none, it returns null if add is
        /// false, or creates, stores and returns an empty one if add is true. Example: a call with
        /// ("u1", true) adds an empty map, and a later call with ("u1", false) returns that same
        /// map.
        /// </summary>
        public Dictionary<string, DataStorageValue> GetFriendData(string userId, bool add)
        {
            Dictionary<string, DataStorageValue> retFriend;
            if (!mFriendData.TryGetValue(userId, out retFriend))
            {
                if (!add)
                    return null;

                retFriend = new Dictionary<string, DataStorageValue>();
                mFriendData.Add(userId, retFriend);
            }
            return retFriend;
        }
    }

	/// <summary>
	/// These fields are sent for one counter log entry. LogId is filled per request and is not
	/// taken from the caller.
	/// </summary>
	public class LogCountRequest : PacketDataBase
    {
        public string LogId;
        public string CountType;
        public string ActionType;
        public string ActionData;
        public int Count;
        public int TotalCount;
    }

    public class LogCountResponse : ResponsePacketDataBase
    {
    }

    public class PHLogCount : PacketHandler<LogCountRequest, LogCountResponse>
    {
        public PHLogCount()
            : base()
        {
        }

        public static PHLogCount instance { get { return PacketHandler<LogCountRequest, LogCountResponse>.instance as PHLogCount; } }

        #region override

        public override int requestPacketType { get { return 501; } }
        public override int responsePacketType { get { return 502; } }

        /// <summary>
        /// The reply carries no data, so receiving it only reports success.
        /// </summary>
        public override bool OnReceive(RequestPacketBase<LogCountRequest, LogCountResponse> request, ResponsePacketBase<LogCountRequest, LogCountResponse> response)
        {
            return true;
        }

        #endregion override

        /// <summary>
        /// 로그 카운트 저장 내부 함수
        /// </summary>
        /// <param name="countType">카운트 타입</param>
        /// <param name="actionType">액션 타입</param>
        /// <param name="actionData">액션 데이터</param>
        /// <param name="count">카운트 값, 합산 횟수</param>
        /// <param name="totalCount">현재까지 합산 수치 값</param>
        public void RequestLogCount(string countType, string actionType, string actionData, int count, int totalCount)
        {
            RequestLogCount(countType, actionType, actionData, count, totalCount, null);
        }

        /// <summary>
        /// Each call generates a new GUID for LogId, so two sends with identical counts still carry
        /// different ids.
        /// </summary>
        public void RequestLogCount(string countType, string actionType, string actionData, int count, int totalCount, Action<LogCountRequest, LogCountResponse> onResponse)
        {
            var newRequest = NewRequest(onResponse);

            newRequest.packetData.LogId = Guid.NewGuid().ToString();
            newRequest.packetData.CountType = countType;
            newRequest.packetData.ActionType = actionType;
            newRequest.packetData.ActionData = actionData;
            newRequest.packetData.Count = count;
            newRequest.packetData.TotalCount = totalCount;

            network.SendRequest(newRequest);
        }
    }
}
