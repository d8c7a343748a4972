/*
 * Drives one level row of an achievement: assigning achievementLevel calls RefreshLevel, which
 * shows or hides the state object groups from the level's counts, keeps at most one receivable
 * particle effect alive, formats the value text and sets the sprites. ReceiveReward optionally
 * plays the reward and coin effects in a coroutine, reports the reward to MissionManager unless
 * simulating, and then asks the owning UIAchievements to realign. That realignment calls
 * AlignAchievement on each row, which calls RefreshLevel again, so the row redraws from the
 * updated counts. achievements must be set by the parent row before any reward is received.
 */
namespace PopStarArcade
{
	using UnityEngine;
	using System.Collections;
	using System.Collections.Generic;
	using NorneFen;

	public class UIAchievementLevel : MonoBehaviour
	{
		/// <summary>
		/// Vertical space this row takes; the parent UIAchievement adds it to its running height to
		/// place the next level row below.
		/// </summary>
		public float height = 160.0f;
		/// <summary>
		/// Assigned by the parent UIAchievement right after cloning, and used by ReceiveReward to
		/// trigger AlignList.
		/// </summary>
		[System.NonSerialized]
		public UIAchievements achievements;

		/// <summary>
		/// Each group is switched on or off as a whole in RefreshLevel; the arrays may be empty but
		/// must not be null.
		/// </summary>
		public GameObject[] accomplished;
		public GameObject[] unaccomplished;
		public GameObject[] received;
		public GameObject[] receivable;
		public GameObject[] justAccomplished;
		public GameObject rewardItem;
		public GameObject receive;
		
		public UILabel labelName;
		public UILabel labelValue;
		public UILabel labelReward;
		public UISprite spriteLevelOn;
		public UISprite spriteLevelOff;
		public UISprite spriteItem;
		public UISprite spriteFrame;
		

		/// <summary>
		/// The game fx for reward.
		/// </summary>
		public GameFX rewardFX = new GameFX();


		/// <summary>
		/// The game fx for reward coin.
		/// </summary>
		public GameFX coinFX = new GameFX();



		public TweenScale scaleValue;

		public UICloneTween coinTween;
		

		/// <summary>
		/// The delay of coins flying after achievement reward.
		/// </summary>
		public float coinDelay = 2.0f;

		
		/// <summary>
		/// The data of achievement level.
		/// </summary>
		private MissionLevel mAchievementLevel;

		/// <summary>
		/// Particle instance taken over from the level type's receivableFX; holding it here lets
		/// repeated refreshes reuse one effect instead of spawning another.
		/// </summary>
		private ParticleSystem receivableInstance;
		public string disabledPostfix = "_Disable";

		public MissionLevel achievementLevel
		{
			get
			{
				return mAchievementLevel;
			}
			set
			{
				mAchievementLevel = value;
				RefreshLevel();
			}
		}

		protected virtual void Awake()
		{
			if (spriteFrame)
			{
				spriteFrame.gameObject.SetActive(true);
			}
		}

		protected virtual void Start()
		{
			
		}

