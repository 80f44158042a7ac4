/*
 * Runs the zombie-mode level picker. It builds one button per configured level and shows the
 * chosen level's name, picture, time limit, rewards and lock state for the current difficulty. The
 * selected level and difficulty are fields, and SetLevelDetail redraws everything whenever either
 * changes. The play buttons check energy, then open the shop's buff items page. Its Go button
 * starts a solo match, or a team match after a random two-to-four-second wait. The match receives
 * level, difficulty and team size through ZombieMatchController's static fields, which are set
 * before the map scene loads.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using ExtensionPlugins;

public class ZombieMatchSelectionDialog : DialogController
{
    /// <summary>
    /// Can become null when a level ID lookup fails; SetLevelDetail then returns without drawing.
    /// </summary>
    ZombieMatchDataController.BaseData.LevelData currentLevelData;
    /// <summary>
    /// Cast to int, this indexes both each level's ListDetailData and difficultModeButtons, so both
    /// lists must follow the enum's order.
    /// </summary>
    public ZombieMatchDataController.DifficultMode currentDifficultMode;
    /// <summary>
    /// Set when a team search begins and cleared by the loading dialog's cancel action; FoundTeam
    /// checks it so a cancelled search does not start a match.
    /// </summary>
    bool isFindingTeam;

    public AssignObjects assignObjects = new AssignObjects();
    [System.Serializable]
    public class AssignObjects
    {
        public GameObject levelSelectionButtonGrid;
        
        public LevelDetail levelDetail;
        [System.Serializable]
        public class LevelDetail
        {
            public Text levelName;
            public Text currentDifficult;
            public Image levelBG;
            public Text maxTime;
            public GameObject rewardGrid;
        }

        public List<DifficultModeButton> difficultModeButtons = new List<DifficultModeButton>();
        [System.Serializable]
        public class DifficultModeButton
        {
            public Text title;
            public GameObject activeIcon;
            public GameObject lockIcon;
        }
        public GameObject buttons;

        public Text unlockAtLevel;
        public Text energyRequireForSOLO;
        public Text energyRequireForTeam;
    }

    /// <summary>
    /// Keyed by level ID so SetLevelDetail can highlight the chosen level's button; Add throws if
    /// two levels share an ID.
    /// </summary>
    Dictionary<string, ZombieLevelSelectionButton> listZombieLevelSelectionButtons = new Dictionary<string, ZombieLevelSelectionButton>();

    public override void OnShowDialog()
    {
        // With no parameters the first configured level is shown, otherwise parameters[0] is taken
        // as a level ID; difficulty resets to Easy either way.
        if (parameters == null)
        {
            currentLevelData = Singleton<ZombieMatchDataController>.Instance.baseData.ListLevelData[0];
            currentDifficultMode = ZombieMatchDataController.DifficultMode.Easy;
        }
        else
        {
            currentLevelData = Singleton<ZombieMatchDataController>.Instance.GetLevelDataByLevelID(parameters[0]);
            currentDifficultMode = ZombieMatchDataController.DifficultMode.Easy;
        }

        Set();
    }

    public void Set()
    {
        SetListSelectionButton();
        SetLevelDetail();

        // The tutorial check runs 0.7 seconds later, not at once.
        Invoke("CheckTutorial", 0.7f);
    }

    void CheckTutorial()
    {
        // The level-selection tutorial appears each time this dialog opens until the find-team
        // tutorial is marked done.
        if (!Singleton<TutorialDataController>.Instance.IsTutorialDone(TutorialDataController.TutorialID.Tutorial_FindTeamInZombieMatch))
        {
            TutorialController.Show(TutorialDataController.TutorialID.Tutorial_SelectZombieLevel);
        }
    }

    void SetListSelectionButton()
    {
        // The lookup and the grid are both emptied so a second Set builds no duplicate buttons and
        // no duplicate-key error.
        listZombieLevelSelectionButtons.Clear();

        GameObject buttonPrefab = Resources.Load<GameObject>("ZombieLevelSelectionButton");
        assignObjects.levelSelectionButtonGrid.ClearAllChilds();

        foreach (ZombieMatchDataController.BaseData.LevelData levelData in Singleton<ZombieMatchDataController>.Instance.baseData.ListLevelData)
        {
            ZombieLevelSelectionButton zombieLevelSelectionButton = assignObjects.levelSelectionButtonGrid.AddChild(buttonPrefab).GetComponent<ZombieLevelSelectionButton>();
            zombieLevelSelectionButton.Set(levelData);

            listZombieLevelSelectionButtons.Add(levelData.LevelID, zombieLevelSelectionButton);
        }
    }

    public void SetLevelDetail(string levelID="")
    {
        // An empty ID keeps the current level, which lets difficulty changes redraw without a
        // lookup.
        if(levelID != string.Empty)
        {
            currentLevelData = Singleton<ZombieMatchDataController>.Instance.GetLevelDataByLevelID(levelID);
        }

        if(currentLevelData == null)
        {
            return;
        }

        //Level detail
        assignObjects.levelDetail.levelName.text = ScriptLocalization.Get(currentLevelData.LevelID.value + "_Name");

        assignObjects.levelDetail.currentDifficult.text = ScriptLocalization.Get(currentDifficultMode.ToString());
        // The difficulty label takes its color from the matching difficulty button's title.
        assignObjects.levelDetail.currentDifficult.color = assignObjects.difficultModeButtons[(int)currentDifficultMode].title.color;

        assignObjects.levelDetail.levelBG.sprite = Resources.Load<Sprite>(currentLevelData.LevelID.value + "_Feature");

        assignObjects.levelDetail.maxTime.text = Master.ConvertSecondsToMinutes(currentLevelData.ListDetailData[(int)currentDifficultMode].LimitTime);

        //Reward
        string gunFragsBox = string.Empty;
        string secondWeaponFragsBox = string.Empty;
        List<string> gemstoneList = new List<string>();
        // Reward IDs are sorted by substring: the last ID containing "GunFragsBox" or
        // "SecondWeaponFragsBox" wins its slot, while every ID containing "Gemstone" is kept.
        foreach (var rewardDetail in currentLevelData.ListDetailData[(int)currentDifficultMode].bonusRewardsWhenComplete.RandomPickRewards.ListRewardDetail)
        {
            if(rewardDetail.RewardID.ToString().Contains("GunFragsBox"))
            {
                gunFragsBox = rewardDetail.RewardID;
            }
            if (rewardDetail.RewardID.ToString().Contains("SecondWeaponFragsBox"))
            {
                secondWeaponFragsBox = rewardDetail.RewardID;
            }
            if (rewardDetail.RewardID.ToString().Contains("Gemstone"))
            {
                gemstoneList.Add(rewardDetail.RewardID);
            }
        }

        // Old reward icons are removed so switching level or difficulty never stacks icons.
        assignObjects.levelDetail.rewardGrid.ClearAllChilds();

        if(gunFragsBox != string.Empty)
        {
            // A fragment box is shown as its contents, one icon per fragment ID.
            List<string> gunFragsList = Singleton<GunDataController>.Instance.GetListFragsInGunFragsBox(gunFragsBox);
            GameObject frags_prefab = Resources.Load<GameObject>("FragsIcon");
            foreach (string gunFragsID in gunFragsList)
            {
                GameObject fragsObj = assignObjects.levelDetail.rewardGrid.AddChild(frags_prefab);
                fragsObj.GetComponent<FragsIcon>().Set(gunFragsID, false, 1, 0.65f);
            }
        }

        if (secondWeaponFragsBox != string.Empty)
        {
            List<string> otherWeaponFragsList = Singleton<SecondWeaponDataController>.Instance.GetListFragsInSecondWeaponFragsBox(secondWeaponFragsBox);
            GameObject frags_prefab = Resources.Load<GameObject>("FragsIcon");
            foreach (string fragsID in otherWeaponFragsList)
            {
                GameObject fragsObj = assignObjects.levelDetail.rewardGrid.AddChild(frags_prefab);
                fragsObj.GetComponent<FragsIcon>().Set(fragsID, false, 1, 0.65f);
            }
        }

        if(gemstoneList.Count > 0)
        {
            GameObject gemstone_prefab = Resources.Load<GameObject>("GemstoneIcon");
            foreach (string gemstoneID in gemstoneList)
            {
                GameObject gemstoneObj = assignObjects.levelDetail.rewardGrid.AddChild(gemstone_prefab);
                // Gemstone IDs need at least four underscore parts: the first two form the
                // gemstone ID and the third and fourth are parsed as a level range, so
                // "Gemstone_Red_1_3" gives "Gemstone_Red", 1 and 3. Fewer parts or non-numeric
                // levels throw.
                gemstoneObj.GetComponent<GemstoneIcon>().SetGemstoneLevelInRange(gemstoneID.Split('_')[0]+"_"+ gemstoneID.Split('_')[1], int.Parse(gemstoneID.Split('_')[2]), int.Parse(gemstoneID.Split('_')[3]));
            }
        }

        //Selection button
        listZombieLevelSelectionButtons[currentLevelData.LevelID.value].Select();

        //Difficult mode
        SetDifficultMode();
        // The play buttons show only when the character's level reaches the difficulty's
        // UnlockAtLevel; otherwise the unlock level appears in their place.
        if (Singleton<CharacterDataController>.Instance.currentCharacterData.Level.value >= currentLevelData.ListDetailData[(int)currentDifficultMode].UnlockAtLevel)
        {
            assignObjects.buttons.SetActive(true);
            assignObjects.unlockAtLevel.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            assignObjects.buttons.SetActive(false);
            assignObjects.unlockAtLevel.transform.parent.gameObject.SetActive(true);
            assignObjects.unlockAtLevel.text = currentLevelData.ListDetailData[(int)currentDifficultMode].UnlockAtLevel.ToString();
        }

        assignObjects.energyRequireForSOLO.text = currentLevelData.ListDetailData[(int)currentDifficultMode].EnergyRequireForSOLO.ToString();
        assignObjects.energyRequireForTeam.text = currentLevelData.ListDetailData[(int)currentDifficultMode].EnergyRequireForTeam.ToString();
    }

    void SetDifficultMode()
    {
        // Each difficulty of the level gets a lock icon by the same rule, so difficultModeButtons
        // needs at least as many entries as ListDetailData.
        for (int i = 0; i < currentLevelData.ListDetailData.Count; i++)
        {
            if (currentLevelData.ListDetailData[i].UnlockAtLevel > Singleton<CharacterDataController>.Instance.currentCharacterData.Level.value)
            {
                assignObjects.difficultModeButtons[i].lockIcon.SetActive(true);
            }
            else
            {
                assignObjects.difficultModeButtons[i].lockIcon.SetActive(false);
            }
        }

        EnableDifficultMode((int)currentDifficultMode);
    }

    public void DifficultModeSelected(int difficultIndex)
    {
        // The int from the UI button is cast directly to the enum, then the same level is redrawn
        // for the new difficulty.
        currentDifficultMode = (ZombieMatchDataController.DifficultMode)difficultIndex;
        SetLevelDetail();
    }

    void DisableAllDifficultMode()
    {
        foreach(AssignObjects.DifficultModeButton difficultModeButton in assignObjects.difficultModeButtons)
        {
            difficultModeButton.activeIcon.SetActive(false);
        }
    }

    void EnableDifficultMode(int difficultModeIndex)
    {
        DisableAllDifficultMode();
        assignObjects.difficultModeButtons[difficultModeIndex].activeIcon.SetActive(true);
    }

    public void GoToSolo()
    {
        // With too little energy the buy-energy dialog opens instead and nothing else happens.
        if(currentLevelData.ListDetailData[(int)currentDifficultMode].EnergyRequireForSOLO > Singleton<EnergyDataController>.Instance.dataOnServer.CurrentEnegies)
        {
            DialogController.Show("BuyEnergyDialog");
            return;
        }

        ShopDialog currentShopDialog = DialogController.Show("ShopDialog", new string[1] { ShopDialog.CategoryType.BuffItems.ToString() }).GetComponent<ShopDialog>();
        currentShopDialog.ShowGoButton(true, () => { 
            FindObjectOfType<ShopDialog>().CloseImmediately();

            // Finishing the go-to-match tutorial step marks the find-team tutorial done, which
            // also stops CheckTutorial from showing the level-selection tutorial again.
            if (TutorialController.currentTutorialID == TutorialDataController.TutorialID.Tutorial_GoToMatch)
            {
                TutorialController.HideCurrentTutorial(true);
                Singleton<TutorialDataController>.Instance.DoneTutorial(TutorialDataController.TutorialID.Tutorial_FindTeamInZombieMatch);
            }

            StartMatch();
        });
    }

    public void GoToFindTeam()
    {
        // The find-team tutorial is hidden before the energy check, so it goes away even when the
        // buy-energy dialog opens.
        if (TutorialController.currentTutorialID == TutorialDataController.TutorialID.Tutorial_FindTeamInZombieMatch)
        {
            TutorialController.HideCurrentTutorial(false);
        }

        if (currentLevelData.ListDetailData[(int)currentDifficultMode].EnergyRequireForTeam > Singleton<EnergyDataController>.Instance.dataOnServer.CurrentEnegies)
        {
            DialogController.Show("BuyEnergyDialog");
            return;
        }


        ShopDialog currentShopDialog = DialogController.Show("ShopDialog", new string[1] { ShopDialog.CategoryType.BuffItems.ToString() }).GetComponent<ShopDialog>();
        currentShopDialog.ShowGoButton(true, () => {
            FindObjectOfType<ShopDialog>().CloseImmediately();
            if (TutorialController.currentTutorialID == TutorialDataController.TutorialID.Tutorial_GoToMatch)
            {
                TutorialController.HideCurrentTutorial(true);
                Singleton<TutorialDataController>.Instance.DoneTutorial(TutorialDataController.TutorialID.Tutorial_FindTeamInZombieMatch);
            }


            // Any earlier pending FoundTeam is cancelled first, so only one search can finish.
            CancelInvoke("FoundTeam");
            isFindingTeam = true;
            ShowLoadingAlertDialog("Finding Team...", true, () => { CancelInvoke("FoundTeam"); isFindingTeam = false; });
            // The integer form of Random.Range excludes its upper bound, so the wait is 2, 3 or 4
            // seconds.
            Invoke("FoundTeam", UnityEngine.Random.Range(2, 5));
        });       
    }

    void FoundTeam()
    {
        if(!isFindingTeam)
        {
            return;
        }

        // After the wait, a search that was not cancelled starts a match sized to the configured
        // team maximum.
        StartMatch(Singleton<ZombieMatchDataController>.Instance.baseData.MaxPlayersInTeam);
    }

    public void StartMatch(int maxPlayers = 1)
    {
        // These static fields are set before the scene load, so the new scene can read the chosen
        // level, difficulty and team size.
        ZombieMatchController.levelID = currentLevelData.LevelID;
        ZombieMatchController.difficultMode = currentDifficultMode;
        ZombieMatchController.maxPlayer = maxPlayers;
        Master.currentGameMode = Master.GameMode.Zombie;
        // The map scene loads with the localized level and difficulty names and the "_Feature"
        // sprite name for display during loading.
        LoadScene.Load(currentLevelData.MapID.value, ScriptLocalization.Get(currentLevelData.LevelID.value + "_Name"), ScriptLocalization.Get(currentDifficultMode.ToString()), ZombieMatchController.levelID.value + "_Feature");
       
    }
}
