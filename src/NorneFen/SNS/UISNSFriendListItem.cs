/*
 * One cell of UISNSFriendList. On init it takes its SNSUser from the list's friendList at its own
 * index. On update it refreshes the user's observed data and starts loading the picture, and on
 * release it cancels that load.
 */
using UnityEngine;

namespace NorneFen.SNS {
public class UISNSFriendListItem : NorneFen.UI.UIGridItem
{
    public SNSUser friend;

    public UITexture texturePicture;

    protected UISNSFriendList mList;
    public string friendId { get { return friend.id; } }
    public string friendName { get { return friend.name; } }
    public string friendPictureURL { get { return friend.pictureURL; } }

    protected override void InitItem()
    {
        base.InitItem();

        mList = mGrid as UISNSFriendList;
        // Requires the grid to be a UISNSFriendList whose friendList covers this index.
        friend = mList.friendList[itemData.index];
    }

    protected override void ReleaseItem()
    {
        base.ReleaseItem();

        if(texturePicture)
        {
            ManagerBase<NorneFen.UI.UIManager>.instance.CancelLoadTexture(texturePicture);
        }
    }

    protected override void UpdateItem()
    {
        base.UpdateItem();
        
        friend.UpdateData();

        // friendPictureURL may be derived lazily from the user's userInfo on first read.
        if(texturePicture && !string.IsNullOrEmpty(friendPictureURL))
        {
            ManagerBase<NorneFen.UI.UIManager>.instance.LoadTexture(friendPictureURL, texturePicture);
        }
    }
}
}
