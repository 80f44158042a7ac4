using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

// Free gems for a rewarded video: one of the amounts the ad settings list.
public class GetFreeGemDialog : DialogController
{
	public void WatchVideoButtonOnClick()
	{
		Singleton<AdsController>.Instance.ShowRewardedVideo(() =>
		{
			List<ObscuredInt> gems = Singleton<AdsController>.Instance.baseData.GemGetWhenWatchVideoAd;
			RewardDataController.RewardData rewardData = new RewardDataController.RewardData { RewardID = "Gem", Quantity = gems[UnityEngine.Random.Range(0, gems.Count)] };
			Singleton<RewardDataController>.Instance.GotRewards(new List<RewardDataController.RewardData> { rewardData }, true);
		});
	}
}
