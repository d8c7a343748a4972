/*
 * Plays audioClip through SoundManager when UI event messages match the chosen trigger. Hover,
 * press and click each arrive as a separate method. mIsOver is shared by the hover and press paths
 * and only filters repeats for the OnMouseOver and OnPress triggers. OnMouseOut and OnRelease play
 * on every matching message.
 */
using UnityEngine;
using System;
using NorneFen;
using NorneFen.FX;

namespace NorneFen.UI
{
    public class UIPlaySound : MonoBehaviour
    {
        public enum Trigger
        {
            OnClick,
            OnMouseOver,
            OnMouseOut,
            OnPress,
            OnRelease,
        }

        public AudioClip audioClip;
        public SoundType soundType = SoundType.UI;
        public Trigger trigger = Trigger.OnClick;
        [Range(0f, 1f)]
        public float volume = 1f;
        [Range(0f, 2f)]
        public float pitch = 1f;
        
        bool mIsOver = false;

        void OnHover(bool isOver)
        {
            if (trigger == Trigger.OnMouseOver)
            {
                // Repeated hover(true) messages are ignored until a hover(false) arrives. The
                // state still updates while the component is disabled.
                if (mIsOver == isOver) return;
                mIsOver = isOver;
            }

            if (enabled)
            {
                if (isOver && trigger == Trigger.OnMouseOver ||
                     !isOver && trigger == Trigger.OnMouseOut)
                {
                    SoundManager.instance.PlaySound(audioClip, soundType, volume, pitch);
                }
            }
        }

        void OnPress(bool isPressed)
        {
            if (trigger == Trigger.OnPress)
            {
                // Reuses mIsOver to hold the pressed state, so a repeated press(true) plays only
                // once.
                if (mIsOver == isPressed) return;
                mIsOver = isPressed;
            }

            if (enabled)
            {
                if (isPressed && trigger == Trigger.OnPress ||
                    !isPressed && trigger == Trigger.OnRelease)
                {
                    SoundManager.instance.PlaySound(audioClip, soundType, volume, pitch);
                }
            }
        }

        void OnClick()
        {
            if (enabled && trigger == Trigger.OnClick)
                SoundManager.instance.PlaySound(audioClip, soundType, volume, pitch);
        }
    }
}
