using UnityEngine;

namespace NorneFen.UI
{

[RequireComponent (typeof(UILabel))]
public class UILocalizedLabel : MonoBehaviour
{
    //--------------------------------------
    // Variable

    public UILabel label;

    [HideInInspector][SerializeField]
	private string mKey;

	//--------------------------------------
	// Property

	public string key { get { return mKey; } set { mKey = value; Refresh(); } }

	//--------------------------------------
	// Function

	private void Awake () {
		label = GetComponent<UILabel>();
	}

	// Refreshing here allows the label to be activated/deactivated before changing the localization's key.
	private void Start () {
		// Done in Start rather than Awake so the manager has had time to set up and the key can be
		// set before the first lookup.
		Refresh();
	}

	// Updates the text
	public void Refresh () {
		if (!label) { return; }

		// A missing key makes the label show the key itself.
		label.text = LocalizationManager.instance.Get(key);
		label.MarkAsChanged();
	}
}

}
