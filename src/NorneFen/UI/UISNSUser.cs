/*
 * Displays one SNS user's name and picture. Assigning snsUser copies its userInfo into userDict
 * and refreshes the label and texture.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using NorneFen.SNS;

namespace NorneFen.UI {
public class UISNSUser : DataContainer
{
    public UITexture texture;
    public UILabel label;

    SNSUser mSnsUser;
    public System.Collections.IDictionary userDict;

    [DataObservable]
    public SNSUser snsUser {
        get
        {
            return mSnsUser;
        }
        set
        {
            mSnsUser = value;
            userDict = mSnsUser != null ? mSnsUser.userInfo : null;
            RefreshUserInfo();
        }
    }

    public bool self {
        get {
            return snsUser != null ? snsUser.selfUser : false;
        }
    }

    protected virtual void Awake()
    {
    }

    protected virtual void OnRefreshUserInfo()
    {
    }

    public void RefreshUserInfo()
    {
        if(userDict == null)
        {
            // Without user data the whole object is hidden.
            gameObject.SetActive(false);
            return;
        }

        if(ManagerLogic<SNSManager, Status>.instance.api == null)
        {
            Logger.LogWarning("UISNSUser.RefreshUserInfo() warning : no SNS API !!!");
            // With no API it warns and returns, leaving the object's active state as it was.
            return;
        }

        gameObject.SetActive(true);

        if(label)
        {
            // The name comes from the API's reading of userDict, not from snsUser.name.
            label.text = ManagerLogic<SNSManager, Status>.instance.api.GetName(userDict);
        }

        if(texture)
        {
            ManagerBase<UIManager>.instance.LoadTexture(snsUser.pictureURL, texture);
        }
    }
}
}
