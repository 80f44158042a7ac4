/*
 * Builds the end-of-match results screen: it decides victory and rank, fills the player columns,
 * applies experience and gold bonuses, grants currency, and animates the experience bar up to the
 * level the match's experience reaches. Set drives setup in a fixed order: CheckVictory, then
 * SetListPlayers, SetBonus and SetRewards. SetBonus must come before SetRewards because it grows
 * the shared currentRewardInMatch totals in place and sets isShowRank, and SetRewards then
 * displays and grants them. Either ContinueButtonOnClick or a successful rewarded video in
 * x2RewardsButtonOnClick calls StartIncreaseEXP. That sets a flag that Update polls each frame to
 * fill the bar, and it ends with CheckLevelUp and then ShowButton. Replay reloads the zombie level
 * either at once or after a simulated team search.
 */
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using ExtensionPlugins;

public class MatchOverDialog : MonoBehaviour
{
    /// <summary>
    /// Level the bar is currently showing. It starts at the character's level in SetRewards, and
    /// Update increments it each time the bar wraps.
    /// </summary>
    public ObscuredInt currentLevel;
    /// <summary>
    /// Level at which the bar animation stops. It is the level gain from GotEXP added to
    /// currentLevel, and a doubled reward raises it again.
    /// </summary>
    public ObscuredInt newLevel;
    /// <summary>
    /// Experience into newLevel where the bar stops. Update compares it as a fraction of that
    /// level's maximum experience.
    /// </summary>
    public ObscuredInt remainingEXP;
    /// <summary>
    /// Set only by CheckVictory, in Classic mode with at least one kill or in Zombie mode;
    /// otherwise it keeps its prior value. SetBonus grants rank bonuses only for values 1 and 2.
    /// </summary>
    public ObscuredInt myRank;
    /// <summary>
    /// Assigned only inside SetBonus's experience branch and read by SetRewards to show or hide the
    /// rank icon.
    /// </summary>
    private ObscuredBool isShowRank;
    public ObscuredBool isVictory;
    /// <summary>
    /// Server-side level captured at the start of Set, before SetRewards calls GotEXP, so
    /// CheckLevelUp can tell whether the level changed since then.
    /// </summary>
    private int levelBefore;
    /// <summary>
    /// Gate for the per-frame bar animation in Update. StartIncreaseEXP sets it, and every stop
    /// path in Update clears it.
    /// </summary>
    private ObscuredBool isStartedIncreaseEXP = false;
    /// <summary>
    /// Gems for this match, chosen by outcome in SetRewards and doubled when the rewarded video
    /// succeeds.
    /// </summary>
    private ObscuredInt gemEarn = 0;

    /// <summary>
    /// Scene references grouped so they can be wired in the inspector.
    /// </summary>
    [System.Serializable]
    public class AssignObjects
    {
        public GameObject victoryTitleRoot;
        public GameObject loseTitleRoot;
        public GameObject listPlayerLeftRoot;
        public GameObject listPlayerRightRoot;
        public GameObject listPlayerItem;
        public GameObject listPlayerItemInZombieMatch;
        public Text playerName;
        public GameObject rankRoot;
        public Image rankIcon;
        public Text level;
        public Text expEarn;
        public Text expDetail;
        public Image expBar;
        public GameObject expBonusRoot;
        public GameObject expItemBonus;
        public Text expItemValueBonus;
        public GameObject expRankBonus;
        public Text expRankValueBonus;
        public Image expRankIcon;
        public GameObject vipEXPBonus;
        public Text vipValueEXPBonus;
        public Text vipIndexEXPBonus;
        public Text goldEarn;
        public Text gemEarn;
        public GameObject goldBonusRoot;
        public GameObject goldItemBonus;
        public Text goldItemValueBonus;
        public GameObject goldRankBonus;
        public Text goldRankValueBonus;
        public Image goldRankIcon;
        public GameObject vipGoldBonus;
        public Text vipValueGoldBonus;
        public Text vipIndexGoldBonus;
        public GameObject ReplayButton;
        public GameObject QuickMatchButton;
        public RewardEffects rewardEffects = new RewardEffects();

        /// <summary>
        /// Particle effects restarted when the doubled rewards are granted.
        /// </summary>
        [System.Serializable]
        public class RewardEffects
        {
            public ParticleSystem gold;
            public ParticleSystem gem;
            public ParticleSystem exp; 
        }
    }

    public AssignObjects assignObjects = new AssignObjects();

