using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ExtensionPlugins;
using CodeStage.AntiCheat.ObscuredTypes;

// Opens gift packs one by one: each opening draws the pack's rewards, grants them and shows them.
public class OpenGiftPackDialog : DialogController
{
	[System.Serializable]
	public class AssignObjects
	{
		public Image giftPackIcon;
		public Text remainingGiftPacks;
		public GameObject openButton;
		public GameObject nextButton;
		public GameObject closeButton;
		public GameObject listRewardGrid;
	}
	public AssignObjects assignObjects = new AssignObjects();

	List<ObscuredString> listGiftPack = new List<ObscuredString>();
	ObscuredString currentGiftPackID = string.Empty;

	public void Set(List<ObscuredString> listGiftPack)
	{
		// A copy, so removals here leave the caller's list alone.
		this.listGiftPack = new List<ObscuredString>(listGiftPack);
		ShowNextGiftPack();
	}

	public void Set(string giftPackID)
	{
		Set(new List<ObscuredString> { giftPackID });
	}

	void ShowNextGiftPack()
	{
		assignObjects.listRewardGrid.ClearAllChilds();
		assignObjects.nextButton.SetActive(false);

		// With nothing left, only Close is offered.
		if (listGiftPack.Count == 0)
		{
			currentGiftPackID = string.Empty;
			assignObjects.openButton.SetActive(false);
			assignObjects.closeButton.SetActive(true);
			assignObjects.remainingGiftPacks.text = "x0";
			return;
		}

		currentGiftPackID = listGiftPack[0];
		assignObjects.giftPackIcon.sprite = Resources.Load<Sprite>(currentGiftPackID + "_Icon");
		assignObjects.remainingGiftPacks.text = "x" + listGiftPack.Count;
		assignObjects.openButton.SetActive(true);
		assignObjects.closeButton.SetActive(false);
	}

	public void OpenButtonOnClick()
	{
		// Ignores clicks once the list is empty.
		if (listGiftPack.Count == 0)
		{
			return;
		}

		// Removed before the rewards are drawn. A pack whose ID is not in the reward base data is
		// still used up, with nothing granted.
		listGiftPack.RemoveAt(0);
		assignObjects.remainingGiftPacks.text = "x" + listGiftPack.Count;
		assignObjects.openButton.SetActive(false);

		List<RewardDataController.RewardData> listReward = new List<RewardDataController.RewardData>();
		// Checks that the pack exists before drawing its rewards.
		if (Singleton<RewardDataController>.Instance.baseData.giftPackRewards.listGiftPack.Find(x => x.GiftPackID == currentGiftPackID) != null)
		{
			listReward = Singleton<RewardDataController>.Instance.GetGiftPackRewards(currentGiftPackID);
			// Granted first: a frags box in the list is replaced there by the frags it gave.
			Singleton<RewardDataController>.Instance.GotRewards(listReward);
		}
		else
		{
			Debug.LogWarning("No gift pack " + currentGiftPackID + " in the reward base data");
		}

		ShowRewards(listReward);

		// Next is shown while packs remain, otherwise Close.
		assignObjects.nextButton.SetActive(listGiftPack.Count > 0);
		assignObjects.closeButton.SetActive(listGiftPack.Count == 0);
	}

	public void NextButtonOnClick()
	{
		ShowNextGiftPack();
	}

	void ShowRewards(List<RewardDataController.RewardData> listReward)
	{
		assignObjects.listRewardGrid.ClearAllChilds();

		GameObject prefab = Resources.Load<GameObject>("RewardItemBig");
		// By this point the rewards are already granted; only their display is skipped.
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
