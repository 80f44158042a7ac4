using UnityEngine;
using UnityEngine.UI;
using ExtensionPlugins;

// Shown after a second weapon's breakthrough: the weapon, its breakthrough count before and after, and what each stat gained.
public class BreakThroughSecondWeaponCompletedDialog : DialogController
{
    [System.Serializable]
    public class AssignObjects
    {
        public Text secondWeaponName;
        public Image secondWeaponIcon;
        public Text breakthroughTimesBefore;
        public Text breakthroughTimesAfter;
        public GameObject valuesRoot;
    }
    public AssignObjects assignObjects = new AssignObjects();

    public Color[] colorsTitle = new Color[] { new Color(255 / 255f, 69 / 255f, 69 / 255f), new Color(54 / 255f, 189 / 255f, 94 / 255f), new Color(33 / 255f, 211 / 255f, 227 / 255f),
        new Color(255 / 255f, 170 / 255f, 62 / 255f) };

    const string VALUEITEMPATH = "BreakThroughSecondWeaponCompletedDialog/SecondWeaponValueItemAfterUpgraded";

    public override void OnShowDialog()
    {
        // The panel kept a copy of the weapon from before the breakthrough; the stored data is the weapon after it.
        SecondWeaponPanelController secondWeaponPanel = FindObjectOfType<SecondWeaponPanelController>();
        if (secondWeaponPanel == null || secondWeaponPanel.secondWeaponDataBeforeBreakthrough == null)
        {
            return;
        }
        // Looked up by the ID of the copy kept from before, so the result is the weapon as stored
        // now, after the breakthrough.
        SecondWeaponDataController.SecondWeaponData secondWeaponDataAfter = Singleton<SecondWeaponDataController>.Instance.GetSecondWeaponDataByID(secondWeaponPanel.secondWeaponDataBeforeBreakthrough.ID);
        if (secondWeaponDataAfter == null)
        {
            return;
        }
        Set(secondWeaponPanel.secondWeaponDataBeforeBreakthrough, secondWeaponDataAfter);
    }

    public void Set(SecondWeaponDataController.SecondWeaponData secondWeaponDataBefore, SecondWeaponDataController.SecondWeaponData secondWeaponDataAfter)
    {
        assignObjects.secondWeaponName.text = secondWeaponDataAfter.Name;
        // The icon sprite comes from Resources under "<ID>_Icon". A missing sprite leaves the
        // image empty.
        assignObjects.secondWeaponIcon.sprite = Resources.Load<Sprite>(secondWeaponDataAfter.ID + "_Icon");
        assignObjects.breakthroughTimesBefore.text = "+" + secondWeaponDataBefore.BreakthroughTimes.ToString();
        assignObjects.breakthroughTimesAfter.text = "+" + secondWeaponDataAfter.BreakthroughTimes.ToString();

        // Old rows are removed first so that reopening the dialog does not add a second set.
        assignObjects.valuesRoot.ClearAllChilds();
        GameObject pfValueItem = Resources.Load<GameObject>(VALUEITEMPATH);
        if (pfValueItem == null)
        {
            Debug.LogWarning("No prefab " + VALUEITEMPATH);
            return;
        }
        // Rows come from ValueType values 0 to 3 in order, and row i takes colorsTitle[i].
        // Reordering the enum or shortening the colour array changes or breaks the rows.
        for (int i = 0; i < 4; i++)
        {
            SecondWeaponDataController.ValueType valueType = (SecondWeaponDataController.ValueType)i;
            SecondWeaponDataController.SecondWeaponData.ValueDetail before = Singleton<SecondWeaponDataController>.Instance.GetValueDetail(valueType, secondWeaponDataBefore);
            SecondWeaponDataController.SecondWeaponData.ValueDetail after = Singleton<SecondWeaponDataController>.Instance.GetValueDetail(valueType, secondWeaponDataAfter);
            // AttackSpeed alone gets a spaced title; the other values show their enum name.
            string title = valueType == SecondWeaponDataController.ValueType.AttackSpeed ? "Attack Speed" : valueType.ToString();
            SecondWeaponValueItemAfterUpgraded valueItem = assignObjects.valuesRoot.AddChild(pfValueItem).GetComponent<SecondWeaponValueItemAfterUpgraded>();
            if (valueItem != null)
            {
                // The shown number is the gain from this breakthrough. For example, 7 after minus
                // 5 before shows 2.
                valueItem.Set(title, (float)after.Breakthrough - (float)before.Breakthrough, colorsTitle[i]);
            }
        }
    }
}
