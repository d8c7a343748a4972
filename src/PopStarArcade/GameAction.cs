/*
 * Base for undoable game actions and their JSON form, built from MiniJSON lists and dictionaries.
 * ToJson turns each action into a dictionary holding its actionType name plus its subclass fields.
 * FromJson and CreateFromJson go the other way, choosing the subclass from actionType.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using NorneFen;
using NorneFen.UI;

using MiniJSON;

namespace PopStarArcade {
	public abstract class GameAction {
		public abstract GameActionType actionType { get; }

		/// <summary>
		/// Works all-or-nothing: the output list is cleared first, and one entry that fails to
		/// parse clears it again, so callers get either every action or none.
		/// </summary>
		public static void FromJson(List<object> actionDicts, List<GameAction> gameActions) {
			gameActions.Clear();
			
			foreach (Dictionary<string, object> actionDict in actionDicts) {
				GameAction gameAction = CreateFromJson(actionDict);
				
				if (gameAction == null) {
					gameActions.Clear();
					return;
				}

				gameActions.Add(gameAction);
			}
		}
		
		public static List<object> ToJson(List<GameAction> gameActions) {
			List<object> actionDicts = new List<object>();
			
			foreach (GameAction gameAction in gameActions) {
				actionDicts.Add(gameAction.MakeJson());
			}
			
			return actionDicts;
		}

		
		public static GameAction CreateFromJson(Dictionary<string, object> actionDict) {
			GameActionType type = GameActionType.Pop;
			
			if (!Util.ParseEnum<GameActionType>(actionDict, "actionType", ref type)) return null;
			
			GameAction gameAction = null;
			// Pop is the only type handled here; any other parsed type leaves gameAction null, and
			// the entry is rejected.
			switch (type) {
			case GameActionType.Pop:
				gameAction = new GameActionPop();
				break;
			}
			
			if (gameAction == null || !gameAction.ParseJson(actionDict)) return null;
			return gameAction;
		}
		
		public abstract IEnumerator ProcessUndo(AudioClip audioClip);
		public abstract void MakeJson(Dictionary<string, object> actionDict);
		public abstract bool ParseJson(Dictionary<string, object> actionDict);
		
		public Dictionary<string, object> MakeJson() {
			Dictionary<string, object> actionDict = new Dictionary<string, object>();
			
			actionDict.Add("actionType", actionType.ToString());
			MakeJson(actionDict);
			
			return actionDict;
		}
	}
}
