// Stand-in for PUN's PhotonNetwork: the game server with the one local client, in process; its answers come as callbacks on a later frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class PhotonNetwork
{
	const short GameDoesNotExist = 32758;
	const int MaxViewIds = 1000;

	static bool online;
	static bool connecting;
	static bool joining;
	static bool inLobby;
	static bool offline;
	static int session;
	static int lastViewId;
	static Room currentRoom;
	static readonly PhotonPlayer localPlayer = new PhotonPlayer(1);
	static Instantiation instantiating;

	class Instantiation
	{
		public object[] data;
	}

	public static bool autoJoinLobby = true;
	public static bool automaticallySyncScene;
	public static int sendRate = 20;
	public static int sendRateOnSerialize = 10;

	public static bool connected
	{
		get { return offline || online; }
	}

	// Offline mode counts as connected; leaving it drops the offline room.
	public static bool offlineMode
	{
		get { return offline; }
		set
		{
			if (value == offline) return;
			if (value && (online || connecting))
			{
				Debug.LogError("Photon: can't start offline mode while connected or connecting.");
				return;
			}
			offline = value;
			if (value)
			{
				Answer(() => Send("OnConnectedToMaster"));
				return;
			}
			session++;
			currentRoom = null;
			joining = false;
		}
	}

	public static bool inRoom
	{
		get { return currentRoom != null; }
	}

	public static Room room
	{
		get { return currentRoom; }
	}

	public static PhotonPlayer player
	{
		get { return localPlayer; }
	}

	public static PhotonPlayer[] otherPlayers
	{
		get { return new PhotonPlayer[0]; }
	}

	public static bool isMasterClient
	{
		get { return offline || inRoom; }
	}

	public static bool ConnectUsingSettings(string gameVersion)
	{
		return Connect();
	}

	public static bool Reconnect()
	{
		return Connect();
	}

	// Nobody else plays here, so the server always answers and its lobby lists no rooms.
	static bool Connect()
	{
		if (connected || connecting)
		{
			Debug.LogWarning("Photon: already connected or connecting.");
			return false;
		}
		connecting = true;
		Answer(() =>
		{
			connecting = false;
			online = true;
			Send("OnConnectedToMaster");
			if (!autoJoinLobby || !online || inRoom || joining) return;
			inLobby = true;
			Send("OnJoinedLobby");
			if (inLobby) Send("OnReceivedRoomListUpdate");
		});
		return true;
	}

	// OnDisconnectedFromPhoton follows every call, connected or not; answers still on their way are dropped.
	public static void Disconnect()
	{
		session++;
		online = connecting = joining = inLobby = offline = false;
		currentRoom = null;
		PlayerLoop.Later(() => Send("OnDisconnectedFromPhoton"));
	}

	public static RoomInfo[] GetRoomList()
	{
		return new RoomInfo[0];
	}

	public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		if (!connected || inRoom || joining)
		{
			Debug.LogError("Photon: CreateRoom failed: the client is not connected, or is in or entering a room.");
			return false;
		}
		joining = true;
		var created = new Room(roomName ?? Guid.NewGuid().ToString(), roomOptions ?? new RoomOptions());
		Answer(() =>
		{
			joining = inLobby = false;
			currentRoom = created;
			Send("OnCreatedRoom");
			if (currentRoom == created) Send("OnJoinedRoom");
		});
		return true;
	}

	// The only room on this server is the one this client is in, so any other name does not exist.
	public static bool JoinRoom(string roomName)
	{
		if (!connected || inRoom || joining)
		{
			Debug.LogError("Photon: JoinRoom failed: the client is not connected, or is in or entering a room.");
			return false;
		}
		joining = true;
		Answer(() =>
		{
			joining = false;
			Send("OnPhotonJoinRoomFailed", new object[] { GameDoesNotExist, "Game does not exist" });
		});
		return true;
	}

	public static bool LeaveRoom()
	{
		if (!inRoom)
		{
			Debug.LogWarning("Photon: LeaveRoom while not in a room.");
			return false;
		}
		currentRoom = null;
		PlayerLoop.Later(() => Send("OnLeftRoom"));
		return true;
	}

	public static bool SetMasterClient(PhotonPlayer masterClientPlayer)
	{
		return inRoom && masterClientPlayer == localPlayer;
	}

	public static void LoadLevel(string levelName)
	{
		SceneManager.LoadScene(levelName);
	}

	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
	{
		if (!inRoom)
		{
			Debug.LogError("Photon: Instantiate of " + prefabName + " failed: the client is not in a room.");
			return null;
		}
		GameObject prefab = Resources.Load<GameObject>(prefabName);
		if (prefab == null || prefab.GetComponent<PhotonView>() == null)
		{
			Debug.LogError("Photon: Instantiate of " + prefabName + " failed: no such prefab in Resources, or it has no PhotonView.");
			return null;
		}
		Instantiation outer = instantiating;
		instantiating = new Instantiation { data = data };
		try
		{
			return UnityEngine.Object.Instantiate(prefab, position, rotation);
		}
		finally
		{
			instantiating = outer;
		}
	}

	// Each PhotonView made while Instantiate clones the prefab is this client's, with a fresh viewID and the data, before any Awake runs.
	internal static void Claim(PhotonView view)
	{
		if (instantiating == null) return;
		view.Assign(localPlayer.ID * MaxViewIds + ++lastViewId, localPlayer.ID, instantiating.data);
	}

	public static void Destroy(GameObject targetGo)
	{
		UnityEngine.Object.Destroy(targetGo);
	}

	public static int GetPing()
	{
		return 10;
	}

	// An answer of the current connection: dropped if Disconnect (or leaving offline mode) comes first.
	static void Answer(Action answer)
	{
		int sent = session;
		PlayerLoop.Later(() =>
		{
			if (sent == session) answer();
		});
	}

	// A callback goes to every MonoBehaviour of the active objects that has a method of that name.
	static void Send(string message, object argument = null)
	{
		foreach (UnityEngine.Object found in UnityEngine.Object.FindObjectsOfType(typeof(UnityEngine.MonoBehaviour)))
		{
			var mb = (UnityEngine.MonoBehaviour)found;
			if (mb) Messages.Send(mb, message, argument);
		}
	}
}
