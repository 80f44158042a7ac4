using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ExtensionPlugins;
using I2.Loc;

// The menu's character panel: level and stats, spending points on upgrades, and browsing, buying and using skins.
public class CharacterPanelController : MonoBehaviour
{
	[Serializable]
	public class AssignObjects
	{
		[Serializable]
		public class Stat
		{
			public Text value;
			public Text upgradedTimes;
			public GameObject upgradeButton;
		}

		[Serializable]
		public class Skin
		{
			public Text name;
			public Image icon;
			public Text bonus;
			public Text price;
			public GameObject priceRoot;
			public GameObject buyButton;
			public GameObject useButton;
			public GameObject inUse;
			public GameObject lockIcon;
		}

		public Text characterName;
		public Text level;
		public Text exp;
		public Image expProgress;
		public Text points;

		public Stat health = new Stat();
		public Stat armor = new Stat();
		public Stat moveSpeed = new Stat();
		public Stat dodge = new Stat();

		public Skin skin = new Skin();
	}

	public GameObject main;
	public AssignObjects assignObjects = new AssignObjects();
	public Animator animator;

	// The skin the panel shows, an index into the skin list; -1 until the first Set picks the skin in use.
	int currentSkinIndex = -1;

	void Awake()
	{
		// Replaces any Animator set in the inspector; null when the object has none, which Start
		// allows for.
		animator = GetComponent<Animator>();
	}

	void Start()
	{
		Set();
		// As the other menu panels: built first, then hidden until the menu plays "Show".
		if (animator != null)
		{
			animator.enabled = false;
		}
		main.SetActive(false);
	}

	public void Set()
	{
		SetCharacterInfo();
		SetSkinInfo();
	}

	void SetCharacterInfo()
	{
		CharacterDataController characterDataController = Singleton<CharacterDataController>.Instance;
		CharacterDataController.CharacterData characterData = characterDataController.currentCharacterData;
		CharacterDataController.DataOnServer dataOnServer = characterDataController.dataOnServer;

		assignObjects.characterName.text = characterData.Name;
		assignObjects.level.text = characterData.Level.ToString();
		assignObjects.exp.text = characterData.CurrentEXP + "/" + characterData.MaxEXP;
		// The guard keeps a zero MaxEXP from dividing by zero; e.g. 30 of 120 EXP fills the bar to
		// 0.25.
		assignObjects.expProgress.fillAmount = (int)characterData.MaxEXP > 0 ? (float)characterData.CurrentEXP / (float)characterData.MaxEXP : 0f;
		assignObjects.points.text = dataOnServer.Points.ToString();

		// Each upgrade spends one point, so the buttons show only while points are left.
		bool hasPoints = dataOnServer.Points > 0;
		SetStat(assignObjects.health, characterData.MaxHealth, dataOnServer.UpgradedHealth, hasPoints);
		SetStat(assignObjects.armor, characterData.Armor, dataOnServer.UpgradedArmor, hasPoints);
		SetStat(assignObjects.moveSpeed, characterData.MoveSpeed, dataOnServer.UpgradedMoveSpeed, hasPoints);
		SetStat(assignObjects.dodge, characterData.Dodge, dataOnServer.UpgradedDodge, hasPoints);
	}

	void SetStat(AssignObjects.Stat stat, float value, int upgradedTimes, bool canUpgrade)
	{
		stat.value.text = value.ToString();
		// Shown as e.g. "+3" for three upgrades.
		stat.upgradedTimes.text = "+" + upgradedTimes;
		stat.upgradeButton.SetActive(canUpgrade);
	}

	public void UpgradeHealth()
	{
		UpgradeValue(CharacterDataController.UpgradeableTypes.Health);
	}

	public void UpgradeArmor()
	{
		UpgradeValue(CharacterDataController.UpgradeableTypes.Armor);
	}

	public void UpgradeMoveSpeed()
	{
		UpgradeValue(CharacterDataController.UpgradeableTypes.MoveSpeed);
	}

	public void UpgradeDodge()
	{
		UpgradeValue(CharacterDataController.UpgradeableTypes.Dodge);
	}

