/*
 * Drives the in-match HUD: the scoreboard rows, item bars, kill counters, timer, minimap marker
 * colours, alerts, the respawn countdown and the gameplay overlay elements. Most data is read on
 * demand from the MatchController, CharacterDataController, ItemDataController and
 * MatchDataController singletons, so other match code calls these public methods whenever the
 * state changes. FirstSetListPlayers builds the scoreboard rows and keeps them in
 * listPlayerInGameMatchItems, which SetListPlayers later refreshes. The respawn display splits its
 * work between ShowRespawning, a one-second repeating countdown and Update, which fills the
 * progress bar. Alert prefabs are loaded in Awake, before any Show method can use them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ExtensionPlugins;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UIMatchController : Singleton<UIMatchController>
{
    public AssignObjects assignObjects = new AssignObjects();
    /// <summary>
    /// Set in Awake from the object named "UICamera", separately from assignObjects.camera, which
    /// is the camera ChangeUICameraToScreenSpaceCamera assigns to the canvas.
    /// </summary>
    public Camera camera;

    public List<GameObject> listUIGameplayElement = new List<GameObject>();
    /// <summary>
    /// Scoreboard rows created by FirstSetListPlayers, kept so SetListPlayers can refresh them
    /// without rebuilding.
    /// </summary>
    public List<ListPlayerInGameMatchItem> listPlayerInGameMatchItems = new List<ListPlayerInGameMatchItem>();

    private float valuePerIntervalRespawning;
    /// <summary>
    /// Whole seconds shown by the respawn countdown, set from PlayerRespawnTime and lowered by
    /// IntervalRespawning.
    /// </summary>
    private int currentRespawningTime;
    /// <summary>
    /// Gates the per-frame respawn bar fill in Update; only ShowRespawning sets it.
    /// </summary>
    private bool isStartedRespawn;

    /// <summary>
    /// Loads both alert prefabs here so that ShowKilledEnemyAlert and ShowWereKilledByEnemyAlert
    /// can instantiate them later without loading again.
    /// </summary>
    private void Awake()
    {
        camera = Extension.GetChildByName((GameObject)null, "UICamera").GetComponent<Camera>();
        assignObjects.killedEnemyAlert = Resources.Load<GameObject>("KilledEnemyAlert");
        assignObjects.wereKilledAlert = Resources.Load<GameObject>("WereKilledEnemyAlert");
    }

    private void Start()
    {
        // Builds both item bars before the kill counters and the room name are filled in.
        SetListItems();
        SetListItemInMatch();

        assignObjects.killedCountLeft.text = "0";
        assignObjects.killedCountRight.text = "0";

        // The match ID label shows the room's custom property whose key is the name of the
        // RoomName enum value, so the room must have been created with that property set.
        assignObjects.matchID.text = PhotonNetwork.room.CustomProperties[RoomManager.RoomAttributes.RoomName.ToString()].ToString();
    }

    private void Update()
    {
        if (isStartedRespawn)
        {
            // Adds deltaTime / PlayerRespawnTime each frame so the bar fills over the respawn
            // time; e.g. 5 seconds at deltaTime 0.02 adds 0.004 per frame and fills after 250
            // frames, matching the countdown in IntervalRespawning.
            assignObjects.respawningBar.fillAmount += 1f / ((int)Singleton<MatchDataController>.Instance.baseData.PlayerRespawnTime / Time.deltaTime);
            // Reaching a full bar is what ends the respawn display, through the hide branch of
            // ShowRespawning.
            if (assignObjects.respawningBar.fillAmount >= 1f)
            {
                ShowRespawning(false);
            }
        }
    }

    /// <summary>
    /// Rebuilds the scoreboard from scratch: clears the tracked rows and both columns, refreshes
    /// MatchController's player list, then lays out rows according to the game mode. Modes other
    /// than FreeKilling and TeamDeathmatch leave the board empty.
    /// </summary>
    public void FirstSetListPlayers()
    {
        listPlayerInGameMatchItems.Clear();
        this.assignObjects.listPlayerLeft.ClearAllChilds();
        this.assignObjects.listPlayerRight.ClearAllChilds();

        MatchController.Instance.GetListPlayer();
        if (MatchController.currentGameMode == MatchController.GameMode.FreeKilling)
        {
            // With no players the board stays empty.
            if (MatchController.Instance.ListPlayer.Count > 0)
            {
                // The parity of the local player's rank picks the starting column: even starts on
                // the right (2), odd on the left (1).
                int myRank = MatchController.Instance.GetPlayerRank(Singleton<CharacterDataController>.Instance.currentCharacterDataInMatch.ID);
                int column = 1;
                if (myRank % 2 == 0)
                {
                    column = 2;
                }
                else
                {
                    column = 1;
                }

                ListPlayerInGameMatchItem playerInGameMatchItem = null;
                MatchController.PlayerRole playerRole = MatchController.PlayerRole.Teammate;

                // Columns alternate per player in list order; e.g. a rank of 3 starts at column 1,
                // so players go left, right, left and so on, while a rank of 4 starts at column 2.
                foreach (CharacterControllerInMatch player in MatchController.Instance.ListPlayer)
                {
                    if (column == 1)
                        playerInGameMatchItem = this.assignObjects.listPlayerLeft
                            .AddChild(this.assignObjects.listPlayerInGameMatchItem)
                            .GetComponent<ListPlayerInGameMatchItem>();
                    else
                        playerInGameMatchItem = this.assignObjects.listPlayerRight
                            .AddChild(this.assignObjects.listPlayerInGameMatchItem)
                            .GetComponent<ListPlayerInGameMatchItem>();

                    // Role is decided per player: the local ID gives Me, the same team code gives
                    // Teammate, anything else gives Enemy.
                    if (player.data.ID == Singleton<CharacterDataController>.Instance.currentCharacterDataInMatch.ID)
                    {
                        playerRole = MatchController.PlayerRole.Me;
                    }
                    else
                    {
                        if (player.data.Team == Singleton<CharacterDataController>.Instance.currentCharacterDataInMatch.Team)
                        {
                            playerRole = MatchController.PlayerRole.Teammate;
                        }
                        else
                        {
                            playerRole = MatchController.PlayerRole.Enemy;
                        }
                    }

                    // The row receives the same column it was placed in, before the column flips
                    // for the next player.
                    playerInGameMatchItem.Set(player.data.ID, playerRole, column);
                    if (column == 1)
                    {
                        column = 2;
                    }
                    else
                    {
                        column = 1;
                    }
                    this.listPlayerInGameMatchItems.Add(playerInGameMatchItem);
                }
            }
        }
        else if (MatchController.currentGameMode == MatchController.GameMode.TeamDeathmatch)
        {
            // Team codes 1 and 2 are split and each team is sorted by kills, highest first, so
            // each column reads as a ranking.
            List<CharacterControllerInMatch> listPlayerInTeamA =
                MatchController.Instance.ListPlayer.Where(x => x.data.Team == 1).OrderByDescending(x => (int)x.data.Stats.Kills)
                    .ToList();
            List<CharacterControllerInMatch> listPlayerInTeamB =
                MatchController.Instance.ListPlayer.Where(x => x.data.Team == 2).OrderByDescending(x => (int)x.data.Stats.Kills)
                    .ToList();

            ListPlayerInGameMatchItem playerInGameMatchItem = null;
            // The local player's team always goes in the left column and the other team on the
            // right; a team code other than 1 or 2 builds no rows.
            if (Singleton<CharacterDataController>.Instance.currentCharacterDataInMatch.Team == 1)
            {
                MatchController.PlayerRole playerRole = MatchController.PlayerRole.Teammate;
                foreach (CharacterControllerInMatch player in listPlayerInTeamA)
                {
                    playerInGameMatchItem = this.assignObjects.listPlayerLeft
                        .AddChild(this.assignObjects.listPlayerInGameMatchItem)
                        .GetComponent<ListPlayerInGameMatchItem>();
                    // The role check runs per row even though the whole column is one team, so the
                    // local player still gets Me and all others follow the team comparison.
                    if (player.data.ID == Singleton<CharacterDataController>.Instance.currentCharacterDataInMatch.ID)
                    {
                        playerRole = MatchController.PlayerRole.Me;
                    }
                    else
                    {
                        if (player.data.Team == Singleton<CharacterDataController>.Instance.currentCharacterDataInMatch.Team)
                        {
                            playerRole = MatchController.PlayerRole.Teammate;
                        }
                        else
                        {
                            playerRole = MatchController.PlayerRole.Enemy;
                        }
                    }
                    // Column 1 matches the left-hand parent the row was added to.
                    playerInGameMatchItem.Set(player.data.ID, playerRole, 1);
                    this.listPlayerInGameMatchItems.Add(playerInGameMatchItem);
                }

                foreach (CharacterControllerInMatch player in listPlayerInTeamB)
                {
                    playerInGameMatchItem = this.assignObjects.listPlayerRight
                        .AddChild(this.assignObjects.listPlayerInGameMatchItem)
                        .GetComponent<ListPlayerInGameMatchItem>();
                    if (player.data.ID == Singleton<CharacterDataController>.Instance.currentCharacterDataInMatch.ID)
                    {
                        playerRole = MatchController.PlayerRole.Me;
                    }
                    else
                    {
                        if (player.data.Team == Singleton<CharacterDataController>.Instance.currentCharacterDataInMatch.Team)
                        {
                            playerRole = MatchController.PlayerRole.Teammate;
                        }
                        else
                        {
                            playerRole = MatchController.PlayerRole.Enemy;
                        }

                    }
                    // Column 2 matches the right-hand parent used for the opposing team.
                    playerInGameMatchItem.Set(player.data.ID, playerRole, 2);
                    this.listPlayerInGameMatchItems.Add(playerInGameMatchItem);
                }
            }
            else if (Singleton<CharacterDataController>.Instance.currentCharacterDataInMatch.Team == 2)
            {
                MatchController.PlayerRole playerRole = MatchController.PlayerRole.Teammate;
                // Mirror of the team-1 branch: team B fills the left column because it is the
                // local player's team.
                foreach (CharacterControllerInMatch player in listPlayerInTeamB)
                {
                    playerInGameMatchItem =
                        this.assignObjects.listPlayerLeft.AddChild(this.assignObjects.listPlayerInGameMatchItem)
                            .GetComponent<ListPlayerInGameMatchItem>();
                    if (player.data.ID == Singleton<CharacterDataController>.Instance.currentCharacterDataInMatch.ID)
                    {
                        playerRole = MatchController.PlayerRole.Me;
                    }
                    else
                    {
                        if (player.data.Team == Singleton<CharacterDataController>.Instance.currentCharacterDataInMatch.Team)
                        {
                            playerRole = MatchController.PlayerRole.Teammate;
                        }
                        else
                        {
                            playerRole = MatchController.PlayerRole.Enemy;
                        }

                    }
                    playerInGameMatchItem.Set(player.data.ID, playerRole, 1);
                    this.listPlayerInGameMatchItems.Add(playerInGameMatchItem);
                }

                // Team A is the opposing team here and fills the right column.
                foreach (CharacterControllerInMatch player in listPlayerInTeamA)
                {
                    playerInGameMatchItem =
                        this.assignObjects.listPlayerRight.AddChild(this.assignObjects.listPlayerInGameMatchItem)
                            .GetComponent<ListPlayerInGameMatchItem>();
                    if (player.data.ID == Singleton<CharacterDataController>.Instance.currentCharacterDataInMatch.ID)
                    {
                        playerRole = MatchController.PlayerRole.Me;
                    }
                    else
                    {
                        if (player.data.Team == Singleton<CharacterDataController>.Instance.currentCharacterDataInMatch.Team)
                        {
                            playerRole = MatchController.PlayerRole.Teammate;
                        }
                        else
                        {
                            playerRole = MatchController.PlayerRole.Enemy;
                        }

                    }
                    playerInGameMatchItem.Set(player.data.ID, playerRole, 2);
                    this.listPlayerInGameMatchItems.Add(playerInGameMatchItem);
                }
            }
        }
    }

    /// <summary>
    /// Refreshes every existing row in place; rows must already exist from FirstSetListPlayers,
    /// otherwise nothing is updated.
    /// </summary>
    public void SetListPlayers()
    {
        foreach (ListPlayerInGameMatchItem playerInGameMatchItem in listPlayerInGameMatchItems)
        {
            playerInGameMatchItem.SetInfo();
        }
    }

    /// <summary>
    /// Rebuilds one icon per buff item the local character is using; each sprite is loaded from
    /// Resources by the item ID followed by "_Icon".
    /// </summary>
    public void SetListItems()
    {
        this.assignObjects.listItemRoot.ClearAllChilds();
        foreach (ItemDataController.BuffItemData itemBuffData in Singleton<CharacterDataController>.Instance.currentCharacterDataInMatch.BuffItemsUsing)
        {
            GameObject listItemObject = this.assignObjects.listItemRoot.AddChild(Resources.Load<GameObject>("ItemIcon"), 0.9f);
            var icon = listItemObject.GetChildByName("Icon").GetComponent<Image>();
            icon.sprite = Resources.Load<Sprite>((string)itemBuffData.ID + "_Icon");
        }
    }

    /// <summary>
    /// Rebuilds one entry per known item, passing false to each entry's Set.
    /// </summary>
    public void SetListItemInMatch()
    {
        this.assignObjects.listItemInMatchRoot.ClearAllChilds();
        GameObject listItemInMatchObject = Resources.Load<GameObject>("ItemInMatchUI");
        foreach (var item in Singleton<ItemDataController>.Instance.listItem)
        {
            // Any item whose ID contains "energy", in any letter case, is left out of this bar.
            if (item.ID.ToString().ToLower().Contains("energy"))
                continue;
            ItemInMatchUI itemInMatchUI =
               this.assignObjects.listItemInMatchRoot.AddChild(listItemInMatchObject).GetComponent<ItemInMatchUI>();
            itemInMatchUI.Set(item.ID.ToString(), false);
        }
    }

    public void SetTimeRemaining()
    {
        // Formats the remaining seconds as minutes:seconds with a two-digit seconds part; e.g.
        // 125.7 is cast to 125 and shows "2:05".
        assignObjects.timeRemaining.text = ((int)MatchController.Instance.remainingTimeOfThisMatch / 60) + ":" + ((int)MatchController.Instance.remainingTimeOfThisMatch % 60).ToString("00");
    }

    public void SetMatchStats()
    {
        // GetKills is called first so that totalKillsLeft and totalKillsRight hold current values
        // before they are shown.
        MatchController.Instance.GetKills();
        assignObjects.killedCountLeft.text = MatchController.Instance.totalKillsLeft.ToString();
        assignObjects.killedCountRight.text = MatchController.Instance.totalKillsRight.ToString();
    }

    public void SetMiniMap()
    {
        // The minimap follows the local character only when one exists; the marker colours below
        // are set either way.
        if (MatchController.Instance.characterController != null)
        {
            FindObjectOfType<MapCanvasController>().playerTransform = MatchController.Instance.characterController.gameObject.transform;
        }

        foreach (CharacterControllerInMatch playerInMatch in MatchController.Instance.ListPlayer)
        {
            int playerTeamCode = playerInMatch.data.Team;
            // Markers are green for the local player's team, which includes the local player, and
            // red for every other team.
            if (playerTeamCode == Singleton<CharacterDataController>.Instance.currentCharacterDataInMatch.Team)
            {
                playerInMatch.mapMarker.color = GameContrants.Colors.Green;
            }
            else
            {
                playerInMatch.mapMarker.color = GameContrants.Colors.Red;
            }
        }
    }

    /// <summary>
    /// Each call activates the alert root and adds a new alert instance, so several alerts can be
    /// on screen at once.
    /// </summary>
    public void ShowKilledEnemyAlert(string enemyName, float expEarned = 0, int goldEarned = 0)
    {
        assignObjects.killedDeadAlertRoot.SetActive(true);
        assignObjects.killedDeadAlertRoot.AddChild(assignObjects.killedEnemyAlert).GetComponent<KilledEnemyAndDeadAlert>().SetKilledEnemy(enemyName, expEarned, goldEarned);
    }

    public void ShowWereKilledByEnemyAlert(string enemyName)
    {
        assignObjects.killedDeadAlertRoot.SetActive(true);
        assignObjects.killedDeadAlertRoot.AddChild(assignObjects.wereKilledAlert).GetComponent<KilledEnemyAndDeadAlert>().SetDead(enemyName);
    }

    /// <summary>
    /// Starts or stops the respawn display; Update drives the bar and IntervalRespawning counts
    /// down the number while isStartedRespawn is true.
    /// </summary>
    public void ShowRespawning(bool isShow = true)
    {
        if (isShow)
        {
            assignObjects.respawningRoot.GetComponent<Animator>().Play("ShowRespawning");
            assignObjects.respawningBar.fillAmount = 0;
            assignObjects.respawningRemainingTime.text = Singleton<MatchDataController>.Instance.baseData.PlayerRespawnTime.ToString();
            currentRespawningTime = Singleton<MatchDataController>.Instance.baseData.PlayerRespawnTime;
            // Cancelling any running countdown before starting a new one stops repeated calls from
            // decrementing the number twice per second.
            CancelInvoke("IntervalRespawning");
            // The first tick comes one second after showing, so the full respawn time stays on
            // screen for that first second.
            InvokeRepeating("IntervalRespawning", 1f, 1f);
        }
        else
        {
            // Hiding stops the countdown and forces the label to 0, whether it ended by the bar
            // filling or by a direct call.
            CancelInvoke("IntervalRespawning");
            assignObjects.respawningRemainingTime.text = "0";
            assignObjects.respawningRoot.GetComponent<Animator>().Play("CloseRespawning");
        }
        // Set after either branch, so Update only fills the bar while the display is shown.
        isStartedRespawn = isShow;
    }

    /// <summary>
    /// Called once per second by InvokeRepeating and lowers the displayed number by one.
    /// </summary>
    private void IntervalRespawning()
    {
        currentRespawningTime--;
        assignObjects.respawningRemainingTime.text = currentRespawningTime.ToString();
    }

    /// <summary>
    /// Leaves the network room first and then loads the "Menu" scene.
    /// </summary>
    public void BackToMenu()
    {
        PhotonNetwork.LeaveRoom();
        SceneManager.LoadScene("Menu");
    }

    public void ChangeDefaultWeaponButtonOnClick()
    {
        MatchController.Instance.characterController.ChangeDefaultWeapon();
    }

    public void GunSelectionButtonOnClick()
    {
        FindObjectOfType<WeaponSelectionDialog>().Show(GameContrants.WeaponTypes.Gun);
    }

    public void SecondWeaponSelectionButtonOnClick()
    {
        FindObjectOfType<WeaponSelectionDialog>().Show(GameContrants.WeaponTypes.SecondWeapon);
    }

    /// <summary>
    /// Prepares the ready dialog and then shows it, passing onComplete on to it.
    /// </summary>
    public void ShowReadyAlert(Action onComplete = null)
    {
        FindObjectOfType<ReadyDialog>().Set();
        FindObjectOfType<ReadyDialog>().Show(onComplete);
    }

    /// <summary>
    /// Shows the match-over alert for 1.7 seconds, then hides it and runs onComplete if one was
    /// given.
    /// </summary>
    public void ShowMatchOverAlert(Action onComplete = null)
    {
        assignObjects.matchOverAlert.SetActive(true);
        Extension.WaitAndDo(1.7f, () =>
        {
            assignObjects.matchOverAlert.SetActive(false);
            if (onComplete != null)
                onComplete();
        }, this, false);
    }

    /// <summary>
    /// Puts the text on the alert's "Text" child, replays its animation and hides the alert 5
    /// seconds later.
    /// </summary>
    public void ShowTextAlert(string text)
    {
        assignObjects.textAlert.SetActive(true);
        assignObjects.textAlert.GetChildByName("Text").GetComponent<Text>().text = text;
        assignObjects.textAlert.GetComponent<Animator>().Play("TextAlertInMatch");
        Extension.WaitAndDo(5f, () =>
        {
            assignObjects.textAlert.SetActive(false);
        }, this, true);
    }

    public void Setting()
    {
        DialogController.Show("SettingsInMatchDialog", null, null, true, 1f, false);
    }

    /// <summary>
    /// Instantiates the UI under uiGameplayRoot and records it, so RemoveUIGameplayElement can
    /// later drop it from the list and destroy it.
    /// </summary>
    public GameObject AddUIGameplayElement(GameObject ui, GameObject objectToFollow)
    {
        var uiGO = this.assignObjects.uiGameplayRoot.gameObject.AddChild(ui);
        listUIGameplayElement.Add(uiGO);
        return uiGO;
    }

    /// <summary>
    /// Removes the element from the tracked list before destroying it.
    /// </summary>
    public void RemoveUIGameplayElement(GameObject uiGameplayElement)
    {
        listUIGameplayElement.Remove(uiGameplayElement);
        Destroy(uiGameplayElement);
    }

    /// <summary>
    /// Switches the root canvas to screen-space-camera rendering, using the camera from
    /// assignObjects and not the one found in Awake.
    /// </summary>
    public void ChangeUICameraToScreenSpaceCamera()
    {
        this.assignObjects.uiRoot.gameObject.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;
        this.assignObjects.uiRoot.gameObject.GetComponent<Canvas>().worldCamera = this.assignObjects.camera;
    }


    /// <summary>
    /// Serializable so these scene references can be assigned in the Unity inspector; the two alert
    /// prefabs are overwritten in Awake by Resources loads.
    /// </summary>
    [Serializable]
    public class AssignObjects
    {
        public Camera camera;
        public RectTransform uiRoot;
        public RectTransform uiGameplayRoot;

        /// <summary>
        /// Parents for the left and right scoreboard columns, cleared and refilled by
        /// FirstSetListPlayers.
        /// </summary>
        public GameObject listPlayerLeft, listPlayerRight;
        public Text timeRemaining;
        public Text killedCountLeft, killedCountRight;

        /// <summary>
        /// Row prefab instantiated once per player into either column.
        /// </summary>
        public GameObject listPlayerInGameMatchItem;

        public GameObject listItemRoot;

        public GameObject listItemInMatchRoot;

        public GameObject respawningRoot;
        /// <summary>
        /// Filled from 0 to 1 by Update over the respawn time.
        /// </summary>
        public Image respawningBar;
        public Text respawningRemainingTime;

        /// <summary>
        /// Parent that collects the kill and death alert instances.
        /// </summary>
        public GameObject killedDeadAlertRoot;
        public GameObject killedEnemyAlert;
        public GameObject wereKilledAlert;

        public GameObject readyAlert;

        public GameObject matchOverAlert;
        public GameObject textAlert;

        public Text matchID;

    }
}
