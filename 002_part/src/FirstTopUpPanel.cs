/*
 * Shows the first top-up offer and opens the general top-up dialog. Set copies the offer's
 * description from the top-up data controller's base data and rebuilds the reward list. DoTopUp
 * plays this panel's close animation, then opens the top-up dialog half a second later.
 */
using UnityEngine;
using System;
using ExtensionPlugins;

public class FirstTopUpPanel : MonoBehaviour
{
	[Serializable]
	public class AssignObjects
	{
		public UnityEngine.UI.Text description;
		public GameObject listRewardRoot;
		public GameObject pf_rewardItem;
	}
	public AssignObjects assignObjects = new AssignObjects();

	void Start ()
	{
		Set();
	}

	public void Set()
	{
		assignObjects.description.text = Singleton<TopUpDataController>.Instance.baseData.FirstTopUp.Description;

		// Clear the old reward rows first, so calling Set again does not stack a second copy of
		// every reward.
		assignObjects.listRewardRoot.ClearAllChilds();

		foreach (var reward in Singleton<TopUpDataController>.Instance.baseData.FirstTopUp.ListReward)
		{
			// Each reward gets its own instance of the reward prefab under the list root, and that
			// instance must carry a RewardItem component.
			RewardItem rewardItem = assignObjects.listRewardRoot.AddChild(assignObjects.pf_rewardItem, 1.2f).GetComponent<RewardItem>();
			rewardItem.Set(reward, false, false);
		}
	}

	public void DoTopUp()
	{
		Close();
		// The half-second wait is passed this panel as its owner, so the close animation can start
		// before the top-up dialog opens.
		ExtensionPlugins.Extension.WaitAndDo (0.5f, () => {
			Singleton<UIMenuController>.Instance.ShowTopUpDialog();
		}, this);
	}

	public void Show()
	{
		GetComponent<Animator>().Play("Show");
	}

	public void Close()
	{
		GetComponent<Animator>().Play("Close");
	}
}
