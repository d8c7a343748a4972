/*
 * Fetches stored data of any users, using packet types 21 and 22, and writes each parsed value
 * into the matching SNS user's dataDict. Unlike PHFriendData, a user that SNSManager does not know
 * is not skipped: RequestUserInfo is called first to obtain a user object. GetUserData keeps a
 * separate cache of dictionaries per user that OnReceive does not touch.
 */
using NorneFen.SNS;
using System.Collections.Generic;
using UnityEngine;
using System;

namespace NorneFen.Network
{
    public class UserDataRequest : PacketDataBase
    {
        public string   UserIds;
        public string   Keys;
    }

    public class UserDataResponse : ResponsePacketDataBase
    {
        public List<UserDataItem> Datas = new List<UserDataItem>();

        public class DataItem
        {
            public string Value;
        }

        public class UserDataItem
        {
            public string UserId;
            public Dictionary<string, DataItem> Datas = new Dictionary<string, DataItem>();
        }
    }

    public class PHUserData : PacketHandler<UserDataRequest, UserDataResponse>
    {

        /// <summary>
        /// Maps a user id to a dictionary of key to value. Only GetUserData reads or adds entries
        /// here.
        /// </summary>
        protected Dictionary<string, Dictionary<string, DataStorageValue>> mUserData = new Dictionary<string, Dictionary<string, DataStorageValue>>();

        public PHUserData()
            : base()
        { }

        public static PHUserData instance { get { return PacketHandler<UserDataRequest, UserDataResponse>.instance as PHUserData; } }

        #region implement PacketHandler

        public override int requestPacketType { get { return 21; } }
        public override int responsePacketType { get { return 22; } }

        public override bool OnReceive(RequestPacketBase<UserDataRequest, UserDataResponse> request, ResponsePacketBase<UserDataRequest, UserDataResponse> response)
        {
            if (response.packetData.Datas != null)
            {
                foreach (var data in response.packetData.Datas)
                {
                    // GetUser is tried first, and RequestUserInfo without a callback supplies the
                    // user when GetUser returns null. Its result is dereferenced on the next step
                    // without a check.
                    var user = ManagerLogic<SNSManager, SNS.Status>.instance.GetUser(data.UserId);
                    if(user == null)
                    {
                        user = ManagerLogic<SNSManager, SNS.Status>.instance.RequestUserInfo(data.UserId, null);
                    }
                    var dataDict = user.dataDict;

                    if (data.Datas != null)
                    {
                        foreach (var d in data.Datas)
                        {
                            DataStorageValue dataStorageValue = new DataStorageValue ();
                            // A value that cannot be parsed is logged as a warning and skipped,
                            // leaving any earlier value for that key.
                            if (!DataStorageValue.TryParseValue(d.Value.Value, ref dataStorageValue))
                            {
                                Logger.LogWarning("PHUserData.OnReceive() warning : can't parse data '" + d.Value.Value + "' !!!");
                                continue;
                            }
                            // An existing key is overwritten and a new key is added, so a repeated
                            // update never throws on Add.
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
                }
            }

            return true;
        }

        #endregion implement PacketHandler

        public void RequestUserData(string userIds, string keys)
        {
            RequestUserData(userIds, keys, null);
        }

        /// <summary>
        /// userIds and keys are each sent as a single string, exactly as passed.
        /// </summary>
        public void RequestUserData(string userIds, string keys, Action<UserDataRequest, UserDataResponse> onResponse)
        {
            var newRequest = NewRequest(onResponse);

            newRequest.packetData.UserIds = userIds;
            newRequest.packetData.Keys = keys;

            network.SendRequest(newRequest);
        }

        /// <summary>
        /// Returns the cached dictionary for userId. When there is none, it returns null if add is
        /// false, or creates, stores and returns an empty one if add is true. Example: a call with
        /// ("u2", true) followed by a call with ("u2", false) returns the same map.
        /// </summary>
        public Dictionary<string, DataStorageValue> GetUserData(string userId, bool add)
        {
            Dictionary<string, DataStorageValue> retUser;
            if (!mUserData.TryGetValue(userId, out retUser))
            {
                if (!add)
                    return null;

                retUser = new Dictionary<string, DataStorageValue>();
                mUserData.Add(userId, retUser);
            }
            return retUser;
        }
    }

}
