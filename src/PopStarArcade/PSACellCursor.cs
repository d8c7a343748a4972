/*
 * A PSACell subtype that adds no members of its own.
 */
using UnityEngine;
using NorneFen;
using NorneFen.GGame;

namespace PopStarArcade
{
	public class PSACellCursor : PSACell
	{

	}
}
