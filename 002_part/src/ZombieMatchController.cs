/*
 * Runs one zombie match: the static fields choose the level, difficulty and player count, and
 * Start reads them. Awake resets match state. Start clones the level data, deducts energy, and
 * samples spawn points from the A* graph before creating players, loading zombie prefabs and
 * scaling spawn amounts. After the ready alert, the one-second countdown, wave spawning and
 * repeating item spawns begin together. CheckNextWave advances a wave once listZombieAlive is
 * empty, and MatchOver sets status Over, which pending callbacks check before acting.
 */
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Pathfinding;
using System.Collections;
using ExtensionPlugins;

public class ZombieMatchController : Singleton<ZombieMatchController>
{
    public static ObscuredString levelID = "Zombie_Level_Desert";
    public static ZombieMatchDataController.DifficultMode difficultMode = ZombieMatchDataController.DifficultMode.Easy;
    public static ObscuredInt maxPlayer = 1;
    public static ObscuredInt levelIndex = 1;
    
    public ZombieMatchDataController.BaseData.LevelData levelData;
    
    public float range = 10f;
    
    public ObscuredBool isCheckNextWave;
    public ObscuredBool isVictory;
    
    public List<Vector3> listSpawnPoint = new List<Vector3>();
    
    /// <summary>
    /// Index into the current difficulty's ListZombieWave. CheckNextWave only moves it forward, and
    /// only while another wave exists.
    /// </summary>
    public ObscuredInt currentWaveIndex = 0;
    
    public List<ZombieController> listZombieAlive = new List<ZombieController>();
    
    /// <summary>
    /// Remaining seconds, overwritten in Start with the level's LimitTime. MatchOver treats a value
    /// above 0 as a completed level.
    /// </summary>
    public ObscuredInt currentTime = 300;
    
    public List<CharacterControllerInMatch> listPlayer = new List<CharacterControllerInMatch>();

    public CharacterControllerInMatch characterController;
    
    Dictionary<string, GameObject> listZombiePrefab = new Dictionary<string, GameObject>();

    /// <summary>
    /// Set once the last wave is cleared. It stops the countdown so currentTime stays above 0 and
    /// the match counts as won.
    /// </summary>
    private ObscuredBool isClearedAllZombies;
    
    public Vector3 overHeadPosition;

    public List<Sprite> rankSprites = new List<Sprite>();
    void Awake()
    {
        isClearedAllZombies = false;
        rankSprites.Add(Resources.Load<Sprite>("rank_1_icon"));
        rankSprites.Add(Resources.Load<Sprite>("rank_2_icon"));
        Singleton<ItemDataController>.Instance.ResetItem();
        Master.currentGameMode = Master.GameMode.Zombie;
        MatchController.status = MatchController.Status.Ready;
        Singleton<RewardDataController>.Instance.currentRewardInMatch.EXPEarned = 0;
        Singleton<RewardDataController>.Instance.currentRewardInMatch.GoldEarned = 0;
        overHeadPosition = Extension.GetChildByName((GameObject)null, "OverheadPosition", false).transform.position;
    }

    /// <summary>
    /// Stops this component's Invoke and InvokeRepeating timers and coroutines, so the countdown,
    /// wave checks and item spawns cannot fire after the scene object is gone.
    /// </summary>
    private void OnDestroy()
    {
        CancelInvoke();
        StopAllCoroutines();
    }

