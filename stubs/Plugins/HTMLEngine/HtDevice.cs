// Stand-in for HTMLEngine's HtDevice: the base of the drawing device given to HtEngine.RegisterDevice.
// Nothing is drawn here, so it has no members.
namespace HTMLEngine
{
	public abstract class HtDevice
	{
	}
}
