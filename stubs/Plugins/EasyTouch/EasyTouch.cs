// Stand-in for the EasyTouch input library: src/ only names its namespace in `using` lines, so one empty
// type is enough to make the namespace exist.
namespace HedgehogTeam.EasyTouch
{
	public class EasyTouch
	{
	}
}
