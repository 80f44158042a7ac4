using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ExtensionPlugins;

// The gift center: a reward a day for logging in, the gifts for the time played today, and the Facebook gifts.
public class GiftCenterDialog : DialogController
{
	[Serializable]
	public class AssignObjects
	{
		public GameObject listDailyLoginRoot;
		public GameObject listDailyOnlineRoot;
		public Text onlineMinutes;
		public FacebookGiftPanel facebookGiftPanel;
	}
	public AssignObjects assignObjects = new AssignObjects();

	public override void OnShowDialog()
	{
		Set();
		assignObjects.facebookGiftPanel.Set();
	}

	void Set()
	{
		GiftCenterDataController giftCenter = Singleton<GiftCenterDataController>.Instance;
		int day = GetDailyLoginDay();
		bool isCanClaim = giftCenter.IsCanGetDailyLoginReward();
		// Cleared before filling, so showing the dialog again or claiming does not stack duplicate
		// rows.
		assignObjects.listDailyLoginRoot.ClearAllChilds();
		for (int i = 0; i < giftCenter.baseData.dailyLogin.listReward.Count; i++)
		{
			// Rewards are numbered from 1. Rows before today are claimed, and today's row is
			// claimed if already taken, otherwise claimable. Example: day 2 not yet claimed marks
			// rows 1–2 claimed and row 3 claimable.
			assignObjects.listDailyLoginRoot.AddChild(Resources.Load<GameObject>("RewardItemInDailyLogin")).GetComponent<RewardItemInDailyLogin>()
				.Set(giftCenter.baseData.dailyLogin.listReward[i], i + 1, i < day || (i == day && !isCanClaim), i == day && isCanClaim);
		}

		// Shown in minutes, the unit ClaimDailyOnlineGift compares gift.Time against.
		assignObjects.onlineMinutes.text = (Singleton<StatsDataController>.Instance.onlineTime.DailyOnlineTime / 60).ToString();
		assignObjects.listDailyOnlineRoot.ClearAllChilds();
		foreach (GiftCenterDataController.DailyOnlineBaseData.Gift gift in giftCenter.baseData.dailyOnline.listGift)
		{
			foreach (RewardDataController.RewardData rewardData in gift.listReward)
			{
				assignObjects.listDailyOnlineRoot.AddChild(Resources.Load<GameObject>("RewardItemBig")).GetComponent<RewardItem>().Set(rewardData);
			}
		}
	}

	// The day of the login rewards: the days since the first check-in, the list starting again after its last day.
	int GetDailyLoginDay()
	{
		GiftCenterDataController giftCenter = Singleton<GiftCenterDataController>.Instance;
		if (giftCenter.dataOnServer.firstDayCheckIn == string.Empty)
		{
			return 0;
		}
		// Both dates are midnights, so Days counts whole days. Example: the first check-in ten
		// days ago with seven rewards gives day 3. listReward must not be empty.
		TimeSpan days = DateTime.Parse(Today()) - DateTime.Parse(giftCenter.dataOnServer.firstDayCheckIn);
		return days.Days % giftCenter.baseData.dailyLogin.listReward.Count;
	}

	string Today()
	{
		// The server's date, not the device clock, written in the sortable "s" form that
		// DateTime.Parse reads back.
		return Singleton<StatsDataController>.Instance.serverTime.Date.ToString("s");
	}

	public void ClaimDailyLoginReward()
	{
		GiftCenterDataController giftCenter = Singleton<GiftCenterDataController>.Instance;
		if (!giftCenter.IsCanGetDailyLoginReward())
		{
			return;
		}
		// Picked before firstDayCheckIn is set, so the first claim takes reward 0.
		RewardDataController.RewardData rewardData = giftCenter.baseData.dailyLogin.listReward[GetDailyLoginDay()];
		if (giftCenter.dataOnServer.firstDayCheckIn == string.Empty)
		{
			giftCenter.dataOnServer.firstDayCheckIn = Today();
		}
		giftCenter.dataOnServer.lastDayCheckIn = Today();
		giftCenter.SaveDataOnServer();
		Singleton<RewardDataController>.Instance.GotRewards(new List<RewardDataController.RewardData> { new RewardDataController.RewardData { RewardID = rewardData.RewardID, Quantity = rewardData.Quantity } }, true);
		Set();
	}

	// A gift whose time played today has come, once a day; its quantities grow with the player's level.
	public void ClaimDailyOnlineGift(string giftID)
	{
		GiftCenterDataController giftCenter = Singleton<GiftCenterDataController>.Instance;
		GiftCenterDataController.DailyOnlineBaseData.Gift gift = giftCenter.GetDailyOnlineGiftByID(giftID);
		if (gift == null || gift.Time > Singleton<StatsDataController>.Instance.onlineTime.DailyOnlineTime / 60
			|| giftCenter.dataOnServer.listDailyOnlineGiftClaimedID.Contains(giftID))
		{
			return;
		}
		giftCenter.dataOnServer.listDailyOnlineGiftClaimedID.Add(giftID);
		giftCenter.SaveDataOnServer();
		int level = Singleton<CharacterDataController>.Instance.dataOnServer.Level;
		Singleton<RewardDataController>.Instance.GotRewards(gift.listReward.ConvertAll(x => new RewardDataController.RewardData { RewardID = x.RewardID,
			Quantity = Master.IncreaseValues((int)x.Quantity, level - 1, giftCenter.baseData.dailyOnline.IncreasePercentQuantityPerLevel) }), true);
		Set();
	}
}
