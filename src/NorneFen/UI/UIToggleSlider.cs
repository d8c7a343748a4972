using UnityEngine;

namespace NorneFen.UI
{
	/// <summary>
	/// A two-way switch: a click flips isOn and tells onChangeValue; the slider, if set, shows it
	/// (0 off, 1 on). Setting isOn from code tells no one.
	/// </summary>
	public class UIToggleSlider : MonoBehaviour
	{
		public UISlider slider;

		public EventDelegates1<bool> onChangeValue = new EventDelegates1<bool>();

		private bool mIsOn;

		public bool isOn
		{
			get { return mIsOn; }
			set
			{
				mIsOn = value;
				if(slider) slider.value = mIsOn ? 1f : 0f;
			}
		}

		void OnClick()
		{
			isOn = !isOn;
			onChangeValue.Invoke(isOn);
		}
	}
}
