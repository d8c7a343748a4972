/*
 * Generic subscriber with enter, leave and update callbacks per status.
 */
namespace NorneFen.Logic {
public interface ILogicStatusSubscriber<T> {
	void OnEnterStatus(T status);
	void OnLeaveStatus(T status);
	void OnUpdateStatus(T status);
}
}
