/*
 * Sends a diamond change, DiffCount, using request type 603. When the matching response, type 604,
 * arrives, OnReceive sets the coin item's count to the server's LeftCount, so the local count
 * follows the server's value rather than adding DiffCount locally.
 */
using System;
using NorneFen.Network;

namespace PopStarArcade
{
    public class DiamondCountRequest : PacketDataBase
    {
        public int DiffCount;
    }

    public class DiamondCountResponse : ResponsePacketDataBase
    {
        public int ResultDiff;
        public int LeftCount;
    }

    public class PHDiamondCount : PacketHandler<DiamondCountRequest, DiamondCountResponse>
    {
        [NonSerialized] public int currentDiamondCount;

        public static new PHDiamondCount instance
        {
            get
            {
                return PacketHandler<DiamondCountRequest, DiamondCountResponse>.instance as PHDiamondCount;
            }
        }

        public sealed override int requestPacketType
        {
            get
            {
                return 603;
            }
        }

        public sealed override int responsePacketType
        {
            get
            {
                return 604;
            }
        }

        public sealed override bool OnReceive(RequestPacketBase<DiamondCountRequest, DiamondCountResponse> request, ResponsePacketBase<DiamondCountRequest, DiamondCountResponse> response)
        {
            // The value is overwritten, not added to. With a local count of 10 and a LeftCount of
            // 7, the count becomes 7; ResultDiff is not read.
            ItemManager.instance.coinItem.itemCount = response.packetData.LeftCount;

            return true;
        }

        public void RequestDiamondCount(int diffCount)
        {
            RequestDiamondCount(diffCount, null);
        }

        /// <summary>
        /// diffCount is sent exactly as given, with no sign or range check.
        /// </summary>
        public void RequestDiamondCount(int diffCount, Action<DiamondCountRequest, DiamondCountResponse> onResponse)
        {
            var request = NewRequest(onResponse);
            request.packetData.DiffCount = diffCount;
            network.SendRequest(request);
        }
    }
}
