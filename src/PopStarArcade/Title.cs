/*
 * Runs the title screen: it reveals the title pieces one after another, then keeps replaying their
 * tweens in a timed loop. It starts the single, QQ or WeChat login chosen by the player. After a
 * successful login it moves to the stand-alone or SNS scene. A static reference lets other
 * scripts, such as DestroySubMenuPanel at the end, read which login type was picked.
 */
using UnityEngine;
using System.Collections;
using NorneFen;
using NorneFen.FX;
using NorneFen.UI;

namespace PopStarArcade
{
	public class Title : MonoBehaviour
	{
		/// <summary>
		/// 登录类型，登录之后将自动跳转到下一个游戏场景，
		/// </summary>
		public enum LoginType
		{
			Single,
			QQLogin,
			WeixinLogin,
		}

		/// <summary>
		/// 用于Native App与Unity交互，分享内容类型
		/// </summary>
		public enum ShareType
		{
			NONE,
			QQ_LOGIN,
			WENXI_LOGIN,
			QQ_RELATION_SELF,
			QQ_RELATION_FRIEND,
			WENXI_RELATION_SELF,
			WEIXI_RELATION_FRIEND,
			QQ_SHARE,
			QQ_INVITE,
		}

		#region 提供外部访问Instance
		private static Title title;

		private void Awake()
		{
			// The intro pieces start hidden so ProcessTween can show them one at a time.
			for (int i = 0; i < initTweeners.Length; i++)
			{
				initTweeners[i].SetActive(false);
			}
			// Title.Get returns null until this Awake has run.
			title = this;
		}

		public static Title Get
		{
			get
			{
				return title;
			}
		}
		#endregion

		// 登录方式，登录之后将触发相对应的事件
		[HideInInspector]
		public LoginType login;

		public string sceneStandAlone = "MainMenu";
		public string sceneSNS = "MainGate";

		public LoginStarter loginStarterQQ;
		public LoginStarter loginStarterWeChat;
		public LoginStarter loginStarterSingle;
		public AudioClip audioShow;
		public float audioShowDelay = 0.15f;

		public GameObject[] initTweeners = new GameObject[0];
		public GameObject[] loopTweeners = new GameObject[0];
		public GameObject[] randomTweeners = new GameObject[0];
		public float tweenGap = 0.2f;
		public float tweenDelay = 2f;

		bool mPlay;

		// Use this for initialization
		void Start()
		{
			LoginManager.instance.onLoggedIn.Add(OnLoggedIn);
			LoginManager.instance.onLoggedOut.Add(OnLoggedOut);

			// Login listeners are added before the intro starts and are removed again in
			// OnDestroy.
			StartCoroutine(ProcessTween());
		}

		void OnDestroy()
		{
			// Checked because LoginManager may already be gone when this object is destroyed.
			if(LoginManager.instance)
			{
				LoginManager.instance.onLoggedIn.Remove(OnLoggedIn);
				LoginManager.instance.onLoggedOut.Remove(OnLoggedOut);
			}
		}

		IEnumerator ProcessTween()
		{
			yield return new WaitForSeconds(tweenGap);

			// 전체 등장
			for(int index = 0; index < initTweeners.Length; index ++)
			{
				initTweeners[index].SetActive(true);
				if(audioShow)
					SoundManager.instance.PlaySound(audioShow, SoundType.FX, 1f, 1f, false, audioShowDelay);
				yield return new WaitForSeconds(tweenGap);
			}

			yield return new WaitForSeconds(tweenDelay);

			// 반복루프
			while(true)
			{
				for(int index = 0; index < loopTweeners.Length; index ++)
				{
					// Each slot plays its own tween 80% of the time and the randomTweeners entry
					// at the same index otherwise, so randomTweeners needs at least as many
					// entries as loopTweeners.
					if(Random.Range(0f,1f) < 0.8f)
						PlayTween(loopTweeners[index]);
					else
						PlayTween(randomTweeners[index]);
					yield return new WaitForSeconds(tweenGap);
				}

				// Pads each cycle to about tweenDelay in total; with 5 loop tweeners, a gap of 0.2
				// and a delay of 2, it waits 1 more second.
				yield return new WaitForSeconds(tweenDelay - tweenGap * loopTweeners.Length);
			}
		}

		void PlayTween(GameObject go)
		{
			var tweeners = go.GetComponents<UITweener>();
			foreach(var tweener in tweeners)
			{
				tweener.ResetToBeginning();
				tweener.PlayForward();
			}
		}

		void OnLoggedIn()
		{
			// 타이틀에 머물러 있는 중이 아니면 리턴
			if(!mPlay)
				return;

			Navigation.instance.LoadSceneAsync(LoginManager.instance.isStandAlone ? sceneStandAlone : sceneSNS);
		}

		void OnLoggedOut()
		{
		}

		public void PlaySingle()
		{
			login = LoginType.Single;
			mPlay = true;
			loginStarterSingle.Login();
		}

		public void PlayQQ()
		{
			login = LoginType.QQLogin;
			// The native plugin is called with the chosen login type before the QQ login starts.
			AlvaraHelper.AndroidPlugin("judgeInstallApplicationType", login);
			mPlay = true;
			loginStarterQQ.Login();
		}

		IEnumerator ProcessTest(string str)
		{
			yield return null;
			// Waits one frame, then passes the string to the helper's callback.
			AlvaraHelper.Instance.NotInstallApplicationCallBack(str);
		}

		public void ConfirmPlayWeChat()
		{
			login = LoginType.WeixinLogin;
			AlvaraHelper.AndroidPlugin("judgeInstallApplicationType", login);
			UIDlgCommon dlg = UIManager.instance.OpenDialog<UIDlgCommon>(DialogType.Common);
			dlg.title = "Word/Tip";
			dlg.text = "Dialog/ConfirmWeChat/Content";

			// Continue goes to OnPlayWeChatOK, which starts the actual WeChat login.
			dlg.AddLabelButton("Button/Continue", false, OnPlayWeChatOK);
			dlg.AddLabelButton("Button/Cancel", true, null);
		}

		void OnPlayWeChatOK(UIDialogBase dlg, object arg)
		{
			login = LoginType.WeixinLogin;
			// 메시지창 애니 바로 종료
			dlg.hideDebut = null;
			dlg.hideDebuts = new iTweenDebut[0];
			dlg.CloseDialog();
			PlayWeChat();
		}

		public void PlayWeChat()
		{
			mPlay = true;
			loginStarterWeChat.Login();
		}
	}
}

public class DestroySubMenuPanel : MonoBehaviour
{
	void Start()
	{
		// Needs a Title to have run Awake first; on a single-player login the panel removes
		// itself.
		if(PopStarArcade.Title.Get.login == PopStarArcade.Title.LoginType.Single)
		{
			Object.Destroy(this.gameObject);
		}
	}
}
