/*
 * Simulates an SNS backend for testing. Every call answers at once through the SNSApi result
 * callbacks, using users built from the configured id strings and random picture URLs, and Login
 * and SendInvitation can fail at a configured rate. The self user and the app friends are each
 * filled with values from testData through the SNSUser indexer. Each value is either a fixed
 * string or a random number in a range.
 */
using UnityEngine;
using System.Collections.Generic;

namespace NorneFen.SNS {
[ExecuteInEditMode]
public class SNSTest : SNSApi
{
    /// <summary>
    /// Chance from 0 to 1 that Login or SendInvitation reports failure; for example, 0.25 fails
    /// about one call in four.
    /// </summary>
    public float errorRate;

    public string testUserId = "TestSelf";
    public string testUserName = "TestSelf";
    /// <summary>
    /// Comma-separated ids. Empty entries are dropped when split, so "A,,B" gives two friends and
    /// an empty string gives none.
    /// </summary>
    public string testAppFriendIds = "Test1,Test2,Test3,Test4,Test5,Test6,Test7,Test8,Test9,Test10";
    public string testFriendIds = "Test101,Test102,Test103,Test104,Test105,Test106,Test107,Test108,Test109,Test110";
    public string[] pictureURLs = new string[]{
        "https://avatars.example/profile-picture-1.jpg",
        "https://avatars.example/profile-picture-2.jpg",
    };

    /// <summary>
    /// One named value written into each test user's data. A non-empty dataString wins; otherwise a
    /// random number is drawn from dataRange, with x as minimum and y as maximum.
    /// </summary>
    [System.Serializable]
    public class TestData
    {
        public string dataName;
        public Vector2 dataRange = Vector2.zero;
        public string dataString = string.Empty;
    }
    public TestData[] testData = new TestData[0];

    public override string snsType { get { return "Test"; } }
    public override bool invite { get { return true; } }

    public override bool IsLoggedIn()
    {
        return true;
    }

    public override void Initialize()
    {
        Logger.Log("SNSTest : Initialize()");
        OnResultInitialize(true, string.Empty);
    }

    public override void Login()
    {
        Logger.Log("SNSTest : Login()");
        // A roll below errorRate fails the login with a fixed error text.
        if(UnityEngine.Random.Range(0f, 1f) < errorRate)
        {
            OnResultLogin(false, "TestSNSError");
        }
        else
        {
            OnResultLogin(true, string.Empty);
        }
    }

    public override void Logout()
    {
    }

    public override void InvokeSelfInfo()
    {
        Logger.Log("SNSTest : InvokeSelfInfo()");
        var userDictionary = new Dictionary<string, string>();
        userDictionary.Add("id", testUserId);
        userDictionary.Add("name", testUserName);
        OnResultSelfInfo(userDictionary, true, string.Empty);

        // Test data goes onto the manager's selfUser after the self-info result has been reported.
        SetupTestData(ManagerLogic<SNSManager, Status>.instance.selfUser);
    }

    void SetupTestData(SNSUser user)
    {
        foreach(var data in testData)
        {
            // Each entry gets its own value object, already marked as parsed.
            var storageValue = new DataStorageValue();
            storageValue.isParsed = true;
            if(!string.IsNullOrEmpty(data.dataString))
            {
                storageValue.parsed = data.dataString;
            }
            else
            {
                // With the default zero range the value is always 0. A range of (10, 20) gives a
                // number between 10 and 20, also stored as its string form.
                storageValue.number = UnityEngine.Random.Range(data.dataRange.x, data.dataRange.y);
                storageValue.parsed = storageValue.number.ToString();
            }
            // Writes through the indexer, which adds or replaces the key and notifies observers of
            // dataDict.
            user[data.dataName] = storageValue;
        }
    }

    public override void InvokeFriendList()
    {
        Logger.Log("SNSTest : InvokeFriendList()");
        
        var appFriendIds = testAppFriendIds.Split(new char[]{','}, System.StringSplitOptions.RemoveEmptyEntries);
        for(int i = 0; i < appFriendIds.Length; ++i)
        {
            var userDictionary = new Dictionary<string, object>();
            userDictionary.Add("id", appFriendIds[i]);
            userDictionary.Add("name", appFriendIds[i]);
            // Random.Range with int arguments excludes the maximum, so the index always falls
            // inside pictureURLs; the array needs at least one entry.
            userDictionary.Add("picture", pictureURLs[UnityEngine.Random.Range(0, pictureURLs.Length)]);
            // App friends are passed true and receive testData values; the plain friends below are
            // passed false and get none.
            var friend = AddFriend(userDictionary, true);
            SetupTestData(friend);
        }
        var friendIds = testFriendIds.Split(new char[]{','}, System.StringSplitOptions.RemoveEmptyEntries);
        for(int i = 0; i < friendIds.Length; ++i)
        {
            var userDictionary = new Dictionary<string, object>();
            userDictionary.Add("id", friendIds[i]);
            userDictionary.Add("name", friendIds[i]);
            userDictionary.Add("picture", pictureURLs[UnityEngine.Random.Range(0, pictureURLs.Length)]);
            AddFriend(userDictionary, false);
        }

        // Success is reported once, after both id lists have been added.
        OnResultFriendList(true, string.Empty);
    }

    public override void RequestUserInfo(string userId)
    {
        Logger.Log("SNSTest : RequestUserInfo() : " + userId);
        var userDictionary = new Dictionary<string, object>();
        userDictionary.Add(idKey, userId);
        userDictionary.Add(nameKey, userId);
        userDictionary.Add(pictureUrlKey, pictureURLs[UnityEngine.Random.Range(0, pictureURLs.Length)]);
        OnResultUserInfo(userId, userDictionary, true, string.Empty);
    }

    public override void SendInvitation(string userId)
    {
        Logger.Log("SNSTest : SendInvitation()");
        // Here success needs a roll above errorRate, the mirror of Login's test.
        if(UnityEngine.Random.Range(0f, 1f) > errorRate)
        {
            OnResultInvitation(userId, true, string.Empty);
        }
        else
        {
            OnResultInvitation(userId, false, "Test Error");
        }
    }
}
}
