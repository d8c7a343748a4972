/*
 * Offline adapter that answers every call at once with success, so the manager can run its whole
 * login and load flow without a network. Login keeps one generated id in PlayerPrefs so the self
 * id is the same across runs. Self and user dictionaries are built with the base class keys, which
 * lets SNSManager read them through GetId and the related methods.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using NorneFen.UI;

namespace NorneFen.SNS
{
    [ExecuteInEditMode]
    public class SNSDummy : SNSApi
    {
        public override string snsType
        {
            get
            {
                return "Dummy";
            }
        }

        public override bool isDummy
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// With false here, SNSManager.SendInvitation returns before this adapter is reached.
        /// </summary>
        public override bool invite
        {
            get
            {
                return false;
            }
        }

        public Dictionary<string, object> dummyUser = new Dictionary<string, object>();
        public string dummyUserKey = "DummyUserKey";
        /// <summary>
        /// Localization key passed to LocalizationManager to produce the self name.
        /// </summary>
        public string dummySelfName = "Word/Me";

        private string mSelfId;
        
        public override bool IsLoggedIn()
        {
            return true;
        }

        public override void Initialize()
        {
            OnResultInitialize(true, string.Empty);
        }

        /// <summary>
        /// The first login stores "Dummy_" plus a new GUID under dummyUserKey. Later logins read
        /// that value back, so selfId stays the same until the PlayerPrefs entry is removed.
        /// </summary>
        public override void Login()
        {
            if (PlayerPrefs.HasKey(dummyUserKey))
            {
                mSelfId = PlayerPrefs.GetString(dummyUserKey);
            }
            else
            {
                mSelfId = "Dummy_" + Guid.NewGuid().ToString();
                PlayerPrefs.SetString(dummyUserKey, mSelfId);
            }

            OnResultLogin(true, string.Empty);
        }

        public override void Logout()
        {
        }

        /// <summary>
        /// Relies on Login having set mSelfId; the picture URL is left empty.
        /// </summary>
        public override void InvokeSelfInfo()
        {
            Dictionary<string, object> self = new Dictionary<string, object>();
            self.Add(idKey, mSelfId);
            self.Add(nameKey, LocalizationManager.instance.Get(dummySelfName));
            self.Add(pictureUrlKey, string.Empty);

            OnResultSelfInfo(self, true, string.Empty);
        }

        /// <summary>
        /// Reports an empty friend list as a success, which together with the self info completes
        /// loading.
        /// </summary>
        public override void InvokeFriendList()
        {
            OnResultFriendList(true, string.Empty);
        }

        /// <summary>
        /// Echoes the requested id with a fixed name, so every requested user resolves at once.
        /// </summary>
        public override void RequestUserInfo(string userId)
        {
            Dictionary<string, object> friend = new Dictionary<string, object>();
            friend.Add(idKey, userId);
            friend.Add(nameKey, "DummyFriend");
            friend.Add(pictureUrlKey, string.Empty);

            OnResultUserInfo(userId, friend, true, string.Empty);
        }

        public override void SendInvitation(string userId)
        {
            OnResultInvitation(userId, true, string.Empty);
        }
    }
}
