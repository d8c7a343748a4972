/*
 * Uploads statistics about an item being used, with request type 105. The user, item type and
 * amount are sent in StatsData, and the empty response, type 106, is accepted without any
 * processing.
 */
using System;
using NorneFen.Network;

namespace PopStarArcade
{
    public class UploadUseItemRequest : PacketDataBase
    {
        public class StatsData
        {
            public string username;
            public string nickname;
            public string props_type;
            public string props_amount;
        }
        public StatsData StatisticsData = new StatsData();
    }

    public class UploadUseItemResponse : ResponsePacketDataBase
    {
        public UploadUseItemResponse() { }
    }

    public class PHUploadUseItem : PacketHandler<UploadUseItemRequest, UploadUseItemResponse>
    {
        public static new PHUploadUseItem instance
        {
            get
            {
                return PacketHandler<UploadUseItemRequest, UploadUseItemResponse>.instance as PHUploadUseItem;
            }
        }

        public sealed override int requestPacketType
        {
            get
            {
                return 105;
            }
        }

        public sealed override int responsePacketType
        {
            get
            {
                return 106;
            }
        }

        public sealed override bool OnReceive(RequestPacketBase<UploadUseItemRequest, UploadUseItemResponse> request, ResponsePacketBase<UploadUseItemRequest, UploadUseItemResponse> response)
        {
            // Only acknowledges the response; no local state changes.
            return true;
        }

        public void RequestUploadUseItem(string username, string nickname, 
            string props_type, string props_amount)
        {
            RequestUploadUseItem(username, nickname, props_type, props_amount, null);
        }

        /// <summary>
        /// The overload without a callback passes null here; values are copied unchanged.
        /// </summary>
        public void RequestUploadUseItem(string username, string nickname,
            string props_type, string props_amount, Action<UploadUseItemRequest, UploadUseItemResponse> onResponse)
        {
            var request = NewRequest(onResponse);
            request.packetData.StatisticsData.username = username;
            request.packetData.StatisticsData.nickname = nickname;
            request.packetData.StatisticsData.props_type = props_type;
            request.packetData.StatisticsData.props_amount = props_amount;

            network.SendRequest(request);
        }
    }
}