		/// <summary>
		/// Every branch reads achievementLevel, so it must be assigned before this runs; the
		/// optional widgets are skipped when unset.
		/// </summary>
		public void RefreshLevel()
		{
			foreach (GameObject uiObj in accomplished)
			{
				uiObj.SetActive(achievementLevel.accomplished);
			}

			foreach (GameObject uiObj in unaccomplished)
			{
				uiObj.SetActive(!achievementLevel.accomplished);
			}

			foreach (GameObject uiObj in received)
			{
				// Received means every accomplishment has been rewarded and there was at least
				// one: accomCount 2 and rewardedCount 2 turns it on, 0 and 0 leaves it off.
				uiObj.SetActive(achievementLevel.accomCount != 0 && achievementLevel.accomCount == achievementLevel.rewardedCount);
			}

			foreach (GameObject uiObj in receivable)
			{
				// Receivable while some accomplishments are still unrewarded, e.g. accomCount 3
				// and rewardedCount 1 leaves two pending.
				uiObj.SetActive(achievementLevel.accomCount > achievementLevel.rewardedCount);
			}

			foreach (GameObject uiObj in justAccomplished)
			{
				uiObj.SetActive(achievementLevel.justAccomplished);
			}

			// Parent and instantiate are set before Play so the spawned effect sits under
			// spriteLevelOn.
			achievementLevel.levelType.receivableFX.parent = spriteLevelOn.transform;
			achievementLevel.levelType.receivableFX.instantiate = true;
			if (achievementLevel.receivable)
			{
				if (receivableInstance == null)
				{
					// Only plays when no instance is held, so calling RefreshLevel again during
					// realignment does not stack effects.
					achievementLevel.levelType.receivableFX.Play(this);
					receivableInstance = achievementLevel.levelType.receivableFX.psInstance;
					if (receivableInstance != null)
					{
						NGUITools.SetLayer(receivableInstance.gameObject, gameObject.layer);
					}

					// The instance now belongs to this row, so the GameFX's own reference is
					// cleared.
					achievementLevel.levelType.receivableFX.psInstance = null;
				}
			}
			else
			{
				if (receivableInstance != null)
				{
					Destroy(receivableInstance.gameObject);
				}
			}

			if (receive != null)
			{
				receive.SetActive(achievementLevel.accomCount > achievementLevel.rewardedCount);
			}

			if (rewardItem != null)
			{
				rewardItem.SetActive(achievementLevel.reward.rewardType == MissionRewardType.Item);
			}

			if(labelName != null)
			{
				labelName.text = NorneFen.LocalizationManager.instance.Get(achievementLevel.levelName);
			}

			if (labelValue != null)
			{
				string value = string.Empty;

				// Builds text such as "5,000x3 (4/10)": targetValue 5000, targetContCount 3, and
				// count 4 of targetCount 10.
				if (!achievementLevel.hideValue && achievementLevel.targetValue > 0.0f)
				{
					value = achievementLevel.targetValue.ToString("N0");
				}
				if (achievementLevel.targetContCount > 1)
				{
					if (string.IsNullOrEmpty(value) == false) { value += "x"; }
					value += achievementLevel.targetContCount.ToString();
				}
				if (achievementLevel.targetCount > 1)
				{
					value += " (" + achievementLevel.count.ToString("N0") + "/" + achievementLevel.targetCount.ToString("N0") + ")";
				}
				// With a hidden or zero target and a single repeat, the text falls back to the
				// bare targetContCount, e.g. "1".
				if (value == string.Empty)
				{
					value = achievementLevel.targetContCount.ToString();
				}

				if (string.IsNullOrEmpty(achievementLevel.mission.valueFormat))
				{
					labelValue.text = value;
				}
				else
				{
					// The localized valueFormat receives the built text as its {0} argument.
					labelValue.text = string.Format(LocalizationManager.instance.Get(achievementLevel.mission.valueFormat), value);
				}
			}

			if (spriteLevelOn != null)
			{
				spriteLevelOn.spriteName = achievementLevel.levelType.onSpriteName;
				spriteLevelOn.MakePixelPerfect();
			}
			
			if (spriteLevelOff != null)
			{
				spriteLevelOff.spriteName = achievementLevel.levelType.offSpriteName;
				spriteLevelOff.MakePixelPerfect();
			}
			
			// Reward icon and amount are shown only when the reward names an item template by
			// guid.
			if (!string.IsNullOrEmpty(achievementLevel.reward.rewardGuid))
			{
				if (spriteItem != null)
				{
					// The icon is the shop small icon of the template found for the reward guid.
					spriteItem.spriteName = (ItemManager.instance.GetTemplateByGuid(achievementLevel.reward.rewardGuid) as ItemTemplate).shopSmallIconName;
				}

				if (labelReward != null)
				{
					labelReward.text = achievementLevel.reward.rewardValue.ToString();
				}
			}
			
			if (scaleValue != null)
			{
				// The scale tween on the value runs only while the level is not yet accomplished.
				scaleValue.enabled = !achievementLevel.accomplished;
			}
		}

		/// <summary>
		/// Parameterless entry that performs a real reward rather than a simulated one.
		/// </summary>
		public void OnReceiveReward()
		{
			ReceiveReward(false);
		}

		public void ReceiveReward(bool simulate)
		{
			if (spriteItem != null && achievementLevel.reward.rewardType == MissionRewardType.Item)
			{
				// Unity runs a started coroutine up to its first yield at once, so
				// ProcessRewardItem reads the counts before RewardAchievement is called below.
				StartCoroutine(ProcessRewardItem(simulate));
			}

			if (!simulate)
			{
				MissionManager.instance.RewardAchievement(achievementLevel);
			}

			// Realigning the list refreshes every level row, so the receive button and the state
			// groups follow the new counts.
			achievements.AlignList();
		}

		private IEnumerator ProcessRewardItem(bool simulate)
		{
			// Simulated gives one rewardValue; otherwise pending times value, e.g. (3 - 1) * 50 =
			// 100.
			int rewardCount = simulate ? (int)(achievementLevel.reward.rewardValue) : ((achievementLevel.accomCount - achievementLevel.rewardedCount) * (int)(achievementLevel.reward.rewardValue));

			// The receivable effect is removed and the field cleared so a later refresh may create
			// a new one.
			if (receivableInstance)
			{
				Destroy(receivableInstance.gameObject);
				receivableInstance = null;
			}

			rewardFX.Play(this);
			if (rewardFX.psInstance)
			{
				NGUITools.SetLayer(rewardFX.psInstance.gameObject, gameObject.layer);
			}

			// Coins start only after coinDelay seconds, letting the reward effect play first.
			yield return new WaitForSeconds(coinDelay);

			coinTween.Play(rewardCount);

			// One coin effect per counted coin, spaced by the tween's interval: 100 coins play the
			// effect 100 times.
			for (int i = 0; i < rewardCount; i++)
			{
				coinFX.parent = spriteItem.transform;
				coinFX.Play(this);
				if (coinFX.psInstance)
				{
					NGUITools.SetLayer(coinFX.psInstance.gameObject, gameObject.layer);
				}

				yield return new WaitForSeconds(coinTween.interval);
			}
		}
	}
}
