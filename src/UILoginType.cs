/*
 * Adds a localized login-method word to the attached label when the SNS type matches one of two
 * known strings.
 */
using UnityEngine;
using NorneFen;
using NorneFen.SNS;

public class UILoginType : MonoBehaviour
{
	public 	UILabel label;
	
	void Awake()
	{
		label = transform.GetComponent<UILabel>();
	}
	
	// Use this for initialization
	void Start ()
	{
		if (SNSManager.instance.snsType == "SNSQQ")
		{
			label.text += LocalizationManager.instance.Get("Word/QQLogin");
		}
		else if (SNSManager.instance.snsType == "WeChat")
		{
			label.text += LocalizationManager.instance.Get("Word/WeixinLogin");
		}
	}
}
