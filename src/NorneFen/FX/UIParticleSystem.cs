/*
 * Rescales start size, start speed and gravity modifier of the particle systems recorded in
 * originalValues to the current screen height. In play mode it also moves their materials to a
 * render queue offset from an UIPanel's starting queue. SetupValues stores each value divided by
 * baseHeight over screen height, and ApplyValues multiplies it back whenever the cached resolution
 * changes. In edit mode only playOnAwake is switched off.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace NorneFen.FX
{
	[ExecuteInEditMode]
	public class UIParticleSystem : MonoBehaviour
	{
		public bool playOnAwake;
		
		/// <summary>
		/// One recorded particle system, with its size, speed and gravity stored divided by the
		/// scale factor in effect when recorded.
		/// </summary>
		[Serializable]
		public class OriginalValues
		{
			public ParticleSystem particleSystem;
			public float size;
			public float speed;
			public float gravity;
		}
		public List<OriginalValues> originalValues = new List<OriginalValues>();

		public UIPanel fxPanel;
		public int offset;
		
		/// <summary>
		/// Not serialized, so in play mode the cache starts at 0 and the first ApplyValues normally
		/// finds a mismatch and rescales.
		/// </summary>
		[NonSerialized]
		private int mScreenWidth;
		[NonSerialized]
		private int mScreenHeight;
		public int baseHeight = 1280;

		private List<ParticleSystem> mParticleSystems = new List<ParticleSystem>();
		
		private void Awake()
		{
			if (Application.isPlaying == false)
			{
				mParticleSystems.AddRange(GetComponentsInChildren<ParticleSystem>());
				foreach (ParticleSystem particleSystem in mParticleSystems)
				{
					particleSystem.playOnAwake = false;
				}
			}
			else
			{
				ApplyValues();

				if (playOnAwake == true && particleSystem != null)
				{
					particleSystem.Play(true);
				}
			}
		}

		public void SetupValues()
		{
			Util.Generic.GetGameScreenResolution(out mScreenWidth, out mScreenHeight);
			// Example: baseHeight 1280 on a 640-high screen gives 2, so a start size of 4 is
			// stored as 2; on a 1280-high screen ApplyValues later sets 2 * 1 = 2.
			float scaleFactor = (float)baseHeight / mScreenHeight;
			
			originalValues.Clear();
			foreach(ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true))
			{
				OriginalValues newOriginalValue = new OriginalValues();
				newOriginalValue.particleSystem = ps;
				newOriginalValue.size = ps.startSize / scaleFactor;
				newOriginalValue.speed = ps.startSpeed / scaleFactor;
				newOriginalValue.gravity = ps.gravityModifier / scaleFactor;
				originalValues.Add(newOriginalValue);
			}
		}
		
		public void ApplyValues()
		{
			int screenWidth, screenHeight;
			if (Application.isPlaying == true)
			{
				screenWidth = Screen.width;
				screenHeight = Screen.height;
			}
			else
			{
				Util.Generic.GetGameScreenResolution(out screenWidth, out screenHeight);
			}
			
			// With the resolution unchanged only the render queue is synced, and the first
			// non-null system is a probe: if it already has the target queue, or the game is not
			// playing, the loop stops without touching the rest.
			if (screenWidth == mScreenWidth && screenHeight == mScreenHeight)
			{
				bool first = true;
				if (fxPanel != null)
				{
					foreach (OriginalValues originalValue in originalValues)
					{
						if (originalValue.particleSystem == null)
							continue;
						if (first == true)
						{
							first = false;
							if (Application.isPlaying == false || originalValue.particleSystem.renderer.material.renderQueue == fxPanel.startingRenderQueue + offset)
								break;
						}
						originalValue.particleSystem.renderer.material.renderQueue = fxPanel.startingRenderQueue + offset;
					}
				}
				return;
			}
			
			mScreenWidth = screenWidth;
			mScreenHeight = screenHeight;
			// Recomputed from the new height so the stored values are multiplied back to this
			// screen.
			float scaleFactor = (float)baseHeight / mScreenHeight;

			foreach(OriginalValues originalValue in originalValues)
			{
				if (originalValue.particleSystem == null)
					continue;

				originalValue.particleSystem.startSize = originalValue.size * scaleFactor;
				originalValue.particleSystem.startSpeed = originalValue.speed * scaleFactor;
				originalValue.particleSystem.gravityModifier = originalValue.gravity * scaleFactor;

				if (Application.isPlaying == true && fxPanel != null)
					originalValue.particleSystem.renderer.material.renderQueue = fxPanel.startingRenderQueue + offset;
			}
		}

		public void SetFXPanel(UIPanel panel)
		{
			SetFXPanel(panel, 0);
		}

		public void SetFXPanel(UIPanel panel, int offset)
		{
			if (Application.isPlaying == true && panel != null)
			{
				this.fxPanel = panel;
				this.offset = offset;
				foreach (ParticleSystem particleSystem in GetComponentsInChildren<ParticleSystem>(true))
				{
					particleSystem.renderer.material.renderQueue = panel.startingRenderQueue + offset;
				}
			}
		}

		private void Update()
		{
			if (Application.isPlaying == true)
			{
				ApplyValues();
			}
			else if (particleSystem != null)
			{
				particleSystem.playOnAwake = false;
			}
		}
	}
}
