/*
 * On click, calls a helper's more-games handler; Start does nothing.
 */
using UnityEngine;

public class UIMoreGamesScript : MonoBehaviour
{
	void Start()
	{
	}
	

	void OnClick()
	{
		AlvaraHelper.OnClickMoreGame();
	}
}
