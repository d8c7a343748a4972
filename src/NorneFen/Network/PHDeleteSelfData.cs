/*
 * Sends a request of type 15 that carries a single key string, and pairs it with an empty response
 * of type 16. NewRequest, the network and the static instance all come from the PacketHandler
 * base.
 */
using System;

namespace NorneFen.Network
{
    public class DeleteSelfDataRequest : PacketDataBase
    {
        /// <summary>
        /// The key list travels as one string. OnReceive splits it on commas, so "a,b" yields two
        /// keys.
        /// </summary>
        public string   Keys;
    }

    public class DeleteSelfDataResponse : ResponsePacketDataBase
    {
    }

    public class PHDeleteSelfData : PacketHandler<DeleteSelfDataRequest, DeleteSelfDataResponse>
    {
        public PHDeleteSelfData()
            : base()
        {
        }

        /// <summary>
        /// The base class's static instance is cast with `as`, so this property is null when that
        /// instance is some other handler type.
        /// </summary>
        public static PHDeleteSelfData instance { get { return PacketHandler<DeleteSelfDataRequest, DeleteSelfDataResponse>.instance as PHDeleteSelfData; } }

        #region implement PacketHandler

        public override int requestPacketType { get { return 15; } }
        public override int responsePacketType { get { return 16; } }

        public override bool OnReceive(RequestPacketBase<DeleteSelfDataRequest, DeleteSelfDataResponse> request, ResponsePacketBase<DeleteSelfDataRequest, DeleteSelfDataResponse> response)
        {
            var keys = request.packetData.Keys.Split(new char[] {','});

            foreach (var key in keys)
            {
            }

            return true;
        }

        #endregion implement PacketHandler

        public void RequestDeleteSelfData(string keys)
        {
            RequestDeleteSelfData(keys, null);
        }

        /// <summary>
        /// Builds the request through NewRequest with the optional callback, sets Keys and hands
        /// the request to the network. The one-argument overload passes a null callback.
        /// </summary>
        public void RequestDeleteSelfData(string keys, Action<DeleteSelfDataRequest, DeleteSelfDataResponse> onResponse)
        {
            var newRequest = NewRequest(onResponse);

            newRequest.packetData.Keys = keys;
            
            network.SendRequest(newRequest);
        }

    }
}
