/*
 * Sends a chosen message to a receiver object, after a delay, when a selected input event reaches
 * this object. Each input callback first checks that the component is enabled, then compares the
 * event and its boolean state with the single trigger value. A match starts a coroutine that waits
 * delay seconds and then calls SendMessage with the handler name and the argument object.
 */
using System.Collections;
using AnimationOrTween;
using UnityEngine;

namespace NorneFen.UI
{
	/// <summary>
	/// Fire event when OnClick, OnHover, OnPress, OnSelect...
	/// </summary>
	public class UIEventTweener : MonoBehaviour 
	{
		public Trigger trigger;

		public GameObject eventReceiver;

		public string eventHandler;

		public GameObject eventArgument;
		
		public float delay = 0.0f;

		void ThrowEvent()
		{
			StartCoroutine(_ThrowEvent());
		}

		IEnumerator _ThrowEvent()
		{
			// Each matching event starts its own coroutine, so events that arrive during the delay
			// each send their own message.
			yield return new WaitForSeconds(delay);
			eventReceiver.SendMessage(eventHandler, eventArgument);
		}

		void OnHover (bool isOver)
		{
			if (!enabled)
				return;

			// A plain trigger such as OnHover fires for both states, while the True and False
			// variants fire only when the flag matches.
			if (trigger == Trigger.OnHover ||
			    (trigger == Trigger.OnHoverTrue && isOver) ||
			    (trigger == Trigger.OnHoverFalse && !isOver))
			{
				ThrowEvent();
			}
		}

		void OnPress (bool isPressed)
		{
			if (!enabled)
				return;

			if (trigger == Trigger.OnPress ||
			    (trigger == Trigger.OnPressTrue && isPressed) ||
			    (trigger == Trigger.OnPressFalse && !isPressed))
			{
				ThrowEvent();
			}
		}

		void OnClick ()
		{
			if (!enabled)
				return;

			if (trigger == Trigger.OnClick)
			{
				ThrowEvent();
			}
		}

		void OnDoubleClick ()
		{
			if (!enabled)
				return;

			if (trigger == Trigger.OnDoubleClick)
			{
				ThrowEvent();
			}
		}

		void OnSelect (bool isSelected)
		{
			if (!enabled)
				return;

			if (trigger == Trigger.OnSelect ||
			    (trigger == Trigger.OnSelectTrue && isSelected) ||
			    (trigger == Trigger.OnSelectFalse && !isSelected))
			{
				ThrowEvent();
			}
		}

		void OnActivate (bool isActive)
		{
			if (!enabled)
				return;

			if (trigger == Trigger.OnActivate ||
			    (trigger == Trigger.OnActivateTrue && isActive) ||
			    (trigger == Trigger.OnActivateFalse && !isActive))
			{
				ThrowEvent();
			}
		}
	}
}
