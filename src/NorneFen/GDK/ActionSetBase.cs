/*
 * Empty DataContainer subclass; it adds no members of its own.
 */
namespace NorneFen.GDK
{
	public class ActionSetBase : DataContainer
	{
	}
}
