/*
 * A dialog that holds the mail list it shows.
 */
namespace NorneFen.UI
{
	public class UIDlgMailbox : UIDialogBase
	{
		public UIMailList	mailList;
	}
}
