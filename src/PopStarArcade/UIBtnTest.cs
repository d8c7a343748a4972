/*
 * Clicking reloads the currently loaded scene by its name.
 */
namespace PopStarArcade
{
	using UnityEngine;

	public class UIBtnTest : MonoBehaviour
	{
		private void OnClick()
		{
			Application.LoadLevel(Application.loadedLevelName);
		}
	}
}
