/*
 * Holds one SNS user's identity, flags, stored data values and per-content-type mail records. It
 * reports its changes to the DataManager singleton by property name so registered observers can
 * react. The id, name and picture URL are derived lazily from the raw userInfo dictionary through
 * SNSManager, and assigning userInfo re-derives all three. Every DataManager call is skipped when
 * no DataManager instance exists. Mail send times are looked up first in the in-memory mail
 * records, then in a JSON list stored under the MailSendInfos data key.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace NorneFen.SNS {
public class SNSUser : IDataContainer
{
    // member variables

    DataManager.DataClass mDataClass;

    bool mSelfUser;
    bool mSystemUser;
    bool mFriend;
    bool mAppFriend;

    string mId;
    string mName;
    string mPictureURL;
    System.Collections.IDictionary mUserInfo;
    Dictionary<string, DataStorageValue> mDataDict = new Dictionary<string, DataStorageValue>();

    Dictionary<string, Dictionary<string, object>> mMailInfos = new Dictionary<string, Dictionary<string, object>>();
    public const string KEY_MailSendInfos = "MailSendInfos";

    // IDataContainer

    public DataManager.DataClass dataClass
    {
        get
        {
            // Fetched once and cached. While no DataManager exists it stays null and is asked for
            // again on the next read.
            if(mDataClass == null && ManagerBase<DataManager>.instance)
            {
                mDataClass = ManagerBase<DataManager>.instance.GetDataClass(this);
            }
            return mDataClass;
        }
    }
    public string[] dataNames { get { return dataClass.dataNames; } }

    public void UpdateData()
    {
        if(ManagerBase<DataManager>.instance)
        {
            ManagerBase<DataManager>.instance.UpdateData(this);
        }
    }
    public void UpdateData(string dataName)
    {
        if(ManagerBase<DataManager>.instance)
        {
            ManagerBase<DataManager>.instance.UpdateData(this, dataName);
        }
    }
    public void UpdateData(string dataName, object dataValue)
    {
        if(ManagerBase<DataManager>.instance)
        {
            ManagerBase<DataManager>.instance.UpdateData(this, dataName, dataValue);
        }
    }
    public void UpdateData(string dataName, double fromValue, double toValue, float delay, float duration)
    {
        if(ManagerBase<DataManager>.instance)
        {
            ManagerBase<DataManager>.instance.UpdateData(this, dataName, fromValue, toValue, delay, duration);
        }
    }

    public void RegisterObserver(string dataName, IDataObserver dataObserver)
    {
        if(ManagerBase<DataManager>.instance)
        {
            ManagerBase<DataManager>.instance.RegisterObserver(this, dataName, dataObserver);
        }
    }
    public void UnregisterObserver(string dataName, IDataObserver dataObserver)
    {
        if(ManagerBase<DataManager>.instance)
        {
            ManagerBase<DataManager>.instance.UnregisterObserver(this, dataName, dataObserver);
        }
    }

    // getter/setters

    [DataObservable]
    public bool selfUser {
        // The flag setters notify on every assignment, even when the value is unchanged, unlike
        // the string setters below.
        get { return mSelfUser; }
        set {
            mSelfUser = value;
            UpdateData("selfUser", value);
        }
    }

    [DataObservable]
    public bool systemUser {
        get { return mSystemUser; }
        set {
            mSystemUser = value;
            UpdateData("systemUser", value);
        }
    }

    [DataObservable]
    public bool friend {
        get { return mFriend; }
        set {
            mFriend = value;
            UpdateData("friend", value);
        }
    }

    [DataObservable]
    public bool appFriend {
        get { return mAppFriend; }
        set {
            mAppFriend = value;
            UpdateData("appFriend", value);
        }
    }

    [DataObservable]
    public string id {
        get {
            // A missing id is derived from userInfo and assigned through the setter, so the first
            // read also notifies observers. If the derived id is still empty, the lookup repeats
            // on every read.
            if(string.IsNullOrEmpty(mId))
            {
                id = ManagerLogic<SNSManager, Status>.instance.GetId(userInfo);
            }
            return mId;
        }
        set {
            // Assigning the current value is a no-op, so repeated writes send no notification.
            if(mId == value)
            {
                return;
            }
            mId = value;
            UpdateData("id", value);
        }
    }

    [DataObservable]
    public string name {
        get {
            if(string.IsNullOrEmpty(mName))
            {
                name = ManagerLogic<SNSManager, Status>.instance.GetName(userInfo);
            }
            return mName;
        }
        set {
            if(mName == value)
            {
                return;
            }
            mName = value;
            UpdateData("name", value);
        }
    }

    [DataObservable]
    public string pictureURL {
        get {
            if(string.IsNullOrEmpty(mPictureURL))
            {
                pictureURL = ManagerLogic<SNSManager, Status>.instance.GetPictureURL(userInfo);
            }
            return mPictureURL;
        }
        set {
            if(mPictureURL == value)
            {
                return;
            }
            mPictureURL = value;
            UpdateData("pictureURL", value);
        }
    }

    public System.Collections.IDictionary userInfo {
        get {
            return mUserInfo;
        }
        set {
            mUserInfo = value;
            // A non-null dictionary replaces all three derived values; a null one clears them to
            // empty strings.
            if(mUserInfo != null)
            {
                id = ManagerLogic<SNSManager, Status>.instance.GetId(mUserInfo);
                name = ManagerLogic<SNSManager, Status>.instance.GetName(mUserInfo);
                pictureURL = ManagerLogic<SNSManager, Status>.instance.GetPictureURL(mUserInfo);
            }
            else
            {
                id = string.Empty;
                name = string.Empty;
                pictureURL = string.Empty;
            }
        }
    }

    [DataObservable]
    public Dictionary<string, DataStorageValue> dataDict {
        get {
            return mDataDict;
        }
        set {
            // Compared by reference: assigning the same dictionary object sends nothing, even if
            // its contents changed.
            if(mDataDict == value)
            {
                return;
            }
            mDataDict = value;
            UpdateData("dataDict", dataDict);
        }
    }

    public virtual DataStorageValue this[string key] {
        get {
            DataStorageValue result;
            // A missing key, or no dictionary, yields the default DataStorageValue rather than an
            // exception.
            if(mDataDict == null || !mDataDict.TryGetValue(key, out result))
            {
                return default(DataStorageValue);
            }
            return result;
        }
        set {
            if(mDataDict == null)
            {
                return;
            }
            if(mDataDict.ContainsKey(key))
            {
                mDataDict[key] = value;
            }
            else
            {
                mDataDict.Add(key, value);
            }
            // Notifies observers of dataDict as a whole, not of the single key.
            UpdateData("dataDict", dataDict);
        }
    }

    public Dictionary<string, Dictionary<string, object>> mailInfos
    {
        get
        {
            return mMailInfos;
        }
    }

    public virtual void OnLoadedData()
    {
    }

    /// <summary>
    /// Replaces the whole record for the content type.
    /// </summary>
    public void SetMailInfo(string contentType, Dictionary<string, object> mailInfo)
    {
        if(mailInfos.ContainsKey(contentType))
        {
            mailInfos[contentType] = mailInfo;
        }
        else
        {
            mailInfos.Add(contentType, mailInfo);
        }
    }
    /// <summary>
    /// Creates the record for contentType on first use, then adds or overwrites one key in it.
    /// </summary>
    public void SetMailInfo(string contentType, string key, object value)
    {
        Dictionary<string, object> mailInfo;
        if(!mailInfos.TryGetValue(contentType, out mailInfo))
        {
            mailInfo = new Dictionary<string, object>();
            mailInfos.Add(contentType, mailInfo);
        }
        if(mailInfo.ContainsKey(key))
        {
            mailInfo[key] = value;
        }
        else
        {
            mailInfo.Add(key, value);
        }
    }
    public void SetMailSentTime(string contentType, DateTime value)
    {
        // The time is stored as its ToString text and read back by parsing in GetMailSentTime.
        SetMailInfo(contentType, "SendDate", value.ToString());
    }
    public DateTime GetMailSentTime(string contentType)
    {
        Dictionary<string, object> mailInfo;
        // When an in-memory record exists, it alone decides the result: its SendDate, or
        // DateTime.MinValue if that cannot be parsed. The stored list is not consulted.
        if(mailInfos.TryGetValue(contentType, out mailInfo))
        {
            DateTime time = DateTime.MinValue;
            MiniJSON.Util.ParseDateTime(mailInfo, "SendDate", ref time);
            return time;
        }
        // Fallback: the MailSendInfos value is a JSON array of objects, each with ContentType and
        // SendDate fields.
        DataStorageValue mailSendInfos = this[KEY_MailSendInfos];
        if(!mailSendInfos.isValid)
        {
            return DateTime.MinValue;
        }
        var list = MiniJSON.Json.Deserialize(mailSendInfos.parsed) as List<object>;
        if(list == null)
        {
            return DateTime.MinValue;
        }
        // The cast in foreach requires every array element to be a JSON object. An entry of the
        // right type whose SendDate does not parse is skipped, and the search continues.
        foreach(Dictionary<string, object> info in list)
        {
            string type = string.Empty;
            if(!MiniJSON.Util.ParseString(info, "ContentType", ref type) || type != contentType)
            {
                continue;
            }            
            DateTime time = DateTime.MinValue;
            if(MiniJSON.Util.ParseDateTime(info, "SendDate", ref time))
            {
                return time;
            }
        }
        // DateTime.MinValue means no send time was found.
        return DateTime.MinValue;
    }

    public Dictionary<string, object> GetMailInfo(string contentType)
    {
        Dictionary<string, object> mailInfo;
        if(!mailInfos.TryGetValue(contentType, out mailInfo))
        {
            // Returns null, not an empty record, when nothing is stored for contentType.
            return null;
        }
        return mailInfo;
    }
}
}
