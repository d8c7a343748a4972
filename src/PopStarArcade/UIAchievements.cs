/*
 * Builds and lays out the achievement list. Start hides the row template, gives the list anchor a
 * frame before and after enabling it, then RefreshList clones the template once per mission from
 * MissionManager and stacks the clones downward by their heights. AlignList re-stacks the existing
 * rows after one changes height, as when a row is opened or a reward is received. OnDestroy clears
 * the justAccomplished flag on every level of every achievement.
 */
namespace PopStarArcade
{
	using UnityEngine;
	using System.Collections;
	using System.Collections.Generic;
	using NorneFen;
	using NorneFen.Util;
	using NorneFen.Network;

	public class UIAchievements : MonoBehaviour
	{
		/// <summary>
		/// The achievement prefab.
		/// </summary>
		public UIAchievement achievement;

		/// <summary>
		/// The anchor for achievement list.
		/// </summary>
		public UIAnchor listAnchor;


		/// <summary>
		/// The UIAchievement list.
		/// </summary>
		private List<UIAchievement> mAchievements = new List<UIAchievement>();

		protected IEnumerator Start()
		{
			achievement.gameObject.SetActive(false);

			if (listAnchor)
			{
				// One frame before and one after enabling the anchor, so the rows are built only
				// after the anchor has had a frame to apply.
				yield return null;
				listAnchor.enabled = true;
				yield return null;
			}

			RefreshList();
		}

		protected virtual void OnDestroy()
		{
			// Outside play mode, or with no MissionManager, there is no mission data to reset.
			if (Application.isPlaying == false || MissionManager.instance == null)
			{
				return;
			}

			// just모두 없애기.
			foreach (MissionData achievement in MissionManager.instance.achievements)
			{
				foreach (MissionLevel level in achievement.missionLevels)
				{
					level.justAccomplished = false;
				}
			}
		}



		/// <summary>
		/// Refresh the list
		/// </summary>
		public void RefreshList()
		{
			foreach (UIAchievement achievement in mAchievements)
			{
				Destroy(achievement.gameObject);
			}

			mAchievements.Clear();

			// Rows are stacked from the template's position: with the template at y = -20 the
			// first row goes to y = -20, and a row of height 90 puts the next at y = -110.
			float height = -this.achievement.transform.localPosition.y;

			foreach (MissionData missionData in MissionManager.instance.achievements)
			{
				// PlayGame and ContPlayGame missions are left out when the network client type is
				// "Dummy".
				if ((missionData.missionType == MissionType.PlayGame || missionData.missionType == MissionType.ContPlayGame)
				    && NetworkManager.instance.clientType == "Dummy")
				{
					continue;
				}
				UIAchievement achievement2 = Generic.Instantiate<UIAchievement>(this.achievement);

				achievement2.achievements = this;
				
				achievement2.gameObject.SetActive(true);
				// Assigning the data runs RefreshAchievement, which sets the row height that the
				// next lines read.
				achievement2.achievement = missionData;
				Vector3 achievementPos = achievement2.transform.localPosition;
				achievementPos.y = -height;
				achievement2.transform.localPosition = achievementPos;

				height += achievement2.height;

				mAchievements.Add(achievement2);
			}
		}

		/// <summary>
		/// Align the list.
		/// </summary>
		public void AlignList()
		{
			float height = -this.achievement.transform.localPosition.y;

			foreach (UIAchievement achievement in mAchievements)
			{
				// Recomputes the row's height and level positions before it is read below.
				achievement.AlignAchievement();
				Vector3 achievementPos = achievement.transform.localPosition;
				achievementPos.y = -height;
				achievement.transform.localPosition = achievementPos;

				height += achievement.height;
			}
		}
	}
}
