/*
 * Uploads statistics about one purchase using request type 101. Each purchase detail is passed as
 * a string, copied into the nested StatsData object and sent. The matching response, type 102, has
 * no fields, and OnReceive accepts it without reading anything.
 */
using System;
using NorneFen.Network;

namespace PopStarArcade
{
    public class UploadPurchaseStarRequest : PacketDataBase
    {
        /// <summary>
        /// Each field is a string, including purchase_time, pay_status and pay_cash, so callers
        /// must format these values before passing them in.
        /// </summary>
        public class StatsData
        {
            public string username;
            public string nickname;
            public string purchase_time;
            public string source_channel;
            public string pay_method;
            public string order_id;
            public string pay_status;
            public string pay_cash;
        }
        /// <summary>
        /// Created along with the request, so the request method can write its fields without a
        /// null check.
        /// </summary>
        public StatsData StatisticsData = new StatsData();
    }

    public class UploadPurchaseStarResponse : ResponsePacketDataBase
    {
        public UploadPurchaseStarResponse() { }
    }

    public class PHUploadPurchaseStar : PacketHandler<UploadPurchaseStarRequest, UploadPurchaseStarResponse>
    {
        public static new PHUploadPurchaseStar instance
        {
            get
            {
                return PacketHandler<UploadPurchaseStarRequest, UploadPurchaseStarResponse>.instance as PHUploadPurchaseStar;
            }
        }

        public sealed override int requestPacketType
        {
            get
            {
                return 101;
            }
        }

        public sealed override int responsePacketType
        {
            get
            {
                return 102;
            }
        }

        public sealed override bool OnReceive(RequestPacketBase<UploadPurchaseStarRequest, UploadPurchaseStarResponse> request, ResponsePacketBase<UploadPurchaseStarRequest, UploadPurchaseStarResponse> response)
        {
            // Only acknowledges the response; no local state changes.
            return true;
        }

        public void RequestUploadPurchaseStar(string username, string nickname, string purchase_time
            , string source_channel, string pay_method, string order_id, string pay_status, string pay_cash)
        {
            RequestUploadPurchaseStar(username, nickname, purchase_time, source_channel, pay_method, order_id, pay_status, pay_cash, null);
        }

        /// <summary>
        /// Arguments map one to one onto StatsData fields of the same name; null strings are copied
        /// unchanged.
        /// </summary>
        public void RequestUploadPurchaseStar(string username, string nickname, string purchase_time
            , string source_channel, string pay_method, string order_id, string pay_status, string pay_cash
            , Action<UploadPurchaseStarRequest, UploadPurchaseStarResponse> onResponse)
        {
            var request = NewRequest(onResponse);
            request.packetData.StatisticsData.username = username;
            request.packetData.StatisticsData.nickname = nickname;
            request.packetData.StatisticsData.purchase_time = purchase_time;
            request.packetData.StatisticsData.source_channel = source_channel;
            request.packetData.StatisticsData.pay_method = pay_method;
            request.packetData.StatisticsData.order_id = order_id;
            request.packetData.StatisticsData.pay_status = pay_status;
            request.packetData.StatisticsData.pay_cash = pay_cash;

            network.SendRequest(request);
        }
    }
}
