// Stand-in for NGUI's UIInput: an editable text field; keeps its value, shows it on its label and runs onChange
// when it changes.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public UILabel label;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] string mValue = "";

	public string value
	{
		get { return mValue; }
		set
		{
			if (mValue == (value ?? "")) return;
			mValue = value ?? "";
			if (label != null) label.text = mValue;
			EventDelegate.Execute(onChange);
		}
	}
}
