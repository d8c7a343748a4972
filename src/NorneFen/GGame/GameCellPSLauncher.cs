/*
 * Chooses which object a particle launch spawns from the sub-status and sub-type of the GameCell
 * that triggered it. The first cellDetails entry matching both wins. With no instigator, no cell
 * info or no match, the base launch runs with the current objectToLaunch.
 */
using System;
using UnityEngine;

namespace NorneFen.GGame
{
	public class GameCellPSLauncher : FX.ParticleSystemLauncher
	{
		[Serializable]
		public class CellDetail
		{
			public int subStatus = -1;
			public int subType = -1;
			public GameObject objectToLaunch;
		}

		public CellDetail[] cellDetails = new CellDetail[0];

		protected override void Launch()
		{
			if(toggler == null || toggler.instigator == null)
			{
				base.Launch();
				return;
			}

			var cell = toggler.instigator as GameCell;
			var cellInfo = cell == null ? null : cell.itemData as GameCellInfo;
			if(cellInfo == null)
			{	
				base.Launch();
				return;
			}
			
			foreach(var cellDetail in cellDetails)
			{
				if(cellInfo.subStatus == cellDetail.subStatus &&
					cellInfo.subType == cellDetail.subType)
				{
					// The assignment outlives this launch, so a later launch with no match reuses
					// it.
					objectToLaunch = cellDetail.objectToLaunch;
					base.Launch();
					return;
				}
			}

			base.Launch();
		}
	}
}
