using System;
using UnityEngine;

namespace NorneFen
{
	/// <summary>
	/// Shows or hides objects: itself when toggleSelf, otherwise its children. With a controller
	/// set, the controller is asked to do the toggling instead.
	/// </summary>
	public class Toggler : MonoBehaviour
	{
		public bool	defaultShow = true;
		public bool	toggleSelf;
		public bool	destroyWhenOff;
		public bool	destroyWhenNoChild;
		public bool	debug;

		/// <summary>
		/// What caused the last toggle (an event's argument, a cell...).
		/// </summary>
		[NonSerialized]
		public object	instigator;

		[NonSerialized]
		public IToggleController	controller;

		private bool	mIsOn;
		public bool isOn { get { return mIsOn; } }

		//--------------------------------------------------
		protected virtual void Start()
		{
			OnInitialize();
		}

		protected virtual void OnInitialize()
		{
			Toggle(defaultShow);
		}

		/// <summary>
		/// Once on, a toggler that destroys itself when it has no child goes when its children are
		/// gone.
		/// </summary>
		protected virtual void Update()
		{
			if(destroyWhenNoChild && mIsOn && transform.childCount == 0)
			{
				Destroy(gameObject);
			}
		}

		//--------------------------------------------------
		public void Toggle(bool on)
		{
			Toggle(on, true, true);
		}

		/// <summary>
		/// useController hands the toggle to the controller when one is set; toggleChildren shows or
		/// hides the children when the toggler does not toggle itself.
		/// </summary>
		public void Toggle(bool on, bool useController, bool toggleChildren)
		{
			if(debug) Logger.Log("Toggler.Toggle() (" + name + ") : " + on);

			mIsOn = on;

			if(useController && controller != null)
			{
				controller.Toggle(on, this);
				return;
			}

			if(toggleSelf)
			{
				gameObject.SetActive(on);
			}
			else if(toggleChildren)
			{
				foreach(Transform child in transform)
				{
					child.gameObject.SetActive(on);
				}
			}

			if(!on && destroyWhenOff)
			{
				Destroy(gameObject);
			}
		}
	}
}
