/*
 * Non-generic UIBtnThrowEvent closed over EventType, usable as a component.
 */
namespace PopStarArcade
{
	using UnityEngine;
	using NorneFen;
	using NorneFen.UI;

	public class UIBtnThrowGameEvent : UIBtnThrowEvent<EventType>
	{
	}
}
