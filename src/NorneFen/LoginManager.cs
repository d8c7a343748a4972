/*
 * Runs the login sequence as a LoginStatus state machine on top of ManagerLogic. Login points
 * SNSManager and NetworkManager at the chosen types, subscribes to their status events and enters
 * the logic, which starts at InitializingSNS, or at Done when snsType is empty. OnChangeSNS and
 * OnChangeClient translate those external statuses into LoginStatus values. GetNextStatus only
 * advances past InitializedSNS and LoggedInSNS when passToLogin and passToConnect are set. Update
 * fails any in-progress step that runs longer than loginTimeout. The chosen types and a logged-in
 * flag are stored as JSON in PlayerPrefs, and Start can replay them through LoadLoginInfo.
 */
using UnityEngine;
using System.Collections.Generic;
using NorneFen;
using MiniJSON;
using NorneFen.Network;
using NorneFen.UI;
using NorneFen.SNS;

namespace NorneFen
{
	public class LoginManager : ManagerLogic<LoginManager, LoginStatus>
	{
		public EventDelegates0 onLoggedIn = new EventDelegates0();
		public EventDelegates0 onLoggedOut = new EventDelegates0();
		[SNS]
		public string snsType = "Dummy";
		[Client]
		public string clientType = "Dummy";
		public float loginTimeout = 10f;
		public string loginErrorKey;
		public string loginTimeoutKey;
		public bool passToLogin;
		public bool passToConnect;
		public bool useLastLoginInfo = true;
		public bool waitingOnLogin = true;
		public bool goForwardAfterLogin = true;

		[DataObservable]
		public bool isStandAlone
		{
			get
			{
				return SNSManager.instance.isDummy;
			}
		}

		[DataObservable]
		public bool isLoggedIn
		{
			get
			{
				// Requires both an entered logic and the Done status; isOnline additionally
				// requires that the SNS is not the dummy one.
				return isActive && status == LoginStatus.Done;
			}
		}

		[DataObservable]
		public bool isOnline
		{
			get
			{
				return !isStandAlone && isActive && status == LoginStatus.Done;
			}
		}

		/// <summary>
		/// PlayerPrefs key of the JSON written by SaveLoginInfo and read by LoadLoginInfo.
		/// </summary>
		public const string KEY_LoginInfo = "LoginInfo";

		protected override void Awake()
		{
			base.Awake();
		}

