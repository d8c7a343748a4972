/*
 * Debug menu with one button per offer-wall component on this GameObject. A press enables that
 * component and disables the other three.
 */
using UnityEngine;

public class DemoScript : MonoBehaviour {

	private DianRuManagerUnity dianru = null;
	private DMOfferWallManagerUnity dmofferWall = null;
	private LimeiManagerUnity limei = null;
	private YouMiManagerUnity youmi = null;
	
	// Use this for initialization
	void Start () {
		// Looked up once here; enabledHide needs all four present, since it sets enabled on each
		// one.
		dianru = GetComponent<DianRuManagerUnity>();
		dmofferWall = GetComponent<DMOfferWallManagerUnity>();
		limei = GetComponent<LimeiManagerUnity>();
		youmi = GetComponent<YouMiManagerUnity>();
		
	}
	
	void OnGUI()
	{
		GUILayout.BeginVertical(new GUILayoutOption[0]);
		
		if (GUILayout.Button("dianru", new GUILayoutOption[] { }))
		{
			enabledHide(dianru);
		}
		
		GUILayout.Space(10);
		if (GUILayout.Button("dmofferWall", new GUILayoutOption[] { }))
		{
			enabledHide(dmofferWall);
		}
		GUILayout.Space(10);
		if (GUILayout.Button("limei", new GUILayoutOption[] { }))
		{
			enabledHide(limei);
		}
		GUILayout.Space(10);
		if (GUILayout.Button("youmi", new GUILayoutOption[] { }))
		{
			enabledHide(youmi);
		}
		GUILayout.Space(10);
		
		
		GUILayout.EndVertical();
	}
	
	private void enabledHide(MonoBehaviour mono)
	{
		// Disabling all four before enabling the chosen one leaves exactly one active, even if the
		// chosen one was already on.
		dianru.enabled = false;
		dmofferWall.enabled = false;
		limei.enabled = false;
		youmi.enabled = false;
		
		mono.enabled = true;
	}
}
