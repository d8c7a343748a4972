/*
 * Signs every outgoing JSON request just before it is queued. QueuePacket draws a random number
 * from the shared generator and uses it as "TimeStamp". It then joins all the values of the
 * request dictionary, depth first, appends that number and the hashed static key, and hashes the
 * result into "Sig". ClientNVPUpload reuses this signing, reports login and logout at once without
 * any exchange, and declares that it ignores downloads.
 */
using NorneFen.Network;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using System;
using fastJSON;
using System.Security.Cryptography;

namespace PopStarArcade
{
    public class ClientNVP : NorneFen.Network.ClientNVP
    {
        /// <summary>
        /// Holds the hash of GameConfig.mStaticKeySrc; empty means it has not been computed yet, so
        /// GetStaticKey fills it on first use.
        /// </summary>
        string mStaticKey = string.Empty;

        /// <summary>
        /// Static, so every client instance draws numbers from this one generator.
        /// </summary>
        static readonly RandomNumberGenerator mRandom = RandomNumberGenerator.Create();

        string GetStaticKey()
        {
            if (string.IsNullOrEmpty(mStaticKey) == true)
            {
                mStaticKey = GameConfig.GetMD5Hash(GameConfig.mStaticKeySrc);
            }

            return mStaticKey;
        }

        /// <summary>
        /// Called before "Sig" and "TimeStamp" are added, so neither key feeds its own signature.
        /// For example, {"a":1,"b":"x"} with timeStamp 42 hashes "1x42" followed by the static key.
        /// </summary>
        string MakeSignature(Dictionary<string, object> json, int timeStamp)
        {
            string valuesString = GatherValues(json);
            return GameConfig.GetMD5Hash(valuesString + timeStamp.ToString() + GetStaticKey());
        }

        /// <summary>
        /// Key names are left out; only values are joined, in the dictionary's enumeration order,
        /// with no separators.
        /// </summary>
        string GatherValues(Dictionary<string, object> json)
        {
            string valuesString = string.Empty;
            foreach (var pair in json)
            {
                valuesString += GetValues(pair.Value);
            }

            return valuesString;
        }

        string GatherValues(List<object> json)
        {
            string valuesString = string.Empty;
            foreach (var item in json)
            {
                valuesString += GetValues(item);
            }

            return valuesString;
        }

        /// <summary>
        /// Null adds nothing, nested dictionaries and lists are flattened recursively, and any
        /// other value adds its ToString() text, so a bool adds "True" or "False".
        /// </summary>
        string GetValues(object json)
        {
            if (json == null)
            {
                return string.Empty;
            }

            Dictionary<string, object> objDic = json as Dictionary<string, object>;
            if (objDic != null)
            {
                return GatherValues(objDic);
            }

            List<object> objList = json as List<object>;
            if (objList != null)
            {
                return GatherValues(objList);
            }

            return json.ToString();
        }

        /// <summary>
        /// The result is not a clock value. A random uint taken modulo int.MaxValue falls in 0 to
        /// 2147483646, so the cast to int stays non-negative; 4294967295 gives 1.
        /// </summary>
        int NextTimeStamp()
        {
            byte[] bytes = new byte[4];
            mRandom.GetBytes(bytes);
            return (int)(BitConverter.ToUInt32(bytes, 0) % int.MaxValue);
        }

        /// <summary>
        /// Dictionary.Add throws if the request already holds "Sig" or "TimeStamp", so callers must
        /// not set these keys.
        /// </summary>
        protected override PacketUnit QueuePacket(Dictionary<string, object> json, _RequestPacketBase request)
        {
            int timeStamp = NextTimeStamp();
            json.Add("Sig", MakeSignature(json, timeStamp));
            json.Add("TimeStamp", timeStamp);

            return base.QueuePacket(json, request);
        }
    }

    public class ClientNVPUpload : ClientNVP
    {
        public override string clientType { get { return "NorneFen_NVP_Upload"; } }

        public override bool ignoreDownload { get { return true; } }

        /// <summary>
        /// Reports login straight away through OnLoggedIn, with no request sent.
        /// </summary>
        public override void LogIn()
        {
            OnLoggedIn();
        }

        public override void LogOut()
        {
            OnLoggedOut();
        }
    }
}
