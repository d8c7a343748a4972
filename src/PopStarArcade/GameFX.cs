/*
 * Plays a configurable bundle of effects from one Play call: a particle system (either the
 * assigned one or a copy made through ObjectCacheManager), sound clips, a position punch, a cell
 * flash and a screen flash. If duration is nonzero, a coroutine on the caller's MonoBehaviour
 * counts frame time and then calls Stop, which halts the particles and fades a tracked looping
 * sound. Subclasses hook in through OnPlay, which runs before the base particles start, and
 * OnStop, which runs before they stop. CellEventFX adds a firework chosen by star type, and
 * GameFX2 adds a second particle system.
 */
using UnityEngine;
using System.Collections;
using NorneFen;
using NorneFen.FX;
using NorneFen.Util;

namespace PopStarArcade {
	
	[System.Serializable]
	public class GameFX {
		public SoundType soundType = SoundType.FX;
		public AudioClip[] audioClips = new AudioClip[0];
		public ParticleSystem particleSystem;
		/// <summary>
		/// Set only when instantiate is true; isPlaying, isAlive and Stop look at this copy before
		/// the assigned template.
		/// </summary>
		[System.NonSerialized] public ParticleSystem psInstance;
		public float volume = 1;
		public float pitch = 1;
		/// <summary>
		/// When true, every Play makes a new copy of particleSystem; when false, the assigned
		/// system itself is played again.
		/// </summary>
		public bool instantiate;
		public bool clearOnStop;
		public Transform parent;
		public bool noAttach;
		public UIPanel fxPanel;
		public int panelOffset;

		public bool audioLoop;
		public AudioClip audioClip;
		[System.NonSerialized] public AudioSource audioSource;

		public GameObject punchTarget;
		public Vector3 punchAmount = Vector3.zero;
		public float punchDuration = 0.1f;

		public float flashLoopTime;
		public float flashDuration;
		public float flashScreen;

		/// <summary>
		/// Nonzero starts the timed auto-stop in Play; zero leaves stopping to the caller.
		/// </summary>
		public float duration;
		private float mElapsedTime;
		protected MonoBehaviour mCoroutineProcessor;

		public bool isPlaying {
			get {
				// Unity's object truthiness treats a destroyed copy as false, so this falls back
				// to the template's state.
				return psInstance ? psInstance.isPlaying : particleSystem ? particleSystem.isPlaying : false;
			}
		}
		public bool isAlive {
			get {
				return psInstance ? psInstance.IsAlive(true) : particleSystem ? particleSystem.IsAlive(true) : false;
			}
		}
		public float elapsedTime { get { return mElapsedTime; } }

		public void Play(MonoBehaviour coroutineProcessor) {
			Play(coroutineProcessor, volume, pitch);
		}
		/// <summary>
		/// OnPlay runs first, so subclass particles start before the base ones.
		/// </summary>
		public virtual void Play(MonoBehaviour coroutineProcessor, float volume, float pitch) {
			mCoroutineProcessor = coroutineProcessor;
			OnPlay();
			if(particleSystem != null) {
				if(instantiate) {
					// With noAttach and a panel, the copy is placed under the panel and only moved
					// to parent's position, so it does not follow parent afterwards.
					if(noAttach && fxPanel != null) {
						psInstance = ObjectCacheManager.instance.Instantiate<ParticleSystem>(particleSystem, fxPanel.transform, true);
						if(parent != null) {
							psInstance.transform.position = parent.position;
						}
					} else {
						psInstance = ObjectCacheManager.instance.Instantiate<ParticleSystem>(particleSystem, parent, !noAttach);
					}
					// Gives the copy the parent's layer so it is drawn on the same layer.
					if(parent != null) {
						NGUITools.SetLayer(psInstance.gameObject, parent.gameObject.layer);
					}
					// Adds AutoDestructShuriken only if the copy does not already carry one.
					AutoDestructShuriken autoDestruct = psInstance.gameObject.GetComponent<AutoDestructShuriken>();
					if(autoDestruct == null) {
						autoDestruct = psInstance.gameObject.AddComponent<AutoDestructShuriken>();
					}
					if(fxPanel != null) {
						Generic.SetUIMaterial(psInstance.gameObject, fxPanel, panelOffset);
					}
					// Activated first, because a particle system on an inactive GameObject does
					// not play.
					if(!psInstance.gameObject.activeSelf) {
						psInstance.gameObject.SetActive(true);
					}
					psInstance.Play(true);
				} else {
					if(fxPanel != null) {
						Generic.SetUIMaterial(particleSystem.gameObject, fxPanel, panelOffset);
					}
					if(!particleSystem.gameObject.activeSelf) {
						particleSystem.gameObject.SetActive(true);
					}
					particleSystem.Play(true);
				}
			}
			if(audioClip != null) {
				// Only the non-ambience branch stores audioSource, so Stop fades only that sound.
				if(soundType == SoundType.Ambience) {
					SoundManager.instance.ChangeSound(audioClip, SoundType.Ambience, 1, volume, pitch);
				} else {
					audioSource = SoundManager.instance.PlaySound(audioClip, soundType, volume, pitch, audioLoop);
				}
			}
			// Each extra clip plays once as FX, without this effect's volume, pitch or soundType.
			foreach(AudioClip clip in audioClips) {
				SoundManager.instance.PlaySound(clip, SoundType.FX);
			}
			if(punchTarget != null) {
				iTween.PunchPosition(punchTarget, iTween.Hash("amount", punchAmount, "time", punchDuration, "space", Space.Self));
			}
			// Both values must be positive, or no cell flash is started.
			if(flashDuration > 0 && flashLoopTime > 0) {
				PSALogic.instance.FlashCells(new Color(1, 1, 1, 0), flashLoopTime, flashDuration);
			}
			if(flashScreen > 0) {
				GameFXManager.instance.FlashScreen(flashScreen);
			}
			// The timer runs on the caller's MonoBehaviour; if that object is deactivated, the
			// coroutine ends and Stop is never called.
			if(duration != 0 && coroutineProcessor != null) {
				coroutineProcessor.StartCoroutine(ProcessPlay());
			}
		}
		/// <summary>
		/// Adds frame time until duration is reached; at 60 fps a duration of 0.5 calls Stop after
		/// about 30 frames.
		/// </summary>
		IEnumerator ProcessPlay() {
			mElapsedTime = 0f;
			while(mElapsedTime < duration) {
				yield return null;
				mElapsedTime += Time.deltaTime;
			}
			Stop();
		}
		/// <summary>
		/// psInstance is not cleared here, so a later Stop still acts on the last copy made.
		/// </summary>
		public void Stop() {
			OnStop();
			if(psInstance != null) {
				psInstance.Stop(true);
				if(clearOnStop) {
					psInstance.Clear(true);
				}
			} else if(particleSystem != null) {
				particleSystem.Stop(true);
				if(clearOnStop) {
					particleSystem.Clear(true);
				}
			}
			// Fades the stored sound over one second, and only if it is still playing.
			if(audioSource != null && audioSource.isPlaying) {
				SoundManager.instance.StopSound(audioSource, 1f);
			}
		}
		protected virtual void OnPlay() {}
		protected virtual void OnStop() {}
	}

