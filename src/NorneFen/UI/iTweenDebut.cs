using System.Collections;
using UnityEngine;

namespace NorneFen.UI
{
	/// <summary>
	/// Shows its object by scaling it up from hiddenScale when enabled (after showTime, over
	/// showDuration); Hide scales it back down over hideDuration and then disables this component,
	/// so enabling it again shows the object again.
	/// </summary>
	public class iTweenDebut : MonoBehaviour
	{
		public float	showTime;
		public float	showDuration = 0.3f;
		public float	hideDuration = 0.3f;
		public Vector3	hiddenScale = Vector3.zero;

		private Vector3	mScale;
		private bool	mShowing;
		private bool	mHiding;

		public bool showing { get { return mShowing; } }
		public bool hiding { get { return mHiding; } }

		void Awake()
		{
			mScale = transform.localScale;
		}

		void OnEnable()
		{
			Show();
		}

		public void Show()
		{
			StopAllCoroutines();
			iTween.Stop(gameObject, "scale");
			mHiding = false;
			mShowing = true;
			transform.localScale = hiddenScale;
			StartCoroutine(ProcessShow());
		}

		IEnumerator ProcessShow()
		{
			yield return new WaitForSeconds(showTime);
			iTween.ScaleTo(gameObject, iTween.Hash("scale", mScale, "time", showDuration));
			yield return new WaitForSeconds(showDuration);
			transform.localScale = mScale;
			mShowing = false;
		}

		public void Hide()
		{
			StopAllCoroutines();
			iTween.Stop(gameObject, "scale");
			mShowing = false;
			mHiding = true;
			if(gameObject.activeInHierarchy) StartCoroutine(ProcessHide());
			else OnHidden();
		}

		IEnumerator ProcessHide()
		{
			iTween.ScaleTo(gameObject, iTween.Hash("scale", hiddenScale, "time", hideDuration));
			yield return new WaitForSeconds(hideDuration);
			OnHidden();
		}

		void OnHidden()
		{
			mHiding = false;
			transform.localScale = hiddenScale;
			enabled = false;
		}
	}
}
