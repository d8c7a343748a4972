/*
 * Plays sounds when particles are born and when they die. Each ParticleSound keeps the random
 * seeds of living particles in two sets, one holding the previous frame's seeds and one collecting
 * the current frame's, and swaps them on each Update. A seed missing from the previous set counts
 * as a birth, and seeds left unmatched in it count as deaths. The component forwards Update to
 * every entry.
 */
using UnityEngine;
using System.Collections.Generic;

namespace NorneFen.FX
{
public class ParticleSystemSound : MonoBehaviour
{
	[System.Serializable]
	public class ParticleSound
	{
		public ParticleSystem particleSystem;
		
		/// <summary>
		/// Ranges sampled once per sound, with x as the lower bound and y as the upper.
		/// </summary>
		public Vector2 volume = new Vector2(1.0f, 1.0f);
		public Vector2 pitch = new Vector2(1.0f, 1.0f);
		public AudioClip[] audioBirth;
		public AudioClip[] audioDeath;
		
		[System.NonSerialized]
		private ParticleSystem.Particle[]	mParticles;
		[System.NonSerialized]
		private HashSet<uint>[]				mRandomSeeds = new HashSet<uint>[2];
		[System.NonSerialized]
		private int 						mSeedIndex = 0;
		private bool						mIsPlaying = false;

		public bool isPlaying
		{
			get
			{
				return mIsPlaying;
			}
		}
        private AudioClip mAudioBirth
        {
            get
            {
                // Random.Range with ints excludes the upper bound, so any clip index can be
                // picked; Update checks Length before reading.
                return audioBirth[Random.Range(0, audioBirth.Length)];
            }
        }

        private AudioClip mAudioDeath
        {
            get
            {
                return audioDeath[Random.Range(0, audioDeath.Length)];
            }
        }

        private float mVolume
        {
            get
            {
                return Random.Range(volume.x, volume.y);
            }
        }

        private float mPitch
        {
            get
            {
                return  Random.Range(pitch.x, pitch.y);
            }
        }

		public void Update()
		{
			if (!particleSystem)
				return;

			if (mRandomSeeds[0] == null)
			{
				mRandomSeeds[0] = new HashSet<uint>();
				mRandomSeeds[1] = new HashSet<uint>();
			}
			
			// After the system stops, one more pass runs so that vanished particles are reported
			// as deaths. Later frames only clear both sets.
			if (!particleSystem.isPlaying)
            {
                if (!mIsPlaying)
                {
                    mRandomSeeds[0].Clear();
                    mRandomSeeds[1].Clear();
                    return;
                }
                else
                {
                    mIsPlaying = false;
                }
            }
			
			int numAlive = particleSystem.particleCount;
			
			// Retrieve all living particles.
			if (mParticles == null || mParticles.Length < numAlive)
				mParticles = new ParticleSystem.Particle[numAlive];
			particleSystem.GetParticles(mParticles);

			// Example: previous set {a,b}, this frame {b,c}. b is matched and removed, c plays a
			// birth sound, and a remains in the previous set and plays one death sound.
			int tempIndex = (mSeedIndex + 1)%2;
			for (int i = 0; i < numAlive; ++i)
			{
				ParticleSystem.Particle particle = mParticles[i];
				
				if (!mRandomSeeds[mSeedIndex].Contains(particle.randomSeed))
				{
					if (audioBirth.Length > 0)
					{
						ManagerBase<SoundManager>.instance.PlaySound(mAudioBirth, SoundType.FX, mVolume, mPitch);
					}
				}
				else
				{
					mRandomSeeds[mSeedIndex].Remove(particle.randomSeed);
				}
				mRandomSeeds[tempIndex].Add(particle.randomSeed);
			}
			
			// All remaining sounds in current frame seeds has no replacement, so they are dead.
			if (audioDeath.Length > 0)
			{
				// One death sound per unmatched seed.
				for (int i = 0; i < mRandomSeeds[mSeedIndex].Count; ++i)
				{
					ManagerBase<SoundManager>.instance.PlaySound(mAudioDeath, SoundType.FX, mVolume, mPitch);
				}
			}
			
			// Clear the seed cache of set which is not used in current frame.
			mRandomSeeds[mSeedIndex].Clear();

			// Swap the seed set.
			mSeedIndex = tempIndex;

            mIsPlaying = true;
        }
	}

	public ParticleSound[] sounds = new ParticleSound[0];

	void Update()
	{
		for (int i = 0; i < sounds.Length; ++i)
		{
			sounds[i].Update();
		}
	}
}
}