    /// <summary>
    /// Keeps the results content hidden until Set turns it on.
    /// </summary>
    private void Start()
    {
        gameObject.GetChildByName("Main").SetActive(false);
    }
    /// <summary>
    /// Ensures the repeating pop sound is scheduled only once. It is never cleared in this class,
    /// so later runs of the animation on the same instance do not reschedule it.
    /// </summary>
    private bool isStartedIncreaseEXPSound;
    /// <summary>
    /// Runs only while the animation flag is set. If any experience was earned, the bar fills at
    /// 0.2 of a level per second, so a full level takes five seconds and wraps into the next level.
    /// The animation stops when it reaches the target fraction at newLevel or when it passes
    /// newLevel. With no experience it stops immediately. Every stop cancels the pop sound and
    /// calls CheckLevelUp, whose callback shows the buttons.
    /// </summary>
    private void Update()
    {
        if (isStartedIncreaseEXP)
        {
            if (Singleton<RewardDataController>.Instance.currentRewardInMatch.EXPEarned > 0)
            {
                if (!isStartedIncreaseEXPSound)
                {
                    InvokeRepeating("PlayIncreaseEXPSound", 0, 0.1f);
                    isStartedIncreaseEXPSound = true;
                }

                // Frame-rate independent: at 60 frames per second each frame adds about 0.0033.
                assignObjects.expBar.fillAmount += Time.deltaTime * 0.2f;
                // Both figures are of the level the bar is filling, the numerator truncated to an
                // int. Example: fill 0.5 against 200 shows 100/200.
                assignObjects.expDetail.text = (int)(assignObjects.expBar.fillAmount * Singleton<CharacterDataController>.Instance.GetMaxEXPAtLevel((int)currentLevel)) + "/" + Singleton<CharacterDataController>.Instance.GetMaxEXPAtLevel((int)currentLevel);
                // A full bar resets to zero and advances the displayed level. Any overshoot past 1
                // in that frame is dropped.
                if (assignObjects.expBar.fillAmount >= 1)
                {
                    assignObjects.expBar.fillAmount = 0;
                    currentLevel++;
                    assignObjects.level.text = currentLevel.ToString();
                    Singleton<AudioController>.Instance.PlaySound("snd_getReward", -1, true);
                    assignObjects.level.transform.parent.gameObject.GetComponent<Animator>().Play("ScaleShow");
                }
                // The remaining experience is cast to float first, so the division is not integer
                // division. Example: newLevel 5, remainingEXP 120 and a maximum of 400 at level 5
                // give a stop once the fill reaches 0.3 at level 5.
                if (currentLevel == newLevel && assignObjects.expBar.fillAmount >= (float)((int)remainingEXP / (float)Singleton<CharacterDataController>.Instance.GetMaxEXPAtLevel((int)currentLevel)))
                {
                    isStartedIncreaseEXP = false;
                    CancelInvoke("PlayIncreaseEXPSound");
                    CheckLevelUp(delegate 
                    {
                        ShowButton();
                    });
                }
                else if (currentLevel > newLevel)
                {
                    isStartedIncreaseEXP = false;
                    CancelInvoke("PlayIncreaseEXPSound");
                    CheckLevelUp(delegate 
                    {
                        ShowButton();
                    });
                }
            }
            else
            {
                isStartedIncreaseEXP = false;
                CancelInvoke("PlayIncreaseEXPSound");
                CheckLevelUp(delegate 
                {
                    ShowButton();
                });
            }
        }
    }
    /// <summary>
    /// Called by name through InvokeRepeating every 0.1 seconds, so the method name must match the
    /// strings in Update.
    /// </summary>
    void PlayIncreaseEXPSound()
    {
        Singleton<AudioController>.Instance.PlaySound("snd_pop", -1, true);
    }
    /// <summary>
    /// Entry point for the results screen. CheckVictory runs first because SetBonus and SetRewards
    /// read isVictory and myRank.
    /// </summary>
    public void Set()
    {
        Singleton<ItemDataController>.Instance.ResetItem();

        levelBefore = (int)Singleton<CharacterDataController>.Instance.dataOnServer.Level;
        CheckVictory();
        gameObject.GetChildByName("Main").SetActive(true);
        // Only the online master client publishes the room's map, mode and match-over status;
        // offline play and other clients skip it.
        if (PhotonNetwork.isMasterClient && !PhotonNetwork.offlineMode)
        {
            Hashtable opPropsToSet = new Hashtable()
            {
                { RoomManager.RoomAttributes.MapID.ToString(), MatchController.currentMapID },
                { RoomManager.RoomAttributes.GameMode.ToString(), MatchController.currentGameMode},
                { RoomManager.RoomAttributes.Status.ToString(), RoomManager.RoomStatus.MatchOver }
            };
            PhotonNetwork.room.SetCustomProperties(opPropsToSet);
        }
        assignObjects.playerName.text = Singleton<CharacterDataController>.Instance.currentCharacterData.Name;

        // Order matters: SetBonus adjusts the earned totals before SetRewards shows and grants
        // them.
        SetListPlayers();
        SetBonus();
        SetRewards();
        FindObjectOfType<CharacterControllerInMenu>().SetCharacter();
        if (isVictory)
        {
            Singleton<DailyQuestDataController>.Instance.IncreaseProgressDailyQuest(DailyQuestDataController.DailyQuestID.DailyQuest_VictoryInMatch.ToString(), 1);
            Singleton<AchievementDataController>.Instance.IncreaseProgressAchievement(AchievementDataController.AchievementID.Achievement_VictoryInMatch.ToString(), 1);
        }

        // Leaving the network comes last, after every value from the match controllers has been
        // read above.
        PhotonNetwork.Disconnect();
        PhotonNetwork.offlineMode = false;
        PhotonNetworkManager.Instance.LeaveRoom(null);
    }
    /// <summary>
    /// When the server level is higher than at the start of Set, shows the level-up congratulation
    /// and runs onComplete only when that dialog closes. Otherwise onComplete runs at once. A null
    /// onComplete is allowed on both paths.
    /// </summary>
    public void CheckLevelUp(System.Action onComplete)
    {
        if (levelBefore < Singleton<CharacterDataController>.Instance.dataOnServer.Level)
        {
            var dialog = DialogController.Show("CongratulationDialog").GetComponent<CongratulationDialog>();
            dialog.Set(CongratulationDialog.Type.LevelUp);
            dialog.onCloseComplete = delegate ()
            {
                if (onComplete != null)
                {
                    onComplete();
                }
            };
        }
        else
        {
            if (onComplete != null)
            {
                onComplete();
            }
        }
    }
    /// <summary>
    /// Classic mode needs at least one kill to win. In free-for-all a rank of 1 or 2 wins. In team
    /// deathmatch the left kill total must exceed the right, so a tie is a loss. Zombie mode takes
    /// both rank and result from the zombie controller. Any other mode ends as a loss with myRank
    /// unchanged. The victory or lose title is toggled to match.
    /// </summary>
    public void CheckVictory()
    {
        isVictory = false;
        if (Master.currentGameMode == Master.GameMode.Classic)
        {
            if (MatchController.Instance.characterController.data.Stats.Kills > 0)
            {
                myRank = MatchController.Instance.GetPlayerRank(Singleton<CharacterDataController>.Instance.currentCharacterDataInMatch.ID);
                if (MatchController.currentGameMode == MatchController.GameMode.FreeKilling)
                {
                    if (myRank <= 2)
                    {
                        isVictory = true;
                    }
                    else
                    {
                        isVictory = false;
                    }
                }
                else if (MatchController.currentGameMode == MatchController.GameMode.TeamDeathmatch)
                {
                    // Strict comparison: equal kill totals leave isVictory false.
                    if(MatchController.Instance.totalKillsLeft > MatchController.Instance.totalKillsRight)
                    {
                        isVictory = true;
                    }
                }
            }
            else
            {
                isVictory = false;
            }
        }
        else if (Master.currentGameMode == Master.GameMode.Zombie)
        {
            myRank = Singleton<ZombieMatchController>.Instance.GetPlayerRank(Singleton<CharacterDataController>.Instance.currentCharacterDataInMatch.ID);
            isVictory = Singleton<ZombieMatchController>.Instance.isVictory;
        }
        assignObjects.victoryTitleRoot.SetActive(isVictory);
        assignObjects.loseTitleRoot.SetActive(!isVictory);
    }