	public void UpgradeValue(CharacterDataController.UpgradeableTypes type)
	{
		// The buttons hide at zero points, but a call by any other route still spends nothing.
		if (Singleton<CharacterDataController>.Instance.dataOnServer.Points <= 0)
		{
			return;
		}

		// Read before CheckAndHide, so the follow-up below depends only on whether this upgrade
		// was made during that tutorial step.
		bool isUpgradeTutorial = TutorialController.currentTutorialID == TutorialDataController.TutorialID.Tutorial_UpgradeCharacterPoint;
		TutorialController.CheckAndHide(TutorialDataController.TutorialID.Tutorial_UpgradeCharacterPoint);

		Singleton<CharacterDataController>.Instance.UpgradeValue(type);
		Singleton<AudioController>.Instance.PlaySound("snd_upgraded");
		EffectController.CreateEffect("Eff_UpgradeCharacter", Vector3.zero, Singleton<UIMenuController>.Instance.assignObjects.showRoot.Character.EffectRoot, 1f, 0.7f);
		// Only the stats part is redrawn; if the last point was spent, the upgrade buttons hide.
		SetCharacterInfo();

		// After the tutorial's upgrade the player is sent back home, if more steps wait there.
		if (isUpgradeTutorial)
		{
			this.WaitAndDo(0.7f, () =>
			{
				if (UIMenuController.CheckTutorial(false))
				{
					TutorialController.Show(TutorialDataController.TutorialID.Tutorial_BackToHomeMenu);
				}
			});
		}
	}

	void SetSkinInfo()
	{
		List<CharacterSkinDataController.CharacterSkinData> listSkin = Singleton<CharacterSkinDataController>.Instance.listCharacterSkinData;
		// With no skins the widgets keep what they showed, and currentSkinIndex stays -1 or as it
		// was.
		if (listSkin.Count == 0)
		{
			return;
		}
		if (currentSkinIndex < 0 || currentSkinIndex >= listSkin.Count)
		{
			// FindIndex gives -1 when the skin in use is not in the list, and Mathf.Max then falls
			// back to the first skin. This also runs when the list got shorter than the kept
			// index.
			currentSkinIndex = Mathf.Max(0, listSkin.FindIndex(x => x.ID == Singleton<CharacterSkinDataController>.Instance.dataOnServer.UsedCharacterSkinID));
		}

		CharacterSkinDataController.CharacterSkinData skinData = listSkin[currentSkinIndex];
		bool isUsing = skinData.ID == Singleton<CharacterSkinDataController>.Instance.dataOnServer.UsedCharacterSkinID;

		assignObjects.skin.name.text = ScriptLocalization.Get(skinData.Name);
		// The icon is loaded by the name "<ID>_Icon"; Resources.Load gives null when there is
		// none, which empties the image.
		assignObjects.skin.icon.sprite = Resources.Load<Sprite>(skinData.ID + "_Icon");
		assignObjects.skin.bonus.text = GetSkinBonusText(skinData);
		assignObjects.skin.price.text = skinData.Price.ToString();

		// A skin not bought shows its gem price and the buy button; a bought one can be used, unless it is in use.
		assignObjects.skin.lockIcon.SetActive(!skinData.IsBought);
		assignObjects.skin.priceRoot.SetActive(!skinData.IsBought);
		assignObjects.skin.buyButton.SetActive(!skinData.IsBought);
		assignObjects.skin.useButton.SetActive(skinData.IsBought && !isUsing);
		assignObjects.skin.inUse.SetActive(skinData.IsBought && isUsing);
	}

	// One line per bonus the skin gives, e.g. "Health +10%".
	string GetSkinBonusText(CharacterSkinDataController.CharacterSkinData skinData)
	{
		List<string> lines = new List<string>();
		// Only bonuses above zero get a line; a skin with none shows empty text.
		if (skinData.BonusHeatlh > 0)
		{
			lines.Add(ScriptLocalization.Get("Health") + " +" + skinData.BonusHeatlh + "%");
		}
		if (skinData.BonusArmor > 0)
		{
			lines.Add(ScriptLocalization.Get("Armor") + " +" + skinData.BonusArmor + "%");
		}
		if (skinData.BonusMoveSpeed > 0)
		{
			lines.Add(ScriptLocalization.Get("Move Speed") + " +" + skinData.BonusMoveSpeed + "%");
		}
		if (skinData.BonusDodge > 0)
		{
			lines.Add(ScriptLocalization.Get("Dodge") + " +" + skinData.BonusDodge + "%");
		}
		return string.Join("\n", lines.ToArray());
	}

