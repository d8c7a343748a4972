/*
 * Loads the local user's stored data into mSelfData, using packet types 11 and 12. That dictionary
 * is then assigned to SNSManager's selfUser as its dataDict. SetUserData is the write path for
 * this dictionary: it parses a raw string into a DataStorageValue and inserts or replaces it.
 * PHUploadSelfData also calls SetUserData when an upload reply arrives.
 */
using NorneFen.SNS;
using System.Collections.Generic;
using UnityEngine;
using System;


namespace NorneFen.Network
{
    public class SelfDataRequest : PacketDataBase
	{
        public string   Keys;
    }

    public class SelfDataResponse : ResponsePacketDataBase
    {
        public List<DataList> Datas = new List<DataList>();

        public class DataItem
        {
            public string Value;
        }

        public class DataList
        {
            public Dictionary<string, DataItem> Datas = new Dictionary<string, DataItem>();
        }
    }

    public class PHSelfData : PacketHandler<SelfDataRequest, SelfDataResponse>
    {
        /// <summary>
        /// This one dictionary lives as long as the handler. Nothing in this handler removes
        /// entries, so keys from earlier replies remain.
        /// </summary>
        protected Dictionary<string, DataStorageValue> mSelfData = new Dictionary<string, DataStorageValue>();

        public PHSelfData()
            : base()
        { }

        public static PHSelfData instance { get { return PacketHandler<SelfDataRequest, SelfDataResponse>.instance as PHSelfData; } }

        #region implement PacketHandler

        public override int requestPacketType { get { return 11; } }
        public override int responsePacketType { get { return 12; } }
		/// <summary>
		/// Returns the dictionary itself, not a copy.
		/// </summary>
		public Dictionary<string, DataStorageValue> selfData { get{ return this.mSelfData; } }

        public override bool OnReceive(RequestPacketBase<SelfDataRequest, SelfDataResponse> request, ResponsePacketBase<SelfDataRequest, SelfDataResponse> response)
        {
			var user = ManagerLogic<SNS.SNSManager, SNS.Status>.instance.selfUser;
			
            if (response.packetData.Datas != null)
            {
                foreach (var data in response.packetData.Datas)
                {
                    foreach (var d in data.Datas)
                    {
                        // Each key and value pair passes through SetUserData. An unparseable value
                        // leaves the old entry in place, and the returned value is not used.
                        var value = SetUserData(d.Key, d.Value.Value);
                    }
                }
            }

			// Assigned after the loop, and also when Datas is null.
			user.dataDict = this.mSelfData;

            return true;
        }

        #endregion implement PacketHandler

        public void RequestSelfData(string keys)
        {
            RequestSelfData(keys, null);
        }

        public void RequestSelfData(string keys, Action<SelfDataRequest, SelfDataResponse> onResponse)
        {
            var newRequest = NewRequest(onResponse);

            newRequest.packetData.Keys = keys;

            network.SendRequest(newRequest);
        }

        /// <summary>
        /// Returns the parsed value, or a new default DataStorageValue when parsing fails, in which
        /// case mSelfData is left unchanged. Example: calling SetUserData("k", "x") twice keeps one
        /// entry for k, holding the second parse.
        /// </summary>
        public DataStorageValue SetUserData(string key, string value)
        {
            DataStorageValue dataStorageValue = new DataStorageValue ();
            if (!DataStorageValue.TryParseValue(value, ref dataStorageValue))
            {
                Logger.LogWarning("PHSelfData.SetUserData() warning : can't parse data '" + value + "' !!!");
                return new DataStorageValue();
            }
            if (mSelfData.ContainsKey(key))
            {
                mSelfData[key] = dataStorageValue;
            }
            else
            {
                mSelfData.Add(key, dataStorageValue);
            }
            return dataStorageValue;
        }
    }
}
