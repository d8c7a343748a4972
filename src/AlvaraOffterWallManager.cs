/*
 * Registers itself as the shared instance on Start and loads file data. It turns a status string
 * into the hidestatus flag and a list of offer wall names. Each recognized name initializes the
 * matching offer wall manager and marks it active.
 */
using UnityEngine;

public class AlvaraOffterWallManager : MonoBehaviour {

	public static AlvaraOffterWallManager instance;

	[HideInInspector]
	public bool hidestatus =false;
	[HideInInspector]
	public string[] offterwalls;


	// Use this for initialization
	void Start () {
		instance = this;
		FileData.loadFile();
	}

	void getOffterWallStatus(string statustr){
		Logger.Log("----------------" + statustr);
		// Splits on the '-' character: "1-duomeng,youmi" sets hidestatus true and initializes two
		// walls, "1" only sets the flag, and any other first part clears it.
		string[] strs = statustr.Split("-"[0]);
		if (strs != null&& strs.Length > 0) {
			if(strs[0] == "1"){
				hidestatus = true;
				string s = strs.Length > 1 ? strs[1] : null;
				if(s !=null){
					offterwalls = s.Split(","[0]);
					judgeOffterWall(offterwalls);
				}
			}else{
				hidestatus = false;
			}
		}
	}

	void judgeOffterWall(string[] offterwalls){
		Logger.Log("----------------offterWall init" );
		// Names that match none of the five branches are skipped.
		foreach (string item in offterwalls) {
			if(item.Equals("duomeng")){
				DMOfferWallManagerUnity.instance.offerwallInit();
				DMOfferWallManagerUnity.isActive = true;
			}else if(item.Equals("dianru")){
				DianRuManagerUnity.instance.offerwallInit();
				DianRuManagerUnity.isActive = true;
			}else if(item.Equals("limei")){
				LimeiManagerUnity.instance.offerwallInit();
				LimeiManagerUnity.isActive = true;
			}else if(item.Equals("youmi")){
				YouMiManagerUnity.instance.offerwallInit();
				YouMiManagerUnity.isActive = true;
			}else if(item.Equals("wanpu")){
				WapsManagerUnity.instance.offerwallInit();
				WapsManagerUnity.isActive = true;
			}
		}
	}
}
