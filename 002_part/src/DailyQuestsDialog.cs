using System;
using System.Linq;
using UnityEngine.UI;

// The daily quests: each quest's description, progress and rewards, and the claim of a finished one.
public class DailyQuestsDialog : DialogController
{
	[Serializable]
	public class AssignObjects
	{
		public Text listDailyQuest;
	}
	public AssignObjects assignObjects = new AssignObjects();

	public override void OnShowDialog()
	{
		Set();
	}

	void Set()
	{
		// One line per quest in the base data, e.g. "ID Description 2/5 RewardID 100"; a quest
		// with no player entry shows 0 progress.
		assignObjects.listDailyQuest.text = string.Join("\n", Singleton<DailyQuestDataController>.Instance.baseData.ListDailyQuest.Select(x =>
			x.ID + " " + x.Description + " " + GetProgressValue(x.ID) + "/" + x.RequirementValue + " " + string.Join(", ", x.ListReward.Select(r => r.RewardID + " " + r.Quantity))));
	}

	int GetProgressValue(string dailyQuestID)
	{
		DailyQuestDataController.DailyQuestDataOnServer dailyQuest = Singleton<DailyQuestDataController>.Instance.GetDailyQuestDataOnServer(dailyQuestID);
		return dailyQuest != null ? (int)dailyQuest.ProgressValue : 0;
	}

	// A quest whose requirement is reached gives its rewards once.
	public void Claim(string dailyQuestID)
	{
		DailyQuestDataController controller = Singleton<DailyQuestDataController>.Instance;
		DailyQuestDataController.DailyQuestBaseData baseData = controller.GetDailyQuestBaseData(dailyQuestID);
		DailyQuestDataController.DailyQuestDataOnServer dailyQuest = controller.GetDailyQuestDataOnServer(dailyQuestID);
		if (baseData == null || dailyQuest == null || dailyQuest.IsClaimed || dailyQuest.ProgressValue < baseData.RequirementValue)
		{
			return;
		}
		// Marked and saved before the rewards are given, so a repeated Claim returns early.
		dailyQuest.IsClaimed = true;
		controller.SaveDataOnServer();
		Singleton<RewardDataController>.Instance.GotRewards(baseData.ListReward, true);
		Set();
	}
}
