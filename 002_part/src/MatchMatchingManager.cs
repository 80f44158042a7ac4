/*
 * Routes quick-match, create and join requests into a Photon room, then loads the match scene.
 * QuickMatch waits a short random delay and tries to join an online room. If that fails it
 * disconnects, switches Photon to offline mode and creates a local room instead. CreateMatch and
 * JoinMatch connect first when needed, then create or join a room by name. Each success path ends
 * in StartMatch, which decides AI use and loads the scene for the map and mode held in
 * MatchController's static fields, so those must be set before any of these calls.
 */
using UnityEngine;
using ExtensionPlugins;
using I2.Loc;

public class MatchMatchingManager : Singleton<MatchMatchingManager>
{
    int waitingTime = 0;

    bool isStartedWaiting = false;

    public static MatchController.GameMode gameModeSelected = MatchController.GameMode.Random;

    public static string mapSelected = "Random";

    public void QuickMatch(bool isShowLoadingAlert = true, bool isOffline = false)
    {
        if (isShowLoadingAlert)
        {
            // If the dialog callback runs, it drops the search still waiting below and any live
            // connection, and clears offline mode, so the next attempt starts online again.
            DialogController.ShowLoadingAlertDialog(ScriptLocalization.Get("Finding Match"), !isOffline, delegate
            {
                StopAllCoroutines();
                if (PhotonNetwork.connected)
                {
                    PhotonNetwork.Disconnect();
                    PhotonNetwork.offlineMode = false;
                }
            });
        }

        // Random.Range with int arguments excludes the upper bound, so the delay is 1, 2 or 3
        // seconds before the search starts.
        Extension.WaitAndDo(Random.Range(1, 4), delegate ()
        {
            if (!isOffline)
            {
                // On a successful join, StartMatch(false) leaves isCreateAIFromStartMatch at its
                // default of true.
                RoomManager.Instance.JoinRoom(MatchController.currentMapID, MatchController.currentGameMode, false, () => {
                    StartMatch(false);
                },

                () => {
                    // This fallback runs from OnDisconnectedFromPhoton, so offline mode and the
                    // local room are set up only once the disconnect has finished.
                    PhotonNetworkManager.Instance.Disconnect(() => {
                        PhotonNetwork.offlineMode = true;

                        RoomManager.Instance.CreateRoom(MatchController.currentMapID, MatchController.currentGameMode, string.Empty, -1, 0, true, () => {
                            StartMatch(false);

                        });
                        // OnDisconnectedFromPhoton does not clear its handler, so it is nulled
                        // here; otherwise any later disconnect would run this fallback and create
                        // another room.
                        PhotonNetworkManager.Instance.onDisconnectedFromPhoton = null;
                    });
                    
                });
            }
            else
            {
                // When offline play is requested while still connected, the same
                // disconnect-then-offline sequence is used.
                if(PhotonNetwork.connected)
                {
                    PhotonNetworkManager.Instance.Disconnect(() => {
                        PhotonNetwork.offlineMode = true;

                        RoomManager.Instance.CreateRoom(MatchController.currentMapID, MatchController.currentGameMode, string.Empty, -1, 0, true, () => {
                            StartMatch(false, true);

                        });
                        PhotonNetworkManager.Instance.onDisconnectedFromPhoton = null;
                    });
                }
                else
                {
                    // Already disconnected, so offline mode can be switched on at once; the null
                    // clears any disconnect handler left from an earlier request.
                    PhotonNetwork.offlineMode = true;

                    RoomManager.Instance.CreateRoom(MatchController.currentMapID, MatchController.currentGameMode, string.Empty, -1, 0, true, () => {
                        StartMatch(false, true);

                    });
                    PhotonNetworkManager.Instance.onDisconnectedFromPhoton = null;
                }
            }

        }, this);
    }

