/*
 * An action set over the TestActionDefault enum that adds nothing to ActionSetEnum.
 */
namespace NorneFen.GDK
{
	public class TestActionDefaultSet : ActionSetEnum<TestActionDefault>
	{
	}
}
