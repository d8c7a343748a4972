/*
 * Shows or hides its target through Toggler according to the logics listed in logics. A plain
 * entry, or one without status names, shows on enter and hides on leave. A StatusLogic entry with
 * names shows only while its current status is one of them. OnInitialize builds mLogicMap and
 * subscribes, and OnChangeStatus reads the map.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using NorneFen.Logic;


namespace NorneFen.Logic
{
// ステータスに対応付けられたロジック
[Serializable]
public class LogicStatus
{
	public LogicBase logic;
	public List<string> statusNameList = new List<string>();
}

}

namespace NorneFen.Logic
{

[ExecuteInEditMode]
[AddComponentMenu("NorneFen/Logic Toggler")]
public class LogicToggler : Toggler
{
	[HideInInspector]
	// 処理対象のロジック
	public List<LogicStatus>	logics = new List<LogicStatus>();

	private Dictionary<LogicBase, LogicStatus> mLogicMap = new Dictionary<LogicBase, LogicStatus>();

	protected override void OnInitialize()	{
		mLogicMap.Clear();

		bool show =	defaultShow;
		foreach (LogicStatus l in logics) {
			if (l.logic == null)    { continue; }

			// キーにロジックを使っているので、replacement 済なら replacement を使用する
			if (l.logic.replacement)    { l.logic = l.logic.replacement; }

			// Dictionary.Add throws on a duplicate, so each logic may appear in only one entry.
			mLogicMap.Add(l.logic, l);

			StatusLogic status = l.logic as StatusLogic;
			if (l.statusNameList.Count == 0 || status == null) {
				l.logic.onEnterLogic.Add(OnEnterLogic);
				l.logic.onLeaveLogic.Add(OnLeaveLogic);

				if (l.logic.isActive)  { show = true; }
			} else {
				status.onChangeStatusBase.Add(OnChangeStatus);

				if (status.isActive && l.statusNameList.Contains(status.statusName)) {
					show = true;
				}
			}
		}
		// Starts from defaultShow and only ever switches it on, so one active match is enough to
		// show.
		Toggle(show);
	}

	void OnDestroy () {
		// Handlers are only removed in play mode, because the component also runs in edit mode.
		if (!Application.isPlaying) { return; }

		foreach (LogicStatus l in logics) {
			if (l.logic == null)    { continue; }

			l.logic.onEnterLogic.Remove(OnEnterLogic);
			l.logic.onLeaveLogic.Remove(OnLeaveLogic);

			StatusLogic status = l.logic as StatusLogic;
			if (status) {
				status.onChangeStatusBase.Remove(OnChangeStatus);
			}
		}
	}

	void OnEnterLogic (LogicBase logic) {
		Toggle(true);
	}

	void OnLeaveLogic (LogicBase logic) {
		Toggle(false);
	}

	void OnChangeStatus (StatusLogic logic, int prevStatus, int nextStatus) {
		if (debug) {
			Logger.Log("LogicToggler (" + name + ") OnChangeStatus()");
		}

		// An unknown sender is matched to the map key whose replacement it is, and that key's
		// entry decides.
		if (!mLogicMap.ContainsKey(logic)) {
			// replacementが呼ばれた時。
			bool	is_replacement = false;
			foreach (var pair in mLogicMap) {
				if (pair.Key.replacement == logic) {
					is_replacement = true;
					logic = pair.Key as StatusLogic;
					break;
				}
			}
			if (!is_replacement) { return; }
		}

		LogicStatus l = mLogicMap[logic];
		// nextStatus is an index into statusNames: with None, Idle and Run, index 2 is checked as
		// "Run".
		if (l.statusNameList.Contains(logic.statusNames[nextStatus])) {
			if (!isOn)  { Toggle(true); }
		} else {
			if (isOn)   { Toggle(false); }
		}
	}

	public void UpdateLogics () {
		mLogicMap.Clear();

		foreach (LogicStatus l in logics) {
			if (l.logic != null) {
				mLogicMap.Add(l.logic, l);
			}
		}
	}
}

}
