/*
 * Bridges the game and a native Android plugin class: static methods send purchases, logins,
 * sharing, invites and statistics to that class by method name, and public instance methods taking
 * one string parse results handed back into Unity and route them to login, SNS, billing, sound and
 * dialog managers. A purchase starts in buyProduct, which locks the purchase dialog's input, and
 * ends in PurchaseCallBack, which records the sale and unlocks it. The price and diamond tables
 * are built in Start, so the static lookups need a Start to have run first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using NorneFen;
using NorneFen.UI;
using NorneFen.FX;
using NorneFen.SNS;
using NorneFen.Billing;
using PopStarArcade;
using UIManager = PopStarArcade.UIManager;

/// <summary>
/// Start stores this component in the static Instance and builds both tables, so a second instance
/// replaces the first and rebuilds them.
/// </summary>
public class AlvaraHelper : MonoBehaviour
{

    private const string SDK_JAVA_CLASS = "com.tencent.tmgp.popstart2.QQ.U3dPlugin";
    public static AlvaraHelper Instance;
    /// <summary>
    /// Product ID to price in yuan; virtualCurrencyAmount uses the same keys for diamonds granted.
    /// </summary>
    private static Dictionary<string, double> currencyAmount;
    private static Dictionary<string, double> virtualCurrencyAmount;

    public static string currentProduct;

    private static string mChannel = "unknow";
	private static string mOrderId;
    private static string hasGetCMCCSound = "hasGetCMCCSound";

    private void Start()
    {
        Instance = this;

        currencyAmount = new Dictionary<string, double>();
        virtualCurrencyAmount = new Dictionary<string, double>();

        currencyAmount.Add("com.popstar2.psaitem.coin.1", 2);         // 2   元计费点
        currencyAmount.Add("com.popstar2.psaitem.coin.2", 4);         // 4   元计费点
        currencyAmount.Add("com.popstar2.psaitem.coin.3", 6);         // 6   元计费点
        currencyAmount.Add("com.popstar2.psaitem.coin.4", 10);        // 10  元计费点
        currencyAmount.Add("com.popstar2.psaitem.coin.5", 20);        // 20  元计费点
        currencyAmount.Add("com.popstar2.psaitem.coin.6", 30);        // 30  元计费点

        virtualCurrencyAmount.Add("com.popstar2.psaitem.coin.1", 30); // 30  钻石 
        virtualCurrencyAmount.Add("com.popstar2.psaitem.coin.2", 66); // 66  钻石 
        virtualCurrencyAmount.Add("com.popstar2.psaitem.coin.3", 108);// 108 钻石 
        virtualCurrencyAmount.Add("com.popstar2.psaitem.coin.4", 195);// 195 钻石 
        virtualCurrencyAmount.Add("com.popstar2.psaitem.coin.5", 420);// 420 钻石 
        virtualCurrencyAmount.Add("com.popstar2.psaitem.coin.6", 675);// 675 钻石 
    }

    /// <summary>
    /// Input is locked before the native call; PurchaseCallBack releases it for every result code.
    /// </summary>
    public static void buyProduct(string ProductID)
    {
        LockingOrReleaseOperation(false);
        double cAmount = 0.0;
        // TryGetValue sets cAmount to 0 for an unknown ID, so currentProduct becomes "0元计费点";
        // coin.3 gives "6元计费点".
        currencyAmount.TryGetValue(ProductID, out cAmount);
        double vcAmount = 0.0;
        virtualCurrencyAmount.TryGetValue(ProductID, out vcAmount);
		currentProduct = cAmount + "元计费点";
		AndroidPlugin("HandlePurchase", ProductID);
    }

    private void TestCallBack(string str)
    {
        Logger.Log("XXXX:" + str);
    }
    public static void AndoirdCall(string funcName, params object[] obj)
    {
    }
        /// <summary>
        /// Builds a new AndroidJavaClass for each call and invokes the named static method with the
        /// given arguments; any exception is logged and swallowed, so callers get no error signal.
        /// </summary>
        public static void AndroidPlugin(string funcName, params object[] obj)
    {
        try
        {
            AndroidJavaClass ajc = new AndroidJavaClass(SDK_JAVA_CLASS);
            ajc.CallStatic(funcName, obj);
        }catch(Exception e)
        {
            Logger.Log(e.Message);
        }
    }
    public static void QQLogin()
    {

        AndroidPlugin("QQLogin");
    }
    public static void WeiXiLogin()
    {

        AndroidPlugin("WeiXiLogin");
    }
    
    public static void Invite()
    {
        AndroidPlugin("Invite");
    }
    
    /// <summary>
    /// shareType is passed through to the plugin as an int.
    /// </summary>
    public static void ShareToFriends(string path, int shareType)
    {
        AndroidPlugin("ShareToFriends",path, shareType);
    }

    public static void ShareToFriendsCircle(string path, int shareType)
    {
        AndroidPlugin("ShareToFriendsCircle", path, shareType);
    }

    /// <summary>
    /// Login is cleared before navigating to the root screen, so that screen opens with no user
    /// logged in.
    /// </summary>
    public void ReturnTitleScenesCallBack(string str)
    {
        Debug.Log("XXXXXXXX" + str);
        LoginManager.instance.ClearLogin();
        Navigation.instance.GoRoot();
        Logger.Log("AlvaraHelper.ReturnTitleScenesCallBack() info : " + str);
    }

    public static void SendToFriends(string openID)
    {
        AndroidPlugin("SendToFriends", openID);
    }

    public static void LogOut()
    {
        AndroidPlugin("LogOut");
    }

    /// <summary>
    /// Only NotReachable counts as offline; carrier data and local network both return true.
    /// </summary>
    public static bool IsNetWork()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.Log("not Network");
            return false;
        }
        else
        {
            return true;
        }


    }

    /// <summary>
    /// The raw user-info string is handed on only when both SNSManager.instance and its api exist;
    /// otherwise it is dropped after logging.
    /// </summary>
    public void GetUserInfoCallBack(string userInfo)
    {
        Debug.Log("GetUserInfoCallBack:" + userInfo);
        if (SNSManager.instance != null)
        {
            Debug.Log("SNSManager.instance not null");

            if (SNSManager.instance.api != null)
            {
                Debug.Log("SNSManager.instance not null");
                SNSManager.instance.api.InitUserInfo(userInfo);
            }
        }
        Debug.Log("GetUserInfoCallBack finish");
    }
    public void ShareCallBack(string str)
    {
        Debug.Log("XXXXX:" + str);
      
            UIDlgCommon content = UIManager.instance.OpenDialog<UIDlgCommon>(PopStarArcade.DialogType.Common);
            content.title = string.Empty;
            content.showCloseButton = false;
            // The incoming string becomes the tail of a message key, shown in an untitled dialog
            // with one OK button.
            content.text = "Message/" + str;
            content.AddLabelButton("Button/OK", true, null);
    }

    public void CDKeyCallBack(string coinsInfo)
    {
        Logger.Log("Enter into Unity CDKeyCallBack");
        // Expects "type|count" with integer parts; fewer than two parts throws
        // IndexOutOfRangeException and non-numeric text throws FormatException. Type 1 and type 2
        // both add count exchange coins; other types are ignored.
        string[] durgArray = coinsInfo.Split('|');
        int type = int.Parse(durgArray[0]);
        int cnt = int.Parse(durgArray[1]);

        Logger.Log("Enter into Unity CDKeyCallBack coinsInfo is :" + coinsInfo);
        Logger.Log("Enter into Unity CDKeyCallBack coinsType is :" + type);
        Logger.Log("Enter into Unity CDKeyCallBack coinsCount is :" + cnt);
        if (type == 1)
        {
            UIBtnExchangeCode.cdKey.AddExchangeCoin(cnt);
        }
        else if (type == 2)
        {
            UIBtnExchangeCode.cdKey.AddExchangeCoin(cnt);
        }
    }

    /// <summary>
    /// Any value other than "0" or "1" is treated as the purchased product ID.
    /// </summary>
    public void PurchaseCallBack(string productID)
    {
        Logger.Log("PurchaseCallBack=" + productID);
        if (productID == "0")
        {
            //商品购买取消
        }
        else if (productID == "1")
        {
            //商品购买失败
        }
        else
        {
            double cAmount = 0.0;
            currencyAmount.TryGetValue(productID, out cAmount);
            double vcAmount = 0.0;
            virtualCurrencyAmount.TryGetValue(productID, out vcAmount);

            // For coin.3 this gives cAmount 6, vcAmount 108 and amount "6￥"; an unknown ID still
            // reaches BillingManager, with both amounts 0.
            string amount = cAmount + "￥";

            AndoirdCall("payStatistics", amount, cAmount, vcAmount, PSADataManager.instance.gameData.simType);
            EventCount(amount);
            BillingManager.instance.OnProductPurchased(productID);
        }

        // Runs after every outcome, including cancel and failure, undoing the lock taken in
        // buyProduct.
        LockingOrReleaseOperation(true);
    }

    public void OnErrorInvitation()
    {
        UIDlgCommon content = UIManager.instance.OpenErrorDialog();
        content.title = "Dialog/Error/Invitation/Title";
        content.text = "Dialog/Error/Invitation/Content";
    }

    public void Test()
    {
        PHUploadPurchaseStar.instance.RequestUploadPurchaseStar(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
    }

    public void PurchaseSuccessCallBack(string productInfo)
    {
        Logger.Log("XXXXXX PurchaseSuccess Data From Java: " + productInfo);
        // Expects at least eight '|'-separated fields in the order unpacked below; fewer throws
        // IndexOutOfRangeException, and extra fields are ignored.
        string[] param = productInfo.Split('|');
        string provinceID = param[0];
        string orderID = param[1];
        string orderPrice = param[2];
        string timestamp = param[3];
        string channel = param[4];
        string subChannel = param[5];
        string sign = param[6];
        string productID = param[7];
        Logger.Log("XXXXXX PurchaseSuccess: " + provinceID + " , " + orderID + " , " + orderPrice + " , " + timestamp + " , " + channel + " , " + subChannel + " , " + sign + " , " + productID);
        PHUploadPurchaseStar.instance.RequestUploadPurchaseStar(provinceID, orderID, orderPrice, timestamp, channel, subChannel, sign, productID);
    }

    /// <summary>
    /// Login is cleared whichever app is reported missing; only the two recognised names open an
    /// error dialog.
    /// </summary>
    public void NotInstallApplicationCallBack(string str)
    {
        LoginManager.instance.ClearLogin();
        Logger.Log("NotInstallApplicationCallBack XXXXXXX" + str);
        if (str == "QQ")
        {
            UIDlgCommon content = UIManager.instance.OpenErrorDialog();
            content.title = "Dialog/Error/QQInstall/Title";
            content.text = "Dialog/Error/QQInstall/Content";
        }
        else if (str == "WeChat")
        {
            UIDlgCommon content = UIManager.instance.OpenErrorDialog();
            content.title = "Dialog/Error/WeChatInstall/Title";
            content.text = "Dialog/Error/WeChatInstall/Content";
        }

    }

    /// <summary>
    /// Only "finishGameExit" is acted on; any other name is logged and ignored.
    /// </summary>
    public void handleFunction(string func)
    {
        Logger.Log("handleFunction=" + func);
        switch (func)
        {
            case "finishGameExit":
                finishGameExit();
                break;
            default:
                break;
        }
    }


	public static void EventCount(string eventId)
	{
		AndoirdCall("eventStatistics", eventId);
        Logger.Log("Excute EventCount XXXXXX");
	}

	public static void EventCount(string eventId, string value)
	{
		AndoirdCall("eventStatistics", eventId, value);
	}

	public static void EventCount(string eventId, string value, string str)
	{
        AndoirdCall("eventStatistics", eventId, value, str);
	}


    public static void TD_Event_OfferWallCount(string offerWallCount, string offerWallName)
    {
    }


    /// <summary>
    /// A 17-digit local-time timestamp down to milliseconds, followed by an unpadded random number
    /// from 0 to 999, giving 18 to 20 digits.
    /// </summary>
    public static string getOrderId()
    {
        string UTCData = System.DateTime.Now.ToString("yyyyMMddHHmmssfff");

        string orderId = UTCData + UnityEngine.Random.Range(0, 1000).ToString();
        return orderId;
    }


    /// <summary>
    /// Finds the first active UIDlgPurchaseItem and toggles the UICamera on its object; false
    /// blocks input, true restores it. With no such dialog open, nothing happens.
    /// </summary>
    internal static void LockingOrReleaseOperation(bool status)
    {
      PopStarArcade.UIDlgPurchaseItem item = FindObjectOfType<PopStarArcade.UIDlgPurchaseItem>();
      if (item)
      {
          item.gameObject.GetComponent<UICamera>().enabled = status;
      }
    }

    /// <summary>
    /// The plugin is asked for the start-up sound choice only while the flag is missing or 0;
    /// SetMusicEnable sets it to 1, and finishGameExit sets it back to 0.
    /// </summary>
    public static void OnGameStart()
    {
        if (!PlayerPrefs.HasKey(hasGetCMCCSound) || PlayerPrefs.GetInt(hasGetCMCCSound) == 0)
        {
            AndoirdCall("onGameStart");
        }
    }

    /// <summary>
    /// Any argument other than exactly "false" turns sound on.
    /// </summary>
    public void SetMusicEnable(string arg)
    {
        Logger.Log("SetMusicEnable:"+arg);
        bool enable =false ;
        if(arg == "false")
        {
            enable = false;
        }
        else
        {
            enable = true;
        }
        // All four sound categories follow the same single on/off value.
        SoundManager.instance.ToggleSound(SoundType.BGM, enable);
        SoundManager.instance.ToggleSound(SoundType.FX, enable);
        SoundManager.instance.ToggleSound(SoundType.Ambience, enable);
        SoundManager.instance.ToggleSound(SoundType.UI, enable);
        // Recording the answer stops OnGameStart from asking again until finishGameExit resets the
        // flag.
        PlayerPrefs.SetInt(hasGetCMCCSound, 1);
    }

    /// <summary>
    /// Returns true only when mChannel is "zy001", after passing the exit request to the plugin;
    /// false means the plugin exit path was not taken.
    /// </summary>
    public static bool OnGameExit()
    {
        if (mChannel == "zy001")
        {
            AndoirdCall("onGameExit");
            return true;
        }
        return false;
    }

    public static void finishGameExit()
    {
        Logger.Log("TD_End:finishGameExit");
        // Resetting the flag before quitting makes OnGameStart ask for the sound choice on the
        // next launch.
        PlayerPrefs.SetInt(hasGetCMCCSound, 0);
        Application.Quit();
    }
    

    public static void OnClickMoreGame()
    {
        AndoirdCall("onMoreGame");
    }

    public static void OnNotices()
    {

        AndoirdCall("OnNotices");
    }

    public static int GetAdvState()
    {
        return 0;
    }

    public static int GetAdvDuration()
    {
        return 0;
    }

    public static int GetAdvFrequency()
    {
        return 0;
    }

    public static UnityEngine.Object LoadAsset(string assetName)
    {
        // Resources.Load resolves the name against the Resources folders and returns null when
        // nothing matches.
        UnityEngine.Object assetObject = Resources.Load(assetName);
        return assetObject;
    }

    public static void ClearLevel(string key)
    {
        PlayerPrefs.DeleteKey(key);
    }

    private static Dictionary<string, int> gy;
}
