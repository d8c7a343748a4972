/*
 * Asks the server for the billing type of a product using request type 611. OnReceive copies the
 * BillingType from the matching response, type 612, into currentBillingType. The optional callback
 * passed to RequestBillingType is handed to NewRequest.
 */
using System;
using NorneFen.Network;

namespace PopStarArcade
{
    public class BillingTypeRequest : PacketDataBase
    {
        public string ProductId;
    }

    public class BillingTypeResponse : ResponsePacketDataBase
    {
        public string ProductId;
        public int BillingType;
    }

    public class PHBillingType : PacketHandler<BillingTypeRequest, BillingTypeResponse>
    {
        /// <summary>
        /// Marked NonSerialized, so it is not serialized with the handler; it holds only the value
        /// from the last response received.
        /// </summary>
        [NonSerialized] public int currentBillingType;

        public static new PHBillingType instance
        {
            get
            {
                return PacketHandler<BillingTypeRequest, BillingTypeResponse>.instance as PHBillingType;
            }
        }

        public sealed override int requestPacketType
        {
            get
            {
                return 611;
            }
        }

        public sealed override int responsePacketType
        {
            get
            {
                return 612;
            }
        }

        /// <summary>
        /// Returns true after storing the value; ProductId in the response is not checked against
        /// the request.
        /// </summary>
        public sealed override bool OnReceive(RequestPacketBase<BillingTypeRequest, BillingTypeResponse> request, ResponsePacketBase<BillingTypeRequest, BillingTypeResponse> response)
        {
            currentBillingType = response.packetData.BillingType;

            return true;
        }

        public void RequestBillingType(string productId)
        {
            RequestBillingType(productId, null);
        }

        /// <summary>
        /// The overload without a callback passes null here.
        /// </summary>
        public void RequestBillingType(string productId, Action<BillingTypeRequest, BillingTypeResponse> onResponse)
        {
            var request = NewRequest(onResponse);
            request.packetData.ProductId = productId;
            network.SendRequest(request);
        }
    }
}
