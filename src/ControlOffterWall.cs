/*
 * Opens one offer wall on click: offterwalls[index] is compared against fixed keys to pick which
 * wall manager to show, and an event then records the click.
 */
using UnityEngine;

public class ControlOffterWall : MonoBehaviour {

    public int index;
    void OnClick(){
        string[] offterwalls = AlvaraOffterWallManager.instance.offterwalls ;
        Logger.Log("offterwalls : " + offterwalls);
        if (offterwalls == null)
        {
            return;
        }
        // A key with no match shows nothing but still reaches the event below.
        if (offterwalls[index] == "duomeng")
        {
            DMOfferWallManagerUnity.instance.DisplayDMOfferWall();
        }
        else if (offterwalls[index] == "dianru")
        {
            DianRuManagerUnity.instance.DisplayDianRuAdWall();
        }
        else if (offterwalls[index] == "limei")
        {
            LimeiManagerUnity.instance.RequestImmobView();
        }
        else if (offterwalls[index] == "youmi")
        {
            YouMiManagerUnity.instance.OpenWall();
        }
        else if (offterwalls[index] == "wanpu")
        {
            WapsManagerPlugin.offerShowAction();
        }
        // The position is sent 1-based as a string, so index 0 becomes "1".
        AlvaraHelper.TD_Event_OfferWallCount(index + 1 + "", offterwalls[index]);
    }
}
