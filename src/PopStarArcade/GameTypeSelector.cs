/*
 * Copies the game type chosen in the inspector into GameManager when the component wakes.
 */
using UnityEngine;
using NorneFen;

namespace PopStarArcade {
	public class GameTypeSelector : MonoBehaviour {
		public GameType gameType;
		
		protected virtual void Awake() {
			ManagerBase<GameManager>.instance.gameType = gameType;
		}
	}
}
