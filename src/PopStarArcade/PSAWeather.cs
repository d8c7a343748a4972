using UnityEngine;
using NorneFen;

namespace PopStarArcade {
	/// <summary>
	/// The weather mark on a weather cell, pooled per weather type: it bursts when its cell pops and
	/// answers a touch.
	/// </summary>
	public class PSAWeather : MonoBehaviour {
		public GameFX popFX = new GameFX();
		public GameFX touchFX = new GameFX();
		public float returnDelay = 1.0f;

		public void Play() {
			popFX.Play(this);
			// The cell lets go of this object after the pop, so it goes back to the cache by itself
			// once the burst is over.
			ObjectCacheManager.instance.Return(gameObject, returnDelay);
		}

		public void OnTouch() {
			touchFX.Play(this);
		}
	}
}
