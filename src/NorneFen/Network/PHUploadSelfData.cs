/*
 * Uploads one key and value pair with an access level, using packet types 13 and 14. When the
 * reply arrives, the uploaded values are applied to the local copy through PHSelfData.SetUserData,
 * so local data changes only after the server answers. This handler overrides maxSendCount with 5.
 */
using System;
using System.Collections.Generic;

namespace NorneFen.Network
{
    public class UploadSelfDataRequest : PacketDataBase
    {
        public class DataItem
        {
            public string Value;
            public int Access;
        }

        /// <summary>
        /// Keyed by data key. RequestUploadSelfData adds one entry per call.
        /// </summary>
        public Dictionary<string, DataItem> Datas = new Dictionary<string, DataItem>();
    }

    public class UploadSelfDataResponse : ResponsePacketDataBase
    {
    }

    public class PHUploadSelfData : PacketHandler<UploadSelfDataRequest, UploadSelfDataResponse>
    {
        public PHUploadSelfData()
            : base()
        {
        }

        public static PHUploadSelfData instance { get { return PacketHandler<UploadSelfDataRequest, UploadSelfDataResponse>.instance as PHUploadSelfData; } }

        #region implement PacketHandler

        public override int requestPacketType { get { return 13; } }
        public override int responsePacketType { get { return 14; } }
        public override int maxSendCount { get { return 5; } }


        public override bool OnReceive(RequestPacketBase<UploadSelfDataRequest, UploadSelfDataResponse> request, ResponsePacketBase<UploadSelfDataRequest, UploadSelfDataResponse> response)
        {
            if (request.packetData.Datas != null)
            {
                foreach (var d in request.packetData.Datas)
                {
                    // The values written locally come from the request, because the response is
                    // empty. Access is not stored locally.
                    PHSelfData.instance.SetUserData(d.Key, d.Value.Value);
                }
            }

            return true;
        }

        #endregion implement PacketHandler

        public void RequestUploadSelfData(string key, string value, int access)
        {
            RequestUploadSelfData(key, value, access, null);
        }

        /// <summary>
        /// Wraps the value and the access level in one DataItem under the given key before sending.
        /// </summary>
        public void RequestUploadSelfData(string key, string value, int access, Action<UploadSelfDataRequest, UploadSelfDataResponse> onResponse)
        {
            var newRequest = NewRequest(onResponse);
            
            var data = new UploadSelfDataRequest.DataItem();
            data.Value = value;
            data.Access = access;
            newRequest.packetData.Datas.Add(key, data);
            
            network.SendRequest(newRequest);
        }
    }
}
