using System;
using System.Linq;
using UnityEngine.UI;

// The achievements: the player's rank and its EXP, each achievement's progress, and the claim of a completed step.
public class AchievementDialog : DialogController
{
	[Serializable]
	public class AssignObjects
	{
		public Text rankName;
		public Text rankEXP;
		public Text listAchievement;
	}
	public AssignObjects assignObjects = new AssignObjects();

	public override void OnShowDialog()
	{
		Set();
	}

	void Set()
	{
		AchievementDataController achievement = Singleton<AchievementDataController>.Instance;
		assignObjects.rankName.text = achievement.baseData.RankBaseData[achievement.dataOnServer.CurrentAchievementRank - 1].RankName;
		assignObjects.rankEXP.text = achievement.dataOnServer.CurrentAchievementEXP + "/" + achievement.GetMaxEXP();
		assignObjects.listAchievement.text = string.Join("\n", achievement.listAchievementItemData.Select(x => x.ID + " " + x.ProgressValue + "/" + x.RequirementValue));
	}

	// A step whose requirement is reached gives its rewards and its points toward the next rank, and the next step begins.
	public void Claim(string achievementID)
	{
		AchievementDataController achievement = Singleton<AchievementDataController>.Instance;
		AchievementDataController.AchievementItemData item = achievement.GetAchievementItemData(achievementID);
		if (item == null || item.ProgressValue < item.RequirementValue)
		{
			return;
		}
		Singleton<RewardDataController>.Instance.GotRewards(item.ListReward, true);
		achievement.IncreaseStepAchievement(achievementID);
		achievement.GotEXP(item.Point);
		Set();
	}
}
