using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

// A level's button in ZombieMatchSelectionDialog: its name, picture, lock and selection; a click shows the level's detail.
public class ZombieLevelSelectionButton : MonoBehaviour
{
    [System.Serializable]
    public class AssignObjects
    {
        public Button button;
        public Text levelName;
        public Image levelImage;
        public GameObject lockIcon;
        public GameObject selectedIcon;
    }

    public AssignObjects assignObjects = new AssignObjects();
    public ZombieMatchDataController.BaseData.LevelData levelData;
    public bool isLocked;

    public void Set(ZombieMatchDataController.BaseData.LevelData levelData)
    {
        this.levelData = levelData;

        // The localization term is "<LevelID>_Name". An empty result, or the term itself coming
        // back, counts as untranslated, and the level's own LevelName is used instead.
        string nameTerm = levelData.LevelID.value + "_Name";
        string levelName = ScriptLocalization.Get(nameTerm);
        if (string.IsNullOrEmpty(levelName) || levelName == nameTerm)
        {
            levelName = levelData.LevelName;
        }
        assignObjects.levelName.text = levelName;
        assignObjects.levelImage.sprite = Resources.Load<Sprite>(levelData.LevelID.value + "_Feature");

        // Checks only the Easy difficulty, the default of IsLevelUnlocked.
        isLocked = !Singleton<ZombieMatchDataController>.Instance.IsLevelUnlocked(levelData);
        assignObjects.lockIcon.SetActive(isLocked);

        // Every newly set button starts unselected. Select marks one afterwards.
        SetSelected(false);

        // Listeners are cleared first, so calling Set again does not stack OnClick handlers.
        assignObjects.button.onClick.RemoveAllListeners();
        assignObjects.button.onClick.AddListener(OnClick);
    }

    // Marks this button selected and the other level buttons beside it not.
    public void Select()
    {
        if (transform.parent != null)
        {
            // Inactive buttons are included (true), as are buttons nested deeper under the same
            // parent.
            foreach (ZombieLevelSelectionButton other in transform.parent.GetComponentsInChildren<ZombieLevelSelectionButton>(true))
            {
                if (other != this) other.SetSelected(false);
            }
        }
        SetSelected(true);
    }

    public void SetSelected(bool isSelected)
    {
        assignObjects.selectedIcon.SetActive(isSelected);
    }

    public void OnClick()
    {
        // A button that was never Set does nothing when clicked.
        if (levelData == null) return;
        ZombieMatchSelectionDialog dialog = FindObjectOfType<ZombieMatchSelectionDialog>();
        if (dialog != null)
        {
            dialog.SetLevelDetail(levelData.LevelID);
        }
    }
}
