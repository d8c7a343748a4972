// Stand-in for HTMLEngine's NGUIDevice, the device that draws the markup with NGUI. The stand-in draws
// nothing (NGUIHTML keeps the text), so it has no members.
namespace HTMLEngine.NGUI
{
	public class NGUIDevice : HtDevice
	{
	}
}
