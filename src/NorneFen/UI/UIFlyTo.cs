/*
 * Flies a UI sprite from a source object to a target object over a set duration, optionally
 * mapping both ends through camera viewports, with sounds at the start and end and an optional
 * punch on the target. ProcessPlay takes a clone of a template from the object cache, copies the
 * template's endpoints and cameras into it, plays it, and waits until it stops before returning
 * it. ProcessFly moves the object with iTween, restarts any colour and scale tweens for the same
 * duration, then resets the position, plays the end sounds, invokes onFinished and deactivates
 * itself.
 */
using NorneFen.FX;
using System;
using System.Collections;
using UnityEngine;

namespace NorneFen.UI
{
	public class UIFlyTo : MonoBehaviour
	{
		public UISprite sprite;

		public bool useCameraProjection;		
		public Camera sourceCamera;
		public iTween.EaseType moveEaseType = iTween.EaseType.easeInOutExpo;

		public string sourceTag;
		public Transform source;
		public Camera targetCamera;
		public string targetTag;
		public Transform target;

		public Camera flyCamera;

		public float duration;

		public AudioClip[] audioStart = new AudioClip[0];
		public AudioClip[] audioEnd = new AudioClip[0];

		public bool punchTarget = false;
		public Vector3 punchTargetAmount = new Vector3(0.5f, 0.5f, 0.5f);
		public float punchTargetTime = 0.2f;

		protected Transform mTransform;

		public EventDelegates1<UIFlyTo> onFinished = new EventDelegates1<UIFlyTo>();

		#region utility
		private bool mIsPlaying = false;
		public bool isPlaying {
			get {
				return mIsPlaying;
			}
		}

		public static IEnumerator ProcessPlay(UIFlyTo template, string spriteName)
		{
			return ProcessPlay(template, spriteName, null);
		}

		public static IEnumerator ProcessPlay(UIFlyTo template, string spriteName, Action<UIFlyTo> onFinished)
		{
			var clone = ObjectCacheManager.instance.Instantiate(template);
			// Setup runs on the template so that its unset cameras default to the main camera
			// before they are copied to the clone.
			template.Setup();
			// Replacing the list drops any callbacks the clone already carries, so only the given
			// onFinished runs.
			clone.onFinished = new EventDelegates1<UIFlyTo>();
			clone.onFinished.Add(onFinished);
			clone.source = template.source;
			clone.target = template.target;
			clone.sourceCamera = template.sourceCamera;
			clone.targetCamera = template.targetCamera;
			clone.flyCamera = template.flyCamera;
			clone.gameObject.SetActive(true);
			if (clone.sprite && !string.IsNullOrEmpty(spriteName))
				clone.sprite.spriteName = spriteName;
			clone.Play();

			// Polls once per frame; ProcessFly clears isPlaying just before it deactivates the
			// clone.
			while(clone.isPlaying)
			{
				yield return null;
			}

			ObjectCacheManager.instance.Return(clone.gameObject);
		}
		#endregion

		#region unity interface
		protected virtual void Awake ()
		{
			Setup();
		}

		protected virtual void OnDisable ()
		{
			if (!Application.isPlaying) return;
			iTween.Stop(gameObject);
		}

		protected void Setup()
		{
			mTransform = transform;

			if (!sourceCamera)
				sourceCamera = Camera.main;

			if (!flyCamera)
				flyCamera = Camera.main;

			if (!targetCamera)
				targetCamera = Camera.main;
		}
		#endregion

		public void Play()
		{
			StartCoroutine(ProcessFly());
		}

		private void SetStartPosition()
		{
			if (!source)
			{
				if (string.IsNullOrEmpty(sourceTag))
				{
					return;
				}

				var go = GameObject.FindGameObjectWithTag(sourceTag);
				if (!go)
				{
					Logger.LogWarning("UIFlyTo.SetStartPosition() warning : no tagged object '"+sourceTag+"' !!!");
					return;
				}

				source = go.transform;
			}

			if (!useCameraProjection)
			{
				mTransform.position = source.position;
				return;
			}

			// Maps the viewport point through the source camera's rect and then to world space
			// with the fly camera. For example, a rect at x 0.5 with width 0.5 turns a viewport x
			// of 0.5 into 0.5 + 0.25 = 0.75.
			Rect rect = sourceCamera.rect;
			Vector3 vp = sourceCamera.WorldToViewportPoint(source.position);
			vp.x = rect.xMin + vp.x * rect.width;
			vp.y = rect.yMin + vp.y * rect.height;
			mTransform.position = flyCamera.ViewportToWorldPoint(vp);
		}

		private Vector3 GetTargetPosition()
		{
			// With no target and no usable tag, the current position is returned, so the move
			// tween stays in place.
			if (!target)
			{
				if (string.IsNullOrEmpty(targetTag))
				{
					return mTransform.position;
				}
				
				var go = GameObject.FindGameObjectWithTag(targetTag);
				if (!go)
				{
					Logger.LogWarning("UIFlyTo.SetStartPosition() warning : no tagged object '"+targetTag+"' !!!");
					return mTransform.position;
				}

				// A successful tag lookup is stored in target, so later plays skip the search.
				target = go.transform;
			}

			if (!useCameraProjection)
			{
				return target.position;
			}

			Rect rect = targetCamera.rect;
			Vector3 vp = targetCamera.WorldToViewportPoint(target.position);
			vp.x = rect.xMin + vp.x * rect.width;
			vp.y = rect.yMin + vp.y * rect.height;
			return flyCamera.ViewportToWorldPoint(vp);
		}

		private IEnumerator ProcessFly()
		{
			mIsPlaying = true;
			sprite.alpha = 1.0f;
			mTransform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

			SetStartPosition();

			iTween.MoveTo(gameObject, iTween.Hash ("position", GetTargetPosition(), "time", duration, "easetype", moveEaseType.ToString()));
			
			var colorTween = GetComponent<TweenColor>();
			if (colorTween)
			{
				colorTween.duration = duration;
				colorTween.ResetToBeginning();
				colorTween.enabled = true;
			}

			var scaleTween = GetComponent<TweenScale>();
			if (scaleTween)
			{
				scaleTween.duration = duration;
				scaleTween.ResetToBeginning();
				scaleTween.enabled = true;
			}

			foreach(var clip in audioStart)
			{
				ManagerBase<SoundManager>.instance.PlaySound(clip, SoundType.FX);
			}

			// After the duration, the move is stopped and one frame passes before the local
			// position is reset to zero for the next play.
			yield return new WaitForSeconds(duration);
			iTween.Stop(gameObject);
			yield return null;

			mTransform.localPosition = Vector3.zero;

			foreach(var clip in audioEnd)
			{
				ManagerBase<SoundManager>.instance.PlaySound(clip, SoundType.FX);
			}

			// Punches only a target transform that was assigned or found by tag, not the projected
			// end point.
			if (punchTarget && target)
			{
				iTween.PunchScale(target.gameObject, punchTargetAmount, punchTargetTime);
			}

			mIsPlaying = false;
			// onFinished runs before deactivation, and isPlaying is already false by then.
			onFinished.Invoke(this);
			gameObject.SetActive(false);
		}
	}
}
