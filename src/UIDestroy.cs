/*
 * Deactivates this object and all of its children when it is clicked.
 */
using UnityEngine;

public class UIDestroy : MonoBehaviour
{
	public UIDestroy()
	{
	}
	
	private void Start ()
	{
	}
	
	private void Update ()
	{
	}
	
	public void OnClick ()
	{
		Debug.Log ("XXX");
		gameObject.SetActiveRecursively (false);
	}
}
