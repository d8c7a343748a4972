/*
 * Shows the SNS friends as a one-row or one-column grid. Once the player is online, or when no
 * LoginManager exists, it copies SNSManager's friend list filtered by the appFriend, noAppFriend
 * and includeSelfUser flags. It then drops entries rejected by IsFriendExclude, sorts them and
 * sizes the grid to the count. Finally it builds the items, which read their user from friendList
 * by index. Subclasses hook in through IsFriendExclude, GetFriendValue, OnSortedList and
 * OnInitFriendList.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace NorneFen.SNS {
public class UISNSFriendList : NorneFen.UI.UIGrid
{
    public enum ListType
    {
        RowExpandable,
        ColumnExpandable,
        Max
    }

    public ListType listType;
    public bool appFriend = true;
    public bool noAppFriend = true;
    public bool includeSelfUser;
    public bool sortDescend;

    // runtime variables
    [NonSerialized]
    public List<SNSUser> friendList;
    public string sortDataName;

    UISNSFriendListItem mSelfItem;

    public UISNSFriendListItem selfItem { get { return mSelfItem; } }
    /// <summary>
    /// -1 when no self item was set up.
    /// </summary>
    public int selfIndex { get { return mSelfItem ? mSelfItem.index : -1; } }


    public virtual bool IsFriendExclude(SNSUser friend)
    {
        return false;
    }

    protected virtual void OnInitFriendList()
    {
    }

    public virtual double GetFriendValue(SNSUser friend)
    {
        // A friend without a value under sortDataName sorts by the default DataStorageValue's
        // number.
        return friend[sortDataName].number;
    }

    protected override void Start()
    {
        // One dimension is fixed before base.Start; the other is set to the friend count once the
        // list is built.
        if(listType == ListType.RowExpandable)
        {
            columns = 1;
        }
        else
        {
            rows = 1;
        }

        base.Start();

        if(!ManagerLogic<LoginManager, LoginStatus>.instance || ManagerLogic<LoginManager, LoginStatus>.instance.isOnline)
        {
            OnLoggedIn();
        }
        else
        {
            // Offline: wait for the login event; OnDestroy removes this handler again.
            ManagerLogic<LoginManager, LoginStatus>.instance.onLoggedIn.Add(OnLoggedIn);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if(ManagerLogic<LoginManager, LoginStatus>.instance)
        {
            ManagerLogic<LoginManager, LoginStatus>.instance.onLoggedIn.Remove(OnLoggedIn);
        }
    }

    protected virtual void OnSortedList()
    {
    }

    protected virtual void OnLoggedIn()
    {
        StartCoroutine(ProcessInitList());
    }

    IEnumerator ProcessInitList()
    {
        // Waits one frame, then gives up if a LoginManager exists and is still offline.
        yield return null;
        if(ManagerLogic<LoginManager, LoginStatus>.instance && !ManagerLogic<LoginManager, LoginStatus>.instance.isOnline)
        {
            yield break;
        }
        
        friendList = ManagerLogic<SNSManager, Status>.instance.CloneFriendsList(includeSelfUser, appFriend, noAppFriend);
        for(int i = 0; i < friendList.Count; ++i)
        {
            if(IsFriendExclude(friendList[i]))
            {
                // Decrementing i re-checks the index that the next element slid into.
                friendList.RemoveAt(i--);
            }
        }

        friendList.Sort(CompareFriend);

        OnSortedList();

        if(listType == ListType.RowExpandable)
        {
            rows = friendList.Count;
            columns = 1;
        }
        else
        {
            columns = friendList.Count;
            rows = 1;
        }
        // friendList is filled before InitList because each item looks up its user there.
        InitList();

        if(includeSelfUser)
        {
            int selfIndex = -1;
            for(int i = 0; i < friendList.Count; ++i)
            {
                if(friendList[i].selfUser)
                {
                    selfIndex = i;
                    break;
                }
            }
            // The self user's item is looked up in the built grid. If none was returned, one is
            // added for that index; otherwise the existing item is marked invulnerable.
            mSelfItem = GetItem(selfIndex) as UISNSFriendListItem;
            if(!mSelfItem)
            {
                mSelfItem = AddItem(selfIndex, true) as UISNSFriendListItem;
            }
            else
            {
                mSelfItem.invulnerable = true;
            }
        }

        OnInitFriendList();
    }

    int CompareFriend(SNSUser friend1, SNSUser friend2)
    {
        double value1 = GetFriendValue(friend1);
        double value2 = GetFriendValue(friend2);

        // Self and app friends always come before other friends.
        if((friend1.selfUser || friend1.appFriend) && (!friend2.selfUser && !friend2.appFriend))
        {
            return -1;
        }
        if((friend2.selfUser || friend2.appFriend) && (!friend1.selfUser && !friend1.appFriend))
        {
            return 1;
        }

        if(!friend2.selfUser && !friend2.appFriend && !friend1.selfUser && !friend1.appFriend)
        {
            // Two friends that are neither self nor app friends compare equal, so their values do
            // not order them.
            return 0;
        }

        // On a value tie the self user goes first.
        if(value1 == value2)
        {
            if(friend1.selfUser == friend2.selfUser)
            {
                return 0;
            }

            if(friend1.selfUser)
            {
                return -1;
            }

            if(friend2.selfUser)
            {
                return 1;
            }
        }

        // For example, app friends worth 5 and 9 come out 9, 5 when sortDescend is set and 5, 9
        // otherwise.
        if(sortDescend)
        {
            return value2.CompareTo(value1);
        }
        else
        {
            return value1.CompareTo(value2);
        }
    }
}
}
