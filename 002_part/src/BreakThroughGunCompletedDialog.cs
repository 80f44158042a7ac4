using UnityEngine;
using UnityEngine.UI;
using ExtensionPlugins;

// Shown after a gun's breakthrough: the gun, its breakthrough count before and after, and what each stat gained.
public class BreakThroughGunCompletedDialog : DialogController
{
	[System.Serializable]
	public class AssignObjects
	{
		public Text gunName;
		public Image gunIcon;
		public Text breakthroughTimesBefore;
		public Text breakthroughTimesAfter;
		public GameObject valuesRoot;
	}
	public AssignObjects assignObjects = new AssignObjects();

	public Color[] colorsTitle = new Color[] { new Color(255 / 255f, 69 / 255f, 69 / 255f), new Color(54 / 255f, 189 / 255f, 94 / 255f), new Color(33 / 255f, 211 / 255f, 227 / 255f),
		new Color(255 / 255f, 170 / 255f, 62 / 255f) };

	const string VALUEITEMPATH = "BreakThroughGunCompletedDialog/SecondWeaponValueItemAfterUpgraded";

	public override void OnShowDialog()
	{
		// The panel kept a copy of the gun from before the breakthrough; the stored data is the gun after it.
		GunPanelController gunPanel = FindObjectOfType<GunPanelController>();
		if (gunPanel == null || gunPanel.gunDataBeforeBreakthrough == null)
		{
			return;
		}
		// Looked up by the same ID to get the gun as stored after the breakthrough.
		GunDataController.GunData gunDataAfter = Singleton<GunDataController>.Instance.GetGunDataByID(gunPanel.gunDataBeforeBreakthrough.ID);
		if (gunDataAfter == null)
		{
			return;
		}
		Set(gunPanel.gunDataBeforeBreakthrough, gunDataAfter);
	}

	public void Set(GunDataController.GunData gunDataBefore, GunDataController.GunData gunDataAfter)
	{
		assignObjects.gunName.text = gunDataAfter.Name;
		// The icon sprite comes from Resources under "<ID>_Icon".
		assignObjects.gunIcon.sprite = Resources.Load<Sprite>(gunDataAfter.ID + "_Icon");
		assignObjects.breakthroughTimesBefore.text = "+" + gunDataBefore.BreakthroughTimes.ToString();
		assignObjects.breakthroughTimesAfter.text = "+" + gunDataAfter.BreakthroughTimes.ToString();

		// Rows are cleared first so that showing the dialog again does not stack a second set.
		assignObjects.valuesRoot.ClearAllChilds();
		GameObject pfValueItem = Resources.Load<GameObject>(VALUEITEMPATH);
		if (pfValueItem == null)
		{
			Debug.LogWarning("No prefab " + VALUEITEMPATH);
			return;
		}
		// One row for each of the first four ValueType values, cast from 0 to 3. colorsTitle needs
		// at least four colours, one per row.
		for (int i = 0; i < 4; i++)
		{
			GunDataController.ValueType valueType = (GunDataController.ValueType)i;
			GunDataController.GunData.ValueDetail before = Singleton<GunDataController>.Instance.GetValueDetail(valueType, gunDataBefore);
			GunDataController.GunData.ValueDetail after = Singleton<GunDataController>.Instance.GetValueDetail(valueType, gunDataAfter);
			// Only FireRate needs a spaced title; the other enum names are shown as they are.
			string title = valueType == GunDataController.ValueType.FireRate ? "Fire Rate" : valueType.ToString();
			SecondWeaponValueItemAfterUpgraded valueItem = assignObjects.valuesRoot.AddChild(pfValueItem).GetComponent<SecondWeaponValueItemAfterUpgraded>();
			if (valueItem != null)
			{
				// The row shows the gain, not the total. For example, a breakthrough part of 12
				// after and 10 before shows 2.
				valueItem.Set(title, (float)after.Breakthrough - (float)before.Breakthrough, colorsTitle[i]);
			}
		}
	}
}
