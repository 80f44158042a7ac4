/*
 * Fills one row of a second-weapon stats panel in one of two modes. The stat overload of Set shows
 * a stat's value, upgrade bonus, rating, upgrade count and price, and enables the upgrade button
 * by unlock state and upgrade cap. The text overload hides those widgets and shows a localized
 * description with placeholders filled in. Upgrade depends on the data, stat type and price stored
 * by the stat overload, so that overload must run first; after a purchase, Upgrade calls it again
 * with the refreshed record.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.UI;
using ExtensionPlugins;

public class SecondWeaponValueItem : MonoBehaviour
{
    /// <summary>
    /// Scene references for both modes; each Set shows one subset and hides the other, because the
    /// same row can be reused in either mode.
    /// </summary>
    public AssignObjects assignObjects;
    /// <summary>
    /// Cached when the price is shown, so Upgrade checks gold against the displayed price.
    /// </summary>
    ObscuredInt upgradePrice;

    /// <summary>
    /// Indexed by the ValueType cast to int in stat mode and by colorTitle in text mode; an index
    /// at or beyond the array length throws.
    /// </summary>
    public Color[] colorsTitle = new Color[]{ new Color(255/255f,69/255f,69/255f), new Color(54/255f,189/255f,94/255f), new Color(33/255f,211/255f,227/255f)
                                             ,new Color(255/255f,170/255f,62/255f), new Color(223/255f,90/255f,255/255f)};
    public SecondWeaponDataController.SecondWeaponData secondWeaponData;
    public SecondWeaponDataController.ValueType valueType;
    public void Set(SecondWeaponDataController.ValueType valueType, SecondWeaponDataController.SecondWeaponData secondWeaponData)
    {
        this.secondWeaponData = secondWeaponData;
        this.valueType = valueType;

        // The enum name becomes the localization key; only these two names get a space inserted,
        // and all others are used unchanged.
        string titleKey = valueType.ToString();
        if (titleKey == "AttackSpeed") titleKey = "Attack Speed";
        if (titleKey == "FireRate") titleKey = "Fire Rate";

        SecondWeaponDataController.SecondWeaponData.ValueDetail valueDetail = SecondWeaponDataController.Instance.GetValueDetail(valueType, secondWeaponData);
        assignObjects.txtTitle.text = I2.Loc.ScriptLocalization.Get(titleKey.ToString());
        // Base and breakthrough are shown together, and the upgrade part is shown separately; for
        // example, base 10, breakthrough 2 and upgrade 3 show "12" and "+3".
        assignObjects.txtBaseValue.text = (valueDetail.Base + valueDetail.Breakthrough).ToString();
        assignObjects.txtUpgradeValue.text = "+" + valueDetail.Upgrade.ToString();
        assignObjects.imgBgTitle.color = colorsTitle[(int)valueType];
        assignObjects.imgRating.fillAmount = SecondWeaponDataController.Instance.GetRatingValueOfSecondWeapon(secondWeaponData.ID, valueType);
        assignObjects.txtBaseValue.color = colorsTitle[(int)valueType];

        // Re-enables the stat widgets and hides the text widgets, undoing an earlier text-mode Set
        // on this row.
        assignObjects.bgValue.gameObject.SetActive(true);
        assignObjects.bgContent.gameObject.SetActive(false);

        assignObjects.upgradedTimes.transform.parent.gameObject.SetActive(true);
        assignObjects.ratingBar.SetActive(true);
        assignObjects.valueRoot.SetActive(true);
        assignObjects.valueContent.gameObject.SetActive(false);

        assignObjects.upgradeButton.gameObject.SetActive(true);

        // UpgradedTimes is indexed by the same ValueType cast as the colors.
        assignObjects.upgradedTimes.text = "+" + secondWeaponData.UpgradedTimes[(int)valueType];
        upgradePrice = SecondWeaponDataController.Instance.GetPriceForNextUpgrade(secondWeaponData.ID, valueType);
        assignObjects.upgradePrice.text = upgradePrice.ToString();

        // A locked weapon keeps the price visible but greys out and disables the button. When
        // unlocked, a MaxUpgradeTimes of -1 means there is no cap. Otherwise, reaching the cap
        // swaps the price for the max marker; for example, a cap of 5 with 5 upgrades shows max.
        if (secondWeaponData.IsUnlocked)
        {
            if (SecondWeaponDataController.Instance.baseData.MaxUpgradeTimes != -1)
            {
                if (secondWeaponData.UpgradedTimes[(int)valueType] < SecondWeaponDataController.Instance.baseData.MaxUpgradeTimes)
                {
                    assignObjects.priceRoot.SetActive(true);
                    assignObjects.maxRoot.SetActive(false);
                    assignObjects.upgradeButton.enabled = true;
                    assignObjects.upgradeIcon.color = Color.white;
                }
                else
                {
                    assignObjects.priceRoot.SetActive(false);
                    assignObjects.maxRoot.SetActive(true);
                    assignObjects.upgradeButton.enabled = false;
                    assignObjects.upgradeIcon.color = Color.gray;
                }
            }
            else
            {
                assignObjects.priceRoot.SetActive(true);
                assignObjects.maxRoot.SetActive(false);
                assignObjects.upgradeButton.enabled = true;
                assignObjects.upgradeIcon.color = Color.white;
            }
        }
        else
        {
            assignObjects.upgradeButton.enabled = false;
            assignObjects.upgradeIcon.color = Color.gray;
            assignObjects.priceRoot.SetActive(true);
            assignObjects.maxRoot.SetActive(false);
        }
    }
    /// <summary>
    /// Text mode: never sets secondWeaponData, valueType or upgradePrice, so Upgrade must not rely
    /// on a row configured only this way.
    /// </summary>
    public void Set(string title, string valueContent, ObscuredFloat[] otherParameters, int colorTitle)
    {
        assignObjects.txtTitle.text = I2.Loc.ScriptLocalization.Get(title);
        assignObjects.imgBgTitle.color = colorsTitle[colorTitle];
        assignObjects.valueContent.gameObject.SetActive(true);
        assignObjects.ratingBar.SetActive(false);
        assignObjects.valueRoot.SetActive(false);
        assignObjects.upgradeButton.gameObject.SetActive(false);
        assignObjects.bgValue.gameObject.SetActive(false);
        assignObjects.bgContent.gameObject.SetActive(true);
        assignObjects.upgradedTimes.transform.parent.gameObject.SetActive(false);

        // The marker shows that the text names stats. Every occurrence of each stat name is
        // swapped for its localized form, and then the marker is removed.
        if (valueContent.Contains("[BonusValue]"))
        {
            valueContent = valueContent.Replace("Health", I2.Loc.ScriptLocalization.Get("Health"));
            valueContent = valueContent.Replace("Move Speed", I2.Loc.ScriptLocalization.Get("Move Speed"));
            valueContent = valueContent.Replace("Armor", I2.Loc.ScriptLocalization.Get("Armor"));
            valueContent = valueContent.Replace("Dodge", I2.Loc.ScriptLocalization.Get("Dodge"));
            valueContent = valueContent.Replace("[BonusValue]", string.Empty);
        }
        else if(title == "Ability") {
            if (valueContent == "None")
            {
                valueContent = I2.Loc.ScriptLocalization.Get("None");
            }
            else
            {
                valueContent = I2.Loc.ScriptLocalization.Get("SecondWeaponAbility/" + FindObjectOfType<SecondWeaponPanelController>().currentSecondWeaponData.ID + "_Ability");
            }
        }
        // Fills numbered placeholders in order; for example, parameters [5, 1.5] turn
        // "<$parameter0>" into "5" and "<$parameter1>" into "1.5".
        if (otherParameters.Length > 0)
        {
            for (int i = 0; i < otherParameters.Length; i++)
		    {
                valueContent = valueContent.Replace("<$parameter" + i + ">", otherParameters[i].ToString());
		    }
            
        }
        // Replaces the token with a hex color string inside the text.
        valueContent = valueContent.Replace("<greenValueColor>", "#00FF2CFF");
        assignObjects.valueContent.text = valueContent;
    }
    public void Upgrade()
    {
        // The tutorial step is hidden before the guards below, so it runs even when no upgrade
        // happens.
        TutorialController.CheckAndHide(TutorialDataController.TutorialID.Tutorial_UpgradeSecondWeapon, true, true);
        // Same cap rule as in Set; -1 disables the cap.
        if (SecondWeaponDataController.Instance.baseData.MaxUpgradeTimes != -1 && secondWeaponData.UpgradedTimes[(int)valueType] >= SecondWeaponDataController.Instance.baseData.MaxUpgradeTimes) return;
        if (CurrencyController.Instance.Gold >= upgradePrice)
        {
            SecondWeaponDataController.Instance.UpgradeSecondWeapon(secondWeaponData.ID, valueType);
           
            AudioController.Instance.PlaySound("snd_upgraded");

            EffectController.CreateEffect("Eff_UpgradeCharacter", Vector3.zero, UIMenuController.Instance.assignObjects.showRoot.SecondWeapon.EffectRoot, 0.7f);

            // Re-fetches the record by ID and redraws the row, so the value, count and next price
            // reflect the upgrade.
            Set(valueType, SecondWeaponDataController.Instance.listSecondWeaponData.Find(x => x.ID == secondWeaponData.ID));
            AchievementDataController.Instance.IncreaseProgressAchievement(AchievementDataController.AchievementID.Achievement_UpgradeSecondWeapon.ToString(), 1);
            // Waits 0.7 seconds, the same value passed with the effect above, before the panel
            // re-checks its tutorial.
            Extension.WaitAndDo(0.7f, () => { FindObjectOfType<SecondWeaponPanelController>().CheckTutorial(); }, this);
        }
        else
        {
            // Not enough gold opens the currency dialog with the gold code.
            DialogController.Show("NotEnoughCurrencyDialog", new string[] { CurrencyController.GOLDCODE });
        }
    }


    /// <summary>
    /// Serializable so the references can be assigned in the Unity inspector.
    /// </summary>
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
        public ButtonController upgradeButton;
        public Image upgradeIcon;
        public GameObject priceRoot;
        public GameObject maxRoot;
    }
}
