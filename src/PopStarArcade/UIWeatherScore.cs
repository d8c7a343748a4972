/*
 * Flies a "+score" label from a world position to the target, then fades it out. It hands the
 * object back to the cache, plays a sound and adds the score to the weather total.
 * playingInstances counts the flights in progress across all instances.
 */
using UnityEngine;
using System.Collections;
using NorneFen;
using NorneFen.FX;

namespace PopStarArcade
{
	public class UIWeatherScore : MonoBehaviour
	{
		public static int playingInstances;

		public UILabel labelScore;
		public Transform target;

		public float scoreVolume = 0.7f;

		public AudioClip audioScore;

		public iTween.EaseType easeType = iTween.EaseType.linear;

		public float moveDuration = 1f;
		public float fadeDuration = 0.2f;
		
		private Transform mTransform;
		
		private void Awake()
		{
			if (!labelScore)
			{
				labelScore = GetComponent<UILabel>();
			}
			
			mTransform = transform;
		}
		
		public void Play(Vector3 position, int score)
		{
			gameObject.SetActive(true);
			StartCoroutine(ProcessPlay(position, score));
		}
		
		private IEnumerator ProcessPlay(Vector3 position, int score)
		{
			// Incremented here and decremented only after the score is added.
			++playingInstances;

			gameObject.SetActive(true);

			mTransform.position = position;
			mTransform.localScale = new Vector3(1,1,1);;
			
			labelScore.text = "+"+score.ToString();
			labelScore.color = Color.white;

			// The label grows from half size to full while it moves, over the same moveDuration.
			iTween.ScaleFrom(gameObject, iTween.Hash("scale", new Vector3(0.5f, 0.5f, 0.5f), "time", moveDuration, "islocal", true));
			iTween.MoveTo(gameObject, iTween.Hash("position", target.position, "time", moveDuration, "islocal", false, "easetype", easeType.ToString()));
			
			// The fade starts early so it ends with the move: with 1 and 0.2, the fade begins at
			// 0.8 seconds.
			yield return new WaitForSeconds(moveDuration-fadeDuration);
			
			TweenColor colorTween = TweenColor.Begin(gameObject, fadeDuration, new Color(1,1,1,0));
			
			yield return new WaitForSeconds(fadeDuration);
			
			Destroy(colorTween);
			
			ObjectCacheManager.instance.Return(gameObject);
			
			if (audioScore)
			{
				SoundManager.instance.PlaySound(audioScore, SoundType.FX, scoreVolume);
			}

			// The total rises only when a flight completes, not when it starts.
			GameFXManager.instance.weatherScore += score;

			--playingInstances;
		}
	}
}
