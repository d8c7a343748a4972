// Stand-in for NGUI's UISpriteData: one sprite's rectangle and borders inside an atlas.
[System.Serializable]
public class UISpriteData
{
	public string name = "";
	public int width;
	public int height;
	public int borderLeft;
	public int borderRight;
}