    void Start()
    {
        // The integer Random.Range excludes its upper bound, so this picks track 1 or 2.
        Singleton<AudioController>.Instance.PlayBackgroundMusic("bg_gameplay_" + Random.Range(1,3), 0.7f);
        // levelData holds what Master.CloneObject returns. AdjustZombieAmountByPlayers later
        // rewrites sequence amounts on this object.
        levelData = (ZombieMatchDataController.BaseData.LevelData) Master.CloneObject(Singleton<ZombieMatchDataController>.Instance.GetLevelDataByLevelID(levelID));
        currentTime = levelData.ListDetailData[(int)difficultMode].LimitTime;
        // Solo matches cost EnergyRequireForSOLO and any larger maxPlayer costs
        // EnergyRequireForTeam. The amount is negated to deduct it.
        Singleton<EnergyDataController>.Instance.UpdateEnergy(-(maxPlayer == 1 ? (int)levelData.ListDetailData[(int)difficultMode].EnergyRequireForSOLO : (int)levelData.ListDetailData[(int)difficultMode].EnergyRequireForTeam), true);
        
        // Everything below waits for spawn points, because player placement and zombie spawns
        // index listSpawnPoint.
        StartCoroutine(getSpawnPoint(Extension.GetChildByName((GameObject)null, "CenterPoint", false).transform.position,
            () =>
            {
                CreatePlayers();
                Singleton<ZombieUIMatchController>.Instance.SetListItems();
                Singleton<ZombieUIMatchController>.Instance.SetListItemInMatch();
                Singleton<ZombieUIMatchController>.Instance.FirstSetListPlayer();
                GetZombiePrefab();
                AdjustZombieAmountByPlayers();
                FindObjectOfType<ReadyAlert>().Show(() =>
                {
                    InvokeRepeating("TimeInterval", 1, 1);
                    MatchController.status = MatchController.Status.Started;
                    StartInitZombie();
                    Invoke("SpawnItem",
                        Random.Range(
                            Singleton<ZombieMatchDataController>.Instance.baseData.ItemSpawnTimes[0],
                            Singleton<ZombieMatchDataController>.Instance.baseData.ItemSpawnTimes[1]));
                    
                });
            }));
    }

    /// <summary>
    /// Requires a non-empty listSpawnPoint. The local player spawns first, and maxPlayer - 1 AI
    /// characters follow, each taking the local player's team before SetInfoByData applies its
    /// data. The local player is added to listPlayer last.
    /// </summary>
    public void CreatePlayers()
    {
    
    
        characterController = Instantiate(Resources.Load<GameObject>("CharacterInZombieMatch"), listSpawnPoint[Random.Range(0,listSpawnPoint.Count)], Quaternion.identity).GetComponent<CharacterControllerInMatch>();
        

        for (int i = 0; i < maxPlayer - 1; i++)
        {
            var characterData = Singleton<CharacterDataController>.Instance.GetCharacterDataForAI();
            

            var character = Instantiate(Resources.Load<GameObject>("CharacterAIInZombieMatch"), listSpawnPoint[Random.Range(0, listSpawnPoint.Count)], Quaternion.identity);
            
            character.GetComponent<CharacterControllerInMatch>().data = characterData;
        
            character.GetComponent<CharacterControllerInMatch>().data.Team = Singleton<CharacterDataController>.Instance.currentCharacterDataInMatch.Team;
        
            character.GetComponent<CharacterControllerInMatch>().SetInfoByData();

            listPlayer.Add(character.GetComponent<CharacterControllerInMatch>());
        }
        

        listPlayer.Add(characterController);
        
        FindObjectOfType<CameraPlayerController>().character = characterController.gameObject;
    }

    public CharacterControllerInMatch GetPlayerByID(string playerID)
    {
        return listPlayer.Find(x => x.data.ID == playerID);
    }

    /// <summary>
    /// OrderByDescending is stable, so players with equal scores keep their current relative order.
    /// </summary>
    public void SortPlayerRank()
    {
        listPlayer = listPlayer.OrderByDescending(x => (int)x.data.Stats.Score).ToList();
    }

    /// <summary>
    /// Re-sorts listPlayer by score and returns a 1-based rank. With scores 30, 50 and 10, the 30
    /// player gets rank 2. An unknown ID returns 0.
    /// </summary>
    public int GetPlayerRank(string playerID)
    {
        listPlayer = listPlayer.OrderByDescending(x => (int)x.data.Stats.Score).ToList();
        for (int i = 0; i < listPlayer.Count; i++)
        {
            string id = listPlayer[i].data.ID;
            if (id == playerID)
            {
                return i + 1;
            }
        }
        return 0;

    }
    
