// Stand-in for a user record of the Java plugin's QQ sign-in: a friend in U3dPlugin.friends, written to
// the game as JSON with the field names the game's UserInfo reads.
public class JavaUser
{
	public string openId;
	public string nickName;
	public string pictureSmall;

	public JavaUser(string openId, string nickName, string pictureSmall)
	{
		this.openId = openId;
		this.nickName = nickName;
		this.pictureSmall = pictureSmall;
	}
}
