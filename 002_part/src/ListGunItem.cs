using UnityEngine;
using UnityEngine.UI;

// A gun in the gun panel's list: icon, name, lock and selection; a click selects the gun on the panel.
public class ListGunItem : MonoBehaviour
{
	[System.Serializable]
	public class AssignObjects
	{
		public Image icon;
		public Image bg;
		public Text gunName;
		public GameObject lockIcon;
		public GameObject selected;
		public GameObject equipped;
	}
	public AssignObjects assignObjects = new AssignObjects();

	public string gunID;
	public bool isUnlocked;

	public void Set(string id, bool unlocked = true)
	{
		gunID = id;
		isUnlocked = unlocked;
		GunDataController.GunData gunData = Singleton<GunDataController>.Instance.GetGunDataByID(id);

		assignObjects.icon.sprite = Resources.Load<Sprite>(id + "_Icon");
		assignObjects.icon.color = unlocked ? Color.white : Color.gray;
		assignObjects.gunName.text = gunData != null ? (string)gunData.Name : id;
		// Guns share a background every 4 numbers, as in FragsIcon: Gun_01-04 use bg 1, Gun_05-08 bg 2.
		int number;
		if (id.Split('_').Length > 1 && int.TryParse(id.Split('_')[1], out number))
		{
			assignObjects.bg.sprite = Resources.Load<Sprite>("bg_square_icon_" + ((number - 1) / 4 + 1));
		}
		assignObjects.lockIcon.SetActive(!unlocked);
		SetEquipped();
	}

	// The panel reselects after each change, so the equipped mark is refreshed here too.
	public void SetSelected(bool isSelected)
	{
		assignObjects.selected.SetActive(isSelected);
		SetEquipped();
	}

	void SetEquipped()
	{
		assignObjects.equipped.SetActive(isUnlocked && gunID == (string)Singleton<GunDataController>.Instance.dataOnServer.EquippedGunID);
	}

	public void OnClick()
	{
		// The select-gun step leads to the upgrade step first, and once that is done to the breakthrough step.
		bool isSelectGunTutorial = TutorialController.currentTutorialID == TutorialDataController.TutorialID.Tutorial_SelectGun;
		if (isSelectGunTutorial)
		{
			TutorialController.HideCurrentTutorial();
		}

		FindObjectOfType<GunPanelController>().SetSelectedGun(gunID);

		if (isSelectGunTutorial)
		{
			if (!Singleton<TutorialDataController>.Instance.IsTutorialDone(TutorialDataController.TutorialID.Tutorial_UpgradeGun))
			{
				TutorialController.Show(TutorialDataController.TutorialID.Tutorial_UpgradeGun);
			}
			else if (!Singleton<TutorialDataController>.Instance.IsTutorialDone(TutorialDataController.TutorialID.Tutorial_BreakthroughGun))
			{
				TutorialController.Show(TutorialDataController.TutorialID.Tutorial_BreakthroughGun);
			}
		}
	}
}
