/*
 * Singleton sound player that adds one AudioSource component to its own object per playback and
 * groups sources by SoundType. Each type has an on/off switch stored in PlayerPrefs. A muted type
 * plays at volume 0 while its requested volume is kept, so unmuting restores it. mPlayingClips
 * lets a clip with a minimum interval reuse its current source. Update destroys finished sources
 * and prunes that map, and level loads cross-fade to the matching BGM.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using NorneFen;
using NorneFen.Util;

namespace NorneFen.FX
{
	public class SoundManager : ManagerBase<SoundManager>
	{
		[Description("Regex can not be used")]
		public string desc;
		/// <summary>
		/// Matched by exact equality with the loaded level's name.
		/// </summary>
		public LevelBGM[] levelBGMs = new LevelBGM[]{};
		public SoundConfig[] soundConfigs = new SoundConfig[]{};

		/// <summary>
		/// Per type, maps each source to its requested volume, which neither muting nor ScaleVolume
		/// changes.
		/// </summary>
		protected Dictionary<AudioSource, float>[] mPlayingSounds = new Dictionary<AudioSource, float>[(int)SoundType.Max];
		protected bool[] mSoundOn = new bool[(int)SoundType.Max];
		/// <summary>
		/// Maps a clip to its recent source; PlaySound for a clip still listed here returns that
		/// source instead of playing again.
		/// </summary>
		protected Dictionary<AudioClip, AudioSource> mPlayingClips = new Dictionary<AudioClip, AudioSource>();
		protected Dictionary<AudioClip, float> mMinIntervals = new Dictionary<AudioClip, float>();
		
		protected override void Awake()
		{
			base.Awake();

			for (int i = 0; i < (int)SoundType.Max; ++i)
			{
				mPlayingSounds[i] = new Dictionary<AudioSource, float>();
				
				string prefKey = ManagerBase<AppManager>.instance.appName + "/FXManager/Sound/" + ((SoundType)i).ToString();
				// A missing key counts as on, so each type defaults to enabled. The key is appName
				// + "/FXManager/Sound/" + the type name.
				if (PlayerPrefs.HasKey(prefKey) == false || PlayerPrefs.GetInt(prefKey) == 1)
				{
					mSoundOn[i] = true;
				}
				else
				{
					mSoundOn[i] = false;
				}
			}

			foreach (SoundConfig soundConfig in soundConfigs)
				SetMinInterval(soundConfig.audioClip, soundConfig.interval);
		}

		protected virtual void Start()
		{
			// Also run from Start so that the first scene gets its music.
			OnLevelWasLoaded();
		}

		protected virtual void Update()
		{
			ShrinkSounds();

			if (mPlayingClips.Count > 0)
			{
				Dictionary<AudioClip,AudioSource> playingClips = new Dictionary<AudioClip, AudioSource>();
				foreach (var playingClip in mPlayingClips)
				{
					if (playingClip.Key == null || playingClip.Value == null)
						continue;
					float minInterval;
					// Keeps only clips with a minimum interval whose source has not yet played
					// past it. With interval 0.3, a source at 0.1 s is kept and repeat requests
					// reuse it; at 0.35 s it is dropped and the next request starts a new source.
					// Clips without an interval drop on the next Update.
					if (mMinIntervals.TryGetValue(playingClip.Key, out minInterval) == false || minInterval <= playingClip.Value.time)
						continue;
					playingClips.Add(playingClip.Key, playingClip.Value);
				}
				mPlayingClips = playingClips;
			}
		}

		private void ShrinkSounds()
		{
			for (int i = 0; i < (int)SoundType.Max; ++i)
			{
				foreach (var item in mPlayingSounds[i])
				{
					if (item.Key == null)
						continue;
					// Destroys a finished, non-looping source. The break limits removal to one per
					// type per frame, since changing the dictionary invalidates the running
					// foreach.
					if (item.Key.isPlaying == false && item.Key.loop == false)
					{
						if (i == (int)SoundType.FX)
						{
							Logger.Log(string.Empty);
						}
						Destroy(item.Key);
						mPlayingSounds[i].Remove(item.Key);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Clear specified type of sounds
		/// </summary>
		/// <param name="soundType"></param>
		public void ClearSound(SoundType soundType)
		{
			foreach (var pair in mPlayingSounds[(int)soundType])
			{
				pair.Key.Stop();
			}
			mPlayingSounds[(int)soundType].Clear();
		}

		public bool IsSoundOn(SoundType soundType)
		{
			return mSoundOn[(int)soundType];
		}

		public void ToggleSound(SoundType soundType, bool on)
		{
			if (mSoundOn[(int)soundType] == on)
				return;
			
			mSoundOn[(int)soundType] = on;
			
			string prefKey = ManagerBase<AppManager>.instance.appName + "/FXManager/Sound/" + soundType.ToString();
			PlayerPrefs.SetInt(prefKey, on ? 1 : 0);
			
			foreach (var item in mPlayingSounds[(int)soundType])
			{
				// Restores the stored volume, which discards any factor applied by ScaleVolume.
				item.Key.volume = on ? item.Value : 0.0f;
			}
		}

		public void SetMinInterval(AudioClip audioClip, float interval)
		{
			// A null clip or a zero interval leaves any existing entry unchanged.
			if (audioClip == null || interval == 0.0f)
				return;

			if (mMinIntervals.ContainsKey(audioClip) == true)
				mMinIntervals[audioClip] = interval;
			else
				mMinIntervals.Add(audioClip, interval);
		}

		public AudioSource PlaySound(AudioClip audioClip)
		{
			return PlaySound(audioClip, SoundType.FX);
		}
		
		public AudioSource PlaySound(AudioClip audioClip, SoundType soundType)
		{
			return PlaySound(audioClip, soundType, 1.0f);
		}
		
		public AudioSource PlaySound(AudioClip audioClip, SoundType soundType, float volume)
		{
			return PlaySound(audioClip, soundType, volume, 1.0f);
		}
		
		public AudioSource PlaySound(AudioClip audioClip, SoundType soundType, float volume, float pitch)
		{
			return PlaySound(audioClip, soundType, volume, pitch, false);
		}
		
		public AudioSource PlaySound(AudioClip audioClip, SoundType soundType, float volume, float pitch, bool loop)
		{
			return PlaySound(audioClip, soundType, volume, pitch, loop, 0.0f);
		}
		
		public AudioSource PlaySound(AudioClip audioClip, SoundType soundType, float volume, float pitch, bool loop, float delayed)
		{
			if (audioClip == null)
				return null;

			// A muted type plays at volume 0, but the requested volume is recorded below so that
			// ToggleSound can restore it.
			AudioSource source = PlaySound(audioClip, mSoundOn[(int)soundType] ? volume : 0.0f, pitch, loop, delayed);
			if (source == null)
			{
				return null;
			}
			source.loop = loop;
			
			if (mPlayingSounds[(int)soundType].ContainsKey(source) == false)
				mPlayingSounds[(int)soundType].Add(source, volume);
			return source;
		}

		protected AudioSource PlaySound(AudioClip audioClip, float volume, float pitch, bool loop, float delayed)
		{
			if (audioClip == null)
				return null;

			AudioSource source = null;
			// A reused source keeps its original volume, pitch and playback position; nothing
			// restarts.
			if (mPlayingClips.TryGetValue(audioClip, out source) == true)
			{
				return source;
			}

			source = gameObject.AddComponent<AudioSource>();
			source.clip = audioClip;
			source.volume = volume;
			source.pitch = pitch;
			source.loop = loop;
			if (delayed != 0.0f)
				source.PlayDelayed(delayed);
			else
				source.Play();
			
			mPlayingClips.Add(audioClip, source);
			return source;
		}

		public void ScaleVolume(SoundType soundType, float scale, float duration)
		{
			if (mSoundOn[(int)soundType] == false)
				return;

			StartCoroutine(ProcessScaleVolume(soundType, scale, duration));
		}
		
		private IEnumerator ProcessScaleVolume(SoundType soundType, float scale, float duration)
		{
			float elapsed = 0.0f;
			while (elapsed < duration)
			{
				yield return null;
				elapsed = Mathf.Min(duration, elapsed + Time.deltaTime);

				// The factor runs from 1 to scale and multiplies the stored volumes; for example,
				// scale 0.5 over 2 s gives 0.75 after 1 s. elapsed is capped so the last step
				// applies exactly scale, and a zero duration does nothing.
				float volumeScale = Mathf.Lerp(1.0f, scale, elapsed / duration);

				foreach (var pair in mPlayingSounds[(int)soundType])
				{
					if (pair.Key != null)
						pair.Key.volume = pair.Value * volumeScale;
				}
			}
		}

		public void ChangeSound(AudioClip audioClip, SoundType soundType, float duration, float volume, float pitch)
		{
			StartCoroutine(ProcessChangeSound(audioClip, soundType, duration, volume, pitch));
		}

		public void StopSound(AudioSource audioSource, float fadeDuration)
		{
			StartCoroutine(ProcessStopSound(audioSource, fadeDuration));
		}

		private IEnumerator ProcessStopSound(AudioSource audioSource, float fadeDuration)
		{
			// Fades from the volume at the time of the call. A destroyed source ends the fade, and
			// a zero duration stops playback at once.
			float volume = audioSource.volume;
			float elapsed = 0.0f;
			while (elapsed < fadeDuration)
			{
				yield return null;
				elapsed += Time.deltaTime;

				if (audioSource == null)
					yield break;

				audioSource.volume = Mathf.Lerp(volume, 0.0f, elapsed / fadeDuration);
			}

			audioSource.Stop();
		}

		protected virtual IEnumerator ProcessChangeSound(AudioClip audioClip, SoundType soundType, float fadeDelay, float volume, float pitch)
		{
			// The new music starts silent and looping; if the clip is still in mPlayingClips, its
			// existing source is returned instead.
			AudioSource source = audioClip == null ? null : PlaySound(audioClip, 0.0f, pitch, true, 0.0f);
			// When the type is muted, its sources are stopped and forgotten. The new source is
			// tracked with its target volume but left silent, ready for ToggleSound.
			if (mSoundOn[(int)soundType] == false)
			{
				ClearSound(soundType);
				if (source != null)
					mPlayingSounds[(int)soundType].Add(source, volume);
				yield break;
			}

			if (source != null)
			{
				if (mPlayingSounds[(int)soundType].ContainsKey(source) == true)
					mPlayingSounds[(int)soundType][source] = volume;
				else
					mPlayingSounds[(int)soundType].Add(source, volume);
			}

			if (fadeDelay != 0.0f)
			{
				float timeElapsed = 0.0f;
				// Cross-fade: the new source rises from 0 to its target while other playing
				// sources of the type fall from their stored volumes to 0. A zero fadeDelay
				// switches immediately.
				while (timeElapsed < fadeDelay)
				{
					foreach (KeyValuePair<AudioSource, float> pair in mPlayingSounds[(int)soundType])
					{
						if (pair.Key == source)
						{
							pair.Key.volume = Mathf.Lerp(0.0f, pair.Value, timeElapsed / fadeDelay);
						}
						else if (pair.Key.isPlaying == true)
						{
							pair.Key.volume = Mathf.Lerp(pair.Value, 0.0f, timeElapsed / fadeDelay);
						}
					}

					yield return null;
					timeElapsed += Time.deltaTime;
				}
			}

			// Stopped sources remain tracked; ShrinkSounds later destroys the non-looping ones.
			foreach (KeyValuePair<AudioSource, float> pair in mPlayingSounds[(int)soundType])
			{
				if (pair.Key != source)
					pair.Key.Stop();
			}

			if (source != null)
			{
				source.volume = volume;
			}
		}

		protected virtual void OnLevelWasLoaded()
		{
			foreach (LevelBGM levelBGM in levelBGMs)
			{
				// Only the first matching entry is used, with a one-second cross-fade.
				if (Application.loadedLevelName == levelBGM.levelName)
				{
					Logger.Log("FXManager.OnLevelWasLoaded() : Level '" + Application.loadedLevelName + "' is matched to '" + levelBGM.levelName + "'");
					ChangeSound(levelBGM.audioClip, SoundType.BGM, 1.0f, levelBGM.volume, levelBGM.pitch);
					break;
				}
			}
		}
	}
}
