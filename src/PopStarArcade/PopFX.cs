/*
 * Chooses a particle system by star type and a sound clip by weather, writes both into the base
 * fields, and then plays through GameFX.
 */
using UnityEngine;

namespace PopStarArcade {
	[System.Serializable]
	public class PopFX : GameFX {
		public int popNumber;
		public float deltaPitch;
		public float deltaVolume;
		public ParticleSystem[] particleSystems = new ParticleSystem[0];
		public AudioClip[] audioWeather = new AudioClip[3];

		public void Play(MonoBehaviour coroutineProcessor, int starType, WeatherEffect weather, float volume, float pitch) {
			// starType is 1-based: 3 selects particleSystems[2]; out-of-range values return with
			// nothing played.
			if(starType < 1 || (starType - 1) >= particleSystems.Length) {
				return;
			}
			// A weather index past audioWeather keeps the clip from the previous play.
			if((int)weather < audioWeather.Length) {
				audioClip = audioWeather[(int)weather];
			}
			this.particleSystem = particleSystems[starType - 1];
			base.Play(coroutineProcessor, volume, pitch);
		}
	}
}
