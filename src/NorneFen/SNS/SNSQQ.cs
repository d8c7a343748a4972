/*
 * QQ adapter in which initialize always succeeds, while login and invitations succeed or fail
 * locally by chance, and user data arrives as one delimited string. InvokeSelfInfo starts the
 * external login when a network is present. InitUserInfo later parses the string, reports the self
 * info, and then through _InvokeFriendList adds every friend as an app friend and reports the
 * friend list. SNSManager needs both reports to reach LoadedInfo.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using fastJSON;
using NorneFen.Util;
using HedgehogTeam.EasyTouch;
using NorneFen.UI;


namespace NorneFen.SNS
{
	[ExecuteInEditMode]
	public class SNSQQ : SNSApi
	{

		public const string SNSType =   "SNSQQ";


		public TextAsset myInfo;
		public TextAsset friendsInfo;

		/// <summary>
		/// Example: with 0.25, a login fails when the random draw is below 0.25 and an invitation
		/// fails when the draw is not above 0.25, so each fails about a quarter of the time.
		/// </summary>
		public float errorRate = 0.0f; // 0:success~ 1:fail

		public override string snsType
		{
			get
			{
				return SNSType;
			}
		}
		
		public override bool invite
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Filled by InitUserInfo; _InvokeFriendList needs them set first.
		/// </summary>
		private List<UserInfo> friendList ;
		private UserInfo userInfo;

		public override bool IsLoggedIn()
		{
			return true;
		}
		
		public override void Initialize()
		{
			Logger.Log("SNSQQ : Initialize()");
			OnResultInitialize(true, string.Empty);
		}

		public override void Login()
		{
			Logger.Log("SNSQQ : Login()");

			if (UnityEngine.Random.Range(0f, 1f) < errorRate)
			{
				OnResultLogin(false, "SNSQQError");
				return;
			}

			OnResultLogin(true, string.Empty);
		}

		public override void Logout()
		{
		}

		/// <summary>
		/// Only starts the external login when a network is available; otherwise the self info
		/// fails at once.
		/// </summary>
		public override void InvokeSelfInfo()
		{
			Logger.Log("SNSQQ : InvokeSelfInfo()");
			if(AlvaraHelper.IsNetWork()){
				AlvaraHelper.QQLogin();
			}else{
				OnResultSelfInfo(null, false, "No Network");
			}
		}



		/// <summary>
		/// Expects three parts split on '|': part 0 is the self UserInfo JSON, part 1 the friend
		/// array JSON, and part 2 an openId that replaces the parsed one. The literal keys used
		/// below match the default idKey, nameKey and pictureUrlKey.
		/// </summary>
		public override void InitUserInfo(string usreInfo)
		{
			string[] array = usreInfo.Split('|');
			Logger.Log(myInfo.text);
			userInfo = JSON.Instance.ToObject<UserInfo>(array[0]);
			userInfo.openId = array[2];
			Logger.Log(friendsInfo.text);
			friendList = JSON.Instance.ToObject<List<UserInfo>>(array[1]);
			
			Dictionary<string, object> self = new Dictionary<string, object>();
			self.Add("id", userInfo.openId);
			self.Add("name", userInfo.nickName);
			self.Add("picture", userInfo.pictureSmall);
			Logger.Log("picture:"+userInfo.pictureSmall);
			OnResultSelfInfo(self, true, string.Empty);
			_InvokeFriendList();
		}
		/// <summary>
		/// Left empty because friends are reported from InitUserInfo, not when the manager enters
		/// LoadingInfo.
		/// </summary>
		public override void InvokeFriendList()
		{
		}
		public void _InvokeFriendList()
		{
			Logger.Log("SNSQQ : InvokeFriendList()");
			for (int i = 0; i < friendList.Count; i++)
			{
				Dictionary<string, object> friend = new Dictionary<string, object>();
				
				UserInfo fi = friendList[i];
				friend.Add("id",fi.openId);
				friend.Add("name", fi.nickName);
				friend.Add("picture", fi.pictureSmall);
				var qq = AddFriend(friend, true);
			}

			
			// Reported after every friend has been added, so LoadedInfo listeners see the full
			// map.
			OnResultFriendList(true, string.Empty);
		}

		public override void SendInvitation(string userId)
		{
			Logger.Log("SNSQQ : SendInvitation()");

			if (UnityEngine.Random.Range(0f, 1f) > errorRate)
			{
				OnResultInvitation(userId, true, string.Empty);
				return;
			}
			OnResultInvitation(userId, false, "Test Error");
		}

		/// <summary>
		/// Answers with the requested id as the user's id and name; no other user's data is
		/// looked up.
		/// </summary>
		public override void RequestUserInfo(string userId)
		{
			Logger.Log("SNSQQ : RequestUserInfo() : " + userId);
			Dictionary<string, object> user = new Dictionary<string, object>();
			user.Add(idKey, userId);
			user.Add(nameKey, userId);
			user.Add(pictureUrlKey, string.Empty);
			OnResultUserInfo(userId, user, true, string.Empty);

		}
	}
}

/// <summary>
/// Shape that fastJSON fills from the parts of the user info string; it is declared outside the
/// namespace.
/// </summary>
public class UserInfo{
	public string openId;
	public string nickName;
	public string pictureSmall;
}