		protected override void Start()
		{
			base.Start();

			// Skipped in edit mode, so nothing is loaded or logged in outside play.
			if ( !Application.isPlaying )
			{
				return;
			}

			// Load last login info.
			if ( useLastLoginInfo )
			{
				LoadLoginInfo();
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			if ( !Application.isPlaying )
			{
				return;
			}

			ClearLogin();
		}

		protected override void Update()
		{
			base.Update();

			// Handle Login timeout.
			if ( status != LoginStatus.None &&
				 status != LoginStatus.Done &&
				 status != LoginStatus.ClearedLogin &&
				 status != LoginStatus.Failed )
			{
				// The timer is reset by Play and by entering InitializingSNS or LogginInSNS, so
				// the limit applies per step, not to the whole login. For example, with
				// loginTimeout 10, a step still pending after 10 s enters Failed with
				// loginTimeoutKey as the error.
				mElapsedTime += Time.deltaTime;
				if ( mElapsedTime >= loginTimeout )
				{
					mError = loginTimeoutKey;
					EnterStatus( LoginStatus.Failed );
				}
			}
		}

		public void LoadLoginInfo()
		{
			// Load last login info.
			var tmp = PlayerPrefs.GetString( KEY_LoginInfo );
			if ( string.IsNullOrEmpty( tmp ) )
			{
				return;
			}
			var data = Json.Deserialize( tmp ) as Dictionary<string, object>;
			if ( data == null )
			{
				return;
			}
			var isLoggedIn = false;
			// Only a record saved with isLoggedIn true triggers an automatic login; a missing,
			// unparsable or false record leaves the manager untouched.
			if ( !MiniJSON.Util.ParseBool( data, "isLoggedIn", ref isLoggedIn ) ||
				 !isLoggedIn )
			{
				return;
			}
			// strValue is shared by both lookups; each field is only overwritten when its key
			// parses.
			var strValue = string.Empty;
			if ( MiniJSON.Util.ParseString( data, "snsType", ref strValue ) )
			{
				snsType = strValue;
			}
			if ( MiniJSON.Util.ParseString( data, "clientType", ref strValue ) )
			{
				clientType = strValue;
			}
			// Done.
			Logout( false );
			// Logout(false) first tears down any running login. Both pass flags are then set, so
			// the replay runs from SNS login through to server connection without stopping.
			passToLogin = true;
			passToConnect = true;
			Login();
		}

		protected void SaveLoginInfo()
		{
			// Save last login info.
			var data = new Dictionary<string, object>();
			data.Add( "snsType", snsType );
			data.Add( "clientType", clientType );
			data.Add( "isLoggedIn", status == LoginStatus.Done );

			PlayerPrefs.SetString( KEY_LoginInfo, Json.Serialize( data ) );
		}

		public void Play()
		{
			mElapsedTime = 0;
			if ( status != LoginStatus.ConnectingServer )
			{
				EnterStatus( LoginStatus.ConnectingServer );
			}
		}

		/// <summary>
		/// Set snsType as Dummy.
		/// </summary>
		public void StandAlone()
		{
			// Only the SNS type changes; clientType keeps its current value.
			snsType = "Dummy";
			if ( isLoggedIn )
			{
				Logout( false );
			}
			passToLogin = true;
			passToConnect = true;
			Login();
		}

		public void Login()
		{
			// The listeners added here are removed in ClearLogin.
			SNSManager.instance.snsType = snsType;
			NetworkManager.instance.clientType = clientType;
			// Listen SNS and Server status.
			SNSManager.instance.onChangeStatus.Add( OnChangeSNS );
			NetworkManager.instance.onChangeStatus.Add( OnChangeClient );
			// Re-entering None restarts the sequence, since GetNextStatus maps None to
			// InitializingSNS.
			if ( isActive )
			{
				// If it's already entered, restart logic.
				EnterStatus( LoginStatus.None );
			}
			else
			{
				EnterLogic();
			}
		}

		public void Logout( bool flag )
		{
			Logger.Log( "XXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXX:LogOut:" + SNSManager.instance.snsType );
			// ClearLogin moves an active manager to ClearedLogin first, so any save made after
			// this point writes isLoggedIn as false. When flag is true, AlvaraHelper.LogOut() is
			// also called.
			ClearLogin();
			LeaveLogic();
			if ( flag )
			{
				Logger.Log( "XXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXX:LogOut" );
				AlvaraHelper.LogOut();
			}
		}

		/// <summary>
		/// Clear SNS and Server network connections.
		/// </summary>
		public void ClearLogin()
		{
			if ( UIManager.instance )
			{
				UIManager.instance.EndWaiting( "LoginProcess" );
			}
			// Unlisten.
			if ( SNSManager.instance && SNSManager.instance.api )
			{
				SNSManager.instance.Logout();
				SNSManager.instance.onChangeStatus.Remove( OnChangeSNS );
			}
			// Unlisten.
			if ( NetworkManager.instance && NetworkManager.instance.api )
			{
				NetworkManager.instance.LogOut();
				NetworkManager.instance.onChangeStatus.Remove( OnChangeClient );
			}
			// Add ClearedLogin to make sure Login manager knows ClearLogin is done.
			if ( isActive && status != LoginStatus.ClearedLogin )
			{
				EnterStatus( LoginStatus.ClearedLogin );
			}
			if ( ItemManager.instance )
			{
				ItemManager.instance.ClearLogin();
			}
		}

		void OnChangeSNS( SNS.Status prevStatus, SNS.Status nextStatus )
		{
			switch ( nextStatus )
			{
				case SNS.Status.Initialized:
					EnterStatus( LoginStatus.InitializedSNS );
					break;
				case SNS.Status.LoadingInfo:
					EnterStatus( LoginStatus.DownloadingSNS );
					break;
				case SNS.Status.LoadedInfo:
					EnterStatus( LoginStatus.LoggedInSNS );
					break;
				case SNS.Status.LoginFailed:
					EnterStatus( LoginStatus.SNSFailed );
					break;
			}
		}

		void OnChangeClient( ClientStatus prevStatus, ClientStatus nextStatus )
		{
			switch ( nextStatus )
			{
				case ClientStatus.LoginFailed:
					EnterStatus( LoginStatus.ConnectingServerFailed );
					break;
				case ClientStatus.LoadingInfo:
					EnterStatus( LoginStatus.DownloadingServer );
					break;
				case ClientStatus.LoggedIn:
					EnterStatus( LoginStatus.Done );
					break;
				case ClientStatus.LoadInfoFailed:
					EnterStatus( LoginStatus.DownloadingServerFailed );
					break;
			}
		}

		/// <summary>
		/// Returning the same status means staying put; the two pass flags gate the automatic steps
		/// into SNS login and server connection.
		/// </summary>
		public override LoginStatus GetNextStatus( LoginStatus status )
		{
			if ( status == LoginStatus.None )
			{
				return LoginStatus.InitializingSNS;
			}
			if ( status == LoginStatus.InitializedSNS && passToLogin )
			{
				return LoginStatus.LogginInSNS;
			}
			if ( status == LoginStatus.LoggedInSNS && passToConnect )
			{
				return LoginStatus.ConnectingServer;
			}
			return status;
		}

		public override void OnEnterLogic()
		{
			base.OnEnterLogic();
			// An empty snsType skips every step and goes straight to Done.
			if ( string.IsNullOrEmpty( snsType ) )
			{
				// There is nothing to do.
				EnterStatus( LoginStatus.Done );
			}
			else
			{
				EnterStatus( LoginStatus.InitializingSNS );
			}
		}

		public override void OnLeaveLogic()
		{
			base.OnLeaveLogic();
			// Also saved on leaving, so the stored isLoggedIn follows the status at that moment.
			SaveLoginInfo();
			onLoggedOut.Invoke();
			UpdateData( "isLoggedIn", isLoggedIn );
			UpdateData( "isOnline", isOnline );
		}

		protected virtual void OnEnterInitializingSNS()
		{
			mElapsedTime = 0;
			SNSManager.instance.Initialize();
		}

		protected virtual void OnEnterLogginInSNS()
		{
			if ( waitingOnLogin )
			{
				// Paired with the EndWaiting calls under the same "LoginProcess" key in
				// OnEnterDone, OnEnterFailed and ClearLogin.
				UIManager.instance.StartWaiting( "LoginProcess" );
			}
			mElapsedTime = 0;
			SNSManager.instance.Login();
		}

		protected virtual void OnEnterDownloadingSNS()
		{
		}

		protected virtual void OnEnterConnectingServer()
		{
			var ids = SNSManager.instance.GetFriendIds( true );
			NetworkManager.instance.LogIn();
		}

		protected virtual void OnEnterSNSFailed()
		{
			// Each failure handler copies its source's error string into mError and funnels into
			// Failed, where the error is shown.
			mError = SNSManager.instance.error;
			EnterStatus( LoginStatus.Failed );
		}

		protected virtual void OnEnterConnectingServerFailed()
		{
			mError = NetworkManager.instance.errorString;
			EnterStatus( LoginStatus.Failed );
		}

		protected virtual void OnEnterDownloadingServerFailed()
		{
			mError = NetworkManager.instance.errorString;
			EnterStatus( LoginStatus.Failed );
		}

		protected virtual void OnEnterDone()
		{
			if ( waitingOnLogin )
			{
				UIManager.instance.EndWaiting( "LoginProcess" );
			}
			// Closes an error dialog left open by an earlier failure.
			if ( mErrorDialog )
			{
				mErrorDialog.CloseDialog();
				mErrorDialog = null;
			}
			SaveLoginInfo();
			onLoggedIn.Invoke();
			UpdateData( "isLoggedIn", isLoggedIn );
			UpdateData( "isOnline", isOnline );

			// GoForward runs only after the login events and data updates have been raised.
			if ( goForwardAfterLogin && Navigation.instance )
			{
				Navigation.instance.GoForward();
			}
		}

		protected virtual void OnEnterFailed()
		{
			if ( waitingOnLogin )
			{
				UIManager.instance.EndWaiting( "LoginProcess" );
			}
			// Without loginErrorKey, a failure shows no dialog. Otherwise the localized
			// loginErrorKey text is used as a format string, with the localized mError as its {0}
			// argument, and the dialog is reused across repeated failures.
			if ( !string.IsNullOrEmpty( loginErrorKey ) )
			{
				if ( !mErrorDialog )
				{
					mErrorDialog = UIManager.instance.OpenErrorDialog();
				}
				mErrorDialog.text = string.Format( LocalizationManager.instance.Get( loginErrorKey ), LocalizationManager.instance.Get( mError ) );
			}
		}

		/// <summary>
		/// Error dialog opened by OnEnterFailed and closed by OnEnterDone.
		/// </summary>
		private UIDlgCommon mErrorDialog;
		private string mError;
		/// <summary>
		/// Seconds spent in the current login step; Update checks it against loginTimeout.
		/// </summary>
		private float mElapsedTime;
	}
}
