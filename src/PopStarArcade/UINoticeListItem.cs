/*
 * Opens a notice from the list: a click runs the base click handling and then ReadContent, which
 * opens the notice-content dialog and gives it this item's notice data.
 */
using UnityEngine;

namespace PopStarArcade
{
    public class UINoticeListItem : NorneFen.UI.UINoticeListItem
    {
        protected override void OnClickItem()
        {
            base.OnClickItem();
            ReadContent();
        }

        public override void ReadContent()
        {
            base.ReadContent();

            NorneFen.UI.UIDlgNoticeContent content = UIManager.instance.OpenDialog<NorneFen.UI.UIDlgNoticeContent>(DialogType.NoticeContent);
            content.noticeData = noticeData;
        }
    }
}
