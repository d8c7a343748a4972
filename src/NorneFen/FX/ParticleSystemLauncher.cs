/*
 * After each launch, scales the start size of every child particle system by particleScaler's
 * average x/y scale, and binds child UIParticleSystems to panel.
 */
using UnityEngine;

using NorneFen.Util;

namespace NorneFen.FX
{
    public class ParticleSystemLauncher : Launcher
    {
        public Transform particleScaler;
        public UIPanel panel;

        protected override void OnLuanched(GameObject launched)
        {
            if (particleScaler)
            {
                foreach (ParticleSystem system in launched.GetComponentsInChildren<ParticleSystem>())
                {
                    // For example, localScale (2,1) gives a factor of 1.5; z is ignored.
                    system.startSize *= (particleScaler.localScale.x + particleScaler.localScale.y) / 2.0f;
                }
            }

            if (panel)
            {
                foreach (UIParticleSystem uiSystem in launched.GetComponentsInChildren<UIParticleSystem>())
                {
                    uiSystem.SetFXPanel(panel);
                }
            }
        }
    }
}
