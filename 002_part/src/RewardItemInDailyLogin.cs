/*
 * Daily-login reward cell: shows the reward with its quantity and the day number. Once claimed,
 * the normal background is swapped for the claimed one and a tick appears; the claimable highlight
 * is set independently of both.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using EnhancedUI.EnhancedScroller;
using CodeStage.AntiCheat.ObscuredTypes;

public class RewardItemInDailyLogin : RewardItem
{
	public Image bgClaimed;
	public Image bgIsCanClaim;
	public Text txtDay;

	public GameObject tickIcon;

	public void Set(RewardDataController.RewardData rewardData, int day, bool isClaimed = false, bool isCanClaim = false)
	{
		base.Set (rewardData);
		txtDay.text = day.ToString ();
		bg.gameObject.SetActive (!isClaimed);
		bgClaimed.gameObject.SetActive (isClaimed);
		bgIsCanClaim.gameObject.SetActive (isCanClaim);
		tickIcon.SetActive (isClaimed);
	}
}
