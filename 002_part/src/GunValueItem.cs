using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using ExtensionPlugins;
using I2.Loc;

// One row of the gun panel's stats: a stat with its value, rating and gold upgrade, or a text row such as the ability.
public class GunValueItem : MonoBehaviour
{
	[System.Serializable]
	public class AssignObjects
	{
		public Image bgValue;
		public Image bgContent;
		public Text txtTitle;
		public Image imgBgTitle;
		public Text txtBaseValue;
		public Text txtUpgradeValue;
		public GameObject valueRoot;
		public GameObject ratingBar;
		public Text valueContent;
		public Image imgRating;
		public Text upgradedTimes;
		public Text upgradePrice;
		public GameObject upgradeButton;
		public Image upgradeIcon;
		public GameObject priceRoot;
		public GameObject maxRoot;
	}
	public AssignObjects assignObjects = new AssignObjects();

	// Indexed by (int)valueType and by the text row's colour index.
	public Color[] colorsTitle = new Color[] { new Color(255 / 255f, 69 / 255f, 69 / 255f), new Color(54 / 255f, 189 / 255f, 94 / 255f), new Color(33 / 255f, 211 / 255f, 227 / 255f),
		new Color(255 / 255f, 170 / 255f, 62 / 255f), new Color(223 / 255f, 90 / 255f, 255 / 255f) };

	public GunDataController.GunData gunData;
	public GunDataController.ValueType valueType;

	// The price read at the last refresh; Upgrade checks the gold against it.
	ObscuredInt upgradePrice;

	public void Set(GunDataController.ValueType valueType, GunDataController.GunData gunData)
	{
		this.gunData = gunData;
		this.valueType = valueType;

		// The translation key of FireRate has a space.
		string title = valueType.ToString();
		if (title == "FireRate")
		{
			title = "Fire Rate";
		}

		GunDataController.GunData.ValueDetail valueDetail = Singleton<GunDataController>.Instance.GetValueDetail(valueType, gunData);
		assignObjects.txtTitle.text = ScriptLocalization.Get(title);
		// Base and breakthrough are shown as one number; upgrades are shown apart, after a plus.
		assignObjects.txtBaseValue.text = ((float)valueDetail.Base + (float)valueDetail.Breakthrough).ToString();
		assignObjects.txtUpgradeValue.text = "+" + valueDetail.Upgrade.ToString();
		// colorsTitle holds five colours, so (int)valueType must be below 5.
		assignObjects.imgBgTitle.color = colorsTitle[(int)valueType];
		assignObjects.txtBaseValue.color = colorsTitle[(int)valueType];
		assignObjects.imgRating.fillAmount = Singleton<GunDataController>.Instance.GetRatingValueOfGun(gunData.ID, valueType);

		// Both Set overloads switch the same parts on or off in opposite ways, so the row shows
		// whichever form was set last.
		assignObjects.bgValue.gameObject.SetActive(true);
		assignObjects.bgContent.gameObject.SetActive(false);
		assignObjects.upgradedTimes.transform.parent.gameObject.SetActive(true);
		assignObjects.ratingBar.SetActive(true);
		assignObjects.valueRoot.SetActive(true);
		assignObjects.valueContent.gameObject.SetActive(false);
		assignObjects.upgradeButton.SetActive(true);

		assignObjects.upgradedTimes.text = "+" + gunData.UpgradedTimes[(int)valueType];
		// Re-read on every Set, so after an upgrade the cached price is the next one.
		upgradePrice = Singleton<GunDataController>.Instance.GetPriceForNextUpgrade(gunData.ID, valueType);
		assignObjects.upgradePrice.text = upgradePrice.ToString();

		// A locked gun shows its price with the button off; a stat at the cap (-1 = no cap) shows "max".
		bool isAtMax = IsAtMaxUpgrade();
		assignObjects.priceRoot.SetActive(!isAtMax);
		assignObjects.maxRoot.SetActive(isAtMax);
		bool canUpgrade = gunData.IsUnlocked && !isAtMax;
		SetUpgradeButtonEnabled(canUpgrade);
		assignObjects.upgradeIcon.color = canUpgrade ? Color.white : Color.gray;
	}

