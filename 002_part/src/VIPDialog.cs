using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

// The VIP levels: the player's level, the gems still to top up for the next one, and each level's benefits.
public class VIPDialog : DialogController
{
	[Serializable]
	public class AssignObjects
	{
		[Serializable]
		public class Level
		{
			public Text vip;
			public Text topUpRequire;
			public Text benefits;
			public GameObject reached;
			public GameObject prevButton;
			public GameObject nextButton;
		}

		public Text currentVIP;
		public Image topUpProgress;
		public Text topUpValue;
		public GameObject nextVIPRoot;
		public Text nextVIP;
		public GameObject maxVIP;

		// The level the player browses.
		public Level level = new Level();
	}
	public AssignObjects assignObjects = new AssignObjects();

	// An index into the VIP levels; -1 until Set picks the level to show.
	int shownLevelIndex = -1;

	public override void OnShowDialog()
	{
		Set();
	}

	public void Set()
	{
		VIPDataController vipDataController = Singleton<VIPDataController>.Instance;
		List<VIPDataController.VIPData> listVIP = vipDataController.baseData.ListVIP;
		int currentVIP = vipDataController.dataOnServer.CurrentVIP;
		int totalTopUp = Singleton<TopUpDataController>.Instance.dataOnServer.TotalTopUp;

		assignObjects.currentVIP.text = currentVIP > 0 ? "VIP " + currentVIP : "VIP";

		// The next level is the first one above the current; the bar fills toward its top-up requirement.
		VIPDataController.VIPData nextVIPData = listVIP.Find(x => (int)x.VIP > currentVIP);
		if (nextVIPData != null)
		{
			int topUpRequire = nextVIPData.TopUpRequire;
			assignObjects.nextVIPRoot.SetActive(true);
			assignObjects.maxVIP.SetActive(false);
			assignObjects.nextVIP.text = "VIP " + nextVIPData.VIP;
			assignObjects.topUpValue.text = totalTopUp + "/" + topUpRequire;
			assignObjects.topUpProgress.fillAmount = topUpRequire > 0 ? Mathf.Clamp01((float)totalTopUp / topUpRequire) : 1f;
		}
		else
		{
			assignObjects.nextVIPRoot.SetActive(false);
			assignObjects.maxVIP.SetActive(true);
			assignObjects.topUpValue.text = totalTopUp.ToString();
			assignObjects.topUpProgress.fillAmount = 1f;
		}

		// At first the player's level is shown (or the first level, before any), and stays browsed after.
		if (shownLevelIndex < 0 || shownLevelIndex >= listVIP.Count)
		{
			int currentIndex = listVIP.FindIndex(x => (int)x.VIP == currentVIP);
			shownLevelIndex = currentIndex >= 0 ? currentIndex : 0;
		}
		SetLevel();
	}

	void SetLevel()
	{
		List<VIPDataController.VIPData> listVIP = Singleton<VIPDataController>.Instance.baseData.ListVIP;
		if (listVIP.Count == 0)
		{
			return;
		}
		VIPDataController.VIPData vipData = listVIP[shownLevelIndex];
		assignObjects.level.vip.text = "VIP " + vipData.VIP;
		assignObjects.level.topUpRequire.text = vipData.TopUpRequire.ToString();
		assignObjects.level.reached.SetActive((int)vipData.VIP <= (int)Singleton<VIPDataController>.Instance.dataOnServer.CurrentVIP);

		// One line per benefit, e.g. "BonusEXP +5%" in the player's language.
		List<string> lines = new List<string>();
		foreach (VIPDataController.Benefit benefit in vipData.ListBenefit)
		{
			lines.Add(ScriptLocalization.Get("VIP/" + benefit.ID) + " +" + benefit.Value + "%");
		}
		assignObjects.level.benefits.text = string.Join("\n", lines.ToArray());

		assignObjects.level.prevButton.SetActive(shownLevelIndex > 0);
		assignObjects.level.nextButton.SetActive(shownLevelIndex < listVIP.Count - 1);
	}

	public void NextLevel()
	{
		if (shownLevelIndex < Singleton<VIPDataController>.Instance.baseData.ListVIP.Count - 1)
		{
			shownLevelIndex++;
			SetLevel();
		}
	}

	public void PrevLevel()
	{
		if (shownLevelIndex > 0)
		{
			shownLevelIndex--;
			SetLevel();
		}
	}

	// Levels are reached by topping up gems.
	public void TopUpButtonOnClick()
	{
		DialogController.Show("TopUpDialog");
	}
}