    /// <summary>
    /// After the show animation, waits 3.5 seconds and then reveals the reward-choice button on
    /// animator layer 2.
    /// </summary>
    public void Show()
    {
        GetComponent<Animator>().Play("ShowMatchOverDialog");
        ExtensionPlugins.Extension.WaitAndDo(3.5f, delegate 
        {
            Singleton<AudioController>.Instance.PlaySound("snd_showHide", -1, true);
            //button continue
            GetComponent<Animator>().Play("ShowX2RewardsButtonMatchOver", 2);
        }, this, false);
    }
    /// <summary>
    /// On a successful rewarded video, grants the match's gold and gems a second time and feeds the
    /// same experience through GotEXP again. It then doubles the stored totals for display, plays
    /// the effects, and starts the bar 0.8 seconds later. A failed video shows an alert and leaves
    /// the bar waiting.
    /// </summary>
    public void x2RewardsButtonOnClick()
    {
        Singleton<AdsController>.Instance.ShowRewardedVideo(
            delegate
            {
                //button continue
                GetComponent<Animator>().Play("CloseX2RewardsButtonMatchOver", 2);
                // These are the pre-doubling amounts, the same as SetRewards already granted, so
                // adding them once more makes the total received double.
                Singleton<CurrencyController>.Instance.Gold += (int)Singleton<RewardDataController>.Instance.currentRewardInMatch.GoldEarned;
                Singleton<CurrencyController>.Instance.Gem += gemEarn;

                // The bar then runs on to the level and experience after this second grant.
                int[] levelAfterAndRemainingEXP = Singleton<CharacterDataController>.Instance.GotEXP((int)Singleton<RewardDataController>.Instance.currentRewardInMatch.EXPEarned, -1);
                // Adds the second grant's level gain to the earlier target. Example: newLevel 5
                // and a result of {1, 30} give newLevel 6 with remainingEXP 30.
                newLevel = levelAfterAndRemainingEXP[0] + newLevel;
                remainingEXP = levelAfterAndRemainingEXP[1];
                // Doubled only after GotEXP, so the second grant above used the single amount.
                Singleton<RewardDataController>.Instance.currentRewardInMatch.EXPEarned *= 2;
                Singleton<RewardDataController>.Instance.currentRewardInMatch.GoldEarned *= 2;
                gemEarn *= 2;
                assignObjects.expEarn.text = ((int)Singleton<RewardDataController>.Instance.currentRewardInMatch.EXPEarned).ToString();
                assignObjects.goldEarn.text = ((int)Singleton<RewardDataController>.Instance.currentRewardInMatch.GoldEarned).ToString();
                assignObjects.gemEarn.text = gemEarn.ToString();
                Singleton<AudioController>.Instance.PlaySound("snd_getReward_3", -1, true);

                if (Singleton<RewardDataController>.Instance.currentRewardInMatch.GoldEarned > 0)
                {
                    // Simulate to time zero with restart resets the effect and its children so
                    // Play starts it from the beginning.
                    assignObjects.rewardEffects.gold.Simulate(0, true, true);
                    assignObjects.rewardEffects.gold.Play();
                }
                if (gemEarn > 0)
                {
                    assignObjects.rewardEffects.gem.Simulate(0, true, true);
                    assignObjects.rewardEffects.gem.Play();
                }
                if (Singleton<RewardDataController>.Instance.currentRewardInMatch.EXPEarned > 0)
                {
                    assignObjects.rewardEffects.exp.Simulate(0, true, true);
                    assignObjects.rewardEffects.exp.Play();
                }
                ExtensionPlugins.Extension.WaitAndDo(0.8f, delegate ()
                {
                    StartIncreaseEXP();
                }, this, false);
            }, 
            delegate
            {
                DialogController.ShowConfirmAlertDialog("Watch video failed!", "Watch video failed, please try again!", true);
            });
    }
    /// <summary>
    /// Declines the doubling: hides the reward-choice button and starts the bar with the single
    /// rewards already granted.
    /// </summary>
    public void ContinueButtonOnClick()
    {
        //button continue
        GetComponent<Animator>().Play("CloseX2RewardsButtonMatchOver", 2);
        StartIncreaseEXP();
    }
    /// <summary>
    /// Final step, reached from Update through CheckLevelUp. It may show the rating dialog, reveals
    /// the back-to-menu button on animator layer 1, and after 0.4 seconds opens the tutorial step
    /// if CheckTutorial allows it.
    /// </summary>
    public void ShowButton()
    {
        CheckRating();
        Singleton<AudioController>.Instance.PlaySound("snd_showHide", -1, true);
        //button back to main
        GetComponent<Animator>().Play("ShowButtonMatchOver", 1);
        ExtensionPlugins.Extension.WaitAndDo(0.4f, delegate ()
        {
            if (UIMenuController.CheckTutorial(false))
            {
                TutorialController.Show(TutorialDataController.TutorialID.Tutorial_BackToMenuFromGameOverMatch);
            }
        }, this, false);
    }
    public void CheckRating()
    {
        // A stored value of 0, or no stored value, means the game has not been rated; any other
        // value means it has.
        bool isAlreadyRating = PlayerPrefs.GetInt("RatedGame", 0) == 0 ? false : true;
        // The rating dialog shows only on match counts that are positive multiples of the
        // configured interval, with no tutorial active. Example: an interval of 3 shows it after
        // matches 3, 6, 9 and so on.
        if (!isAlreadyRating && Singleton<StatsDataController>.Instance.PlayedMatchTimes > 0 && Singleton<StatsDataController>.Instance.PlayedMatchTimes % Singleton<Master>.Instance.gameInfo.timesLevelCompleteToShowRatingDialog == 0 && TutorialController.currentTutorialID == 0)
        {
            DialogController.Show("RateGameDialog");
        }
    }
    /// <summary>
    /// Rebuilds both player columns from scratch. Classic modes are padded with empty slots up to
    /// half of MaxPlayers per column, and zombie mode uses only the left column padded to five
    /// slots.
    /// </summary>
    public void SetListPlayers()
    {
        assignObjects.listPlayerLeftRoot.ClearAllChilds();
        assignObjects.listPlayerRightRoot.ClearAllChilds();
        if (Master.currentGameMode == Master.GameMode.Classic)
        {
            int listCountLeft = 0;
            int listCountRight = 0;
            if (MatchController.currentGameMode == MatchController.GameMode.FreeKilling)
            {
                if (MatchController.Instance.ListPlayer.Count > 0)
                {
                    // Rank parity chooses the column of the first listed player. An even rank puts
                    // them on the right, and the columns then alternate. Example: rank 2 places
                    // players right, left, right and so on.
                    int rankIndex = MatchController.Instance.GetPlayerRank(Singleton<CharacterDataController>.Instance.currentCharacterDataInMatch.ID, false);
                    int index = 1;
                    if (rankIndex % 2 == 0)
                    {
                        index = 2;
                    }
                    else
                    {
                        index = 1;
                    }
                    ListPlayerInMatchOverItem listPlayerItem;
                    MatchController.PlayerRole playerRole = MatchController.PlayerRole.Teammate;
                    foreach (CharacterControllerInMatch characterController in MatchController.Instance.ListPlayer)
                    {
                        if (index == 1)
                        {
                            listPlayerItem = assignObjects.listPlayerLeftRoot.AddChild(assignObjects.listPlayerItem).GetComponent<ListPlayerInMatchOverItem>();
                            listCountLeft++;
                        }
                        else
                        {
                            listPlayerItem = assignObjects.listPlayerRightRoot.AddChild(assignObjects.listPlayerItem).GetComponent<ListPlayerInMatchOverItem>();
                            listCountRight++;
                        }
                        // The local player is matched against the match controller's character ID,
                        // and the team is compared with the in-match character data.
                        if (characterController.data.ID == MatchController.Instance.characterController.data.ID)
                        {
                            playerRole = MatchController.PlayerRole.Me;
                        }
                        else if (characterController.data.Team == Singleton<CharacterDataController>.Instance.currentCharacterDataInMatch.Team)
                        {
                            playerRole = MatchController.PlayerRole.Teammate;
                        }
                        else
                        {
                            playerRole = MatchController.PlayerRole.Enemy;
                        }
                        listPlayerItem.Set(characterController.data, playerRole);
                        if (index == 1)
                        {
                            index = 2;
                        }
                        else
                        {
                            index = 1;
                        }
                    }
                }
            }
            else if (MatchController.currentGameMode == MatchController.GameMode.TeamDeathmatch)
            {
                ListPlayerInMatchOverItem listPlayerItem = null;
                MatchController.PlayerRole playerRole = MatchController.PlayerRole.Teammate;
                // Left column is the local player's team. The right column is team 2 when the
                // local team is 1, and team 1 for any other team value.
                List<CharacterControllerInMatch> listPlayerLeft = MatchController.Instance.GetListPlayerByTeam(Singleton<CharacterDataController>.Instance.currentCharacterDataInMatch.Team);
                List<CharacterControllerInMatch> listPlayerRight = MatchController.Instance.GetListPlayerByTeam(Singleton<CharacterDataController>.Instance.currentCharacterDataInMatch.Team == 1 ? 2 : 1);
                foreach (CharacterControllerInMatch characterController in listPlayerLeft)
                {
                    listPlayerItem = assignObjects.listPlayerLeftRoot.AddChild(assignObjects.listPlayerItem).GetComponent<ListPlayerInMatchOverItem>();
                    if (characterController.data.ID == MatchController.Instance.characterController.data.ID)
                    {
                        playerRole = MatchController.PlayerRole.Me;
                    }
                    else if (characterController.data.Team == Singleton<CharacterDataController>.Instance.currentCharacterDataInMatch.Team)
                    {
                        playerRole = MatchController.PlayerRole.Teammate;
                    }
                    else
                    {
                        playerRole = MatchController.PlayerRole.Enemy;
                    }
                    listPlayerItem.Set(characterController.data, playerRole);
                    listCountLeft++;
                }
                foreach (CharacterControllerInMatch characterController in listPlayerRight)
                {
                    listPlayerItem = assignObjects.listPlayerRightRoot.AddChild(assignObjects.listPlayerItem).GetComponent<ListPlayerInMatchOverItem>();
                    if (characterController.data.ID == MatchController.Instance.characterController.data.ID)
                    {
                        playerRole = MatchController.PlayerRole.Me;
                    }
                    else if (characterController.data.Team == Singleton<CharacterDataController>.Instance.currentCharacterDataInMatch.Team)
                    {
                        playerRole = MatchController.PlayerRole.Teammate;
                    }
                    else
                    {
                        playerRole = MatchController.PlayerRole.Enemy;
                    }
                    listPlayerItem.Set(characterController.data, playerRole);
                    listCountRight++;
                }
            }
            // Example: MaxPlayers 8 with three players on the left gives one empty slot. If a
            // column already holds more than half, the count is negative and no padding is added.
            int noPlayerLeft = (int)Singleton<MatchDataController>.Instance.baseData.MaxPlayers / 2 - listCountLeft;
            int noPlayerRight = (int)Singleton<MatchDataController>.Instance.baseData.MaxPlayers / 2 - listCountRight;
            for (int i = 0; i < noPlayerLeft; i++)
            {
                assignObjects.listPlayerLeftRoot.AddChild(assignObjects.listPlayerItem).GetComponent<ListPlayerInMatchOverItem>().SetNoPlayer();
            }
            for (int i = 0; i < noPlayerRight; i++)
            {
                assignObjects.listPlayerRightRoot.AddChild(assignObjects.listPlayerItem).GetComponent<ListPlayerInMatchOverItem>().SetNoPlayer();
            }
        }
        else if (Master.currentGameMode == Master.GameMode.Zombie)
        {
            // The zombie list is shown as a single ranked column, numbered from 1. Only the local
            // player is marked Me and everyone else is a teammate.
            int missingPlayer = 5 - Singleton<ZombieMatchController>.Instance.listPlayer.Count;
            for (int i = 0; i < Singleton<ZombieMatchController>.Instance.listPlayer.Count; i++)
            {
                var item = assignObjects.listPlayerLeftRoot.AddChild(assignObjects.listPlayerItemInZombieMatch).GetComponent<ListPlayerInZombieMatchItem>();
                MatchController.PlayerRole PlayerRole = MatchController.PlayerRole.Teammate;
                if (Singleton<ZombieMatchController>.Instance.listPlayer[i].data.ID == Singleton<CharacterDataController>.Instance.currentCharacterDataInMatch.ID)
                {
                    PlayerRole = MatchController.PlayerRole.Me;
                }
                item.Set(Singleton<ZombieMatchController>.Instance.listPlayer[i].data, PlayerRole, i + 1);
            }
            // Guards against more than five players, where the padding count would be negative.
            if (missingPlayer > 0)
            {
                for (int i = 0; i < missingPlayer; i++)
                {
                    assignObjects.listPlayerLeftRoot.AddChild(assignObjects.listPlayerItemInZombieMatch).GetComponent<ListPlayerInZombieMatchItem>().SetNoPlayer();
                }
            }
        }
    }
    /// <summary>
    /// Shows the earned totals, picks the gem amount by outcome, and adds gold and gems to
    /// currency. It then sets the bar's start fraction and computes newLevel and remainingEXP from
    /// GotEXP. The gold and experience shown here already include SetBonus's changes.
    /// </summary>
    public void SetRewards()
    {
        assignObjects.expEarn.text = ((int)Singleton<RewardDataController>.Instance.currentRewardInMatch.EXPEarned).ToString();
        assignObjects.goldEarn.text = ((int)Singleton<RewardDataController>.Instance.currentRewardInMatch.GoldEarned).ToString();

        if (Master.currentGameMode == Master.GameMode.Classic)
        {
            // Gems are a fixed amount per outcome from the base data; no bonus in SetBonus touches
            // them.
            gemEarn = isVictory ? Singleton<RewardDataController>.Instance.baseData.rewardInMatch.GemWhenWin : Singleton<RewardDataController>.Instance.baseData.rewardInMatch.GemWhenLose;
        }
        else if (Master.currentGameMode == Master.GameMode.Zombie)
        {
            gemEarn = isVictory ? Singleton<RewardDataController>.Instance.baseData.rewardInZombieMatch.GemWhenWin : Singleton<RewardDataController>.Instance.baseData.rewardInZombieMatch.GemWhenLose;
        }
        assignObjects.gemEarn.text = gemEarn.ToString();
        Singleton<CurrencyController>.Instance.Gold += (int)Singleton<RewardDataController>.Instance.currentRewardInMatch.GoldEarned;
        Singleton<CurrencyController>.Instance.Gem += gemEarn;
        // Start fraction is in-match current experience over GetMaxEXPAtLevel(-1). Example: 150
        // over 600 starts the bar at 0.25.
        assignObjects.expBar.fillAmount = (float)Singleton<CharacterDataController>.Instance.currentCharacterDataInMatch.CurrentEXP / (float)Singleton<CharacterDataController>.Instance.GetMaxEXPAtLevel(-1);
        // Read before the GotEXP call below, so it is the level the animation starts from.
        currentLevel = Singleton<CharacterDataController>.Instance.currentCharacterData.Level;
        int[] levelAfterAndRemainingEXP = Singleton<CharacterDataController>.Instance.GotEXP((int)Singleton<RewardDataController>.Instance.currentRewardInMatch.EXPEarned, -1);
        // Example: currentLevel 4 and a result of {1, 120} give newLevel 5 and remainingEXP 120.
        // The bar fills the rest of level 4, then stops at level 5 once it reaches 120 over level
        // 5's maximum.
        newLevel = levelAfterAndRemainingEXP[0] + currentLevel;
        remainingEXP = levelAfterAndRemainingEXP[1];
        assignObjects.level.text = currentLevel.ToString();
        assignObjects.expDetail.text = Singleton<CharacterDataController>.Instance.currentCharacterDataInMatch.CurrentEXP + "/" + Singleton<CharacterDataController>.Instance.GetMaxEXPAtLevel(currentLevel);

        if (isShowRank)
        {
            assignObjects.rankRoot.SetActive(true);
            // The icon is loaded by name from Resources, for example "rank_1_icon" for rank 1.
            assignObjects.rankIcon.sprite = Resources.Load<Sprite>("rank_" + myRank + "_icon");
        }
        else
        {
            assignObjects.rankRoot.SetActive(false);
        }
    }
    /// <summary>
    /// Only sets the flag; Update does the animation.
    /// </summary>
    public void StartIncreaseEXP()
    {
        isStartedIncreaseEXP = true;
    }
    /// <summary>
    /// Grows the match's earned experience and gold in place, each percentage applied to the
    /// already increased total and truncated to an int. Example: 100 experience with a 20% rank
    /// bonus becomes 120, and a 10% VIP bonus then adds 12 for 132. A team deathmatch victory adds
    /// its percentage last, on top of everything else. The rank decision is made only in the
    /// experience branch, so with no experience earned the gold rank bonus stays hidden too.
    /// </summary>
    private void SetBonus()
    {
        bool hasRankBonus = false;
        if (Singleton<RewardDataController>.Instance.currentRewardInMatch.EXPEarned <= 0)
        {
            assignObjects.expBonusRoot.SetActive(false);
            Debug.Log("RewardDataController.Instance.currentRewardInMatch.EXPEarned: " + Singleton<RewardDataController>.Instance.currentRewardInMatch.EXPEarned);
        }
        else
        {
            Debug.Log("currentRewardInMatch.EXPEarned: " + Singleton<RewardDataController>.Instance.currentRewardInMatch.EXPEarned);

            //Check and get item bonus
            bool hasEXPItemBonus = false;
            string itemID = string.Empty;
            foreach (ItemDataController.BuffItemData buffData in Singleton<CharacterDataController>.Instance.currentCharacterDataInMatch.BuffItemsUsing)
            {
                // Case-sensitive substring match on the buff ID; only the first matching buff
                // counts.
                if (buffData.ID.ToString().Contains("Exp"))
                {
                    hasEXPItemBonus = true;
                    itemID = buffData.ID.ToString();
                    break;
                }
            }

            assignObjects.expItemBonus.SetActive(hasEXPItemBonus);

            if (hasEXPItemBonus)
            {
                // The buff's first parameter is treated as a percentage.
                float percent = (float)Singleton<ItemDataController>.Instance.GetBuffItemDataByID(itemID).Parameters[0];
                assignObjects.expItemValueBonus.text = "+" + percent + "%";
                // The item bonus is always displayed but only added to the total in zombie mode.
                if (Master.currentGameMode == Master.GameMode.Zombie)
                {
                    Singleton<RewardDataController>.Instance.currentRewardInMatch.EXPEarned += (int)((percent / 100) * Singleton<RewardDataController>.Instance.currentRewardInMatch.EXPEarned);
                }
            }
            // Only ranks 1 and 2 qualify; zero or negative ranks get no bonus.
            if (myRank <= 2)
            {
                if(myRank > 0)
                {
                    hasRankBonus = true;
                }
            }
            isShowRank = hasRankBonus;
            assignObjects.expRankBonus.SetActive(hasRankBonus);

            if (hasRankBonus)
            {
                float percent = 0;
                if(myRank == 1)
                {
                    // Classic match percentages are used for the rank bonus in every mode.
                    percent = (float)Singleton<RewardDataController>.Instance.baseData.rewardInMatch.PercentBonusEXPFor1st;
                }
                else if(myRank == 2)
                {
                    percent = (float)Singleton<RewardDataController>.Instance.baseData.rewardInMatch.PercentBonusEXPFor2st;
                }
                assignObjects.expRankIcon.sprite = Resources.Load<Sprite>("rank_" + myRank + "_icon");
                assignObjects.expRankValueBonus.text = "+" + percent + "%";
                Singleton<RewardDataController>.Instance.currentRewardInMatch.EXPEarned += (int)((percent / 100) * Singleton<RewardDataController>.Instance.currentRewardInMatch.EXPEarned);
            }
            assignObjects.vipEXPBonus.SetActive(Singleton<VIPDataController>.Instance.hasVIP);
            if (Singleton<VIPDataController>.Instance.hasVIP)
            {
                assignObjects.vipIndexEXPBonus.text = Singleton<VIPDataController>.Instance.dataOnServer.CurrentVIP.ToString();
                // The first VIP benefit entry is used as the experience percentage; the gold side
                // uses the second entry.
                assignObjects.vipValueEXPBonus.text = Singleton<VIPDataController>.Instance.currentVIPData.ListBenefit[0].Value.ToString() + "%";
                Singleton<RewardDataController>.Instance.currentRewardInMatch.EXPEarned += (int)(((float)Singleton<VIPDataController>.Instance.currentVIPData.ListBenefit[0].Value / 100) * Singleton<RewardDataController>.Instance.currentRewardInMatch.EXPEarned);
            }
        }
        // The gold side reuses hasRankBonus from the experience branch above.
        if (Singleton<RewardDataController>.Instance.currentRewardInMatch.GoldEarned <= 0)
        {
            assignObjects.goldBonusRoot.SetActive(false);
        }
        else
        {
            //Check and get item bonus
            bool hasGoldItemBonus = false;
            string itemID = string.Empty;
            foreach (ItemDataController.BuffItemData buffData in Singleton<CharacterDataController>.Instance.currentCharacterDataInMatch.BuffItemsUsing)
            {
                if (buffData.ID.ToString().Contains("Gold"))
                {
                    hasGoldItemBonus = true;
                    itemID = buffData.ID.ToString();
                    break;
                }
            }
            assignObjects.goldItemBonus.SetActive(hasGoldItemBonus);

            if (hasGoldItemBonus)
            {
                float percent = (float)Singleton<ItemDataController>.Instance.GetBuffItemDataByID(itemID).Parameters[0];
                assignObjects.goldItemValueBonus.text = "+" + percent + "%";
                if (Master.currentGameMode == Master.GameMode.Zombie)
                {
                    Singleton<RewardDataController>.Instance.currentRewardInMatch.GoldEarned += (int)((percent / 100) * Singleton<RewardDataController>.Instance.currentRewardInMatch.GoldEarned);
                }
            }

            // Same rank percentages pattern as experience, read from the classic match base data.
            assignObjects.goldRankBonus.SetActive(hasRankBonus);
            if (hasRankBonus)
            {
                float percent = 0;
                if (myRank == 1)
                {
                    percent = (float)Singleton<RewardDataController>.Instance.baseData.rewardInMatch.PercentBonusGoldFor1st;
                }
                else if (myRank == 2)
                {
                    percent = (float)Singleton<RewardDataController>.Instance.baseData.rewardInMatch.PercentBonusGoldFor2st;
                }
                assignObjects.goldRankValueBonus.text = "+" + percent + "%";
                Singleton<RewardDataController>.Instance.currentRewardInMatch.GoldEarned += (int)((percent / 100) * Singleton<RewardDataController>.Instance.currentRewardInMatch.GoldEarned);
                assignObjects.goldRankIcon.sprite = Resources.Load<Sprite>("rank_" + myRank + "_icon");
            }
            assignObjects.vipGoldBonus.SetActive(Singleton<VIPDataController>.Instance.hasVIP);
            if (Singleton<VIPDataController>.Instance.hasVIP)
            {
                assignObjects.vipIndexGoldBonus.text = Singleton<VIPDataController>.Instance.dataOnServer.CurrentVIP.ToString();
                assignObjects.vipValueGoldBonus.text = Singleton<VIPDataController>.Instance.currentVIPData.ListBenefit[1].Value.ToString() + "%";
                Singleton<RewardDataController>.Instance.currentRewardInMatch.GoldEarned += (int)(((float)Singleton<VIPDataController>.Instance.currentVIPData.ListBenefit[1].Value / 100) * Singleton<RewardDataController>.Instance.currentRewardInMatch.GoldEarned);
            }
        }
        //bonus EXP and Gold for victory in team mode in match battle
        if(Master.currentGameMode == Master.GameMode.Classic)
        {
            // Applied after all other bonuses, so it compounds on them. Example: 132 experience
            // with a 50% victory bonus becomes 198.
            if(MatchController.currentGameMode == MatchController.GameMode.TeamDeathmatch)
            {
                if (isVictory)
                {
                    Singleton<RewardDataController>.Instance.currentRewardInMatch.EXPEarned += (int)((float)Singleton<RewardDataController>.Instance.baseData.rewardInMatch.PercentBonusEXPForVictory / 100 * Singleton<RewardDataController>.Instance.currentRewardInMatch.EXPEarned);
                    Singleton<RewardDataController>.Instance.currentRewardInMatch.GoldEarned += (int)((float)Singleton<RewardDataController>.Instance.baseData.rewardInMatch.PercentBonusGoldForVictory / 100 * Singleton<RewardDataController>.Instance.currentRewardInMatch.GoldEarned);
                }
            }
        }
    }
    public void ShareFacebook()
    {
        Singleton<FacebookController>.Instance.FeedShare();
    }
    public void QuickMatchButtonOnClick()
    {
        DialogController.Show("GoToBattleDialog");
    }
    public void MenuButtonOnClick()
    {
        LoadScene.Load("Menu");
    }

