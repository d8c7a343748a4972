/*
 * Inspector buttons forward to the assigned logic: one enters it, and the other enters the named
 * status when the logic is a StatusLogic.
 */
using UnityEngine;

namespace NorneFen.Logic
{
public class LogicTester : MonoBehaviour
{
	[HideInInspector]
	public LogicBase logic;
	[HideInInspector]
	public string status;

	public void EnterLogic () {
		logic.EnterLogic();
	}

	public void EnterStatus() {
		StatusLogic _logic = logic as StatusLogic;
		if (!_logic) { return; }

		_logic.EnterStatus(status);
	}
}

}
