using UnityEngine;

/// <summary>
/// The data an event carries to a DataEventHandlerFunction.
/// </summary>
public class CEvent
{
	public readonly object data;

	public CEvent(object data)
	{
		this.data = data;
	}
}
