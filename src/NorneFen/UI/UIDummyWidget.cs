namespace NorneFen.UI
{
	/// <summary>
	/// UIWidget cannot be created directly, workaround using UIDummyWidget
	/// </summary>
	public class UIDummyWidget : UIWidget 
	{
		
	}
}
