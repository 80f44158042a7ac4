/*
 * Wraps Photon PUN in a persistent singleton that turns Photon's callback overrides into one-shot
 * System.Action handlers. The public methods store the caller's callbacks in fields and start a
 * Photon operation. The matching override then invokes the stored handler and, in most cases,
 * clears it. Each slot holds one delegate, so a new request overwrites any pending one of the same
 * kind. Static helpers spawn and destroy objects either over the network or locally, depending on
 * the online flag and whether the prefab has a PhotonView. Update mirrors the live connection
 * state into public fields each frame.
 */
using UnityEngine;
using I2.Loc;
using ExtensionPlugins;

public class PhotonNetworkManager : Photon.PunBehaviour
{
    static PhotonNetworkManager _instance;
    /// <summary>
    /// Returns the scene instance or builds one. The PhotonView is added before the manager because
    /// AddComponent runs Awake immediately, and Awake reads that view.
    /// </summary>
    public static PhotonNetworkManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<PhotonNetworkManager>();
            }

            if (_instance == null)
            {
                GameObject instanceGO = new GameObject();
                instanceGO.AddComponent<PhotonView>();
                _instance = instanceGO.AddComponent<PhotonNetworkManager>();
                DontDestroyOnLoad(instanceGO);
            }
            return _instance;
        }
    }

    /// <summary>
    /// Passed to ConnectUsingSettings; Photon keeps clients with different game version strings
    /// apart.
    /// </summary>
    private const string VERSION = "1";

    public bool online = false;

    /// <summary>
    /// Both rates are copied into PhotonNetwork only in Awake, so changing them later has no effect
    /// unless they are applied again.
    /// </summary>
    public int sendRateOnSerialize = 15;
    public int sendRate = 20;

    public Room currentRoom;

    /// <summary>
    /// Set by Connect and Reconnect, and consumed by the master, lobby or failure callbacks.
    /// </summary>
    System.Action onConnectToMasterCompleted = null;
    System.Action onConnectToMasterFailed = null;
    System.Action onJoinLobbyCompleted = null;
    System.Action onJoinLobbyFailed = null;

    public System.Action onJoinRoomComplete = null;
    public System.Action onCreateRoomComplete = null;

    public System.Action onJoinRoomFail = null;
    public System.Action onCreateRoomFail = null;

    public System.Action onLeftRoomComplete = null;

    /// <summary>
    /// Unlike the other slots, this one is not cleared after it fires, so callers must null it
    /// themselves.
    /// </summary>
    public System.Action onDisconnectedFromPhoton = null;

    public System.Action onReceivedRoomListUpdate = null;

    [HideInInspector] public PhotonView photonView;

    public bool isConnected = false;
    public bool isOfflineMode = false;

    bool disconnectWhenInRoom = false;

    /// <summary>
    /// Re-reads the scene instance so the static reference points at an existing component.
    /// </summary>
    private void Awake()
    {
        _instance = FindObjectOfType<PhotonNetworkManager>();

        // With autoJoinLobby on, Photon joins the lobby after connecting, so OnJoinedLobby can
        // also complete a pending connect.
        PhotonNetwork.autoJoinLobby = true;

        // Scene sync is off, so each client loads its own scene through StartMatch.
        PhotonNetwork.automaticallySyncScene = false;

        photonView = GetComponent<PhotonView>();

        PhotonNetwork.sendRateOnSerialize = sendRateOnSerialize;
        PhotonNetwork.sendRate = sendRate;

        DontDestroyOnLoad(this.gameObject);

		// This sets a fixed view ID, so the view has the same ID on every client that runs this
		// code.
		photonView.viewID = 47;
    }

    private void Update()
    {
        // Polled once per frame, so these fields can lag the real Photon state by up to one frame.
        isConnected = PhotonNetwork.connected;
        isOfflineMode = PhotonNetwork.offlineMode;
    }

    /// <summary>
    /// If already connected, onComplete runs at once and onFail is ignored. Otherwise both are
    /// stored, replacing any pending connect callbacks, and isReconnect chooses Reconnect over a
    /// fresh connect.
    /// </summary>
    public void Connect(System.Action onComplete = null, System.Action onFail = null, bool isReconnect = false)
    {
        if (PhotonNetwork.connected)
        {
            if(onComplete != null)
            {
                onComplete();
                onComplete = null;
            }
        }
        else
        {
            Debug.Log("Photon: Connecting to server..." + onComplete);
            this.onConnectToMasterCompleted = onComplete;
            this.onConnectToMasterFailed = onFail;

            if (!isReconnect)
                PhotonNetwork.ConnectUsingSettings(VERSION);
            else
                PhotonNetwork.Reconnect();
        }
    }

    public void Reconnect(System.Action onComplete = null, System.Action onFail = null)
    {
        Debug.Log("Photon: Reconnecting to server..." + onComplete);
        this.onConnectToMasterCompleted = onComplete;
        this.onConnectToMasterFailed = onFail;
        PhotonNetwork.Reconnect();
    }

    /// <summary>
    /// Fires once, then clears itself, so later list updates do nothing until a caller sets the
    /// handler again.
    /// </summary>
    public override void OnReceivedRoomListUpdate()
    {
        if (onReceivedRoomListUpdate != null)
        {
            onReceivedRoomListUpdate();
            onReceivedRoomListUpdate = null;
        }
    }

    public override void OnConnectedToMaster()
    {
        UILoginController.isReconnect = false;

        Debug.Log("Photon: Connected To Master Server");

        if (onConnectToMasterCompleted != null)
        {
            onConnectToMasterCompleted();
            onConnectToMasterCompleted = null;
        }
    }

    /// <summary>
    /// The stored failure callback runs first. The retry dialog is always shown, and its confirm
    /// action calls ReLogin(true).
    /// </summary>
    public override void OnFailedToConnectToPhoton(DisconnectCause cause)
    {
        Debug.Log("Failed to connect to Photon: " + cause.ToString());

        if (onConnectToMasterFailed != null)
        {
            onConnectToMasterFailed();
            onConnectToMasterFailed = null;
            
        }

        DialogController.ShowConfirmAlertDialog(
            ScriptLocalization.Get("AlertDialog/Connect fail"),
            ScriptLocalization.Get("AlertDialog/Connect fail content"),
            true,
            false,
            delegate
            {   
                Singleton<Master>.Instance.ReLogin(true);
             
            },
            null, "Yes", "No");
    }

    /// <summary>
    /// This shares the connect handler with OnConnectedToMaster; whichever fires first consumes it.
    /// </summary>
    public override void OnJoinedLobby()
    {
        Debug.Log("Photon: Connected To Lobby");

        if (onConnectToMasterCompleted != null)
        {
            onConnectToMasterCompleted();
            onConnectToMasterCompleted = null;
        }
    }

    /// <summary>
    /// Replaces any pending disconnect handler; passing null clears it.
    /// </summary>
    public void Disconnect(System.Action onDisconnectComplete = null)
    {
        this.onDisconnectedFromPhoton = onDisconnectComplete;
        PhotonNetwork.Disconnect();
    }

    public override void OnDisconnectedFromPhoton()
    {
        
            if (onDisconnectedFromPhoton != null)
            {
                onDisconnectedFromPhoton();
            }
    }

    /// <summary>
    /// When disconnected, it connects first and joins from that callback. onFail is also used as
    /// the connect-failure handler.
    /// </summary>
    public void JoinRoom(string roomName, System.Action onComplete = null, System.Action onFail = null)
    {
        this.onJoinRoomComplete = onComplete;
        this.onJoinRoomFail = onFail;

        if (PhotonNetwork.connected)
        {
            Debug.Log("Photon: Joining room...");
            PhotonNetwork.JoinRoom(roomName);
        }
        else
        {
            Connect(delegate ()
            {
                Debug.Log("Photon: Joining room...");
                PhotonNetwork.JoinRoom(roomName);
            }, onFail);
        }
    }

    /// <summary>
    /// Photon also raises this after a room is created, because creating a room joins it. That is
    /// why CreateRoom stores its completion in onJoinRoomComplete.
    /// </summary>
    public override void OnJoinedRoom()
    {
        Debug.Log("Photon: Joined Room <" + PhotonNetwork.room.ToStringFull() + ">");

        currentRoom = PhotonNetwork.room;
        RoomManager.Instance.CurrentRoom = PhotonNetwork.room;

        if (onJoinRoomComplete != null)
        {
            onJoinRoomComplete();
            onJoinRoomComplete = null;
        }
    }

    public override void OnPhotonJoinRoomFailed(object[] codeAndMsg)
    {
        if (onJoinRoomFail != null)
        {
            onJoinRoomFail();
            onJoinRoomFail = null;
        }
    }

    /// <summary>
    /// Completion is routed through OnJoinedRoom. Only failure uses the create-specific slot.
    /// </summary>
    public void CreateRoom(string roomName, RoomOptions roomOptions, System.Action onComplete = null, System.Action onFail = null)
    {
        this.onJoinRoomComplete = onComplete;
        this.onJoinRoomComplete = onComplete;
        this.onCreateRoomFail = onFail;

        if (PhotonNetwork.connected)
        {
            Debug.Log("Photon: Creating room...");
            PhotonNetwork.CreateRoom(roomName, roomOptions, null);
        }
        else
        {
            Connect(delegate ()
            {
                Debug.Log("Photon: Creating room...");
                PhotonNetwork.CreateRoom(roomName, roomOptions, null);
            }, onFail);
        }
    }

    /// <summary>
    /// The error code and message are ignored; only the stored callback runs, once.
    /// </summary>
    public override void OnPhotonCreateRoomFailed(object[] codeAndMsg)
    {

        if (onCreateRoomFail != null)
        {
            onCreateRoomFail();
            onCreateRoomFail = null;
        }
    }

    public void LeaveRoom(System.Action onComplete = null)
    {
        Debug.Log("LeaveRoom");
        onLeftRoomComplete = onComplete;
        PhotonNetwork.LeaveRoom();
    }

    public override void OnLeftRoom()
    {
        Debug.Log("OnLeftRoom:" + onLeftRoomComplete);

        if (onLeftRoomComplete != null)
        {
            onLeftRoomComplete();
            onLeftRoomComplete = null;
        }
    }

    /// <summary>
    /// The prefab is loaded from Resources by name, so prefabName must be a Resources path. It is
    /// spawned over the network only when the manager's online flag is set and the prefab has a
    /// PhotonView. Setting transform.parent keeps the object's world position and rotation.
    /// </summary>
    public static GameObject InstantiateGO(
        string prefabName,
        Vector3 position,
        Quaternion rotation,
        Transform parent = null,
        object[] data = null,
        byte group = 0)
    {
        GameObject go = null;

        if (FindObjectOfType<PhotonNetworkManager>().online && Resources.Load<GameObject>(prefabName).GetComponent<PhotonView>() != null)
        {
            
            go = PhotonNetwork.Instantiate(prefabName, position, rotation, group, data);
        }
        else
        {
            go = Instantiate(Resources.Load<GameObject>(prefabName), position, rotation);
        }

        if (parent != null)
        {
            go.transform.parent = parent;
        }

        return go;
    }
    /// <summary>
    /// The object is placed under the parent with identity local rotation, zero local position and
    /// unit scale.
    /// </summary>
    public static GameObject InstantiateGO(
        string prefabName,
        Transform parent,
        object[] data = null,
        byte group = 0)
    {
        GameObject go = null;

        if (FindObjectOfType<PhotonNetworkManager>().online && Resources.Load<GameObject>(prefabName).GetComponent<PhotonView>() != null)
        {
            go = PhotonNetwork.Instantiate(prefabName, Vector3.zero, Quaternion.identity, group, data);
        }
        else
        {
            go = Instantiate(Resources.Load<GameObject>(prefabName), Vector3.zero, Quaternion.identity);
        }

        go.transform.parent = parent;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;

        return go;
    }

    /// <summary>
    /// The delay runs on Instance, which may create the manager. The null check covers objects
    /// destroyed during the wait. When the delay ends, each object is deactivated, but a networked
    /// object is destroyed only by its owner. Other clients just leave their copy inactive.
    /// </summary>
    public static void DestroyGO(GameObject go, float time = 0)
    {
        Extension.WaitAndDo(time, delegate ()
        {
            if (go == null)
            {
                return;
            }

            go.SetActive(false);

            if (go.GetComponent<PhotonView>() != null)
            {
                if (go.GetComponent<PhotonView>().isMine)
                {
                    if (go != null)
                        PhotonNetwork.Destroy(go);
                }
            }
            else
            {
                if (go != null)
                    Destroy(go);
            }

        }, Instance);
    }

    private void OnApplicationQuit()
    {
    }
}
