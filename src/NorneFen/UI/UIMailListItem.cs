/*
 * A grid row that takes its MailData from the parent UIMailList by the item's index and asks the
 * sender to refresh its data. It loads the sender's picture when a URL exists and cancels that
 * load on release. ReceiveContent sends the claim request and calls the OnReceiveContent hook
 * straight away.
 */
using NorneFen.Mail;

namespace NorneFen.UI
{
	public class UIMailListItem : UIGridItem
	{
		public UITexture	texturePicture;

		[DataObservable]
		public MailData		mailData;

		protected UIMailList	mList;

		protected override void InitItem()
		{
			base.InitItem();

			// Get MailData.
			mList = mGrid as UIMailList;
			// Requires the grid to be a UIMailList and the index to fall within its mailData,
			// whose size RefreshMailList uses for rows.
			mailData = mList.mailData[itemData.index];

			if(mailData.sender != null) mailData.sender.UpdateData();
		}

		protected override void ReleaseItem()
		{
			base.ReleaseItem();
			if(texturePicture) UIManager.instance.CancelLoadTexture(texturePicture);
		}

		protected override void UpdateItem()
		{
			base.UpdateItem();

			// Get texture.
			if(texturePicture && mailData.sender != null && !string.IsNullOrEmpty(mailData.sender.pictureURL))
			{
				UIManager.instance.LoadTexture(mailData.sender.pictureURL, texturePicture);
			}
		}

		public void	ReceiveContent()
		{
			// 아이템 수령.
			MailManager.instance.ReceiveContent(mailData.guid, true);
			// Runs right after the request is sent, before the server answers, whether or not the
			// claim later succeeds.
			OnReceiveContent();
		}

		public virtual void	ReadContent()
		{
		}

		protected virtual void OnReceiveContent()
		{
		}
	}
}