	public void Set(string title, string valueContent, ObscuredFloat[] otherParameters, int colorTitle)
	{
		// colorTitle indexes colorsTitle. The title is also a translation key, and it picks the
		// ability path when it is "Ability".
		assignObjects.txtTitle.text = ScriptLocalization.Get(title);
		assignObjects.imgBgTitle.color = colorsTitle[colorTitle];
		assignObjects.valueContent.gameObject.SetActive(true);
		assignObjects.ratingBar.SetActive(false);
		assignObjects.valueRoot.SetActive(false);
		assignObjects.upgradeButton.SetActive(false);
		assignObjects.bgValue.gameObject.SetActive(false);
		assignObjects.bgContent.gameObject.SetActive(true);
		assignObjects.upgradedTimes.transform.parent.gameObject.SetActive(false);

		// A null content becomes empty so the string calls below do not throw.
		if (valueContent == null)
		{
			valueContent = string.Empty;
		}
		// Bonus text names character stats, translated in place before the marker goes.
		if (valueContent.Contains("[BonusValue]"))
		{
			// Plain substring replacement of every match; each Replace runs on the output of the
			// one before.
			valueContent = valueContent.Replace("Health", ScriptLocalization.Get("Health"));
			valueContent = valueContent.Replace("Move Speed", ScriptLocalization.Get("Move Speed"));
			valueContent = valueContent.Replace("Armor", ScriptLocalization.Get("Armor"));
			valueContent = valueContent.Replace("Dodge", ScriptLocalization.Get("Dodge"));
			valueContent = valueContent.Replace("[BonusValue]", string.Empty);
		}
		else if (title == "Ability")
		{
			if (valueContent == "None")
			{
				valueContent = ScriptLocalization.Get("None");
			}
			else
			{
				// The ability text is the term of the panel's current gun.
				GunPanelController gunPanel = FindObjectOfType<GunPanelController>();
				// Without a panel or a current gun, the ability text stays as passed in.
				if (gunPanel != null && gunPanel.currentGunData != null)
				{
					valueContent = ScriptLocalization.Get("GunAbility/" + gunPanel.currentGunData.ID + "_Ability");
				}
			}
		}
		// Fills <$parameter0>, <$parameter1> ... in order.
		if (otherParameters != null)
		{
			for (int i = 0; i < otherParameters.Length; i++)
			{
				// The closing ">" keeps <$parameter1> from matching inside <$parameter10>.
				valueContent = valueContent.Replace("<$parameter" + i + ">", otherParameters[i].ToString());
			}
		}
		valueContent = valueContent.Replace("<greenValueColor>", GameContrants.Colors.Green_Hex);
		assignObjects.valueContent.text = valueContent;
	}

	public void Upgrade()
	{
		// Any press ends the upgrade step of the tutorial.
		TutorialController.CheckAndHide(TutorialDataController.TutorialID.Tutorial_UpgradeGun, true, true);
		// gunData is null when only the text form of Set has run.
		if (gunData == null || !gunData.IsUnlocked || IsAtMaxUpgrade())
		{
			return;
		}

		// Checked against the price cached at the last Set, not read again here.
		if ((int)Singleton<CurrencyController>.Instance.Gold >= (int)upgradePrice)
		{
			Singleton<GunDataController>.Instance.UpgradeGun(gunData.ID, valueType);

			Singleton<AudioController>.Instance.PlaySound("snd_upgraded");
			EffectController.CreateEffect("Eff_UpgradeCharacter", Vector3.zero, Singleton<UIMenuController>.Instance.assignObjects.showRoot.Gun.EffectRoot, 1f, 0.7f);

			// UpgradeGun rebuilt the gun list, so the row and the panel's current gun take the new data.
			GunDataController.GunData upgradedGunData = Singleton<GunDataController>.Instance.GetGunDataByID(gunData.ID);
			GunPanelController gunPanel = FindObjectOfType<GunPanelController>();
			if (gunPanel != null && gunPanel.currentGunData != null && gunPanel.currentGunData.ID == upgradedGunData.ID)
			{
				gunPanel.currentGunData = upgradedGunData;
			}
			Set(valueType, upgradedGunData);

			Singleton<AchievementDataController>.Instance.IncreaseProgressAchievement(AchievementDataController.AchievementID.Achievement_UpgradeGun.ToString(), 1);
			// The panel is looked up again after the delay, as it may be gone by then.
			this.WaitAndDo(0.7f, () =>
			{
				GunPanelController panel = FindObjectOfType<GunPanelController>();
				if (panel != null)
				{
					panel.CheckTutorial();
				}
			});
		}
		else
		{
			DialogController.Show("NotEnoughCurrencyDialog", new string[] { CurrencyController.GOLDCODE });
		}
	}

	bool IsAtMaxUpgrade()
	{
		int maxUpgradeTimes = Singleton<GunDataController>.Instance.baseData.MaxUpgradeTimes;
		// Example: a cap of 10 with 10 upgrades done counts as at the cap.
		return maxUpgradeTimes != -1 && (int)gunData.UpgradedTimes[(int)valueType] >= maxUpgradeTimes;
	}

	void SetUpgradeButtonEnabled(bool isEnabled)
	{
		ButtonController buttonController = assignObjects.upgradeButton.GetComponent<ButtonController>();
		if (buttonController != null)
		{
			// Without a ButtonController the button stays pressable; Upgrade repeats the checks.
			buttonController.enabled = isEnabled;
		}
	}
}
