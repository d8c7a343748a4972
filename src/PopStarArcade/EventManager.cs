using NorneFen;

namespace PopStarArcade {
	/// <summary>
	/// The game's event manager: the EventManagerBase for this game's EventType, so
	/// EventManager.instance and EventManagerBase&lt;EventType&gt;.instance are the same object.
	/// </summary>
	public class EventManager : EventManagerBase<EventType> {
	}
}
