/*
 * Screen-side helper for starting a login. It shows each LoginManager status change as localized
 * text in labelStatus and forwards Login, StandAlone and Play to LoginManager. Login copies its
 * own snsType, clientType and goForwardAfterLogin into the manager, clears any earlier login and
 * starts with both pass flags set. Awake splits editorAppFriendIds into a list and picks one entry
 * as the self id, from which mEditorSelfId and mEditorAppFriendIds are derived.
 */
using UnityEngine;
using NorneFen.SNS;
using NorneFen.Network;

namespace NorneFen
{
	public class LoginStarter : MonoBehaviour
	{
		public UILabel labelStatus;
		public bool autoLogin;
		[SNS]
		public string snsType = "Dummy";
		[Client]
		public string clientType = "Dummy";
		public bool editorRandomSelfId = true;
		public string editorSelfId = "Test1";
		public string editorAppFriendIds = "Test1,Test2,Test3,Test4,Test5,Test6,Test7,Test8,Test9,Test10,Test11,Test12,Test13,Test14,Test15,Test16,Test17,Test18,Test19,Test20,Test21,Test22,Test23,Test24,Test25,Test26,Test27,Test28,Test29,Test30";
		[SNS]
		public string editorSnsType = "SNSQQ";
		[Client]
		public string editorClientType = "SNSQQ";
		public bool goForwardAfterLogin = true;

		private string[] mEditorAppFriends;
		private int mEditorSelfIdIndex;

		/// <summary>
		/// Falls back to editorSelfId when the index is past the end of the list, for example when
		/// editorAppFriendIds is empty.
		/// </summary>
		public string mEditorSelfId { get { return mEditorSelfIdIndex >= mEditorAppFriends.Length ? editorSelfId : mEditorAppFriends[mEditorSelfIdIndex]; } }
		/// <summary>
		/// Joins every entry except the self id with commas; with "Test1,Test2,Test3" and index 1
		/// it returns "Test1,Test3".
		/// </summary>
		public string mEditorAppFriendIds
		{
			get
			{
				var ids = string.Empty;
				for ( int i = 0; i < mEditorAppFriends.Length; ++i )
				{
					if ( mEditorSelfIdIndex == i ) continue;
					if ( ids != string.Empty ) ids += ",";
					ids += mEditorAppFriends[i];
				}
				return ids;
			}
		}

		void Awake()
		{
			mEditorAppFriends = editorAppFriendIds.Split( new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries );
			if ( editorRandomSelfId )
			{
				// Unity's int Random.Range excludes its upper bound, so the index is a valid entry
				// whenever the list is non-empty.
				mEditorSelfIdIndex = Random.Range( 0, mEditorAppFriends.Length );
			}
			else
			{
				// If editorSelfId is not in the list, the index keeps its default of 0.
				for ( int i = 0; i < mEditorAppFriends.Length; ++i )
				{
					if ( mEditorAppFriends[i] == editorSelfId )
					{
						mEditorSelfIdIndex = i;
						break;
					}
				}
			}
		}

		void Start()
		{
			// Removed again in OnDestroy.
			LoginManager.instance.onChangeStatus.Add( OnChangeLoginStatus );
		}

		void OnDestroy()
		{
			if ( LoginManager.instance )
			{
				LoginManager.instance.onChangeStatus.Remove( OnChangeLoginStatus );
			}
		}

		void OnChangeLoginStatus( LoginStatus preStatus, LoginStatus nextStatus )
		{
			if ( labelStatus )
			{
				// The status enum name serves as the localization key.
				labelStatus.text = LocalizationManager.instance.Get( nextStatus.ToString() );
			}
		}

		void _Login()
		{
			// Clears the previous login before swapping types, so ClearLogin tears down the old
			// SNS and network connections.
			LoginManager.instance.ClearLogin();
			LoginManager.instance.snsType = snsType;
			LoginManager.instance.clientType = clientType;
			LoginManager.instance.passToLogin = true;
			LoginManager.instance.passToConnect = true;
			LoginManager.instance.Login();
		}

		public void Login()
		{
			LoginManager.instance.goForwardAfterLogin = goForwardAfterLogin;
			_Login();
		}

		public void StandAlone()
		{
			LoginManager.instance.StandAlone();
		}

		public void Play()
		{
			LoginManager.instance.Play();
		}
	}
}
