namespace PopStarArcade
{
	using UnityEngine;
	using System.Collections.Generic;
	using NorneFen;
	using NorneFen.Util;

	/// <summary>
	/// One expandable row in the achievement list. Its height drives the layout of the rows below
	/// it.
	/// </summary>
	public class UIAchievement : MonoBehaviour
	{
		/// <summary>
		/// The achievements to which this achievement belongs.
		/// </summary>
		[System.NonSerialized]
		public UIAchievements achievements;
		/// <summary>
		/// The achievement level.
		/// </summary>
		public UIAchievementLevel achievementLevel;


		/// <summary>
		/// The achievement label for name of achievement
		/// </summary>
		public UILabel labelName;

		/// <summary>
		/// The achievement label for desc of achievement
		/// </summary>
		public UILabel labelDesc;

		/// <summary>
		/// The achievement label for reward_levels of achievement
		/// </summary>
		public UILabel labelReceivable;

		/// <summary>
		/// The object for receivable count.
		/// </summary>
		public GameObject objectReceivable;

		/// <summary>
		/// The sprite frame.
		/// </summary>
		public UISprite spriteFrame;






		/// <summary>
		/// The height margin.
		/// </summary>
		public float heightMargin = 30.0f;


		/// <summary>
		/// The closed height.
		/// </summary>
		public float closedHeight = 60.0f;


		/// <summary>
		/// The current height.
		/// </summary>
		private float mHeight;
		

		/// <summary>
		/// The achievement levels.
		/// </summary>
		private List<UIAchievementLevel> mLevels = new List<UIAchievementLevel>();


		/// <summary>
		/// The open flag.
		/// </summary>
		private bool mOpened;


		/// <summary>
		/// The data of achievement.
		/// </summary>
		private MissionData mAchievement;

		/// <summary>
		/// Example: a closed row with the defaults is 60 + 30 = 90 units tall.
		/// </summary>
		public float height
		{
			get
			{
				return mHeight + heightMargin;
			}
		}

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

		protected virtual void Awake()
		{
			achievementLevel.gameObject.SetActive(false);
		}

		protected virtual void Start()
		{

		}

		/// <summary>
		/// Toggle the open flag
		/// </summary>
		public void ToggleOpen()
		{
			// AlignList must run after the refresh so the rows below move by the new height.
			mOpened = !mOpened;
			RefreshAchievement();
			achievements.AlignList();
		}

		/// <summary>
		/// Refresh this achievement
		/// </summary>
		public void RefreshAchievement()
		{
			// Rebuilds the level rows from scratch. Callers that only need new positions should
			// use AlignAchievement, which keeps the existing level objects.
			if (labelName)
			{
				labelName.text = LocalizationManager.instance.Get(achievement.missionName);
			}

			foreach (UIAchievementLevel level in mLevels)
			{
				Destroy(level.gameObject);
			}
			mLevels.Clear();

			if (labelReceivable)
			{
				int totalReceivableCount = achievement.recievableCount;
				if (objectReceivable)
				{
					objectReceivable.SetActive(totalReceivableCount > 0);
				}
				labelReceivable.text = totalReceivableCount.ToString("N0");
			}

			if (mOpened)
			{
				// The first level row starts where the template row sits, measured downward from
				// this row's origin.
				mHeight = -achievementLevel.transform.localPosition.y;
				if (labelDesc)
				{
					labelDesc.text = LocalizationManager.instance.Get(achievement.missionDesc);
					// An empty description gives its space back, so the level rows move up by the
					// label height.
					if (string.IsNullOrEmpty(labelDesc.text))
					{
						mHeight -= labelDesc.height;
						labelDesc.gameObject.SetActive(false);
					}
					else
					{
						labelDesc.gameObject.SetActive(true);
					}
				}

				foreach (MissionLevel level in achievement.missionLevels)
				{
					UIAchievementLevel uiAchievementLevel = Generic.Instantiate<UIAchievementLevel>(achievementLevel);

					uiAchievementLevel.achievements = achievements;
					uiAchievementLevel.gameObject.SetActive(true);
					uiAchievementLevel.achievementLevel = level;
					Vector3 levelPos = uiAchievementLevel.transform.localPosition;
					// Rows stack downward: each y is the negative of the height accumulated so
					// far.
					levelPos.y = -mHeight;
					uiAchievementLevel.transform.localPosition = levelPos;

					mHeight += uiAchievementLevel.height;

					mLevels.Add(uiAchievementLevel);
				}
			}
			else
			{
				mHeight = closedHeight;
				if (labelDesc)
				{
					labelDesc.gameObject.SetActive(false);
				}
			}
		}

		/// <summary>
		/// Aligns this achievement
		/// </summary>
		public void AlignAchievement()
		{
			// Same layout as RefreshAchievement, but it reuses the existing level rows and
			// refreshes them in place.
			if (labelReceivable)
			{
				int totalReceivableCount = achievement.recievableCount;
				if (objectReceivable)
				{
					objectReceivable.SetActive(totalReceivableCount > 0);
				}
				labelReceivable.text = totalReceivableCount.ToString("N0");
			}
			
			if (mOpened)
			{
				mHeight = -achievementLevel.transform.localPosition.y;
				if (labelDesc)
				{
					labelDesc.text = LocalizationManager.instance.Get(achievement.missionDesc);
					if (string.IsNullOrEmpty(labelDesc.text))
					{
						mHeight -= labelDesc.height;
						labelDesc.gameObject.SetActive(false);
					}
					else
					{
						labelDesc.gameObject.SetActive(true);
					}
				}

				foreach (UIAchievementLevel uiAchievementLevel in mLevels)
				{
					uiAchievementLevel.RefreshLevel();
					Vector3 levelPos = uiAchievementLevel.transform.localPosition;
					levelPos.y = -mHeight;
					uiAchievementLevel.transform.localPosition = levelPos;

					mHeight += uiAchievementLevel.height;
				}
			}
			else
			{
				mHeight = closedHeight;
				if (labelDesc)
				{
					labelDesc.gameObject.SetActive(false);
				}
			}
		}
	}
}
