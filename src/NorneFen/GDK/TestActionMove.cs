/*
 * An action whose execution coroutine ends immediately and does no work.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace NorneFen.GDK
{
	public class TestActionMove : ActionBase
	{
		protected override IEnumerator ProcessExecute(ActionInstanceBase actionInstance)
		{
			yield break;
		}
	}
}