    /// <summary>
    /// Called every second after the ready alert. It stops itself once the match is over or all
    /// waves are cleared, and calls MatchOver when time reaches 0.
    /// </summary>
    void TimeInterval()
    {
        if (MatchController.status == MatchController.Status.Over || isClearedAllZombies)
        {
            CancelInvoke("TimeInterval");
            return;
        }
        
        currentTime = currentTime - 1;
        if (currentTime <= 0)
        {
            CancelInvoke("TimeInterval");
            MatchOver();
        }
    }

    /// <summary>
    /// Dictionary.Add throws on a repeated key, so duplicate IDs from GetZombieIDAtLevel or a
    /// second call would fail. InitZombie relies on every spawned ID being present here.
    /// </summary>
    public void GetZombiePrefab()
    {
        var listZombieID = Singleton<ZombieMatchDataController>.Instance.GetZombieIDAtLevel(levelID, difficultMode);
        foreach (var id in listZombieID)
        {
            listZombiePrefab.Add(id, AssetBundleManager.Instance.GetAssetBundle("Zombie",id) as GameObject);
        }
    }

    /// <summary>
    /// Adds PercentAmountByPlayerAmount percent per extra player, truncated by integer division.
    /// With 3 players at 50%, percentPlus is 100 and Amount 5 becomes 5 + 500/100 = 10. With 2
    /// players, Amount 3 becomes 3 + 150/100 = 4. Sequences of 1 are left unchanged.
    /// </summary>
    public void AdjustZombieAmountByPlayers()
    {
        var amountPlayer = listPlayer.Count;
        
        var percentPlus = ((float)Singleton<ZombieDataController>.Instance.baseData.PercentAmountByPlayerAmount * (amountPlayer - 1));
        foreach (var zombieWave in levelData.ListDetailData[(int)difficultMode].ListZombieWave)
        {
            foreach (var sequenceData in zombieWave.ListSequence)
            {
                if (sequenceData.Amount > 1)
                {
                    sequenceData.Amount = sequenceData.Amount +(((int)(sequenceData.Amount * percentPlus)) / 100);
                }
            }
        }
    }
    
    /// <summary>
    /// Runs once per wave. After a 3 s alert delay, each sequence is scheduled at its own Time, and
    /// timeWait tracks the largest Time so the wave check starts only after every sequence has
    /// spawned.
    /// </summary>
    public void StartInitZombie()
    {
        if (MatchController.status == MatchController.Status.Over) return;
        Singleton<ZombieUIMatchController>.Instance.ShowWaveAlert(-1);
        
        Extension.WaitAndDo(3f, () =>
        {
            if (MatchController.status == MatchController.Status.Over) return;
            var zombieWave = levelData.ListDetailData[(int) difficultMode].ListZombieWave[currentWaveIndex];
            Debug.Log((int) difficultMode);
            float timeWait = 0;

            for (int i = 0; i < zombieWave.ListSequence.Count; i++)
            {
                // Declared inside the loop, so each delayed callback captures its own sequence
                // rather than the last one.
                var sequence = zombieWave.ListSequence[i];
                if (sequence.Time > timeWait)
                {
                    timeWait = sequence.Time;
                }
                Extension.WaitAndDo(sequence.Time, () =>
                {
                    StartCoroutine(InitZombie(sequence.ZombieID, sequence.ZombieLevel, sequence.Amount));
                }, this, false);

            }

            isCheckNextWave = true;
            // Checking starts 5 s after the latest sequence's time and then repeats every 3 s.
            InvokeRepeating("CheckNextWave", timeWait + 5f, 3);
        }, this, false);
    }

