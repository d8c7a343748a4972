/*
 * Uploads statistics about a coin-paid item purchase using request type 103. The user, the item
 * type and amount, the coin cost and the coins left go into StatsData. The matching response, type
 * 104, carries no data, and OnReceive only accepts it.
 */
using System;
using NorneFen.Network;

namespace PopStarArcade
{
    public class UploadPurchaseItemRequest : PacketDataBase
    {
        public class StatsData
        {
            public string username;
            public string nickname;
            /// <summary>
            /// left_coin and cost_coins are ints, while props_amount is a string.
            /// </summary>
            public int left_coin;
            public string props_type;
            public string props_amount;
            public int cost_coins;
        }
        public StatsData StatisticsData = new StatsData();
    }

    public class UploadPurchaseItemResponse : ResponsePacketDataBase
    {
        public UploadPurchaseItemResponse() { }
    }

    public class PHUploadPurchaseItem : PacketHandler<UploadPurchaseItemRequest, UploadPurchaseItemResponse>
    {
        public static new PHUploadPurchaseItem instance
        {
            get
            {
                return PacketHandler<UploadPurchaseItemRequest, UploadPurchaseItemResponse>.instance as PHUploadPurchaseItem;
            }
        }

        public sealed override int requestPacketType
        {
            get
            {
                return 103;
            }
        }

        public sealed override int responsePacketType
        {
            get
            {
                return 104;
            }
        }

        public sealed override bool OnReceive(RequestPacketBase<UploadPurchaseItemRequest, UploadPurchaseItemResponse> request, ResponsePacketBase<UploadPurchaseItemRequest, UploadPurchaseItemResponse> response)
        {
            // Only acknowledges the response; no local state changes.
            return true;
        }

        public void RequestUploadPurchaseItem(string username, string nickname, int left_coin, 
            string props_type, string props_amount, int cost_coins)
        {
            RequestUploadPurchaseItem(username, nickname, left_coin, props_type, props_amount, cost_coins, null);
        }

        /// <summary>
        /// Only fills fields and sends; the coin balance is not changed here.
        /// </summary>
        public void RequestUploadPurchaseItem(string username, string nickname, int left_coin, 
            string props_type, string props_amount, int cost_coins, Action<UploadPurchaseItemRequest, UploadPurchaseItemResponse> onResponse)
        {
            var request = NewRequest(onResponse);
            request.packetData.StatisticsData.username = username;
            request.packetData.StatisticsData.nickname = nickname;
            request.packetData.StatisticsData.left_coin = left_coin;
            request.packetData.StatisticsData.props_type = props_type;
            request.packetData.StatisticsData.props_amount = props_amount;
            request.packetData.StatisticsData.cost_coins = cost_coins;

            network.SendRequest(request);
        }
    }
}
