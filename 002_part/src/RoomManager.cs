/*
 * Finds, creates and joins Photon rooms, and keeps a local list of the players in the current
 * room. Room settings travel as string custom properties keyed by the RoomAttributes names.
 * CreateRoom writes them, the join methods read them from the lobby room list to choose a room,
 * and GetRoomProperties copies the joined room's values into roomProperties. After a join or
 * create, JoinOrCreateRoomCompleted sends a buffered PlayerJoinedRoom RPC that fills
 * PlayersInThisRoom on every client, and LeaveRoom and PlayerLeftRoom remove entries by ID. The
 * static MatchController map and mode are set here, and StartMatch later loads the map as a level.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Photon;
using CodeStage.AntiCheat.ObscuredTypes;

public class RoomManager : PunBehaviour
{
    private static RoomManager _instance;

    /// <summary>
    /// Looks for a RoomManager already in the scene first. Only when there is none does it build a
    /// new object, adding the PhotonView before RoomManager, because Awake runs inside AddComponent
    /// and fetches that view. The new object is kept across scene loads.
    /// </summary>
    public static RoomManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<RoomManager>();
            }

            if (_instance == null)
            {
                GameObject go = new GameObject();
                go.AddComponent<PhotonView>();
                _instance = go.AddComponent<RoomManager>();
                DontDestroyOnLoad(go);
            }
            return _instance;
        }
    }

    /// <summary>
    /// Local copy of the room's custom properties. The string defaults are overwritten each time
    /// GetRoomProperties runs.
    /// </summary>
    [System.Serializable]
    public class RoomProperties
    {
        public ObscuredString RoomName = "RoomName";
        public ObscuredString Status = "RoomName";
        public ObscuredString Password = "RoomName";
        public ObscuredInt CurrentPlayers = 0;
        public ObscuredInt MaxPlayers = 0;
        public ObscuredString MapID = "RoomName";
        public ObscuredString GameMode = "RoomName";
    }

    /// <summary>
    /// ToString of each member is the custom-property key on both the write and the read side, so
    /// renaming a member changes the key that is sent over the network.
    /// </summary>
    public enum RoomAttributes
    {
        RoomName,
        Status,
        MapID,
        GameMode,
        Password,
        MaxPlayers,
        CurrentPlayers
    }

    /// <summary>
    /// Compared as plain strings against the Status property. CreateRoom always writes Playing.
    /// </summary>
    public class RoomStatus
    {
        public static string Waiting = "Waiting";
        public static string Playing = "Playing";
        public static string MatchOver = "MatchOver";
    }

    private PhotonView photonView;
    public Room CurrentRoom;
    public System.Action OnPlayerJoinedRoom;
    public RoomProperties roomProperties = new RoomProperties();
    public List<CharacterDataController.CharacterDataInMatch> PlayersInThisRoom = new List<CharacterDataController.CharacterDataInMatch>();
    int maxPlayersInRoom = 10;

    // Use this for initialization
    void Awake()
    {
        DontDestroyOnLoad(this.gameObject);
        photonView = GetComponent<PhotonView>();
        // The view ID is fixed at 46 so every client sends and receives this manager's RPCs on the
        // same view. No other view in a scene may use that ID.
        photonView.viewID = 46;
    }

    #region ROOM MANAGER

    /// <summary>
    /// When already connected, the search runs at once. Otherwise it is stored as
    /// PhotonNetworkManager's room-list handler and a connect is started, so doJoinRoom runs from
    /// that handler and not against an empty list.
    /// </summary>
    public void JoinRoom(string mapID = "Random", MatchController.GameMode gameMode = MatchController.GameMode.FreeKilling, bool ignorePlayingRoom = false, System.Action onComplete = null, System.Action onFail = null)
    {
        Debug.Log("Join Room");
        if (PhotonNetwork.connected)
        {
            Debug.Log("doJoinRoom when Photon connected!");
            PhotonNetwork.offlineMode = false;
            doJoinRoom(mapID, gameMode, ignorePlayingRoom, onComplete, onFail);
        }
        else
        {
            Debug.Log("doJoinRoom when Photon not connected!");
            PhotonNetworkManager.Instance.onReceivedRoomListUpdate = () =>
            {
                PhotonNetwork.offlineMode = false;
                doJoinRoom(mapID, gameMode, ignorePlayingRoom, onComplete, onFail);
            };
            PhotonNetworkManager.Instance.Connect(null, onFail, false);
        }
    }

    /// <summary>
    /// Walks the lobby room list in order and joins the first room that has no password, is not
    /// Playing when ignorePlayingRoom is set, is below its player cap, and matches the request. A
    /// value of Random in mapID or gameMode matches any value. For example, Random with
    /// TeamDeathmatch takes the third branch and accepts any map whose mode is TeamDeathmatch. If
    /// no room qualifies, onFail runs straight away; otherwise the outcome arrives through
    /// JoinRoom's callbacks.
    /// </summary>
    void doJoinRoom(string mapID = "Random", MatchController.GameMode gameMode = MatchController.GameMode.Random, bool ignorePlayingRoom = false, System.Action onComplete = null, System.Action onFail = null)
    {
        bool isHaveRoom = false;
        string map = "Random";
        MatchController.GameMode mode = MatchController.GameMode.Random;
        foreach (RoomInfo roomInfo in PhotonNetwork.GetRoomList())
        {
            string havePassword = roomInfo.CustomProperties[RoomAttributes.Password.ToString()].ToString();
            // A room with any non-empty Password is skipped, so only public rooms are matched
            // here.
            if (havePassword != string.Empty) continue;
            map = roomInfo.CustomProperties[RoomAttributes.MapID.ToString()].ToString();
            // Enum.Parse throws on a name that is not a GameMode member, and that ends the whole
            // scan. The property must hold a member name, as CreateRoom writes it.
            mode = (MatchController.GameMode)System.Enum.Parse(typeof(MatchController.GameMode), roomInfo.CustomProperties[RoomAttributes.GameMode.ToString()].ToString());
            // These counts come from the custom properties and not from Photon's own player count.
            // They are only as current as the last CreateRoom or SetRoomProperties write.
            int currentPlayers = int.Parse(roomInfo.CustomProperties[RoomAttributes.CurrentPlayers.ToString()].ToString());
            int maxPlayers = int.Parse(roomInfo.CustomProperties[RoomAttributes.MaxPlayers.ToString()].ToString());
            Debug.Log("currentPlayers:" + currentPlayers);

            string status = roomInfo.CustomProperties[RoomAttributes.Status.ToString()].ToString();
            if (ignorePlayingRoom && status == RoomStatus.Playing) continue;

            if (mapID != "Random" && gameMode != MatchController.GameMode.Random)
            {
                if (mapID == map && gameMode == mode && currentPlayers < maxPlayers)
                {
                    // Every branch records the room's own map and mode, even when the request was
                    // Random, so StartMatch loads what the room actually uses.
                    MatchController.currentMapID = map;
                    MatchController.currentGameMode = mode;
                    PhotonNetworkManager.Instance.JoinRoom(roomInfo.Name, () => JoinOrCreateRoomCompleted(onComplete), () =>
                    {
                        if (onFail != null)
                            onFail();
                    });
                    // The break keeps the first match. isHaveRoom stops the onFail below from also
                    // running, whatever the join's later outcome is.
                    isHaveRoom = true;
                    break;
                }
            }
            else if (mapID != "Random" && gameMode == MatchController.GameMode.Random)
            {
                if (mapID == map && currentPlayers < maxPlayers)
                {
                    MatchController.currentMapID = map;
                    MatchController.currentGameMode = mode;
                    PhotonNetworkManager.Instance.JoinRoom(roomInfo.Name, () => JoinOrCreateRoomCompleted(onComplete), () =>
                    {
                        if (onFail != null)
                            onFail();
                    });
                    isHaveRoom = true;
                    break;
                }
            }
            else if (mapID == "Random" && gameMode != MatchController.GameMode.Random)
            {
                if (gameMode == mode && currentPlayers < maxPlayers)
                {
                    MatchController.currentMapID = map;
                    MatchController.currentGameMode = mode;
                    PhotonNetworkManager.Instance.JoinRoom(roomInfo.Name, () => JoinOrCreateRoomCompleted(onComplete), () =>
                    {
                        if (onFail != null)
                            onFail();
                    });
                    isHaveRoom = true;
                    break;
                }
            }
            else
            {
                if (currentPlayers < maxPlayers)
                {
                    MatchController.currentMapID = map;
                    MatchController.currentGameMode = mode;
                    PhotonNetworkManager.Instance.JoinRoom(roomInfo.Name, () => JoinOrCreateRoomCompleted(onComplete), () =>
                    {
                        if (onFail != null)
                            onFail();
                    });
                    isHaveRoom = true;
                    break;
                }
            }
        }
        if (!isHaveRoom)
        {
            if (onFail != null)
                onFail();
        }
    }

    /// <summary>
    /// Finds the room by its RoomName custom property, then checks the password and the player cap.
    /// The onFail codes are 1 for no such name, 2 for a wrong password, 3 for a full room, and 0
    /// when the join itself fails. The name is then passed to JoinRoom as the Photon room name.
    /// That works because CreateRoom uses one string for both names.
    /// </summary>
    public void JoinRoomWithRoomName(string roomName, string password = "", System.Action onComplete = null, System.Action<int> onFail = null)
    {
        ObscuredBool isHaveRoom = false;
        ObscuredBool isCorrectPass = false;
        ObscuredBool isFullPeople = false;
        foreach (RoomInfo roomInfo in PhotonNetwork.GetRoomList())
        {
            string havenRoomName = roomInfo.CustomProperties[RoomAttributes.RoomName.ToString()].ToString();
            string havePassword = roomInfo.CustomProperties[RoomAttributes.Password.ToString()].ToString();
            if (havenRoomName == roomName)
            {
                isHaveRoom = true;
                if (havePassword == password)
                {
                    isCorrectPass = true;
                    int currentPlayers = int.Parse(roomInfo.CustomProperties[RoomAttributes.CurrentPlayers.ToString()].ToString());
                    int maxPlayers = int.Parse(roomInfo.CustomProperties[RoomAttributes.MaxPlayers.ToString()].ToString());
                    if (currentPlayers >= maxPlayers)
                    {
                        isFullPeople = true;
                    }
                }
            }
        }
        if (isHaveRoom && isCorrectPass && !isFullPeople)
        {
            PhotonNetworkManager.Instance.JoinRoom(roomName, () =>
            {
                // Reads the joined room's properties first, so the map and mode below come from
                // the room itself.
                GetRoomProperties();
                MatchController.currentMapID = roomProperties.MapID;
                MatchController.currentGameMode = (MatchController.GameMode)System.Enum.Parse(typeof(MatchController.GameMode), roomProperties.GameMode.ToString());
                if (onComplete != null)
                    onComplete();
            }, () =>
            {
                if (onFail != null)
                    onFail(0);
            });
        }
        else
        {
            // Full can only be true once the name and password have matched, so it is tested
            // first. A missing name (1) is reported ahead of a wrong password (2). Example: name
            // and password correct with CurrentPlayers 4 and MaxPlayers 4 gives 3.
            if (isFullPeople)
            {
                if (onFail != null)
                    onFail(3);
            }
            else if (isHaveRoom == false)
            {
                if (onFail != null)
                    onFail(1);
            }
            else if (isCorrectPass == false)
            {
                if (onFail != null)
                    onFail(2);
            }
        }
    }

    /// <summary>
    /// Only the master client writes; a call on any other client does nothing. Every field is
    /// pushed as a string, the same format CreateRoom uses and the readers parse back with
    /// int.Parse and Enum.Parse.
    /// </summary>
    public void SetRoomProperties()
    {
        if (PhotonNetwork.isMasterClient)
        {
            ExitGames.Client.Photon.Hashtable CustomProperties = new ExitGames.Client.Photon.Hashtable() {
                { RoomAttributes.RoomName.ToString(), roomProperties.RoomName.ToString() },
                { RoomAttributes.MapID.ToString(), roomProperties.MapID.ToString() },
                { RoomAttributes.GameMode.ToString(), roomProperties.GameMode.ToString() },
                { RoomAttributes.Status.ToString(), roomProperties.Status.ToString() },
                { RoomAttributes.Password.ToString(), roomProperties.Password.ToString() },
                { RoomAttributes.MaxPlayers.ToString(), roomProperties.MaxPlayers.ToString() },
                { RoomAttributes.CurrentPlayers.ToString(), roomProperties.CurrentPlayers.ToString() },
            };
            PhotonNetwork.room.SetCustomProperties(CustomProperties);
        }
    }

    /// <summary>
    /// Needs to be inside a room that carries all seven properties. It replaces roomProperties with
    /// a new object, and int.Parse throws if either count is not numeric text.
    /// </summary>
    public void GetRoomProperties()
    {
        Debug.Log("GetRoomProperties");
        roomProperties = new RoomProperties();
        roomProperties.RoomName = PhotonNetwork.room.CustomProperties[RoomAttributes.RoomName.ToString()].ToString();
        roomProperties.Status = PhotonNetwork.room.CustomProperties[RoomAttributes.Status.ToString()].ToString();
        roomProperties.MapID = PhotonNetwork.room.CustomProperties[RoomAttributes.MapID.ToString()].ToString();
        roomProperties.GameMode = PhotonNetwork.room.CustomProperties[RoomAttributes.GameMode.ToString()].ToString();
        roomProperties.Password = PhotonNetwork.room.CustomProperties[RoomAttributes.Password.ToString()].ToString();
        roomProperties.MaxPlayers = int.Parse(PhotonNetwork.room.CustomProperties[RoomAttributes.MaxPlayers.ToString()].ToString());
        roomProperties.CurrentPlayers = int.Parse(PhotonNetwork.room.CustomProperties[RoomAttributes.CurrentPlayers.ToString()].ToString());

        Debug.Log("DoneGetRoomProperties: " + PhotonNetwork.room.CustomProperties[RoomAttributes.RoomName.ToString()].ToString());
    }

    /// <summary>
    /// Resolves a Random map or mode to a concrete value before anything is written, so the new
    /// room never advertises Random. Random.Range with int bounds excludes the upper bound and
    /// starts at 1, so with 5 maps the index is 1 to 4 and entry 0 is never picked.
    /// </summary>
    public void CreateRoom(string mapID = "Random", MatchController.GameMode gameMode = MatchController.GameMode.Random, string password = "", int maxPlayers = -1, int currentPlayers = 0, bool isVisible = true, System.Action onComplete = null, System.Action onFail = null)
    {
        MatchController.currentMapID = mapID;
        MatchController.currentGameMode = gameMode;
        if (mapID == "Random")
        {
            MatchController.currentMapID = Singleton<MatchDataController>.Instance.baseData.listMap[Random.Range(1, Singleton<MatchDataController>.Instance.baseData.listMap.Count)].ID;
        }
        if (gameMode == MatchController.GameMode.Random)
        {
            MatchController.currentGameMode = (MatchController.GameMode)System.Enum.Parse(typeof(MatchController.GameMode), Singleton<MatchDataController>.Instance.baseData.listGameMode[Random.Range(1, Singleton<MatchDataController>.Instance.baseData.listGameMode.Count)].ID);
        }
        // A value of -1 means the default cap from MatchDataController's base data.
        if (maxPlayers == -1)
        {
            maxPlayers = Singleton<MatchDataController>.Instance.baseData.MaxPlayers;
        }
        // A random number from 1000 to 2999 plus the number of listed rooms. For example, 1500
        // with 3 rooms listed gives "1503".
        string randomRoomName = (Random.Range(1000, 3000) + PhotonNetwork.GetRoomList().Length).ToString();
        // Status starts as Playing. A doJoinRoom call with ignorePlayingRoom therefore skips the
        // new room until SetRoomProperties writes another status.
        ExitGames.Client.Photon.Hashtable CustomProperties = new ExitGames.Client.Photon.Hashtable() {
            { RoomAttributes.RoomName.ToString(), randomRoomName },
            { RoomAttributes.MapID.ToString(), MatchController.currentMapID },
            { RoomAttributes.GameMode.ToString(), MatchController.currentGameMode.ToString() },
            { RoomAttributes.Status.ToString(), RoomStatus.Playing },
            { RoomAttributes.Password.ToString(), password },
            { RoomAttributes.MaxPlayers.ToString(), maxPlayers.ToString() },
            { RoomAttributes.CurrentPlayers.ToString(), currentPlayers.ToString() }
        };
        // MaxPlayers is cast to byte, so the cap must be 0 to 255; 300 would wrap to 44. All seven
        // keys are listed for the lobby because the join methods read them from the room list,
        // where only listed properties are visible.
        RoomOptions roomOptions = new RoomOptions()
        {
            MaxPlayers = (byte)maxPlayers,
            CustomRoomProperties = CustomProperties,
            IsVisible = isVisible,
            CustomRoomPropertiesForLobby = new string[] { RoomAttributes.RoomName.ToString(), RoomAttributes.MapID.ToString(), RoomAttributes.GameMode.ToString(), RoomAttributes.Status.ToString(), RoomAttributes.Password.ToString(), RoomAttributes.MaxPlayers.ToString(), RoomAttributes.CurrentPlayers.ToString() }
        };
        PhotonNetworkManager.Instance.CreateRoom(randomRoomName, roomOptions, () =>
        {
            JoinOrCreateRoomCompleted(onComplete);
        }, onFail);
    }

    /// <summary>
    /// Shared completion for doJoinRoom and CreateRoom. It sets the local player's ID and status
    /// properties, announces the player, refreshes roomProperties, then calls onComplete.
    /// </summary>
    void JoinOrCreateRoomCompleted(System.Action onComplete = null)
    {
        PhotonPlayer localPlayer = PhotonNetwork.player;
        ExitGames.Client.Photon.Hashtable playerProperties = new ExitGames.Client.Photon.Hashtable();
        playerProperties.Add("PlayerID", (string)Singleton<CharacterDataController>.Instance.currentCharacterDataInMatch.ID);
        playerProperties.Add("Status", "Playing");
        localPlayer.SetCustomProperties(playerProperties);
        // A new room starts a new list, however the last one was left; the players already in it
        // come by their buffered join notices.
        PlayersInThisRoom.Clear();
        // With AllBuffered, Photon keeps this call for players who join later. The sender also
        // runs it, which adds itself to its own list. The character data goes as bytes and
        // PlayerJoinedRoom rebuilds it.
        photonView.RPC("PlayerJoinedRoom", PhotonTargets.AllBuffered, Master.ObjectToByteArray(Singleton<CharacterDataController>.Instance.currentCharacterDataInMatch));
        GetRoomProperties();
        if (onComplete != null)
            onComplete();
    }

    /// <summary>
    /// FreeKilling gives a team number one above the list size, so with 3 players listed the new
    /// player gets team 4. TeamDeathmatch counts teams 1 and 2 and picks the smaller team, and ties
    /// and an empty list go to team 1; for example, 3 against 2 gives team 2. Other modes leave
    /// Team as it is. If the local player is already in the list, the counts include them.
    /// </summary>
    public void SetTeam()
    {
        if (MatchController.currentGameMode == MatchController.GameMode.FreeKilling)
        {
            Singleton<CharacterDataController>.Instance.currentCharacterDataInMatch.Team = PlayersInThisRoom.Count + 1;
        }
        else if (MatchController.currentGameMode == MatchController.GameMode.TeamDeathmatch)
        {
            int numOfTeam1 = 0;
            int numOfTeam2 = 0;
            if (PlayersInThisRoom.Count > 0)
            {
                foreach (CharacterDataController.CharacterDataInMatch player in PlayersInThisRoom)
                {
                    if (player.Team == 1)
                    {
                        numOfTeam1++;
                    }
                    else if (player.Team == 2)
                    {
                        numOfTeam2++;
                    }
                }
                if (numOfTeam1 > numOfTeam2)
                {
                    Singleton<CharacterDataController>.Instance.currentCharacterDataInMatch.Team = 2;
                }
                else if (numOfTeam2 > numOfTeam1)
                {
                    Singleton<CharacterDataController>.Instance.currentCharacterDataInMatch.Team = 1;
                }
                else
                {
                    Singleton<CharacterDataController>.Instance.currentCharacterDataInMatch.Team = 1;
                }
            }
            else
            {
                Singleton<CharacterDataController>.Instance.currentCharacterDataInMatch.Team = 1;
            }
        }
    }

    public override void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
    }

    /// <summary>
    /// The other clients are told first, while still in the room, because an RPC needs a room to
    /// send in. The local entry is removed only after the leave completes. Unlike the join notice,
    /// this call is not buffered.
    /// </summary>
    public void LeaveRoom(System.Action onComplete = null)
    {
        photonView.RPC("PlayerLeftRoom", PhotonTargets.Others, Master.ObjectToByteArray(Singleton<CharacterDataController>.Instance.currentCharacterDataInMatch));
        PhotonNetworkManager.Instance.LeaveRoom(() =>
        {
            RemovePlayer(Singleton<CharacterDataController>.Instance.currentCharacterDataInMatch);
            if (onComplete != null)
                onComplete();
        });
    }

    /// <summary>
    /// Clears the join callback so no handler fires while the scene changes. It then loads the
    /// level named by the map that was set during join or create.
    /// </summary>
    [PunRPC]
    public void StartMatch()
    {
        Instance.OnPlayerJoinedRoom = null;
        PhotonNetwork.LoadLevel(MatchController.currentMapID);
    }

    [PunRPC]
    void PlayerJoinedRoom(byte[] byteCharacterData)
    {
        CharacterDataController.CharacterDataInMatch joinedPlayer = (CharacterDataController.CharacterDataInMatch)Master.ByteArrayToObject(byteCharacterData);
        PlayersInThisRoom.Add(joinedPlayer);
        PlayerChangeInRoom();
        Debug.Log("Player Joined Room: " + joinedPlayer.Name);
        if (OnPlayerJoinedRoom != null)
        {
            OnPlayerJoinedRoom();
        }
    }

    [PunRPC]
    void PlayerLeftRoom(byte[] byteCharacterData)
    {
        CharacterDataController.CharacterDataInMatch leftPlayer = (CharacterDataController.CharacterDataInMatch)Master.ByteArrayToObject(byteCharacterData);
        RemovePlayer(leftPlayer);
    }

    void RemovePlayer(CharacterDataController.CharacterDataInMatch characterData)
    {
        // Matches by ID, so the leaving player's data only needs to carry the same ID as the
        // listed entry. Only the first entry with that ID is removed.
        PlayersInThisRoom.Remove(PlayersInThisRoom.Find(x => x.ID == characterData.ID));
        PlayerChangeInRoom();
    }

    public void PlayerChangeInRoom()
    {
    }

    
    #endregion
}
