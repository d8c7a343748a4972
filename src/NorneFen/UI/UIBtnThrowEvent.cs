using UnityEngine;

namespace NorneFen.UI
{
	/// <summary>
	/// A button that throws eventType through the event manager of T when clicked.
	/// </summary>
	public class UIBtnThrowEvent<T> : MonoBehaviour
	{
		public T eventType;

		void OnClick()
		{
			if(ManagerBase<EventManagerBase<T>>.instance) ManagerBase<EventManagerBase<T>>.instance.ThrowEvent(eventType);
		}
	}
}
