/*
 * Binds the generic event toggler to this game's EventType as an addable component.
 */
using UnityEngine;
using NorneFen;

namespace PopStarArcade {
	[AddComponentMenu("PopStarArcade/Event Toggler")]
	public class EventToggler : NorneFen.EventToggler<EventType> {
	}
}
