/*
 * Renders a reward as an icon with an optional background and quantity label. Set hides every
 * child of the RewardIcon container, picks one icon object by matching substrings of the reward
 * ID, shows it and configures it. Fragment and gemstone icons are set through their own
 * components, other icons load a sprite named after the ID, and buff items also show a percentage.
 */
using UnityEngine;
using UnityEngine.UI;
using ExtensionPlugins;
using I2.Loc;
using EnhancedUI.EnhancedScroller;
using CodeStage.AntiCheat.ObscuredTypes;

public class RewardItem : MonoBehaviour
{
	public RewardDataController.RewardData rewardData;

	public Image bg;
	public Text txtQuantity;

	public virtual void Set (RewardDataController.RewardData rewardData, bool isShowBG = true, bool isShowQuantity = true) 
	{
		this.rewardData = rewardData;
		txtQuantity.text = rewardData.Quantity.ToString ();

		//Turn off all reward icons
		foreach (Transform child in ExtensionPlugins.Extension.GetChildByName (this.gameObject, "RewardIcon", true).transform)
			child.gameObject.SetActive (false);

		bg.gameObject.SetActive (isShowBG);
		txtQuantity.gameObject.SetActive (isShowQuantity);

		//Get icon reward based on reward ID
		string iconRewardName = string.Empty;
		// Checks run in order and the first match wins, so narrower names come first: "BuffItem"
		// before "Item", "GunFragsBox" before "GunFrags", the fragment IDs before "Gun", and
		// "GemstoneChest" before "Gemstone". "Gold" and "Gem" need exact equality and share one
		// currency icon.
		if (rewardData.RewardID == "Gold" || rewardData.RewardID == "Gem")
			iconRewardName = "CurrencyIcon";
		else if (rewardData.RewardID.ToString ().Contains ("BuffItem")) {
			iconRewardName = "BuffItemIcon";
		} else if (rewardData.RewardID.ToString ().Contains ("Item")) {
			iconRewardName = "ItemIcon";
		} else if (rewardData.RewardID.ToString ().Contains ("GiftPack")) {
			iconRewardName = "GiftPackIcon";
		} else if (rewardData.RewardID.ToString ().Contains ("Ticket")) {
			iconRewardName = "TicketIcon";
		} else if (rewardData.RewardID.ToString ().Contains ("EXP")) {
			iconRewardName = "EXPIcon";
		} else if (rewardData.RewardID.ToString ().Contains ("CharacterSkin")) {
			iconRewardName = "CharacterSkinIcon";
		}else if (rewardData.RewardID.ToString ().Contains ("GunFragsBox")) {
			iconRewardName = "GunFragBox";
		}else if (rewardData.RewardID.ToString ().Contains ("SecondWeaponFragsBox")) {
			iconRewardName = "SecondWeaponFragsBox";
		} else if (rewardData.RewardID.ToString ().Contains ("GunFrags") || rewardData.RewardID.ToString ().Contains ("SecondWeaponFrags")) {
			iconRewardName = "FragsIcon";
		} else if (rewardData.RewardID.ToString ().Contains ("Gun")) {
			iconRewardName = "GunIcon";
		} else if (rewardData.RewardID.ToString ().Contains ("Axe") || rewardData.RewardID.ToString ().Contains ("Sword")) {
			iconRewardName = "SecondWeaponIcon";
		} 
		else if (rewardData.RewardID.ToString ().Contains ("GemstoneChest")) {
			iconRewardName = "GemstoneChest";
		}
		else if (rewardData.RewardID.ToString ().Contains ("Gemstone")) {
			iconRewardName = "GemstoneIcon";
		}

		//Get reward icon based on icon name and set as active
		GameObject icon = ExtensionPlugins.Extension.GetChildByName (this.gameObject, iconRewardName, true);
		icon.SetActive (true);

		// Fragment icons receive the icon's current x scale along with the ID and quantity.
		if (iconRewardName == "FragsIcon") {
			icon.GetComponent<FragsIcon> ().Set (rewardData.RewardID, false, rewardData.Quantity, icon.transform.localScale.x);
		} else if (iconRewardName == "GemstoneIcon") {
			//Gemstone id = Gemstone + level + type
			string gemstoneID = rewardData.RewardID.ToString ().Split ('_') [0] + "_" + rewardData.RewardID.ToString ().Split ('_') [1] + "_" + rewardData.RewardID.ToString ().Split ('_') [2];
			// The ID is split on '_' and needs at least four parts: parts 0–2 form the gemstone ID
			// and part 3 the rate. For example, "Gemstone_1_A_4_-1" gives "Gemstone_1_A" and rate
			// 4.
			int gemstoneRate = int.Parse(rewardData.RewardID.ToString ().Split ('_') [3]);
			icon.GetComponent<GemstoneIcon> ().Set (gemstoneID, gemstoneRate);
		}else {
			//Get the actual icon component
			Image iconRaward = ExtensionPlugins.Extension.GetChildByName (icon, "Icon", false).GetComponent<Image> ();
			//Set sprite of icon based on rewardID
			iconRaward.sprite = Resources.Load<Sprite> (rewardData.RewardID + "_Icon");
		}
		// Buff items also show their first parameter as a percentage in the icon's Value text; for
		// example, a parameter of 10 reads "10%".
		if (rewardData.RewardID.ToString().Contains("BuffItem")) {
			Text txtValue = ExtensionPlugins.Extension.GetChildByName (icon, "Value", false).GetComponent<Text> ();
			txtValue.text = Singleton<ItemDataController>.Instance.GetBuffItemDataByID (rewardData.RewardID, false).Parameters [0].ToString () + "%";
		}
	}
}
