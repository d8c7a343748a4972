// Stand-in for Unity's UnityEngine.AudioClip and AudioSource: no sound; a source "plays" (isPlaying) for its clip's length.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		float mLength;

		public float length { get { return mLength; } }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			AudioClip c = new AudioClip();
			c.name = name;
			c.mLength = frequency > 0 ? (float)lengthSamples / frequency : 0f;
			return c;
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool playOnAwake = true;
		float mStart = -1f;
		bool mPlaying;

		public bool isPlaying
		{
			get
			{
				if (!mPlaying || Time.time < mStart) return false;
				if (loop) return true;
				float len = clip != null ? clip.length / Mathf.Max(Mathf.Abs(pitch), 0.01f) : 0f;
				return Time.time < mStart + len;
			}
		}

		/// <summary>
		/// Time since the start in this stub, not scaled by pitch and not wrapped on loop, unlike
		/// Unity's playback position within the clip.
		/// </summary>
		public float time { get { return isPlaying ? Time.time - mStart : 0f; } }

		public void Play() { PlayDelayed(0f); }

		public void PlayDelayed(float delay)
		{
			if (clip == null) return;
			mPlaying = true;
			mStart = Time.time + delay;
		}

		public void Stop() { mPlaying = false; }

		internal override void Activated() { if (playOnAwake && enabled) Play(); }
	}
}
