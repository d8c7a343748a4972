/*
 * Runs the social login lifecycle as a status machine over one adapter picked from apis, and keeps
 * the users it learns about. Initialize enters the logic at None, whose next status under
 * GetNextStatus is Initializing, which calls the adapter. Each adapter answers through the
 * OnResult methods, and these enter the following status. Login must follow a successful
 * initialize; LoggedIn leads to LoadingInfo, which asks for self info and friends and reaches
 * LoadedInfo when both succeed, firing onLoadedInfo, while every failure status fires
 * onFailedLogin. Users are kept in three maps plus a lazily built self user and system user.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using HedgehogTeam.EasyTouch;

using NorneFen.UI;

namespace NorneFen.SNS
{
    public class SNSManager : ManagerLogic<SNSManager, Status>
    {
        /// <summary>
        /// NewUser creates instances of this type through its parameterless constructor, so
        /// assigning an SNSUser subclass gives custom users.
        /// </summary>
        public static Type userType = typeof(SNSUser);

        public Texture2D basePicture;

        [SerializeField]
        [DataObservable]
        public string snsType
        {
            get
            {
                return api != null ? api.snsType : string.Empty;
            }
            // Setting a type ends the current session first. It then enables only the adapters
            // whose snsType equals the value and selects the last of them. If none matches, all
            // adapters are disabled and the earlier index is kept.
            set
            {
                if (api != null && isActive && status != Status.Logout)
                {
                    Logout();
                }

                for (int i = 0; i < apis.Length; i++)
                {
                    if (apis[i].snsType == value)
                    {
                        mSelectedApi = i;
                        apis[i].enabled = true;
                    }
                    else
                    {
                        apis[i].enabled = false;
                    }
                }

                UpdateData();
            }
        }

        [DataObservable]
        public bool isDummy
        {
            get
            {
                // A missing adapter counts as dummy.
                return api != null ? api.isDummy : true;
            }
        }

        public SNSApi api
        {
            get
            {
                // Null while mSelectedApi is -1 or past the end of apis, for example after
                // RefreshSNSApis returns fewer adapters.
                return mSelectedApi >= 0 && mSelectedApi < apis.Length ? apis[mSelectedApi] : null;
            }
        }

        protected IDictionary mSelfInfo;
        public IDictionary selfInfo
        {
            get
            {
                return mSelfInfo;
            }
            set
            {
                // mSelfInfo is set before selfUser is read, so a self user created lazily here is
                // built from the new dictionary. Example: with the default keys,
                // {"id":"42","name":"A"} gives selfId "42", selfName "A" and an empty picture URL.
                mSelfInfo = value;
                selfUser.userInfo = mSelfInfo;

                if (mSelfInfo == null)
                {
                    mSelfId = string.Empty;
                    mSelfName = string.Empty;
                    mSelfPictureURL = string.Empty;
                }
                else
                {
                    mSelfId = GetId(mSelfInfo);
                    mSelfName = GetName(mSelfInfo);
                    mSelfPictureURL = GetPictureURL(mSelfInfo);
                }
            }
        }

        protected string mSelfId;
        public string selfId
        {
            get
            {
                return mSelfId;
            }
        }

        protected string mSelfName;
        public string selfName
        {
            get
            {
                return mSelfName;
            }
        }

        protected string mSelfPictureURL;
        public string selfPictureURL
        {
            get
            {
                return mSelfPictureURL;
            }
        }

        protected SNSUser mSelfUser;
        public SNSUser selfUser
        {
            // Created once from selfInfo and marked as self and app friend. It is kept out of the
            // three maps and is reached by GetFriend through selfId. It stays null until selfInfo
            // is set.
            get
            {
                if (mSelfUser == null)
                {
                    if (selfInfo != null)
                    {
                        mSelfUser = NewUser(selfInfo);
                        if (mSelfUser == null)
                        {
                            Logger.LogException(new Exception("SNSManager.selfUser error : NewUser() failed !!!"));
                        }
                        mSelfUser.selfUser = true;
                        mSelfUser.appFriend = true;
                    }
                }

                return mSelfUser;
            }
        }

        protected SNSUser mSystemUser;
        public string systemUserId = "@SYSTEM@";
        public string systemUserName = "SYSTEM";
        public SNSUser systemUser
        {
            // Built once from systemUserId and the localized systemUserName with the current
            // adapter's keys, so an adapter must be selected. It is not registered in any map.
            get
            {
                if (mSystemUser == null)
                {
                    if (api == null)
                    {
                        return null;
                    }

                    Dictionary<string, object> systemUserInfo = new Dictionary<string, object>();
                    systemUserInfo.Add(api.idKey, systemUserId);
                    systemUserInfo.Add(api.nameKey, LocalizationManager.instance.Get(systemUserName));
                    mSystemUser = NewUser(systemUserInfo);
                    if (mSystemUser == null)
                    {
                        Logger.LogException(new Exception("SNSManager.systemUser error : NewUser() failed !!!"));
                    }
                    mSystemUser.systemUser = true;
                }

                return mSystemUser;
            }
        }

        public bool invite
        {
            get
            {
                return api != null ? api.invite : false;
            }
        }

        /// <summary>
        /// Set by the two load callbacks; both must be true before LoadedInfo is entered.
        /// </summary>
        private bool mLoadedSelfInfo = false;
        private bool mLoadedFriendInfo = false;

        /// <summary>
        /// Overwritten by every result callback, success or not, so it holds the latest callback's
        /// error string; the failure listeners receive this value.
        /// </summary>
        private string mErrorString;
        public string error
        {
            get
            {
                return mErrorString;
            }
        }

        public EventDelegates0 onLoadedInfo = new EventDelegates0();
        public EventDelegates1<string> onFailedLogin = new EventDelegates1<string>();

        /// <summary>
        /// Filled in the inspector or by RefreshSNSApis. Entries are toggled so that only the
        /// selected adapter stays enabled.
        /// </summary>
        public SNSApi[] apis = new SNSApi[0];
        protected int mSelectedApi = -1;

        /// <summary>
        /// An id sits in at most one of these three maps, because NewUser refuses ids already in
        /// any of them. mNoFriendDict holds users made by AddUser, such as the placeholders from
        /// RequestUserInfo.
        /// </summary>
        protected Dictionary<string, SNSUser> mNoFriendDict = new Dictionary<string, SNSUser>();
        protected Dictionary<string, SNSUser> mAppFriendDict = new Dictionary<string, SNSUser>();
        protected Dictionary<string, SNSUser> mNoAppFriendDict = new Dictionary<string, SNSUser>();
        /// <summary>
        /// At most one pending RequestUserInfo callback per user id.
        /// </summary>
        protected Dictionary<string, Action<SNSUser>> mOnCompleteUserInfo = new Dictionary<string, Action<SNSUser>>();

        protected override void Awake()
        {
            base.Awake();

            // Null entries are skipped. With the default index -1 every adapter starts disabled,
            // and the manager falls back to the "Dummy" type; if no adapter has that type, nothing
            // is selected.
            for (int i = 0; i < apis.Length; i++)
            {
                if (apis[i])
                {
                    apis[i].enabled = mSelectedApi == i;
                }
            }

            if (api == null)
            {
                snsType = "Dummy";
            }
        }

        /// <summary>
        /// Rebuilds apis from child components but keeps mSelectedApi, which then points at
        /// whatever adapter now sits at that index.
        /// </summary>
        public void RefreshSNSApis()
        {
            apis = GetComponentsInChildren<SNSApi>();
        }

        /// <summary>
        /// Every entry into the logic restarts from None.
        /// </summary>
        public override void OnEnterLogic()
        {
            base.OnEnterLogic();

            if (status != Status.None)
            {
                EnterStatus(Status.None);
            }
        }

        /// <summary>
        /// Only None and LoggedIn lead onward, to Initializing and LoadingInfo. Every other status
        /// maps to itself, so leaving Initialized needs a Login call.
        /// </summary>
        public override Status GetNextStatus(Status status)
        {
            switch (status)
            {
                case Status.None:
                    return Status.Initializing;
                case Status.LoggedIn:
                    return Status.LoadingInfo;
                default:
                    return status;
            }
        }

        /// <summary>
        /// The adapter answers through OnResultInitialize, possibly before this call returns, as
        /// SNSDummy does.
        /// </summary>
        protected virtual void OnEnterInitializing()
        {
            if (api != null)
            {
                api.Initialize();
            }
        }

        protected virtual void OnLeaveInitializing()
        {
        }

        protected virtual void OnEnterInitialized()
        {
        }

        protected virtual void OnLeaveInitialized()
        {
        }

        /// <summary>
        /// Failure listeners fire on entering InitFailed, LoginFailed and LoadInfoFailed.
        /// </summary>
        protected virtual void OnEnterInitFailed()
        {
            onFailedLogin.Invoke(mErrorString);
        }

        protected virtual void OnLeaveInitFailed()
        {
        }

        protected virtual void OnEnterLoggingIn()
        {
            if (api != null)
            {
                api.Login();
            }
        }

        protected virtual void OnLeaveLoggingIn()
        {
        }

        protected virtual void OnEnterLoggedIn()
        {
        }

        protected virtual void OnLeaveLoggedIn()
        {
        }

        protected virtual void OnEnterLoginFailed()
        {
            onFailedLogin.Invoke(mErrorString);
        }

        protected virtual void OnLeaveLoginFailed()
        {
        }

        /// <summary>
        /// Clearing both flags makes a later LoadingInfo start from nothing.
        /// </summary>
        protected virtual void OnEnterLogout()
        {
            mLoadedSelfInfo = false;
            mLoadedFriendInfo = false;
            if (api != null)
            {
                api.Logout();
            }
        }

        protected virtual void OnLeaveLogout()
        {
        }

        /// <summary>
        /// The flags are cleared before the requests because a synchronous adapter such as SNSDummy
        /// reports both results inside these calls. Clearing them afterwards would erase those
        /// results, and LoadedInfo would never be entered.
        /// </summary>
        protected virtual void OnEnterLoadingInfo()
        {
            mLoadedSelfInfo = false;
            mLoadedFriendInfo = false;

            if (api != null)
            {
                api.InvokeSelfInfo();
                api.InvokeFriendList();
            }
        }

        protected virtual void OnLeaveLoadingInfo()
        {
        }

        protected virtual void OnEnterLoadedInfo()
        {
            onLoadedInfo.Invoke();
        }

        protected virtual void OnLeaveLoadedInfo()
        {
        }

        protected virtual void OnEnterLoadInfoFailed()
        {
            onFailedLogin.Invoke(mErrorString);
        }

        protected virtual void OnLeaveLoadInfoFailed()
        {
        }

        public void OnResultInitialize(bool result, string error)
        {
            mErrorString = error;

            if (result)
            {
                EnterStatus(Status.Initialized);
            }
            else
            {
                EnterStatus(Status.InitFailed);
            }
        }

        public void OnResultLogin(bool result, string error)
        {
            mErrorString = error;

            if (result)
            {
                EnterStatus(Status.LoggedIn);
            }
            else
            {
                EnterStatus(Status.LoginFailed);
            }
        }

        /// <summary>
        /// Self info and the friend list may arrive in either order; the second success enters
        /// LoadedInfo. A failure of either enters LoadInfoFailed.
        /// </summary>
        public void OnResultSelfInfo(IDictionary selfDict, bool result, string error)
        {
            mErrorString = error;

            if (result)
            {
                selfInfo = selfDict;

                mLoadedSelfInfo = true;
                if (mLoadedFriendInfo)
                {
                    EnterStatus(Status.LoadedInfo);
                }
            }
            else
            {
                EnterStatus(Status.LoadInfoFailed);
            }
        }

        public void OnResultFriendList(bool result, string error)
        {
            mErrorString = error;
            
            if (result)
            {
                mLoadedFriendInfo = true;
                if (mLoadedSelfInfo)
                {
                    EnterStatus(Status.LoadedInfo);
                }
            }
            else
            {
                EnterStatus(Status.LoadInfoFailed);
            }
        }

        /// <summary>
        /// Keyed by friend id; a newer invitation to the same friend replaces the older callback.
        /// </summary>
        private Dictionary<string, Action<string, bool, string>> mInvitationCB = new Dictionary<string, Action<string, bool, string>>();

        public void SendInvitation(string friendId)
        {
            SendInvitation(friendId, null, true);
        }

        public void SendInvitation(string friendId, Action<string, bool, string> invitationCB)
        {
            SendInvitation(friendId, invitationCB, true);
        }

        /// <summary>
        /// Returns at once when invites are off. Because invite is false without an adapter, api is
        /// non-null past that check. The callback is stored before the adapter call so that a
        /// synchronous answer still finds it. With wait true an "Invitation" wait starts, and
        /// OnResultInvitation ends it.
        /// </summary>
        public void SendInvitation(string friendId, Action<string, bool, string> invitationCB, bool wait)
        {
            if (!invite)
            {
                return;
            }

            if (invitationCB != null)
            {
                mInvitationCB.Remove(friendId);
                mInvitationCB.Add(friendId, invitationCB);
            }

            if (wait)
            {
                UIManager.instance.StartWaiting("Invitation");
            }
            api.SendInvitation(friendId);
        }

        public void OnResultInvitation(string userId, bool result, string error)
        {
            // The wait is ended on every result, including calls made with wait false or without a
            // callback.
            UIManager.instance.EndWaiting("Invitation");

            if (!mInvitationCB.ContainsKey(userId))
            {
                return;
            }

            mInvitationCB[userId].Invoke(userId, result, error);
            mInvitationCB.Remove(userId);
        }

        /// <summary>
        /// A known user is answered at once: onComplete runs before the return. Otherwise a
        /// placeholder is registered in mNoFriendDict and returned right away, and its userInfo is
        /// filled when the adapter answers. Null is returned when no adapter is set or the
        /// placeholder can't be made.
        /// </summary>
        public SNSUser RequestUserInfo(string userId, Action<SNSUser> onComplete)
        {
            SNSUser user = GetUser(userId);
            if (user != null)
            {
                if (onComplete != null)
                {
                    onComplete(user);
                }
                return user;
            }

            if (api == null)
            {
                return null;
            }

            user = AddUser(userId);
            if (user == null)
            {
                return null;
            }

            // A second pending request for the same id replaces the earlier callback.
            if (mOnCompleteUserInfo.ContainsKey(userId))
            {
                mOnCompleteUserInfo[userId] = onComplete;
            }
            else
            {
                mOnCompleteUserInfo.Add(userId, onComplete);
            }
            // Called after the callback is stored, so a synchronous adapter still triggers it.
            api.RequestUserInfo(userId);

            return user;
        }

        /// <summary>
        /// Results for ids that are not registered are dropped; for a known user the dictionary is
        /// stored whatever result says.
        /// </summary>
        public void OnResultUserInfo(string userId, IDictionary userDict, bool result, string error)
        {
            SNSUser user = GetUser(userId);
            if (user == null)
            {
                return;
            }

            user.userInfo = userDict;

            Action<SNSUser> onComplete = null;
            if (mOnCompleteUserInfo.TryGetValue(userId, out onComplete))
            {
                // Only a non-null callback is removed and run.
                if (onComplete != null)
                {
                    mOnCompleteUserInfo.Remove(userId);
                    onComplete(user);
                }
            }
        }

        /// <summary>
        /// Needs an adapter. The first call enters the logic; a later call returns to None, which
        /// starts initialization again.
        /// </summary>
        public void Initialize()
        {
            if (api == null)
            {
                Logger.LogError("SNSManager.Login() error : must set api before initialize !!!");
                return;
            }

            if (!isActive)
            {
                EnterLogic();
            }
            else if (status != Status.None)
            {
                EnterStatus(Status.None);
            }
        }

        /// <summary>
        /// Needs an adapter and an entered logic. A call made while already LoggingIn is ignored,
        /// so the adapter's Login does not run twice.
        /// </summary>
        public void Login()
        {
            if (api == null)
            {
                Logger.LogError("SNSManager.Login() error : must set api before login !!!");
                return;
            }
            
            if (!isActive)
            {
                Logger.LogError("SNSManager.Login() error : must initialize before login !!!");
                return;
            }

            if (status != Status.LoggingIn)
            {
                EnterStatus(Status.LoggingIn);
            }
        }

        /// <summary>
        /// Users are cleared even when no status change happens.
        /// </summary>
        public void Logout()
        {
            if (api != null && isActive && status != Status.Logout)
            {
                EnterStatus(Status.Logout);
            }

            ClearUsers();
        }

        /// <summary>
        /// These forward to the selected adapter and need one to be set.
        /// </summary>
        public bool IsLoggedIn()
        {
            return api.IsLoggedIn();
        }

        public string GetId(IDictionary dict)
        {
            return api.GetId(dict);
        }

        public string GetName(IDictionary dict)
        {
            return api.GetName(dict);
        }

        public string GetPictureURL(IDictionary dict)
        {
            return api.GetPictureURL(dict);
        }

        /// <summary>
        /// Returns a new map holding the same user objects: app friends, then self if asked for,
        /// then the other friends when appFriend is false.
        /// </summary>
        public Dictionary<string, SNSUser> CloneFriendsDict(bool appFriend, bool includeSelf)
        {
            Dictionary<string, SNSUser> ret = new Dictionary<string, SNSUser>(mAppFriendDict);

            if (includeSelf)
            {
                ret.Add(selfId, selfUser);
            }

            if (!appFriend)
            {
                foreach (KeyValuePair<string, SNSUser> pair in mNoAppFriendDict)
                {
                    ret.Add(pair.Key, pair.Value);
                }
            }

            return ret;
        }

        /// <summary>
        /// Order is self, then app friends, then other friends; dup keeps each id once.
        /// </summary>
        public List<SNSUser> CloneFriendsList(bool includeSelf, bool appFriend, bool noAppFriend)
        {
            List<SNSUser> users = new List<SNSUser>();
            HashSet<string> dup = new HashSet<string>();

            if (includeSelf)
            {
                users.Add(selfUser);
                dup.Add(selfUser.id);
            }

            if (appFriend)
            {
                foreach (KeyValuePair<string, SNSUser> pair in mAppFriendDict)
                {
                    if (dup.Contains(pair.Key))
                    {
                        continue;
                    }

                    users.Add(pair.Value);
                    dup.Add(pair.Key);
                }
            }

            if (noAppFriend)
            {
                foreach (KeyValuePair<string, SNSUser> pair in mNoAppFriendDict)
                {
                    if (dup.Contains(pair.Key))
                    {
                        continue;
                    }

                    users.Add(pair.Value);
                    dup.Add(pair.Key);
                }
            }

            return users;
        }

        /// <summary>
        /// Example: app friends "a" and "b" with other friend "c" give "a,b" when appFriend is true
        /// and "a,b,c" when false, in each map's enumeration order.
        /// </summary>
        public string GetFriendIds(bool appFriend)
        {
            string users = string.Empty;

            foreach (KeyValuePair<string, SNSUser> pair in mAppFriendDict)
            {
                if (users != string.Empty)
                {
                    users += ",";
                }
                users += pair.Key;
            }

            if (appFriend)
            {
                return users;
            }

            foreach (KeyValuePair<string, SNSUser> pair in mNoAppFriendDict)
            {
                if (users != string.Empty)
                {
                    users += ",";
                }
                users += pair.Key;
            }

            return users;
        }

        public void ClearFriends()
        {
            mAppFriendDict.Clear();
            mNoAppFriendDict.Clear();
        }

        /// <summary>
        /// Also clears the self user's dataDict, but keeps the self user and selfInfo.
        /// </summary>
        public void ClearUsers()
        {
            ClearFriends();
            mNoFriendDict.Clear();
            if (selfUser != null)
            {
                selfUser.dataDict.Clear();
            }
        }

        /// <summary>
        /// Creates a user but does not register it. Returns null when there is no adapter or when
        /// the id is already in any map.
        /// </summary>
        public virtual SNSUser NewUser(string id)
        {
            if (api == null)
            {
                return null;
            }

            if (mNoFriendDict.ContainsKey(id) || mAppFriendDict.ContainsKey(id) || mNoAppFriendDict.ContainsKey(id))
            {
                Logger.LogWarning("SNSManager.NewUser() warning : already added user '" + id + "' !!!");
                return null;
            }

            // `as` gives null when userType is not an SNSUser subclass.
            SNSUser user = Activator.CreateInstance(userType) as SNSUser;
            if (user == null)
            {
                Logger.LogException(new Exception("SNSManager.NewUser() error : registered userType '" + userType.ToString() + "' is not a subclass of SNSUser !!!"));
            }
            
            return user;
        }

        /// <summary>
        /// Reads the id with the adapter's idKey and attaches the dictionary to the new user.
        /// </summary>
        public virtual SNSUser NewUser(IDictionary userInfo)
        {
            if (api == null)
            {
                return null;
            }

            string id = api.GetId(userInfo);
            SNSUser user = NewUser(id);
            if (user == null)
            {
                Logger.LogException(new Exception("SNSManager.NewUser() exception : can't create new user '" + id + " !!!"));
            }
            else
            {
                user.userInfo = userInfo;
            }
            
            return user;
        }

        public virtual SNSUser AddUser(string id)
        {
            SNSUser user = NewUser(id);
            if (user == null)
            {
                return null;
            }
            mNoFriendDict.Add(id, user);

            return user;
        }

        public virtual SNSUser AddUser(IDictionary userDict)
        {
            SNSUser user = NewUser(userDict);
            if (user == null)
            {
                return null;
            }
            mNoFriendDict.Add(user.id, user);

            return user;
        }

        /// <summary>
        /// Self and friends are searched first, then mNoFriendDict.
        /// </summary>
        public virtual SNSUser GetUser(string id)
        {
            SNSUser user = GetFriend(id);
            if (user != null)
            {
                return user;
            }

            if (mNoFriendDict.TryGetValue(id, out user))
            {
                return user;
            }

            return null;
        }

        /// <summary>
        /// Marks the new user as a friend and files it in the app map or the other-friend map
        /// according to appFriend.
        /// </summary>
        public virtual SNSUser AddFriend(IDictionary friendDict, bool appFriend)
        {
            SNSUser user = NewUser(friendDict);
            if (user == null)
            {
                return null;
            }
            
            user.friend = true;
            user.appFriend = appFriend;
            if (appFriend)
            {
                mAppFriendDict.Add(user.id, user);
            }
            else
            {
                mNoAppFriendDict.Add(user.id, user);
            }

            return user;
        }

        /// <summary>
        /// Removes the id from the friend maps only; non-friend entries and the self user stay.
        /// </summary>
        public virtual bool RemoveFriend(IDictionary friendDict)
        {
            string id = api.GetId(friendDict);
            if (mAppFriendDict.Remove(id))
            {
                return true;
            }

            if (mNoAppFriendDict.Remove(id))
            {
                return true;
            }

            return false;
        }

        public virtual SNSUser GetFriend(string id)
        {
            // Self is compared first because it is in none of the maps.
            if (id == selfId)
            {
                return selfUser;
            }

            SNSUser user;

            if (mAppFriendDict.TryGetValue(id, out user))
            {
                return user;
            }

            if (mNoAppFriendDict.TryGetValue(id, out user))
            {
                return user;
            }

            return null;
        }
    }
}
