/*
 * Hands the configured clip and its settings to the shared SoundManager. It plays on each enable
 * when playOnEnabled is set, and once at Start otherwise. When the component is disabled, it asks
 * the manager to stop the source it still holds.
 */
using System;
using UnityEngine;

namespace NorneFen.FX
{
	/// <summary>
	/// Sound player
	/// </summary>
	public class SoundPlayer : MonoBehaviour
	{
		public AudioClip audioClip;
		public SoundType soundType = SoundType.FX;
		[Range(0.0f, 1.0f)]
		public float volume = 1.0f;
		[Range(0.0f, 2.0f)]
		public float pitch = 1.0f;
		public float delay;
		public bool loop;

		public bool playOnEnabled = true;
		public bool destroyOnEnd = true;

		private AudioSource mAudioSource;
		
		protected virtual void Start()
		{
			if (playOnEnabled == false)
			{
				PlaySound();
			}
		}

		protected virtual AudioSource PlaySound()
		{
			mAudioSource = FX.SoundManager.instance.PlaySound(audioClip, soundType, volume, pitch, loop, delay);
			if (destroyOnEnd == true)
			{
				AudioSource source = mAudioSource;
				// Clearing the field before Destroy keeps the OnDisable that Destroy triggers from
				// stopping the sound just started.
				mAudioSource = null;
				GameObject.Destroy(gameObject);
				return source;
			}

			return mAudioSource;
		}

		protected virtual void OnEnable()
		{
			if (playOnEnabled == true)
			{
				PlaySound();
			}
		}
		
		protected virtual void OnDisable()
		{
			if (mAudioSource != null)
			{
				FX.SoundManager.instance.StopSound(mAudioSource, 1.0f);
			}
		}
	}
}
