using System.Collections;
using UnityEngine;
using NorneFen.Util;

namespace NorneFen.UI
{
	/// <summary>
	/// Plays its tweens on copies of its object: Play(count) makes count copies beside it, one
	/// every interval seconds; each copy plays its tweens from the start and is destroyed when
	/// they end.
	/// </summary>
	public class UICloneTween : MonoBehaviour
	{
		public float interval = 0.1f;

		public void Play(int count)
		{
			StartCoroutine(ProcessPlay(count));
		}

		IEnumerator ProcessPlay(int count)
		{
			for(int i = 0; i < count; i++)
			{
				UICloneTween clone = Generic.Instantiate(this);
				clone.gameObject.SetActive(true);

				float duration = 0f;
				foreach(UITweener tweener in clone.GetComponentsInChildren<UITweener>(true))
				{
					tweener.ResetToBeginning();
					tweener.PlayForward();
					duration = Mathf.Max(duration, tweener.delay + tweener.duration);
				}
				Destroy(clone.gameObject, duration);
				OnCloned(clone);

				yield return new WaitForSeconds(interval);
			}
		}

		/// <summary>
		/// Called for each copy as it starts.
		/// </summary>
		protected virtual void OnCloned(UICloneTween clone)
		{
		}
	}
}