    /// <summary>
    /// Spawns all amount zombies in the same frame at random spawn points, after levelling each one
    /// through SetDataByLevel. zombieId must be a key in listZombiePrefab.
    /// </summary>
    IEnumerator InitZombie(string zombieId, int level, int amount)
    {
        if (MatchController.status == MatchController.Status.Over) yield break;
        
        for (int i = 0; i < amount; i++)
        {

            var zombie = Instantiate(listZombiePrefab[zombieId], listSpawnPoint[Random.Range(0,listSpawnPoint.Count)], Quaternion.identity);
            zombie.GetComponent<ZombieController>().SetDataByLevel(level);
            
            listZombieAlive.Add(zombie.GetComponent<ZombieController>());
        }
        
        

        yield return null;
    }

    /// <summary>
    /// Spawns a single zombie at a given position and tracks it in listZombieAlive like the wave
    /// spawns.
    /// </summary>
    public void InitZombie(string zombieID, int level, Vector3 position)
    {
        if (MatchController.status == MatchController.Status.Over) return;
        var zombie = Instantiate(listZombiePrefab[zombieID], position, Quaternion.identity);
        zombie.GetComponent<ZombieController>().SetDataByLevel(level);
            
        listZombieAlive.Add(zombie.GetComponent<ZombieController>());
    }

    /// <summary>
    /// Advances only when listZombieAlive is empty. If another wave exists, it clears
    /// isCheckNextWave and stops itself before scheduling StartInitZombie, so it cannot advance
    /// twice. On the last wave it ends the match 3 s later.
    /// </summary>
    void CheckNextWave()
    {
        if (MatchController.status == MatchController.Status.Over) return;
        
        if (isCheckNextWave && Singleton<ZombieMatchController>.Instance.listZombieAlive.Count <= 0)
        {
            if (currentWaveIndex < levelData.ListDetailData[(int)difficultMode].ListZombieWave.Count - 1)
            {
                currentWaveIndex += 1;
                isCheckNextWave = false;
                CancelInvoke("CheckNextWave");
                Invoke("StartInitZombie", 1f);
            }
            
            else
            {
                isClearedAllZombies = true;
                CancelInvoke("CheckNextWave");
                Invoke("MatchOver", 3f);
            }
        }
    }

    /// <summary>
    /// Collects every node reachable from startPoint within a cost of 130000 and keeps every 60th
    /// one counting back from the last. For 150 nodes this keeps indices 149, 89 and 29, giving 3
    /// spawn points.
    /// </summary>
    public IEnumerator getSpawnPoint(Vector3 startPoint, System.Action onComplete = null)
    {
        listSpawnPoint.Clear();
        var constPath = ConstantPath.Construct(startPoint, 130000, null);
        
        AstarPath.StartPath(constPath);
        yield return StartCoroutine(constPath.WaitForPath());
        var nodes = constPath.allNodes;

        for (var i = nodes.Count - 1; i >= 0; i-=60)
        {
            Vector3 posNode = (Vector3)nodes[i].position;
            
            
            listSpawnPoint.Add(posNode);
        }

        if (onComplete != null) onComplete.Invoke();
    }
    
    public Vector3 pathOffset;
    