	/// <summary>
	/// No wrap-around: past either end SelectSkin ignores the index, e.g. PrevSkin at index 0 asks
	/// for -1.
	/// </summary>
	public void NextSkin()
	{
		SelectSkin(currentSkinIndex + 1);
	}

	public void PrevSkin()
	{
		SelectSkin(currentSkinIndex - 1);
	}

	// Shows the skin and tries it on the menu character; going home puts the skin in use back on.
	public void SelectSkin(int index)
	{
		List<CharacterSkinDataController.CharacterSkinData> listSkin = Singleton<CharacterSkinDataController>.Instance.listCharacterSkinData;
		if (index < 0 || index >= listSkin.Count)
		{
			return;
		}
		currentSkinIndex = index;
		SetSkinInfo();
		CharacterControllerInMenu characterInMenu = FindObjectOfType<CharacterControllerInMenu>();
		if (characterInMenu != null)
		{
			Singleton<CharacterSkinDataController>.Instance.SetCharacterSkin(characterInMenu.gameObject, listSkin[index].ID, false, true);
		}
	}

	public void BuySkinButtonOnClick()
	{
		CharacterSkinDataController.CharacterSkinData skinData = GetCurrentSkinData();
		if (skinData == null || skinData.IsBought)
		{
			return;
		}
		// Both sides are compared as ints; when gems are short, only the dialog opens, with the
		// gem code as its parameter.
		if ((int)Singleton<CurrencyController>.Instance.Gem < (int)skinData.Price)
		{
			DialogController.Show("NotEnoughCurrencyDialog", new string[] { CurrencyController.GEMCODE });
			return;
		}

		Singleton<CharacterSkinDataController>.Instance.BuyCharacterSkin(skinData.ID);
		Singleton<AudioController>.Instance.PlaySound("snd_buy");
		EffectController.CreateEffect("Eff_Bought", Vector3.zero, Singleton<UIMenuController>.Instance.assignObjects.showRoot.Character.EffectRoot, 1f, 1.3f);
		// Redraws so the buttons follow the skin's IsBought after the purchase.
		SetSkinInfo();
	}

	public void UseSkinButtonOnClick()
	{
		CharacterSkinDataController.CharacterSkinData skinData = GetCurrentSkinData();
		if (skinData == null || !skinData.IsBought)
		{
			return;
		}

		Singleton<AudioController>.Instance.PlaySound("snd_equiped", 1.5f);
		// Without a menu character, the skin ID in use is written and saved to the server here
		// instead.
		CharacterControllerInMenu characterInMenu = FindObjectOfType<CharacterControllerInMenu>();
		if (characterInMenu != null)
		{
			Singleton<CharacterSkinDataController>.Instance.SetCharacterSkin(characterInMenu.gameObject, skinData.ID, true, true);
		}
		else
		{
			Singleton<CharacterSkinDataController>.Instance.dataOnServer.UsedCharacterSkinID = skinData.ID;
			Singleton<CharacterSkinDataController>.Instance.SetData();
			Singleton<CharacterSkinDataController>.Instance.SaveDataOnServer();
		}

		// The skin's bonuses go into the character's stats, and its icon into the menu's player info.
		Singleton<CharacterDataController>.Instance.SetData(true);
		// Redraws the stats with the new skin's bonuses and moves the in-use mark to this skin.
		Set();
		Singleton<UIMenuController>.Instance.SetCharacterBaseInfo();
	}

	CharacterSkinDataController.CharacterSkinData GetCurrentSkinData()
	{
		List<CharacterSkinDataController.CharacterSkinData> listSkin = Singleton<CharacterSkinDataController>.Instance.listCharacterSkinData;
		// Null before the first skin is picked or after the list shrinks, so the buy and use
		// buttons do nothing then.
		if (currentSkinIndex < 0 || currentSkinIndex >= listSkin.Count)
		{
			return null;
		}
		return listSkin[currentSkinIndex];
	}
}