	#region GameEvent
	
	/// <summary>
	/// Cell event 처리
	/// </summary>
	[System.Serializable]
	public class CellEventFX : GameFX {
		public ParticleSystem[] fireworks = new ParticleSystem[0];
		public ParticleSystem currentFireworks;
		public int popCount = 0;
		public float pendingDelay = 1;
		
		/// <summary>
		/// starType is 1-based: 2 plays fireworks[1]; 0 or a value past the array plays only the
		/// base effect.
		/// </summary>
		public void Play(MonoBehaviour coroutineProcessor, int starType) {
			Play(coroutineProcessor);
			if(starType > 0 && (starType - 1) < fireworks.Length && fireworks[starType - 1] != null) {
				currentFireworks = fireworks[starType - 1];
				if(!currentFireworks.gameObject.activeSelf) {
					currentFireworks.gameObject.SetActive(true);
				}
				currentFireworks.Play(true);
			}
		}
		protected override void OnStop() {
			base.OnStop();
			// currentFireworks keeps the last chosen firework, so only that one is stopped.
			if(currentFireworks != null) {
				currentFireworks.Stop(true);
			}
		}
	}
	
	/// <summary>
	/// Game FX2.
	/// </summary>
	[System.Serializable]
	public class GameFX2 : GameFX {
		public ParticleSystem particleSystem2;
		[System.NonSerialized] public ParticleSystem psInstance2;
		public bool instantiate2;
		public bool noAttach2;
		public Transform psParent2;
		public UIPanel psPanel2;
		public float pendingDelay = 1;
		
		/// <summary>
		/// Follows the same copy-or-template steps as Play, but with a panel offset of 0 and no
		/// layer change.
		/// </summary>
		protected override void OnPlay() {
			base.OnPlay();
			if(particleSystem2 != null) {
				if(instantiate2) {
					if(noAttach2 && psPanel2 != null) {
						psInstance2 = ObjectCacheManager.instance.Instantiate<ParticleSystem>(particleSystem2, psPanel2.transform, true);
						if(psParent2 != null) {
							psInstance2.transform.position = psParent2.position;
						}
					} else {
						psInstance2 = ObjectCacheManager.instance.Instantiate<ParticleSystem>(particleSystem2, psParent2, !noAttach2);
					}
					AutoDestructShuriken autoDestruct = psInstance2.gameObject.GetComponent<AutoDestructShuriken>();
					if(autoDestruct == null) {
						autoDestruct = psInstance2.gameObject.AddComponent<AutoDestructShuriken>();
					}
					if(psPanel2 != null) {
						Generic.SetUIMaterial(psInstance2.gameObject, psPanel2, 0);
					}
					if(!psInstance2.gameObject.activeSelf) {
						psInstance2.gameObject.SetActive(true);
					}
					psInstance2.Play(true);
				} else {
					if(!particleSystem2.gameObject.activeSelf) {
						particleSystem2.gameObject.SetActive(true);
					}
					particleSystem2.Play(true);
				}
			}
		}
		protected override void OnStop() {
			base.OnStop();
			// The copy is stopped only while it or its children still have live particles.
			if(psInstance2 != null && psInstance2.IsAlive(true)) {
				psInstance2.Stop(true);
				if(clearOnStop) {
					psInstance2.Clear(true);
				}
			}
			if(!instantiate && particleSystem2 != null) {
				particleSystem2.Stop(true);
				if(clearOnStop) {
					particleSystem2.Clear(true);
				}
			}
		}
	}
	
	#endregion // end GameEvent
}
