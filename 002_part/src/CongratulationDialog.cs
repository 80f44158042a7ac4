using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ExtensionPlugins;

// Shows what the player just got: a list of rewards, weapon frags or gemstones, or the new level.
public class CongratulationDialog : DialogController
{
	public enum Type
	{
		GotReward,
		GotWeaponFrags,
		GotGemstone,
		LevelUp
	}

	[System.Serializable]
	public class AssignObjects
	{
		public GameObject rewardsRoot;
		public GameObject listRewardGrid;

		public GameObject levelUpRoot;
		public Text level;
		public Text points;
	}
	public AssignObjects assignObjects = new AssignObjects();

	public List<RewardDataController.RewardData> listReward = new List<RewardDataController.RewardData>();

	public void Set(Type type, List<RewardDataController.RewardData> listReward = null)
	{
		this.listReward = listReward ?? new List<RewardDataController.RewardData>();

		bool isLevelUp = type == Type.LevelUp;
		assignObjects.levelUpRoot.SetActive(isLevelUp);
		assignObjects.rewardsRoot.SetActive(!isLevelUp);

		if (isLevelUp)
		{
			SetLevelUp();
		}
		else
		{
			SetRewards();
		}
	}

	void SetLevelUp()
	{
		assignObjects.level.text = Singleton<CharacterDataController>.Instance.dataOnServer.Level.ToString();
		assignObjects.points.text = Singleton<CharacterDataController>.Instance.dataOnServer.Points.ToString();
	}

	// Each reward is drawn by a RewardItem, which picks the icon from the reward ID.
	void SetRewards()
	{
		assignObjects.listRewardGrid.ClearAllChilds();

		GameObject prefab = Resources.Load<GameObject>("RewardItemBig");
		if (prefab == null)
		{
			Debug.LogWarning("No prefab RewardItemBig: the rewards are not drawn");
			return;
		}

		foreach (RewardDataController.RewardData rewardData in listReward)
		{
			assignObjects.listRewardGrid.AddChild(prefab).GetComponent<RewardItem>().Set(rewardData);
		}
	}
}
