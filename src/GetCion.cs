/*
 * Shows the pending offer-wall coin count and moves it into the player's coin item on click. A
 * coroutine runs at start and then every 30 seconds. When online, it asks each active offer-wall
 * manager for its points, refreshes the label from FileData.coinstring and saves it a second
 * later.
 */
using UnityEngine;
using System.Collections;
using NorneFen;
using PopStarArcade;
using ItemManager = PopStarArcade.ItemManager;
using ItemTemplate = NorneFen.ItemTemplate;

public class GetCion : MonoBehaviour {

    public UILabel offerwallCionNum;
    /// <summary>
    /// Seconds since the last poll; Update resets it after each 30-second trigger.
    /// </summary>
    private float f_time = 0;
    void Start()
    {
        offerwallCionNum.text = FileData.coinstring;
        StartCoroutine(getCoinNum());

    }

    void OnClick()
    {
        ItemTemplate item_temp =   ItemManager.instance.GetRandomItemTemplate(ItemType.Coin);
        int count   =   ItemManager.instance.CountItem(item_temp);
        // Adds the pending count to the coins already held, so 40 pending plus 100 held sets 140.
        // Pending is then cleared to "0" and saved, so a second click adds nothing.
        ItemManager.instance.SetItemCount(item_temp, int.Parse(FileData.coinstring) + count);
        FileData.coinstring = "0";
        FileData.saveFile();
    }
    void Update()
    {
        f_time += Time.deltaTime;
        if (f_time >= 30)
        {
            StartCoroutine(getCoinNum());
            f_time = 0;
        }
    }
    IEnumerator getCoinNum()
    {
        bool isconnection=OffterWallManagerPlugin.isConnectionInternet();
        Logger.Log("isconnection : " + isconnection);
        if (isconnection)
        {
            Logger.Log("Get Coin.......");
            if (DianRuManagerUnity.isActive)
            {
                Logger.Log("DianRuManagerUnity.......");
                DianRuManagerUnity.instance.DQueryPoint();
            }
            if (DMOfferWallManagerUnity.isActive)
            {
                Logger.Log("DMOfferWallManagerUnity.......");
                DMOfferWallManagerUnity.instance.CheckPoint();
            }
            if (LimeiManagerUnity.isActive)
            {
                Logger.Log("LimeiManagerUnity.......");
                LimeiManagerUnity.instance.ImmobScoreQuery();
            }
            if (YouMiManagerUnity.isActive)
            {
                Logger.Log("YouMiManagerUnity.......");
                YouMiManagerUnity.instance.QueryPoint();
            }
            if (WapsManagerUnity.isActive)
            {
                Logger.Log("WapsManagerUnity.......");
                WapsManagerPlugin.getPointsAction();

            }
            // The label takes coinstring before the one-second wait, while the log and the save
            // use its value after the wait.
            offerwallCionNum.text = FileData.coinstring;
            yield return new WaitForSeconds(1);
            Logger.Log("FileData.coinstring  :  " + FileData.coinstring);
            FileData.saveFile();
        }
    }
}