    /// <summary>
    /// AI is enabled only for the master client in a non-private match. For example, master plus
    /// private gives false, and a non-master client gets false whatever the privacy.
    /// </summary>
    public static void StartMatch(bool isPrivateMatch = false, bool isCreateAIFromStartMatch = true)
    {
        if (PhotonNetwork.isMasterClient)
        {
            MatchController.useAI = true;
        }
        else
        {
            MatchController.useAI = false;
        }

        if (MatchController.useAI)
        {
            if (isPrivateMatch)
            {
                MatchController.useAI = false;
            }
        }

        // The flag is stored statically so MatchController can read it after the scene loads.
        MatchController.isCreateAIFromStartMatch = isCreateAIFromStartMatch;

        Master.currentGameMode = Master.GameMode.Classic;
        // Display names are localized with the keys "Maps/" plus the map's Name and "Gamemodes/"
        // plus the mode's Name. The background key is "BG_" followed by the map ID.
        LoadScene.Load(MatchController.currentMapID, ScriptLocalization.Get("Maps/" + Singleton<MatchDataController>.Instance.GetMapBaseDataByID(MatchController.currentMapID).Name), ScriptLocalization.Get("Gamemodes/" + Singleton<MatchDataController>.Instance.GetGameModeBaseDataByID(MatchController.currentGameMode.ToString()).Name), "BG_" + MatchController.currentMapID);
    }

    public static void CreateMatch(string password = "", int maxPlayers = -1)
    {
        DialogController.ShowLoadingAlertDialog(ScriptLocalization.Get("Creating Match"));

        // Any non-empty password makes the match private, which turns AI off in StartMatch.
        bool isPrivate = (password != string.Empty) ? true : false;

        if (!PhotonNetwork.connected)
        {
            // The create runs from the connect callback, which fires from whichever of
            // OnConnectedToMaster or OnJoinedLobby comes first, since that handler clears itself.
            PhotonNetworkManager.Instance.Connect(delegate ()
            {
                RoomManager.Instance.CreateRoom(MatchController.currentMapID, MatchController.currentGameMode, password, maxPlayers, 0, true, () => {
                    StartMatch(isPrivate, false);

                });
            });
        }
        else
        {
            RoomManager.Instance.CreateRoom(MatchController.currentMapID, MatchController.currentGameMode, password, maxPlayers, 0, true, () => {
                StartMatch(isPrivate, false);
            });
        }
    }

    public static void JoinMatch(string matchID, string password = "")
    {
        DialogController.ShowLoadingAlertDialog(ScriptLocalization.Get("Joining Match"));

        bool isPrivate = (password != string.Empty) ? true : false;

        if (!PhotonNetwork.connected)
        {
            // When disconnected, the join waits for the first room list update after connecting.
            // That handler is one-shot, so only the first update triggers it.
            PhotonNetworkManager.Instance.onReceivedRoomListUpdate = delegate ()
            {
                RoomManager.Instance.JoinRoomWithRoomName(matchID, password, () => {
                    StartMatch(false, false);
                }, (int errorCode) => {
                    DialogController.CloseLoadingAlertDialog();
                    string des = ScriptLocalization.Get("AlertDialog/Can not join match content");
                    // Error codes 1, 2 and 3 pick specific messages: unknown match ID, wrong
                    // password or full room. Any other code keeps the generic text.
                    if (errorCode == 1)
                    {
                        des = ScriptLocalization.Get("AlertDialog/Can not find match ID");
                    }
                    else if (errorCode == 2)
                    {
                        des = ScriptLocalization.Get("AlertDialog/Wrong password content");
                    }
                    else if (errorCode == 3)
                    {
                        des = ScriptLocalization.Get("AlertDialog/Full players content");
                    }
                    DialogController.ShowConfirmAlertDialog(ScriptLocalization.Get("AlertDialog/Can not join match"), des, true, false, null, null, "OK", "No");

                    // The connection opened for this join is dropped again and offline mode is
                    // cleared. This branch does that, but the already-connected branch below
                    // leaves the connection as it was.
                    if (PhotonNetwork.connected)
                    {
                        PhotonNetwork.Disconnect();
                        PhotonNetwork.offlineMode = false;
                    }
                });
            };

            PhotonNetworkManager.Instance.Connect();
        }
        else
        {
            RoomManager.Instance.JoinRoomWithRoomName(matchID, password, () => {
                StartMatch(false, false);
            }, (int errorCode) => {
                DialogController.CloseLoadingAlertDialog();
                string des = ScriptLocalization.Get("AlertDialog/Can not join match content");
                if (errorCode == 1)
                {
                    des = ScriptLocalization.Get("AlertDialog/Can not find match ID");
                }
                else if (errorCode == 2)
                {
                    des = ScriptLocalization.Get("AlertDialog/Wrong password content");
                }
                else if (errorCode == 3)
                {
                    des = ScriptLocalization.Get("AlertDialog/Full players content");
                }
                DialogController.ShowConfirmAlertDialog(ScriptLocalization.Get("AlertDialog/Can not join match"), des, true, false, null, null, "OK", "No");
            });
        }
    }
}
