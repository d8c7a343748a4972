/*
 * Adds an optional spawn effect to the base clone tween, played once for each clone made by a Play
 * call.
 */
using UnityEngine;
using NorneFen.Util;

namespace PopStarArcade
{
	public class UICloneTween : NorneFen.UI.UICloneTween
	{
		public	GameFX[]		spawnFXs = new GameFX[0];
		
		private	int			mFxIndex = -1;
		
		public void	Play(int count, int fxIndex)
		{
			mFxIndex = fxIndex;
			// An index past the end of spawnFXs becomes -1, so that call plays no effect.
			if (mFxIndex >= spawnFXs.Length) { mFxIndex = -1; }
			Play(count);
		}
		
		protected override void	OnCloned(NorneFen.UI.UICloneTween clone)
		{
			if (mFxIndex < 0 || spawnFXs[mFxIndex] == null) { return; }
			spawnFXs[mFxIndex].Play(this);
		}
	}
}
