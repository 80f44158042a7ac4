/*
 * Runs one match from setup to result. Awake resets the per-match item, stats and reward values,
 * charges the energy cost and reads the match ID from the Photon room properties. Start floods the
 * A* graph from the scene's centre to collect spawn points; once they are ready, a callback
 * creates the local player (and AI on an online master) and starts the item-spawn loop. A
 * once-per-second tick counts down the remaining time, and at zero MatchOver settles stats and
 * rewards. Most methods read the shared ListPlayer roster, which GetListPlayer rebuilds. Focus
 * changes publish the player's status and may pass the master role on.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System;

using CodeStage.AntiCheat.ObscuredTypes;

using UnityEngine.SceneManagement;
using Pathfinding;
using Photon;

using ExtensionPlugins;

public class MatchController : PunBehaviour
{
    public enum GameMode
    {
        /// <summary>
        /// Random has no display name in GameModes, and GetTeam and GetKills handle it as neither
        /// mode: every player gets team 1 and both kill totals stay 0.
        /// </summary>
        Random = 0,
        FreeKilling = 1,
        TeamDeathmatch = 2
    }

    public enum PlayerRole
    {
        Me = 0,
        Teammate = 1,
        Enemy = 2
    }

    public enum Status
    {
        Ready = 0,
        Started = 1,
        Over = 2
    }

    public static Dictionary<GameMode, string> GameModes = new Dictionary<GameMode, string>()
    {
        {GameMode.FreeKilling, "Free Killing"},
        {GameMode.TeamDeathmatch, "Team Deathmatch"}
    };

    /// <summary>
    /// Maps each role to the colour shown for that kind of player.
    /// </summary>
    public static Dictionary<PlayerRole, Color> PlayerRoleColors = new Dictionary<PlayerRole, Color>()
    {
        {PlayerRole.Me, Color.yellow},
        {PlayerRole.Teammate, Color.green},
        {PlayerRole.Enemy, Color.red}
    };


    /// <summary>
    /// Static, so it keeps its value across scene loads. Awake resets it to Ready, the ready-alert
    /// callback in CreatePlayer sets Started, and MatchOver sets Over. The item and AI loops and
    /// the join and leave handlers check for Over to stop.
    /// </summary>
    public static MatchController.Status status = MatchController.Status.Ready;

    private static MatchController _instance;

    public static string currentMapID = "Map_City";
    public static GameMode currentGameMode = GameMode.FreeKilling;

    public static MatchController Instance
    {
        get
        {
            // Caches the first MatchController found in the scene. If there is none, it returns
            // null and searches again on the next call.
            if (_instance == null)
            {
                _instance = FindObjectOfType<MatchController>();
            }

            return _instance;
        }
    }

    [HideInInspector] public GameObject environmentRoot;

    /// <summary>
    /// Counted down one step per SetRemainingTime tick, which runs every second. It is cast to int
    /// before it is sent by RPC.
    /// </summary>
    public ObscuredInt remainingTimeOfThisMatch;

    public PhotonView photonView;

    public CharacterControllerInMatch characterController;

    public static bool useAI = false;
    public bool isAutoNavigateToLogin;

    public static bool isPrivateMatch = false;

    public static bool isCreateAIFromStartMatch = false;

    void Awake()
    {
        Singleton<ItemDataController>.Instance.ResetItem();

        Master.currentGameMode = Master.GameMode.Classic;

        status = Status.Ready;

        photonView = GetComponent<PhotonView>();
        // Every client gives this scene object the same fixed view ID, so RPCs sent on it reach
        // the matching object on the other clients.
        photonView.viewID = 123;

        remainingTimeOfThisMatch = Singleton<MatchDataController>.Instance.baseData.MaxTime;

        Singleton<StatsDataController>.Instance.statsInMatch.Kills = 0;
        Singleton<StatsDataController>.Instance.statsInMatch.Dead = 0;

        Singleton<RewardDataController>.Instance.currentRewardInMatch.EXPEarned = 0;
        Singleton<RewardDataController>.Instance.currentRewardInMatch.GoldEarned = 0;
        Singleton<RewardDataController>.Instance.currentRewardInMatch.GemEarned = 0;


        // Needs an active room whose custom properties hold the RoomName key, or this line throws.
        matchID = PhotonNetwork.room.CustomProperties[RoomManager.RoomAttributes.RoomName.ToString()].ToString();

        // Passes the energy cost as a negative amount, which deducts it.
        Singleton<EnergyDataController>.Instance.UpdateEnergy(-(int)Singleton<MatchDataController>.Instance.baseData.EnergyRequire, true);

        overHeadPosition = (null as GameObject).GetChildByName("OverHeadPosition", false).transform.position;
    }


    /// <summary>
    /// Start assigns this after it starts getSpawnPoint. The coroutine only reads it after it has
    /// yielded on the path search, so the assignment is already in place by then.
    /// </summary>
    private System.Action onGetSpawnPointCompleted;

    void Start()
    {
        Singleton<AntiCheatController>.Instance.DetectIAPHackingApp();

        // The integer Random.Range leaves out its upper bound, so this picks bg_gameplay_1 or
        // bg_gameplay_2.
        Singleton<AudioController>.Instance.PlayBackgroundMusic("bg_gameplay_" + UnityEngine.Random.Range(1, 3), 0.7f);

        // Loading Login does not stop the rest of Start from running in this frame.
        if (FindObjectOfType<PhotonNetworkManager>() == null && isAutoNavigateToLogin)
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene("Login");
        }


        photonView = GetComponent<PhotonView>();
        if (photonView == null)
        {
            photonView = gameObject.AddComponent<PhotonView>();
        }


        // Spawn points are every cell reachable from CenterPoint. Player creation and item
        // spawning wait for them through onGetSpawnPointCompleted.
        StartCoroutine(getSpawnPoint((null as GameObject).GetChildByName("CenterPoint", false).transform.position));




        onGetSpawnPointCompleted = () =>
        {
            CreatePlayer();

            // The first item delay is a whole number in [ItemSpawnTime[0], ItemSpawnTime[1]). For
            // example, bounds 10 and 20 give 10 to 19.
            StartSpawnItem(UnityEngine.Random.Range((int)Singleton<MatchDataController>.Instance.baseData.ItemSpawnTime[0], (int)Singleton<MatchDataController>.Instance.baseData.ItemSpawnTime[1]));
        };


        // Runs the first tick at once and then one tick every second until MatchOver or OnDestroy
        // cancels it.
        InvokeRepeating("SetRemainingTime", 0.0f, 1f);


        Singleton<StatsDataController>.Instance.PlayedMatchTimes++;
    }

    void OnDestroy()
    {
        // Cancels all Invoke calls on this behaviour, which stops the repeating SetRemainingTime.
        CancelInvoke();
    }




    /// <summary>
    /// Only an online master with useAI spawns AI. Everyone then waits 2.5 s, refreshes the roster,
    /// picks a team and fills the UI. The local character is spawned at a random spawn point only
    /// when the ready alert's callback runs.
    /// </summary>
    public void CreatePlayer()
    {
        if (PhotonNetwork.isMasterClient && useAI)
        {
            if(isCreateAIFromStartMatch)
            {
                // The upper bound is left out, so InitAIAmount [2, 5] gives 2, 3 or 4 bots.
                int aiCount = UnityEngine.Random.Range((int)Singleton<MatchDataController>.Instance.baseData.InitAIAmount[0], (int)Singleton<MatchDataController>.Instance.baseData.InitAIAmount[1]);

                for(int i = 0; i < aiCount; i++)
                {
                    CreateAIPlayer(PhotonNetwork.connected && !PhotonNetwork.offlineMode);
                }
            }

            // Starts the repeating in-match AI check, even when no initial bots were made.
            CheckAndCreateAI();
        }

        (null as GameObject).WaitAndDo(2.5f, () =>
        {
            GetListPlayer();

            // GetTeam rebuilds the roster again before counting the teams.
            int currentTeam = GetTeam();

            Singleton<CharacterDataController>.Instance.currentCharacterDataInMatch.Team = currentTeam;

            Singleton<UIMatchController>.Instance.FirstSetListPlayers();
            Singleton<UIMatchController>.Instance.SetMiniMap();
            Singleton<UIMatchController>.Instance.SetMatchStats();

            Singleton<UIMatchController>.Instance.ShowReadyAlert(() =>
            {
                // The match counts as Started only here, after the ready alert completes.
                MatchController.status = Status.Started;

                GameObject playerObject = null;

                if(PhotonNetwork.connected && !PhotonNetwork.offlineMode)
                {
                    // The character data is serialized and passed as instantiation data for the
                    // networked copy.
                    playerObject = PhotonNetwork.Instantiate("CharacterInMatchOnline",
                    listSpawnPoint[UnityEngine.Random.Range(0, listSpawnPoint.Count)],
                    Quaternion.identity, 0, new object[] { Master.ObjectToByteArray(Singleton<CharacterDataController>.Instance.currentCharacterDataInMatch) });
                }
                else
                {
                    playerObject = Instantiate(Resources.Load<GameObject>("CharacterInMatchOffline"), listSpawnPoint[UnityEngine.Random.Range(0, listSpawnPoint.Count)], Quaternion.identity);
                }

                // Stored here because MatchOver, GetKills and PlayerJoinedMatch read the local
                // character through this field.
                characterController = playerObject.GetComponent<CharacterControllerInMatch>();
                playerObject.GetComponent<CharacterControllerInMatch>().data = Singleton<CharacterDataController>.Instance.currentCharacterDataInMatch;

                FindObjectOfType<CameraPlayerController>().character = playerObject;

                FindObjectOfType<WeaponSelectionDialog>().Set();

                // Head info is set only on the characters already in the roster. The local
                // character is then added at the end, out of kill order, until the next
                // GetListPlayer.
                foreach (CharacterControllerInMatch currentCharacterController in ListPlayer)
                {
                    currentCharacterController.SetHeadInfo();
                }

                ListPlayer.Add(characterController);
            });
        }, this, false);
    }





    /// <summary>
    /// Spawns one bot with generated data and a team from GetTeam. Its aim deflection is taken from
    /// the AI rating band that contains the local player's level.
    /// </summary>
    public void CreateAIPlayer(bool isOnline = true)
    {
        string prefabName = isOnline ? "CharacterAIInMatchOnline" : "CharacterAIInMatchOffline";

        CharacterDataController.CharacterDataInMatch data = Singleton<CharacterDataController>.Instance.GetCharacterDataForAI();

        data.Team = GetTeam();

        GameObject aiObject = null;

        if(isOnline)
        {
            aiObject = PhotonNetwork.Instantiate(prefabName,
                listSpawnPoint[UnityEngine.Random.Range(0, listSpawnPoint.Count)],
                Quaternion.identity, 0, new object[] { Master.ObjectToByteArray(data) });
        }
        else
        {
            aiObject = Instantiate(Resources.Load<GameObject>(prefabName),
                listSpawnPoint[UnityEngine.Random.Range(0, listSpawnPoint.Count)],
                Quaternion.identity);
        }


        aiObject.GetComponent<CharacterControllerInMatch>().data = data;
        aiObject.GetComponent<CharacterControllerInMatch>().SetInfoByData();

        // This default is kept when no band matches the local player's level.
        float deflectionValue = 3.5f;

        int currentCharacterLevel = Singleton<CharacterDataController>.Instance.currentCharacterDataInMatch.Level;

        // Both ends of a band are included, and a later matching band overwrites an earlier one.
        // For example, at level 7 with bands [1,5] and [6,10], the value of the second band is
        // used.
        foreach (CharacterDataController.AIRatingForEachLevelData currentAIRatingForEachLevel in Singleton<CharacterDataController>.Instance.baseData.AIBaseData.RatingForEachLevel)
        {
            if (currentCharacterLevel >= currentAIRatingForEachLevel.Level[0] && currentCharacterLevel <= currentAIRatingForEachLevel.Level[1])
            {
                deflectionValue = currentAIRatingForEachLevel.DeflectionValue;
            }
        }

        aiObject.GetComponent<CharacterAIController>().deflectionValue = deflectionValue;
    }



    /// <summary>
    /// Each run waits a whole 20 to 59 s. When AI creation during the match is allowed, it adds at
    /// most one bot if the roster is below MaxPlayers. The loop ends only when that setting is on
    /// and the match is Over; in every other case it schedules itself again.
    /// </summary>
    public void CheckAndCreateAI()
    {
        (null as GameObject).WaitAndDo(UnityEngine.Random.Range(20, 60), () =>
        {
            if(Singleton<MatchDataController>.Instance.baseData.AllowInitAIDruringMatch)
            {
                if (status == Status.Over)
                    return;

                if (ListPlayer.Count() < Singleton<MatchDataController>.Instance.baseData.MaxPlayers)
                {
                    // Uses the default isOnline of true, so these bots are made through
                    // PhotonNetwork.Instantiate.
                    CreateAIPlayer();
                }
            }

            CheckAndCreateAI();
        }, this, false);
    }



    /// <summary>
    /// Filled by getSpawnPoint. CreatePlayer, CreateAIPlayer and StartSpawnItem pick a random index
    /// from it, so it must not be empty when they run.
    /// </summary>
    public List<Vector3> listSpawnPoint = new List<Vector3>();

    public List<CharacterControllerInMatch> ListPlayer = new List<CharacterControllerInMatch>();

    public void GetListPlayer()
    {
        // Rebuilds the roster from every CharacterControllerInMatch in the scene, sorted by kills
        // from high to low. GetPlayerRank reads the list position as the rank.
        ListPlayer = new List<CharacterControllerInMatch>(FindObjectsOfType<CharacterControllerInMatch>()).OrderByDescending(x => (int)x.data.Stats.Kills).ToList();
    }






    public ObscuredString matchID;



    public Vector3 overHeadPosition;

    /// <summary>
    /// When connected, only the master decrements, updates its UI and sends the value to the
    /// others. Other clients change the time only through the GetRemainingTime RPC. When not
    /// connected, each client counts down on its own.
    /// </summary>
    void SetRemainingTime()
    {
        if (PhotonNetwork.connected)
        {
            if (PhotonNetwork.isMasterClient)
            {
                remainingTimeOfThisMatch--;
                Singleton<UIMatchController>.Instance.SetTimeRemaining();
                
                // For example, with MaxTime 300 the match ends on the 300th tick, and MatchOver
                // then cancels this repeat.
                if (remainingTimeOfThisMatch <= 0)
                {
                    MatchOver();
                }
         
                if (PhotonNetwork.connected && !PhotonNetwork.offlineMode)
                    photonView.RPC("GetRemainingTime", PhotonTargets.Others, (int)remainingTimeOfThisMatch);
            }
        }
        else
        {
            remainingTimeOfThisMatch--;
            Singleton<UIMatchController>.Instance.SetTimeRemaining();

            if (remainingTimeOfThisMatch <= 0)
            {
                MatchOver();
            }
        }
    }

    /// <summary>
    /// Receives the master's countdown. It only sets the value and refreshes the UI; the end of the
    /// match arrives through the MatchOver RPC.
    /// </summary>
    [PunRPC]
    void GetRemainingTime(int time)
    {
        remainingTimeOfThisMatch = time;
        Singleton<UIMatchController>.Instance.SetTimeRemaining();
    }


    /// <summary>
    /// Runs on each client: on the master from the countdown, and on the others through the RPC the
    /// master sends at the end. It reads characterController, so the local character must already
    /// exist.
    /// </summary>
    [PunRPC]
    void MatchOver()
    {
        Singleton<UIMatchController>.Instance.assignObjects.respawningRoot.SetActive(false);

        // Fetches the server statistics first, adds this match's kills, and only then saves and
        // asks for the ranking, so the saved total is built on the fetched one.
        Singleton<StatsDataController>.Instance.GetStatisticsOnServer(() =>
        {
            Singleton<StatsDataController>.Instance.dataOnServer.TotalKills += characterController.data.Stats.Kills;
            Singleton<StatsDataController>.Instance.SaveDataOnServer(() =>
            {
                Singleton<RankingDataController>.Instance.GetMyRanking(RankingDataController.RankingType.TotalKills);
            });
        });

        Singleton<DailyQuestDataController>.Instance.IncreaseProgressDailyQuest(DailyQuestDataController.DailyQuestID.DailyQuest_KillEnemy.ToString(), Instance.characterController.data.Stats.Kills);
        Singleton<AchievementDataController>.Instance.IncreaseProgressAchievement(AchievementDataController.AchievementID.Achievement_KillEnemy.ToString(), Instance.characterController.data.Stats.Kills);

        Singleton<CharacterDataController>.Instance.SetPublisherData();

        // From here on, the item and AI loops and the join and leave handlers return early.
        status = Status.Over;

        GetListPlayer();

        foreach (CharacterControllerInMatch currentCharacterController in ListPlayer)
        {
            currentCharacterController.LockMove();
        }


        remainingTimeOfThisMatch = 0;

        // Stops the countdown so no later tick calls MatchOver a second time on this client.
        CancelInvoke("SetRemainingTime");
        
        FindObjectOfType<PickRandomBonusRewardDialog>().Set();


        Singleton<DailyQuestDataController>.Instance.IncreaseProgressDailyQuest(DailyQuestDataController.DailyQuestID.DailyQuest_CompleteMatch.ToString(), 1);
        Singleton<AchievementDataController>.Instance.IncreaseProgressAchievement(AchievementDataController.AchievementID.Achievement_CompleteMatch.ToString(), 1);


        Singleton<UIMatchController>.Instance.ShowMatchOverAlert(() =>
        {
            Singleton<AudioController>.Instance.StopBackgroundMusic();

            FindObjectOfType<PickRandomBonusRewardDialog>().Show();
        });



        // Only an online master marks the room as over and sends the RPC. The receivers fail this
        // check, so they do not send it again.
        if (PhotonNetwork.connected && !PhotonNetwork.offlineMode && PhotonNetwork.isMasterClient)
        {
            RoomManager.Instance.roomProperties.Status = RoomManager.RoomStatus.MatchOver;
            RoomManager.Instance.SetRoomProperties();

            photonView.RPC("MatchOver", PhotonTargets.Others);
        }
    }



    /// <summary>
    /// After the given delay, the master picks a random item and a random spawn point, spawns the
    /// item locally and sends the same ID and position to the others. Every client then schedules
    /// the next round, until the match is Over.
    /// </summary>
    public void StartSpawnItem(float time)
    {
        (null as GameObject).WaitAndDo (time, () => 
        {
            if (status == Status.Over)
                return;

            if (PhotonNetwork.isMasterClient)
			{
				string itemID = Singleton<ItemDataController>.Instance.baseData.listItem[UnityEngine.Random.Range(0, Singleton<ItemDataController>.Instance.baseData.listItem.Count())].ID;

				Vector3 position = listSpawnPoint[UnityEngine.Random.Range(0, listSpawnPoint.Count())];

				SpawnItem(itemID, position);

				if (PhotonNetwork.connected && !PhotonNetwork.offlineMode)
					photonView.RPC("SpawnItem", PhotonTargets.Others, itemID, position);
			}

			StartSpawnItem (UnityEngine.Random.Range (  (int)Singleton<MatchDataController>.Instance.baseData.ItemSpawnTime[0], 
														(int)Singleton<MatchDataController>.Instance.baseData.ItemSpawnTime[1]));
		}, this, false);
	}


	[PunRPC]
	void SpawnItem(string itemID, Vector3 position)
	{
		ItemShowInMatchController.SpawnItem (itemID, position);
	}



    /// <summary>
    /// Finds the first roster entry with this ID, or null if there is none. It only sees the roster
    /// as of the last GetListPlayer.
    /// </summary>
    public CharacterControllerInMatch GetPlayerById(string characterID)
    {
        return ListPlayer.Find(x => x.data.ID == characterID);
    }

    public void DestroyPlayer(string id)
    {
        Debug.Log("Destroy Player: " + id);

        // The ID must be in ListPlayer, because a null result here throws on .gameObject.
        PhotonNetworkManager.DestroyGO(GetPlayerById(id).gameObject, 0f);
    }

    /// <summary>
    /// The rank is the 1-based position in the kill-sorted ListPlayer, and 0 when that player has
    /// no kills. An ID not in the list leaves the rank at 1. With onlyInRankCondition, only rank 1
    /// counts when there are up to 5 players, and ranks 1 or 2 when there are more. For example,
    /// with 6 players rank 2 returns 2 and rank 3 returns 0.
    /// </summary>
    public int GetPlayerRank(string playerID, bool onlyInRankCondition = false)
    {
        int myRank = 1;

        for (int i = 0; i < ListPlayer.Count; i++)
        {
            if (ListPlayer[i].data.ID == playerID)
            {
                if (ListPlayer[i].data.Stats.Kills == 0)
                {
                    return 0;
                }

                myRank = i + 1;
                break;
            }
        }

        if(onlyInRankCondition)
        {
            if(Instance.ListPlayer.Count <= 5 && myRank <= 1)
            {
                return myRank;
            }
            else if(Instance.ListPlayer.Count > 5 && myRank <= 2)
            {
                return myRank;
            }

            return 0;
        }
        else
        {
            return myRank;
        }
    }



    public Vector3 pathOffset;


    /// <summary>
    /// Holds the last ConstantPath started by getSpawnPoint.
    /// </summary>
    Pathfinding.Path lastPath;





    /// <summary>
    /// Sent by the master when a player joins. Unlike GetRemainingTime, it does not refresh the UI.
    /// </summary>
    [PunRPC]
    public void SendCurrentRemainingTime(int newNemainingTime)
    {
        remainingTimeOfThisMatch = newNemainingTime;
    }

    /// <summary>
    /// Called 0.5 s after a disconnect. It refreshes the roster, the player list and the mini map,
    /// unless the match is over.
    /// </summary>
    public void PlayerLeftMatch()
    {
        if (status == Status.Over)
        {
            return;
        }

        Debug.Log("Player Left Match!");

        GetListPlayer();

        Singleton<UIMatchController>.Instance.FirstSetListPlayers();
        Singleton<UIMatchController>.Instance.SetMiniMap();
    }

    /// <summary>
    /// Returns without effect if the match is over, the local character is not spawned yet, or the
    /// joining player is not in the refreshed roster. Otherwise it sends the local character's full
    /// data again and refreshes the UI. An online master also adds one to CurrentPlayers and sends
    /// the current time.
    /// </summary>
    [PunRPC]
    public void PlayerJoinedMatch(string playerID)
    {
        if (status == Status.Over)
        {
            return;
        }

        if(characterController == null)
        {
            return;
        }

        GetListPlayer();

        if(GetPlayerById(playerID) == null)
        {
            return;
        }

        Debug.Log("Player Joined Match: " + GetPlayerById(playerID).data.Name);

        characterController.SendChangeFullData();

        Singleton<UIMatchController>.Instance.FirstSetListPlayers();
        Singleton<UIMatchController>.Instance.SetMatchStats();
        Singleton<UIMatchController>.Instance.SetMiniMap();

        // The join event is logged only on the client that owns this view.
        if (photonView.isMine)
        {
            Singleton<MatchEventsLog>.Instance.AddEvent(MatchEventsLog.EventType.PlayerJoinedMatch , new string[] { playerID });
        }



        if(PhotonNetwork.connected && !PhotonNetwork.offlineMode)
        {
            if (PhotonNetwork.isMasterClient)
            {
                int previousCurrentPlayers = RoomManager.Instance.roomProperties.CurrentPlayers;
                RoomManager.Instance.roomProperties.CurrentPlayers += 1;
                RoomManager.Instance.SetRoomProperties();

                Debug.Log("Add Player: " + previousCurrentPlayers + " - " + RoomManager.Instance.roomProperties.CurrentPlayers);

                photonView.RPC("SendCurrentRemainingTime", PhotonTargets.Others, (int)remainingTimeOfThisMatch);
            }
        }
    }


    /// <summary>
    /// Identifies the leaving player by the PlayerID custom property, which CheckFocusGame sets.
    /// Leaves without a PlayerID are ignored, and so are IDs that belong to an AI character.
    /// </summary>
    public override void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
        if (status == Status.Over)
        {
            return;
        }

        Debug.Log("Player Left: " + otherPlayer.CustomProperties);

        if (otherPlayer.CustomProperties["PlayerID"] == null)
        {
            return;
        }

        string playerID = otherPlayer.CustomProperties["PlayerID"].ToString();

        CharacterControllerInMatch currentCharacter = GetPlayerById(playerID);

        if(currentCharacter != null && currentCharacter.gameObject.GetComponent<CharacterAIController>() != null)
        {
            return;
        }


        GetListPlayer();

        Singleton<MatchEventsLog>.Instance.AddEvent(MatchEventsLog.EventType.PlayerLeftMatch, new string[] { playerID });

        (null as GameObject).WaitAndDo(0.5f, () =>
        {
            PlayerLeftMatch();
        }, this, false);
    }











    /// <summary>
    /// Collects the graph nodes reachable from startPoint within the path's cost limit, keeps a
    /// sparse sample of them as spawn points, and then runs the completion callback.
    /// </summary>
    public  IEnumerator getSpawnPoint(Vector3 startPoint)
    {
        // Cleared first so that a repeated call replaces the points instead of adding to them.
        listSpawnPoint.Clear();

        // Create a path starting from the point
        ConstantPath constPath = ConstantPath.Construct(startPoint, 130000);

        // Start the path immediately
        AstarPath.StartPath(constPath);

        // Save it as the last created path
        lastPath = constPath;




        // Wait for result
        yield return StartCoroutine(constPath.WaitForPath());



        // All nodes reachable from the start area
        List<GraphNode> nodes = constPath.allNodes;

        // Zip through the list of nodes


        Mesh mesh = new Mesh();
        bool drawRaysInstead = false;

        // Takes every 60th node, working back from the last one. For example, 200 nodes give
        // indexes 199, 139, 79 and 19, so 4 spawn points.
        for (int i = nodes.Count - 1; i >= 0; i -= 60)
        {
            Vector3 center = (Vector3)nodes[i].position;
            listSpawnPoint.Add(center);
        }

        if(onGetSpawnPointCompleted != null)
        {
            onGetSpawnPointCompleted();
        }
    }






    /// <summary>
    /// Refreshes the roster first. In FreeKilling each player gets a random team number of at least
    /// 2, for example 3 players and a roll of 42 give 46, so teammates are unlikely. In
    /// TeamDeathmatch the player joins the smaller of teams 1 and 2, and ties go to team 1: with 3
    /// against 2 the result is 2. Any other mode gives 1.
    /// </summary>
    public int GetTeam()
    {
        GetListPlayer();

        int team = 1;

        if(MatchController.currentGameMode == MatchController.GameMode.FreeKilling)
        {
            team = ListPlayer.Count() + UnityEngine.Random.Range(1, 9999) + 1;
        }
        else if(MatchController.currentGameMode == MatchController.GameMode.TeamDeathmatch)
        {
            int team1Count = 0;
            int team2Count = 0;

            if (ListPlayer.Count > 0)
            {
                team1Count = ListPlayer.Where(x => x.data.Team == 1).ToList().Count();
                team2Count = ListPlayer.Where(x => x.data.Team == 2).ToList().Count();

                if (team1Count > team2Count)
                {
                    team = 2;
                }
                else if (team2Count > team1Count)
                {
                    team = 1;
                }
                else
                {
                    team = 1;
                }
            }
            else
            {
                team = 1;
            }
        }
        else
        {
            team = 1;
        }

        return team;
    }

    /// <summary>
    /// Set by GetKills. Left is the local player's score or team score, and right is the score it
    /// is compared against.
    /// </summary>
    public int totalKillsLeft;
    public int totalKillsRight;

    /// <summary>
    /// In FreeKilling, the left total is the local player's kills and the right total is the
    /// highest kill count among the other players, or 0 if there are none. In TeamDeathmatch, the
    /// left total is the sum for the local player's team and the right total is the sum for the
    /// other team. Both stay 0 if the local team is neither 1 nor 2.
    /// </summary>
    public void GetKills()
    {
        Instance.GetListPlayer();

        totalKillsLeft = 0;
        totalKillsRight = 0;

        if (currentGameMode == GameMode.FreeKilling)
        {
            int max = 0;

            foreach (CharacterControllerInMatch item in Instance.ListPlayer)
            {
                if (item.data.ID == Singleton<CharacterDataController>.Instance.currentCharacterDataInMatch.ID)
                    continue;

                if (item.data.Stats.Kills > max)
                {
                    max = item.data.Stats.Kills;
                }
            }

            if (Instance.characterController != null)
                totalKillsLeft = Instance.characterController.data.Stats.Kills;

            totalKillsRight = max;

        }
        else if (currentGameMode == GameMode.TeamDeathmatch)
        {
            List<CharacterControllerInMatch> team1Players = Instance.ListPlayer.Where(x => x.data.Team == 1).OrderByDescending(x => x.data.Stats.Kills).ToList();
            List<CharacterControllerInMatch> team2Players = Instance.ListPlayer.Where(x => x.data.Team == 2).OrderByDescending(x => x.data.Stats.Kills).ToList();

            if (Singleton<CharacterDataController>.Instance.currentCharacterDataInMatch.Team == 1)
            {
                foreach (CharacterControllerInMatch currentController in team1Players)
                {
                    totalKillsLeft += currentController.data.Stats.Kills;
                }

                foreach (CharacterControllerInMatch currentController in team2Players)
                {
                    totalKillsRight += currentController.data.Stats.Kills;
                }
            }
            else if (Singleton<CharacterDataController>.Instance.currentCharacterDataInMatch.Team == 2)
            {
                foreach (CharacterControllerInMatch currentController in team2Players)
                {
                    totalKillsLeft += currentController.data.Stats.Kills;
                }

                foreach (CharacterControllerInMatch currentController in team1Players)
                {
                    totalKillsRight += currentController.data.Stats.Kills;
                }
            }
        }
    }

    public List<CharacterControllerInMatch> GetListPlayerByTeam(int team)
    {
        return ListPlayer.Where(x => x.data.Team == team).OrderByDescending(x => x.data.Stats.Kills).ToList();
    }








    /// <summary>
    /// Focus and pause events both go to CheckFocusGame, with true meaning the player is in the
    /// game.
    /// </summary>
    void OnApplicationFocus(bool hasFocus)
    {
        bool pauseStatus = !hasFocus;

        CheckFocusGame(!pauseStatus);
    }

    void OnApplicationPause(bool pauseStatus)
    {
        var isPaused = pauseStatus;

        CheckFocusGame(!isPaused);
    }















    DateTime timeBeforeLostFocus;
    bool canSetToOtherPlayerWhenLostForcus;

    /// <summary>
    /// Does nothing when not connected. When focus is lost, the local character is marked inactive
    /// and the Photon player publishes Status LostFocus with its PlayerID. A master with other
    /// players then calls SetMasterClient for each one whose Status is Playing, one after another
    /// without stopping. When focus returns, Status is published as Playing.
    /// </summary>
    public void CheckFocusGame(bool isFocus)
    {
        if (PhotonNetwork.connected == false)
            return;


        if (isFocus == false)
        {
            canSetToOtherPlayerWhenLostForcus = false;

            timeBeforeLostFocus = DateTime.Now;

            if (characterController != null)
                characterController.status.IsActive = false;

            if (PhotonNetwork.inRoom == true)
            {
                PhotonPlayer currentPhotonPlayer = PhotonNetwork.player;
                currentPhotonPlayer.SetCustomProperties(new ExitGames.Client.Photon.Hashtable() { { "PlayerID", (string)Singleton<CharacterDataController>.Instance.currentCharacterDataInMatch.ID }, { "Status", "LostFocus" } });
                if (PhotonNetwork.isMasterClient && PhotonNetwork.otherPlayers.Length > 0)
                {
                    foreach (PhotonPlayer otherPlayer in PhotonNetwork.otherPlayers)
                    {
                        if (otherPlayer.CustomProperties == null)
                            continue;

                        // If the Status property is missing or is not a string, this gives null,
                        // so that player is skipped.
                        if ((otherPlayer.CustomProperties["Status"] as string) == "Playing")
                        {
                            Debug.Log("SetMasterClient: ");

                            PhotonNetwork.SetMasterClient(otherPlayer);

                            canSetToOtherPlayerWhenLostForcus = true;
                        }
                    }
                }
            }
        }
        else
        {
            if (PhotonNetwork.connected == true && PhotonNetwork.inRoom == true)
            {
                PhotonPlayer currentPhotonPlayer = PhotonNetwork.player;
                currentPhotonPlayer.SetCustomProperties(new ExitGames.Client.Photon.Hashtable() { { "PlayerID", (string)Singleton<CharacterDataController>.Instance.currentCharacterDataInMatch.ID }, { "Status", "Playing" } });
            }
        }
    }
}
