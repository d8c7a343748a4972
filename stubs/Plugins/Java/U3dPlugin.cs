// Stand-in for the game's Android Java plugin com.tencent.tmgp.popstart2.QQ.U3dPlugin (QQ and WeChat
// sign-in, carrier billing, exchange codes, sharing, the offer walls' status), which the game reaches
// through AndroidJavaClass.
// Register() registers a new one with the engine. It answers as the Java side does, with UnitySendMessage
// to the object named receiverName (the AlvaraHelper object), on the next frame. Sign-in answers with the
// user set in its fields; nothing is paid and no exchange code is valid unless a test sets so.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

public class U3dPlugin
{
	public const string ClassName = "com.tencent.tmgp.popstart2.QQ.U3dPlugin";

	/// <summary>The plugin registered last.</summary>
	public static U3dPlugin instance;

	// Settings: the account signed in on the phone, its friends, and which apps are installed.
	public string receiverName = "AlvaraHelper";
	public string userId = "10001";
	public string nickName = "Player";
	public string picture = string.Empty;
	public List<JavaUser> friends = new List<JavaUser>();
	public bool qqInstalled = true;
	public bool weChatInstalled = true;
	/// <summary>The offer walls' status Start sends, "1-youmi,wanpu" (walls on) or "0"; empty: none sent.</summary>
	public string offerWalls = string.Empty;

	// Test hooks, set only by tests.
	/// <summary>When true, HandlePurchase pays (answers the product id); otherwise it fails ("1").</summary>
	public bool payPurchases;
	/// <summary>Exchange codes that are valid, with their coins; each can be used once.</summary>
	public Dictionary<string, int> validCDKeys = new Dictionary<string, int>();
	/// <summary>The code typed into the box that openCDKey opens.</summary>
	public string enteredCDKey = string.Empty;

	private string mSignedIn;

	public static U3dPlugin Register()
	{
		instance = new U3dPlugin();
		EngineHost.RegisterJavaClass(ClassName, instance);
		return instance;
	}

	/// <summary>The Java side's start: it tells the offer-wall manager which walls run, when set.</summary>
	public void Start()
	{
		if (offerWalls != string.Empty)
			UnitySendMessageQueue.Post("AlvaraOffterWallManager", "getOffterWallStatus", offerWalls);
	}

	//----------------------------------------------------------------------------------------------------------
	// Sign-in

	/// <summary>Answers "selfJson|friendsJson|openId", as SNSQQ.InitUserInfo reads it.</summary>
	public void QQLogin()
	{
		if (!SignIn("QQ", qqInstalled))
			return;
		JavaUser self = new JavaUser(userId, nickName, picture);
		Send("GetUserInfoCallBack", JsonConvert.SerializeObject(self) + "|" + JsonConvert.SerializeObject(friends) + "|" + userId);
	}

	/// <summary>Answers the open id, as SNSWeChat.InitUserInfo reads it.</summary>
	public void WeiXiLogin()
	{
		if (SignIn("WeChat", weChatInstalled))
			Send("GetUserInfoCallBack", userId);
	}

	public void LogOut()
	{
		mSignedIn = null;
	}

	/// <summary>Test hook: the account signs out on the phone (its session ends), and the Java side sends the game
	/// back to its title.</summary>
	public void SignOut()
	{
		mSignedIn = null;
		Send("ReturnTitleScenesCallBack", "SignedOut");
	}

	/// <summary>loginType is the game's Title.LoginType: 1 QQ, 2 WeChat.</summary>
	public void judgeInstallApplicationType(object loginType)
	{
		int type = Convert.ToInt32(loginType);
		if (type == 1 && !qqInstalled)
			Send("NotInstallApplicationCallBack", "QQ");
		else if (type == 2 && !weChatInstalled)
			Send("NotInstallApplicationCallBack", "WeChat");
	}

	private bool SignIn(string app, bool installed)
	{
		if (!installed)
		{
			Send("NotInstallApplicationCallBack", app);
			return false;
		}
		mSignedIn = app;
		return true;
	}

	//----------------------------------------------------------------------------------------------------------
	// Billing and exchange codes

	public void HandlePurchase(string productId)
	{
		Send("PurchaseCallBack", payPurchases ? productId : "1");
	}

	/// <summary>Checks enteredCDKey; a valid code answers "kind|coins", an invalid one nothing. The box of a
	/// stand-alone game (type 0) gives coins (kind 1), an SNS one (type 1) diamonds (kind 2).</summary>
	public void openCDKey(int type)
	{
		int coins;
		string code = enteredCDKey ?? string.Empty;
		if (!validCDKeys.TryGetValue(code, out coins))
			return;
		validCDKeys.Remove(code);
		Send("CDKeyCallBack", (type + 1) + "|" + coins);
	}

	//----------------------------------------------------------------------------------------------------------
	// Sharing and invitations (share types: 1 QQ, 4 QQ zone, 2 WeChat, 6 WeChat moments)

	public void ShareToFriends(string path, int shareType)
	{
		Share(path, shareType);
	}

	public void ShareToFriendsCircle(string path, int shareType)
	{
		Share(path, shareType);
	}

	/// <summary>A QQ invitation: only while signed in with QQ.</summary>
	public void Invite()
	{
		if (mSignedIn == "QQ")
			Send("ShareCallBack", "InvitationSuccess");
		else
			Send("OnErrorInvitation", null);
	}

	/// <summary>A message to a friend of the signed-in user.</summary>
	public void SendToFriends(string openId)
	{
		bool friend = mSignedIn != null && friends.Exists(f => f.openId == openId);
		Send("ShareCallBack", friend ? "SendHeartSuccess" : "ShareFaile");
	}

	private void Share(string path, int shareType)
	{
		bool installed = shareType == 2 || shareType == 6 ? weChatInstalled : qqInstalled;
		// The picture is the screenshot the game names; without a file name there is nothing to share.
		Send("ShareCallBack", installed && !string.IsNullOrEmpty(Path.GetFileName(path)) ? "ShareSucceeded" : "ShareFaile");
	}

	private void Send(string method, string text)
	{
		UnitySendMessageQueue.Post(receiverName, method, text);
	}
}