    /// <summary>
    /// Locks all players and sets status Over, which makes queued wave, spawn and item callbacks
    /// return early. It then adds the local score to the server total, saves it and refreshes the
    /// ranking. Time left means victory: cleared waves stop the countdown, while expiry leaves 0.
    /// </summary>
    public void MatchOver()
    {
        foreach (var character in listPlayer)
        {
            character.LockMove();
        }
        Singleton<ZombieUIMatchController>.Instance.assignObjects.respawningRoot.SetActive(false);
        

        Singleton<AudioController>.Instance.StopBackgroundMusic();
        MatchController.status = MatchController.Status.Over;
        Singleton<ZombieUIMatchController>.Instance.ChangeUICameraToScreenSpaceCamera();


        Singleton<StatsDataController>.Instance.GetStatisticsOnServer(() =>
        {
            Singleton<StatsDataController>.Instance.dataOnServer.TotalScores += characterController.data.Stats.Score;
            Singleton<StatsDataController>.Instance.SaveDataOnServer(() =>
                {
                    Singleton<RankingDataController>.Instance.GetMyRanking(RankingDataController.RankingType.TotalScores);
                });
        });
        
        
        
        // Level IDs are matched by substring and the first match wins. Quests and achievements
        // advance only when the level was completed (time left).
        if (currentTime > 0)
        {
            if (levelData.LevelID.ToString().Contains("Forest"))
            {
                Singleton<DailyQuestDataController>.Instance.IncreaseProgressDailyQuest(DailyQuestDataController.DailyQuestID.DailyQuest_CompleteZombieLevelForest.ToString(), 1);
                Singleton<AchievementDataController>.Instance.IncreaseProgressAchievement(AchievementDataController.AchievementID.Achievement_CompleteZombieLevelForest.ToString(), 1);
            }
        
            else if (levelData.LevelID.ToString().Contains("City"))
            {
                Singleton<DailyQuestDataController>.Instance.IncreaseProgressDailyQuest(DailyQuestDataController.DailyQuestID.DailyQuest_CompleteZombieLevelCity.ToString(), 1);
                Singleton<AchievementDataController>.Instance.IncreaseProgressAchievement(AchievementDataController.AchievementID.Achievement_CompleteZombieLevelCity.ToString(), 1);
            }
        
            else if (levelData.LevelID.ToString().Contains("Desert"))
            {
                Singleton<DailyQuestDataController>.Instance.IncreaseProgressDailyQuest(DailyQuestDataController.DailyQuestID.DailyQuest_CompleteZombieLevelDesert.ToString(), 1);
                Singleton<AchievementDataController>.Instance.IncreaseProgressAchievement(AchievementDataController.AchievementID.Achievement_CompleteZombieLevelDesert.ToString(), 1);
            }
        }
        
        if (currentTime > 0)
        {
            GameCompleted();
        }
        else
        {
            GameOver();
        }
    }

    /// <summary>
    /// Each dialog is prepared with Set before its alert, and Show runs only from the alert's
    /// completion callback.
    /// </summary>
    public void GameCompleted()
    {
        isVictory = true;
        FindObjectOfType<PickRandomBonusRewardDialog>().Set();
        Singleton<ZombieUIMatchController>.Instance.ShowGameCompletedAlert(() =>
        {
            FindObjectOfType<PickRandomBonusRewardDialog>().Show();
        });
    }

    public void GameOver()
    {
        isVictory = false;
        FindObjectOfType<MatchOverDialog>().Set();
        Singleton<ZombieUIMatchController>.Instance.ShowGameOverAlert(() =>
        {
            FindObjectOfType<MatchOverDialog>().Show();
        });
    }

    /// <summary>
    /// Places a random item at a random spawn point, then reschedules itself after a random delay
    /// between ItemSpawnTimes[0] and ItemSpawnTimes[1]. The chain ends at the first call after the
    /// match is over.
    /// </summary>
    public void SpawnItem()
    {
        if (MatchController.status == MatchController.Status.Over) return;
        var id = Singleton<ItemDataController>.Instance.baseData.listItem[Random.Range(0, Singleton<ItemDataController>.Instance.baseData.listItem.Count())].ID;
        var pos = listSpawnPoint[Random.Range(0, listSpawnPoint.Count())];
        ItemShowInMatchController.SpawnItem(id, pos);
        Invoke("SpawnItem", Random.Range(Singleton<ZombieMatchDataController>.Instance.baseData.ItemSpawnTimes[0],
            Singleton<ZombieMatchDataController>.Instance.baseData.ItemSpawnTimes[1]));
        
    }
}
