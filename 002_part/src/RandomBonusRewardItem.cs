/*
 * Drives one face-down card in a pick-a-bonus-reward dialog: when tapped, the card rolls a reward
 * from the current mode's random-pick table, grants it and turns face up. Cards share state
 * through the PickRandomBonusRewardDialog found in the scene, moving themselves from its list of
 * unopened cards to its list of opened ones. Once the opened count reaches the dialog's limit, the
 * tapping card rolls a remaining-rewards table and shows those rewards on the other cards without
 * granting them, then disables their buttons. Set only fills in the face; Open flips it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ExtensionPlugins;
using I2.Loc;
using CodeStage.AntiCheat.ObscuredTypes;

public class RandomBonusRewardItem : MonoBehaviour
{
	[System.Serializable]
	public class AssignObjects
	{
		public GameObject borderOpenedByPlayer;
		public RewardItem rewardItem;
		public Text title;
		public GameObject effectRoot;
		public GameObject soundRoot;
	}
	/// <summary>
	/// Cards start face down with the opened highlight, effect and sound objects hidden;
	/// OpenByPlayer turns all three on.
	/// </summary>
	private void Awake()
	{
		assignObjects.borderOpenedByPlayer.SetActive (false);
		assignObjects.effectRoot.SetActive (false);
		assignObjects.soundRoot.SetActive (false);
	}

	public AssignObjects assignObjects;
	public RewardDataController.RewardData rewardData;
	/// <summary>
	/// Set by Open and checked by both Open and OpenByPlayer, so a card flips and grants only once.
	/// </summary>
	public ObscuredBool isOpened = false;
	/// <summary>
	/// The title's localization key is the reward's category, found by substring. The checks run in
	/// order, so "BuffItem" is tested before the broader "Item"; an ID matching none is looked up
	/// as itself. The inner RewardItem shows the quantity but no background.
	/// </summary>
	public void Set(RewardDataController.RewardData rewardData)
	{
		this.rewardData = rewardData;
		string ID = rewardData.RewardID;
		if (rewardData.RewardID.ToString ().Contains ("BuffItem")) {
			ID = "Buff Item";
		} else if (rewardData.RewardID.ToString ().Contains ("Item")) {
			ID = "Item";
		} else if (rewardData.RewardID.ToString ().Contains ("GunFrags")) {
			ID = "Gun Frags";
		} else if (rewardData.RewardID.ToString ().Contains ("SecondWeaponFrags")) {
			ID = "Second Weapon Frags";
		} else if (rewardData.RewardID.ToString ().Contains ("Gemstone")) {
			ID = "Gemstone";
		}
		assignObjects.title.text = ScriptLocalization.Get (ID);
		assignObjects.rewardItem.Set (rewardData, false, true);
	}
	public void OpenByPlayer()
	{
		PickRandomBonusRewardDialog Dialog = GameObject.FindObjectOfType<PickRandomBonusRewardDialog> ();
		// Stops once this card is open, or when the opened count already equals or exceeds the
		// number of cards still unopened.
		if (isOpened || Dialog.listRewardOpenedByPlayer.Count >= Dialog.listRewardItem.Count)
			return;

		AudioController.Instance.PlaySound ("snd_getReward_2");
		// Both the guard above and the limit check below count these two lists, so the card must
		// move between them before either check runs again.
		Dialog.listRewardOpenedByPlayer.Add (this);
		Dialog.listRewardItem.Remove (this);

		assignObjects.borderOpenedByPlayer.SetActive (true);
		assignObjects.effectRoot.SetActive (true);
		assignObjects.soundRoot.SetActive (true);

		// A PvP match draws from the match-over table; every other mode draws from the zombie
		// level's table for the current difficulty. Only element 0 is used for this card.
		List<RewardDataController.RewardData> listReward = (Master.currentGameMode == Master.GameMode.Classic) ? RewardDataController.Instance.GetRandomRewards (MatchDataController.Instance.baseData.bonusRewardsInMatchOver.RandomPickRewards, 0) : RewardDataController.Instance.GetRandomRewards (ZombieMatchController.Instance.levelData.ListDetailData [(int)ZombieMatchController.difficultMode].bonusRewardsWhenComplete.RandomPickRewards, 0);

		List<RewardDataController.RewardData> listRewardOpenByPlayer, listRewardRemaining;
		if (Master.currentGameMode == Master.GameMode.Classic)
			listRewardRemaining = RewardDataController.Instance.GetRandomRewards (MatchDataController.Instance.baseData.bonusRewardsInMatchOver.RandomRemainingRewards, 0);
		else {
			listRewardRemaining = RewardDataController.Instance.GetRandomRewards (ZombieMatchController.Instance.levelData.ListDetailData [(int)ZombieMatchController.difficultMode].bonusRewardsWhenComplete.RandomRemainingRewards, 0);
			listRewardOpenByPlayer = listRewardRemaining;
		}
		listRewardOpenByPlayer = listRewardRemaining;

		// Gun and second-weapon fragments from this table are granted one at a time, whatever
		// quantity the table holds.
		if (listReward [0].RewardID.ToString ().Contains ("GunFrags")) {
			listReward [0].Quantity = 1;
		}

		if (listReward [0].RewardID.ToString ().Contains ("SecondWeaponFrags")) {
			listReward [0].Quantity = 1;
		}

		// Worked example: a table ID "Gemstone_1_2_5" gives shortID "Gemstone_1", minRate 2 and
		// maxRate 5. One gemstone whose ID contains shortID is picked at random, and a rate from 2
		// to 5 is drawn; maxRate + 1 is needed because Random.Range on ints excludes its upper
		// bound. A picked ID such as "Gemstone_1_A" with rate 4 becomes "Gemstone_1_A_4_-1", the
		// five-part form RewardItem splits back into ID and rate.
		if (listReward [0].RewardID.ToString ().Contains ("Gemstone")) {
			//Gemstone_1_2_5 : Gemstone + level + minRate + maxRate
			string shortID = listReward [0].RewardID.ToString ().Split ('_') [0] + "_" + listReward [0].RewardID.ToString ().Split ('_') [1];
			int minRate = int.Parse(listReward [0].RewardID.ToString ().Split ('_') [2]);
			int maxRate = int.Parse(listReward [0].RewardID.ToString ().Split ('_') [3]);

			var listFilter = GemstoneDataController.Instance.baseData.ListGemstone.FindAll (x => x.ID.ToString ().Contains (shortID));

			string finalID = ((string)listFilter[UnityEngine.Random.Range(0, listFilter.Count)].ID + "_" + UnityEngine.Random.Range (minRate, maxRate + 1) + "_" + -1);
			listReward [0].RewardID = finalID;
			listReward [0].Quantity = 1;
		}
		Debug.Log (listReward [0].RewardID + "-" + listReward [0].Quantity);
		// Only this card's reward is granted; the rewards put on other cards below are shown but
		// not granted.
		RewardDataController.Instance.GotRewards (listReward, false);
		Set (listReward[0]);

		// When the player has used up their picks, every card left unopened is locked and revealed
		// with what it would have held. Remaining reward i goes to card i, with the same
		// one-fragment and gemstone-rolling rules as above.
		if(Dialog.listRewardOpenedByPlayer.Count >= Dialog.maxRewardsPlayerCanOpen)
		{
			for (int i = 0; i < Dialog.listRewardItem.Count; ++i) {
				Dialog.listRewardItem [i].gameObject.GetComponent<ButtonController> ().enabled = false;

				if (Dialog.listRewardItem [i] == this)
					continue;

				if (listRewardOpenByPlayer [i].RewardID.ToString ().Contains ("GunFrags")) {
					listRewardOpenByPlayer [i].Quantity = 1;
				}

				if (listRewardOpenByPlayer [i].RewardID.ToString ().Contains ("SecondWeaponFrags")) {
					listRewardOpenByPlayer [i].Quantity = 1;
				}

				if (listRewardOpenByPlayer [i].RewardID.ToString ().Contains ("Gemstone")) {
					//Gemstone_1_2_5 : Gemstone + level + minRate + maxRate
					string shortID = listRewardOpenByPlayer [i].RewardID.ToString ().Split ('_') [0] + "_" + listRewardOpenByPlayer [i].RewardID.ToString ().Split ('_') [1];
					int minRate = int.Parse(listRewardOpenByPlayer [i].RewardID.ToString ().Split ('_') [2]);
					int maxRate = int.Parse(listRewardOpenByPlayer [i].RewardID.ToString ().Split ('_') [3]);

					var listFilter = GemstoneDataController.Instance.baseData.ListGemstone.FindAll (x => x.ID.ToString ().Contains (shortID));

					string finalID = ((string)listFilter[UnityEngine.Random.Range (0, listFilter.Count)].ID + "_" + UnityEngine.Random.Range (minRate, maxRate + 1) + "_" + -1);
					listRewardOpenByPlayer [i].RewardID = finalID;
					listRewardOpenByPlayer [i].Quantity = 1;
				}
				Dialog.listRewardItem [i].Set (listRewardOpenByPlayer [i]);
			}
		}

		// Flips this card last, after Set above has refilled its face.
		Open ();
	}
	/// <summary>
	/// Plays the flip animation at most once and disables the card's button so it can't be tapped
	/// again.
	/// </summary>
	public void Open()
	{
		if (isOpened)
			return;
		GetComponent<Animator> ().Play ("Open");
		isOpened = true;
		GetComponent<ButtonController> ().enabled = false;
	}
}
