/*
 * Connects the SNS layer to WeChat. Login keeps a locally generated id in PlayerPrefs, and self
 * info is requested through AlvaraHelper when a network is available, with the result reported
 * later from InitUserInfo. Friend lists are reported empty, user lookups echo the requested id,
 * and invitations always succeed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace NorneFen.SNS {
[ExecuteInEditMode]
public class SNSWeChat : SNSApi
{
    public const string SNSType = "WeChat";

    UserInfo userInfo;

    public Dictionary<string, object> dummyUser = new Dictionary<string, object>();
    public string dummyUserKey = "WeChatUserKey";
    public string dummySelfName = "Word/Me";
    string mSelfId;

    public override string snsType { get { return SNSType; } }
    public override bool invite { get { return false; } }
    static SNSWeChat weChat;
    public void Start()
    {
        // The last instance to run Start becomes the one returned by Get; Get is null before any
        // Start.
        weChat = this;
    }

    public static SNSWeChat Get
    {
        get
        {
            return weChat;
        }
    }

    public override bool IsLoggedIn()
    {
        return true;
    }

    public override void Initialize()
    {
        OnResultInitialize(true,string.Empty);
       
    }

    public override void Login()
    {
        // The id is created once, as "WeChat_" plus a new GUID, then reused from PlayerPrefs on
        // later logins.
        if(UnityEngine.PlayerPrefs.HasKey(dummyUserKey))
        {
            mSelfId = UnityEngine.PlayerPrefs.GetString(dummyUserKey);
        }
        else
        {
            mSelfId = "WeChat_" + Guid.NewGuid().ToString();
            UnityEngine.PlayerPrefs.SetString(dummyUserKey, mSelfId);
        }
        OnResultLogin(true,string.Empty);
    }

    public override void Logout()
    {
    }

    public override void InvokeSelfInfo()
    {
        Logger.Log("SNSWeiXIn : InvokeSelfInfo()");
        // With a network, no result is reported here; the self-info result comes from
        // InitUserInfo. Without one, failure is reported at once.
        if(AlvaraHelper.IsNetWork()){
            AlvaraHelper.WeiXiLogin();
        }else{
            OnResultSelfInfo(null, false, "No Network");
        }
    }

    public override void InitUserInfo (string usreInfo)
    {
        Logger.Log("InitUserInfo: "+usreInfo);
        userInfo = new UserInfo();
        // The passed string is used as the openId, and it is the only field reported as self info.
        userInfo.openId = usreInfo;
        Logger.Log("InitUserInfo openId: "+ userInfo.openId + " name: "+ userInfo.nickName + " picture: "+userInfo.pictureSmall);
        var userDictionary = new Dictionary<string, object>();
        userDictionary.Add("id", userInfo.openId);
        OnResultSelfInfo(userDictionary, true, string.Empty);
        // Friend-list success is reported without adding any friend.
        OnResultFriendList(true, string.Empty);
        Logger.Log("InitUserInfo end");
    }

    public override void InvokeFriendList()
    {
    }

    public override void RequestUserInfo(string userId)
    {
		var userDictionary = new Dictionary<string, object>();
        // Answers with the requested id as the user's id and name; no other user's data is
        // looked up.
        userDictionary.Add(idKey, userId);
        userDictionary.Add(nameKey, userId);
		userDictionary.Add(pictureUrlKey, string.Empty);

        OnResultUserInfo(userId, userDictionary, true, string.Empty);
    }

    public override void SendInvitation(string userId)
    {
        OnResultInvitation(userId, true, string.Empty);
    }
    

}
}
