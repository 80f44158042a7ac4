using System;
using UnityEngine;
using ExtensionPlugins;

// The leaderboards, PvP by kills and zombie by scores: the top players, the player's own place, and the ranking rewards when due.
public class RankingDialog : DialogController
{
	[Serializable]
	public class AssignObjects
	{
		public GameObject listRoot;
		public RankingPlayerItem myRanking;
		public GameObject claimButton;
	}
	public AssignObjects assignObjects = new AssignObjects();

	public RankingDataController.RankingType rankingType;

	public override void OnShowDialog()
	{
		// Opening the dialog always shows the PvP board first.
		Show(RankingDataController.RankingType.TotalKills);
	}

	public void Show(RankingDataController.RankingType rankingType)
	{
		this.rankingType = rankingType;
		RankingDataController ranking = Singleton<RankingDataController>.Instance;
		// Places 0 to 50 are asked for; the list is emptied each time the answer arrives, so
		// showing the dialog again replaces the rows instead of adding to them.
		ranking.GetListPlayerRankingByPositions(rankingType, new int[] { 0, 50 }, (list) =>
		{
			assignObjects.listRoot.ClearAllChilds();
			foreach (CharacterDataController.PublisherData data in list)
			{
				assignObjects.listRoot.AddChild(Resources.Load<GameObject>("RankingPlayerItem")).GetComponent<RankingPlayerItem>().Set(data, rankingType);
			}
		});
		ranking.GetMyRanking(rankingType, (data) => assignObjects.myRanking.Set(data, rankingType));
		// Set from flags already held, without waiting for GetMyRanking to answer.
		assignObjects.claimButton.SetActive(IsCanClaim());
	}

	bool IsCanClaim()
	{
		RankingDataController ranking = Singleton<RankingDataController>.Instance;
		return rankingType == RankingDataController.RankingType.TotalKills ? ranking.isCanGetRankingRewardsPVP : ranking.isCanGetRankingRewardsZombie;
	}

	// The rewards of the band the player's place falls in, once a day.
	public void ClaimButtonOnClick()
	{
		if (!IsCanClaim())
		{
			return;
		}
		RankingDataController ranking = Singleton<RankingDataController>.Instance;
		bool isPVP = rankingType == RankingDataController.RankingType.TotalKills;
		int position = isPVP ? ranking.myRankingDataPVP.RankPosition : ranking.myRankingDataZombie.RankPosition;
		// A band covers both of its ends: Positions [1, 10] takes places 1 and 10.
		RankingDataController.Rewards rewards = (isPVP ? ranking.baseData.ListRewardPVP : ranking.baseData.ListRewardZombie).Find(x => position >= x.Positions[0] && position <= x.Positions[1]);
		// The server day at midnight in the sortable "s" format, so the claim day does not depend
		// on the device's culture.
		string today = Singleton<StatsDataController>.Instance.serverTime.Date.ToString("s");
		// The flag is cleared before the rewards are given, so a second click returns at the
		// IsCanClaim check.
		if (isPVP)
		{
			ranking.dataOnServer.DayClaimedRewardPVP = today;
			ranking.isCanGetRankingRewardsPVP = false;
		}
		else
		{
			ranking.dataOnServer.DayClaimedRewardZombie = today;
			ranking.isCanGetRankingRewardsZombie = false;
		}
		ranking.SaveDataOnServer();
		Singleton<RewardDataController>.Instance.GotRewards(rewards.ListReward, true);
		assignObjects.claimButton.SetActive(false);
	}
}
