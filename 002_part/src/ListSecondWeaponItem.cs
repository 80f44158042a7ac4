using UnityEngine;
using UnityEngine.UI;

// A second weapon in the second-weapon panel's list: icon, name, lock and selection; a click selects it on the panel.
public class ListSecondWeaponItem : MonoBehaviour
{
    [System.Serializable]
    public class AssignObjects
    {
        public Image icon;
        public Image bg;
        public Text secondWeaponName;
        public GameObject lockIcon;
        public GameObject selected;
        public GameObject equipped;
    }
    public AssignObjects assignObjects = new AssignObjects();

    public string secondWeaponID;
    public bool isUnlocked;

    public void Set(string id, bool unlocked = true)
    {
        secondWeaponID = id;
        isUnlocked = unlocked;
        SecondWeaponDataController.SecondWeaponData secondWeaponData = Singleton<SecondWeaponDataController>.Instance.GetSecondWeaponDataByID(id);

        assignObjects.icon.sprite = Resources.Load<Sprite>(id + "_Icon");
        assignObjects.icon.color = unlocked ? Color.white : Color.gray;
        assignObjects.secondWeaponName.text = secondWeaponData != null ? (string)secondWeaponData.Name : id;
        // Swords and axes change background every 2 numbers, as in FragsIcon: _01-02 use bg 1, _03-04 bg 2.
        int number;
        if (id.Split('_').Length > 1 && int.TryParse(id.Split('_')[1], out number))
        {
            assignObjects.bg.sprite = Resources.Load<Sprite>("bg_square_icon_" + ((number - 1) / 2 + 1));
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
        assignObjects.equipped.SetActive(isUnlocked && secondWeaponID == (string)Singleton<SecondWeaponDataController>.Instance.dataOnServer.EquippedSecondWeaponID);
    }

    public void OnClick()
    {
        // The select step leads to the upgrade step first, and once that is done to the breakthrough step.
        bool isSelectTutorial = TutorialController.currentTutorialID == TutorialDataController.TutorialID.Tutorial_SelectSecondWeapon;
        if (isSelectTutorial)
        {
            TutorialController.HideCurrentTutorial();
        }

        FindObjectOfType<SecondWeaponPanelController>().SetSelectedSecondWeapon(secondWeaponID);

        if (isSelectTutorial)
        {
            if (!Singleton<TutorialDataController>.Instance.IsTutorialDone(TutorialDataController.TutorialID.Tutorial_UpgradeSecondWeapon))
            {
                TutorialController.Show(TutorialDataController.TutorialID.Tutorial_UpgradeSecondWeapon);
            }
            else if (!Singleton<TutorialDataController>.Instance.IsTutorialDone(TutorialDataController.TutorialID.Tutorial_BreakthroughSecondWeapon))
            {
                TutorialController.Show(TutorialDataController.TutorialID.Tutorial_BreakthroughSecondWeapon);
            }
        }
    }
}
