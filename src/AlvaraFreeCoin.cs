/*
 * Shows the free-coin button only while the offer wall manager's hidestatus flag is true.
 */
using UnityEngine;

public class AlvaraFreeCoin : MonoBehaviour {

	public GameObject freeButton;

	// Use this for initialization
	void Start () {
		
		bool show = AlvaraOffterWallManager.instance.hidestatus;
		Logger.Log("hidestatus : " + show);
		freeButton.SetActive(show);
	}
}