    /// <summary>
    /// Cleared when the finding-team dialog is cancelled, so a pending FoundTeam does nothing after
    /// that.
    /// </summary>
    private bool isFindingTeam;
    /// <summary>
    /// With a zombie player limit above one, a team search is simulated first; otherwise the level
    /// reloads at once.
    /// </summary>
    public void Replay()
    {
        if ((int)ZombieMatchController.maxPlayer > 1)
        {
            GoToFindTeam();
        }
        else
        {
            doReplay();
        }
    }
    /// <summary>
    /// Reloads the current zombie level with its map, level name and difficulty, and with the level
    /// ID followed by "_Feature".
    /// </summary>
    public void doReplay()
    {
        LoadScene.Load(Singleton<ZombieMatchController>.Instance.levelData.MapID, 
            Singleton<ZombieMatchController>.Instance.levelData.LevelName, 
            ZombieMatchController.difficultMode.ToString(), Singleton<ZombieMatchController>.Instance.levelData.LevelID + "" + "_Feature");
    }
    /// <summary>
    /// Cancels any pending FoundTeam first, so repeated clicks leave only one scheduled.
    /// </summary>
    public void GoToFindTeam()
    {
        CancelInvoke("FoundTeam");
        isFindingTeam = true;
        DialogController.ShowLoadingAlertDialog("Finding Team...", true, delegate ()
        {
            CancelInvoke("FoundTeam");
            isFindingTeam = false;
        });
        // The integer overload of Random.Range excludes its maximum, so the wait is 3 to 9 whole
        // seconds.
        Invoke("FoundTeam", Random.Range(3, 10));
    }
    /// <summary>
    /// Replays only if the search was not cancelled in the meantime.
    /// </summary>
    void FoundTeam()
    {
        if (isFindingTeam)
        {
            doReplay();
        }
    }
}
