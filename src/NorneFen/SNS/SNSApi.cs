/*
 * Base for social network adapters. Each subclass names its network through snsType and overrides
 * the operations it supports; operations it leaves alone throw or log an exception. The operations
 * return nothing. An adapter reports its results, at once or later, through the protected OnResult
 * helpers and AddFriend, and these all forward to the SNSManager singleton and drive its status
 * changes. The id, name and picture keys decide how user dictionaries are read by GetId, GetName
 * and GetPictureURL, and SNSManager reads its users through those methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace NorneFen.SNS
{
    public abstract class SNSApi : DataContainer
    {
        /// <summary>
        /// SNSManager.snsType compares against this value when it picks the active adapter. If two
        /// adapters share a value, both are enabled and the later one is selected.
        /// </summary>
        public abstract string snsType { get; }
        
        /// <summary>
        /// SNSManager.isDummy forwards this value for the selected adapter.
        /// </summary>
        public virtual bool isDummy
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// SNSManager.SendInvitation does nothing when the selected adapter returns false here.
        /// </summary>
        public virtual bool invite
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Nothing is stored on the adapter: reads and writes go to the manager singleton, whose
        /// setter also refreshes the self user and its cached id, name and picture URL.
        /// </summary>
        public IDictionary selfInfo
        {
            get
            {
                return SNSManager.instance.selfInfo;
            }
            set
            {
                SNSManager.instance.selfInfo = value;
            }
        }

        /// <summary>
        /// Keys used to read a user dictionary. The built-in adapters fill their dictionaries with
        /// these same keys so that the lookups below find them.
        /// </summary>
        public string idKey = "id";
        public string nameKey = "name";
        public string pictureUrlKey = "picture";

        protected string mError;
        public string error
        {
            get
            {
                return mError;
            }
        }

        /// <summary>
        /// An override must end by calling OnResultInitialize, which moves the manager to
        /// Initialized or InitFailed; this default throws.
        /// </summary>
        public virtual void Initialize()
        {
            throw new Exception("SNSApi.Initialize() exception : no implementation !!!");
        }

        /// <summary>
        /// The manager stores the error string, then enters Initialized on true or InitFailed on
        /// false.
        /// </summary>
        protected void OnResultInitialize(bool result, string error)
        {
            SNSManager.instance.OnResultInitialize(result, error);
        }

        public virtual void Login()
        {
            throw new Exception("SNSApi.Login() exception : no implementation !!!");
        }

        /// <summary>
        /// The manager enters LoggedIn on true or LoginFailed on false.
        /// </summary>
        protected void OnResultLogin(bool result, string error)
        {
            SNSManager.instance.OnResultLogin(result, error);
        }

        public virtual void Logout()
        {
            throw new Exception("SNSApi.InvokeSelfInfo() exception : no implementation !!!");
        }

        public virtual void InvokeSelfInfo()
        {
            throw new Exception("SNSApi.InvokeSelfInfo() exception : no implementation !!!");
        }

        /// <summary>
        /// On success the dictionary becomes the manager's selfInfo. The manager reaches LoadedInfo
        /// once this and OnResultFriendList have both succeeded, in either order.
        /// </summary>
        protected void OnResultSelfInfo(IDictionary selfDict, bool result, string error)
        {
            SNSManager.instance.OnResultSelfInfo(selfDict, result, error);
        }

        /// <summary>
        /// The base throws; an adapter overrides it to take user data as one string.
        /// </summary>
        public virtual void InitUserInfo(string usreInfo)
        {
            throw new Exception("SNSApi.InitUserInfo() exception : no implementation !!!");
        }

        public virtual void InvokeFriendList()
        {
            throw new Exception("SNSApi.InvokeFriendList() exception : no implementation !!!");
        }

        /// <summary>
        /// Registers a friend in the manager's app or other-friend map. It returns null when the id
        /// is already known, so a repeated friend is kept once.
        /// </summary>
        protected SNSUser AddFriend(IDictionary friendDict, bool appFriend)
        {
            return SNSManager.instance.AddFriend(friendDict, appFriend);
        }

        protected void OnResultFriendList(bool result, string error)
        {
            SNSManager.instance.OnResultFriendList(result, error);
        }

        /// <summary>
        /// Unlike the operations above, these two defaults log the exception instead of throwing. A
        /// call on an adapter without them therefore returns normally and produces no result
        /// callback.
        /// </summary>
        public virtual void SendInvitation(string userId)
        {
            Logger.LogException(new Exception("SNSApi.SendInvitation() exception : no implementation !!!"));
        }

        /// <summary>
        /// The manager ends the "Invitation" wait, then runs and removes any callback registered
        /// for this id.
        /// </summary>
        protected void OnResultInvitation(string userId, bool result, string error)
        {
            SNSManager.instance.OnResultInvitation(userId, result, error);
        }

        public virtual void RequestUserInfo(string userId)
        {
            Logger.LogException(new Exception("SNSApi.RequestUserInfo() exception : no implementation !!!"));
        }

        /// <summary>
        /// The manager stores userDict on the matching registered user without looking at result or
        /// error.
        /// </summary>
        protected void OnResultUserInfo(string userId, IDictionary userDict, bool result, string error)
        {
            SNSManager.instance.OnResultUserInfo(userId, userDict, result, error);
        }

        public virtual bool IsLoggedIn()
        {
            throw new Exception("SNSApi.IsLoggedIn() exception : no implementation !!!");
        }

        /// <summary>
        /// Example: with idKey "id", {"id": 42} gives "42" through ToString. A null dictionary or a
        /// missing key gives an empty string, not null.
        /// </summary>
        public virtual string GetId(IDictionary dict)
        {
            if (dict == null || !dict.Contains(idKey))
            {
                return string.Empty;
            }

            return dict[idKey].ToString();
        }

        public virtual string GetName(IDictionary dict)
        {
            if (dict == null || !dict.Contains(nameKey))
            {
                return string.Empty;
            }

            return dict[nameKey].ToString();
        }

        /// <summary>
        /// Same rule as GetId and GetName, applied to pictureUrlKey, with the null check and the
        /// missing-key check done separately.
        /// </summary>
        public virtual string GetPictureURL(IDictionary dict)
        {
            if (dict == null)
            {
                return string.Empty;
            }

            if (!dict.Contains(pictureUrlKey))
            {
                return string.Empty;
            }

            return dict[pictureUrlKey].ToString();
        }
    }
}
