// Stand-in for HTMLEngine's HtLogger: the base of the logger given to HtEngine.RegisterLogger.
namespace HTMLEngine
{
	public abstract class HtLogger
	{
		public abstract void Log(string message);
	}
}
