namespace PopStarArcade
{
	using UnityEngine;
	using NorneFen;
	using NorneFen.UI;

	/// <summary>
	/// Pop-up showing the name of an achievement and the sprite of the level just reached.
	/// </summary>
	public class UIAchievementAlert : MonoBehaviour
	{
		/// <summary>
		/// The label for achievement name.
		/// </summary>
		public UILabel labelName;

		/// <summary>
		/// The sprite for achievement level.
		/// </summary>
		public UISprite spriteLevel;



		/// <summary>
		/// The data of achievement.
		/// </summary>
		private MissionData mAchievement;

		/// <summary>
		/// The debut effector for this achievement alert.
		/// </summary>
		private iTweenDebut mDebut;


		/// <summary>
		/// The data of achievement.
		/// </summary>
		public MissionData achievement
		{
			get
			{
				return mAchievement;
			}
			set
			{
				mAchievement = value;
				RefreshAchievement();
			}
		}

		public float duration
		{
			get
			{
				// Zero when no iTweenDebut component is on this object.
				return mDebut ? (mDebut.showTime + mDebut.showDuration) : 0.0f;
			}
		}

		public float hideDuration
		{
			get
			{
				return mDebut ? mDebut.hideDuration : 0.0f;
			}
		}

		private void Awake()
		{
			mDebut = GetComponent<iTweenDebut>();
		}

		/// <summary>
		/// Refresh this achievement
		/// </summary>
		public void RefreshAchievement()
		{
			if (labelName)
			{
				labelName.text = LocalizationManager.instance.Get(achievement.missionName);
			}
			if (spriteLevel)
			{
				// If several levels are flagged as just accomplished, the last one in the list
				// wins. The sprite line below needs at least one flagged level.
				MissionLevel accomplishedLevel = null;
				for (int i = 0; i < achievement.missionLevels.Count; ++i)
				{
					MissionLevel level = achievement.missionLevels[i];

					if (level.justAccomplished)
					{
						accomplishedLevel = level;
					}
				}
				spriteLevel.spriteName = accomplishedLevel.levelType.onSpriteName;
			}

		}
	}
}
