/*
 * Shows one mission in a list row. Assigning mission stores it and redraws at once.
 */
using UnityEngine;

namespace PopStarArcade
{
	public class UIMissionItem : MonoBehaviour
	{
		public UILabel labelMission;
		public UILabel labelScore;
		public UISprite spriteCell;

		public GameObject[] clearObjects = new GameObject[0];
		public GameObject[] popCountObjects = new GameObject[0];

		public string[] cellSpriteName = new string[]{"Icon_Block_Blue","Icon_Block_Green","Icon_Block_Purple","Icon_Block_Red","Icon_Block_Yellow"};

		private MissionData mMission;
		public MissionData mission
		{
			get { return mMission; }
			set { mMission = value; RefreshMission(); }
		}

		public void RefreshMission()
		{
			mission.Validate();
			
			// cellSubType is 1-based: 1 picks "Icon_Block_Blue" and 5 picks "Icon_Block_Yellow".
			spriteCell.spriteName = cellSpriteName[mission.cellSubType-1];
			labelScore.text = mission.score.ToString();
			foreach (GameObject item in clearObjects) 
			{
				item.SetActive(mission.missionType == MissionType.ClearTypedCell);
			}
			foreach (GameObject item in popCountObjects) 
			{
				item.SetActive(mission.missionType == MissionType.PopCount);
			}
			// ClearTypedCell missions show "Clear", and PopCount missions show the first level's
			// target value; other types leave the text unchanged.
			if (mission.missionType == MissionType.ClearTypedCell) 
			{
				labelMission.text = "Clear";
			}
			else if (mission.missionType == MissionType.PopCount) 
			{
				labelMission.text = mission.missionLevels[0].targetValue.ToString();
			}
		}
	}
}
