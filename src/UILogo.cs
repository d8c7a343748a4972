using UnityEngine;

public class UILogo : MonoBehaviour
{
	public UILogo()
	{
	}
	
	// Use this for initialization
	private void Start ()
	{
		ChangeScenes();
	}

	/// <summary>
	/// Draws a small white dot in the top-left corner on each GUI pass, then restores the previous
	/// GUI colour.
	/// </summary>
	private void OnGUI()
	{
		Color oldC = GUI.color;
		GUI.color = Color.white;
		GUI.Label(new Rect(0, 0, 25, 25), ".");
		GUI.color = oldC;
	}

	private void ChangeScenes()
	{
		// Starts loading the "Title" scene asynchronously as soon as the logo starts.
		Application.LoadLevelAsync("Title");
	}
}
