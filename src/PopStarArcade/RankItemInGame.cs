/*
 * Ranking row used during play. The player's own row is enlarged by selfScale. Every other row
 * shows an up or down arrow compared with the player's position. Whenever another row is moved to
 * a new cell, a cached explosion effect slides to that cell, plays its particles and is returned
 * to the cache. The extra class at the end logs the startup time and loads the "Title" scene
 * asynchronously.
 */
using UnityEngine;
using System.Collections;
using NorneFen.FX;
using NorneFen;

namespace PopStarArcade
{
	public class RankItemInGame : RankItemBase
	{
		public GameObject objectExplosion;
		public GameObject objectUp;
		public GameObject objectDown;
		public AudioClip audioChangeRank;
		public AudioClip audioExplosion;
		public float selfScale = 1.2f;

		protected override void InitItem()
		{
			base.InitItem();

			if(friend.selfUser)
			{
				// Applied once in InitItem, so the scale follows the friend's selfUser flag at
				// setup time.
				transform.localScale = Vector3.one * selfScale;				
			}
			else
			{
				transform.localScale = Vector3.one;
			}
		}

		public override void RefreshRank()
		{
			base.RefreshRank();

			if(friend.selfUser)
			{
				if(objectUp && objectUp.activeSelf)
					objectUp.SetActive(false);
				if(objectDown && objectDown.activeSelf)
					objectDown.SetActive(false);
				return;
			}

			// True when the player's index is greater than this row's, i.e. this friend ranks
			// above the player. Example: selfIndex 4 and index 2 shows the up arrow.
			bool mode = ( (mGrid as RankInGame).selfIndex > index );
			if(objectUp && (objectUp.activeSelf != mode))
				objectUp.SetActive(mode);
			if(objectDown && (objectDown.activeSelf == mode))
				objectDown.SetActive(!mode);
		}

		public override void OnReplaced(int row, int col)
		{
			base.OnReplaced(row, col);
			// Only rows of other users play the effect when they move.
			if(!friend.selfUser)
				StartCoroutine(ProcessExplode());
		}

		IEnumerator ProcessExplode()
		{
			var clone = ManagerBase<ObjectCacheManager>.instance.Instantiate(objectExplosion);
			// The clone is a sibling of this row, so its local x uses the same space as the grid
			// cell positions.
			clone.transform.parent = transform.parent;

			float currentX = clone.transform.localPosition.x;
			float targetX = mGrid.GetOriginPosition(row, column).x;

			var tweeners = clone.GetComponents<UITweener>();
			var explosionFX = clone.GetComponentInChildren<ParticleSystem>();

			// The slide lasts as long as the longest enabled tweener, but at least 1 second;
			// tweeners of 0.5 and 1.5 seconds give 1.5.
			float duration = 1f;
			foreach(var tweener in tweeners)
			{
				tweener.enabled = true;
				duration = Mathf.Max(duration, tweener.duration);
			}

			if(audioChangeRank)
				ManagerBase<SoundManager>.instance.PlaySound(audioChangeRank, SoundType.FX);

			float elapsed = 0f;
			while(elapsed < duration)
			{
				yield return null;
				elapsed += Time.deltaTime;
				// Mathf.Lerp clamps its factor, so the last frame, where elapsed may pass
				// duration, lands exactly on targetX.
				var x = Mathf.Lerp(currentX, targetX, elapsed / duration);
				var position = clone.transform.localPosition;
				position.x = x;
				clone.transform.localPosition = position;
			}

			if(explosionFX)
			{
				if(audioExplosion)
					ManagerBase<SoundManager>.instance.PlaySound(audioExplosion, SoundType.FX);
				explosionFX.Play(true);

				// The clone is returned to the cache only after all its particles have finished.
				while(explosionFX.IsAlive(true))
					yield return null;
			}

			ManagerBase<ObjectCacheManager>.instance.Return(clone);
		}
	}
}

public class EnterToNewScenes : MonoBehaviour
{
	void Awake()
	{
		// Logs the time since startup before the scene load begins.
		Debug.Log("Time.time is :" + Time.realtimeSinceStartup);
	}

	IEnumerator Start()
	{
		Debug.Log("Start Time.time is :" + Time.realtimeSinceStartup);
		AsyncOperation async = Application.LoadLevelAsync("Title");
		yield return async;
	}
}
