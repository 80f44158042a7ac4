/*
 * Shows a short on-screen feed of match events (kills, players joining and players leaving),
 * delivered as Photon RPCs to this singleton. Awake loads the two entry prefabs and gives the
 * PhotonView a fixed view ID, so the RPC reaches the matching instance on each client. AddEvent
 * builds a rich-text line whose names are colored relative to the local player and adds it under
 * eventLogRoot. It keeps at most five entries in currentLogs, destroying the oldest before a sixth
 * is added. Each entry is also timed to disappear after seven seconds.
 */
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using ExtensionPlugins;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class MatchEventsLog : Singleton<MatchEventsLog>
{
	public enum EventType
	{
		KilledEnemy = 0,
		PlayerJoinedMatch = 1,
		PlayerLeftMatch = 2
	}

	public GameObject eventLogRoot;

	private const int MaxEventOnScreen = 5;

	private const int TimeShowOnScreen = 7;

	private GameObject pf_killedEnemyLog;

	private GameObject pf_playerJoinedLeftLog;

	public PhotonView photonView;

	private List<GameObject> currentLogs = new List<GameObject>();

	private void Awake()
	{
		pf_killedEnemyLog = Resources.Load<GameObject>("MatchEventLog_KilledEnemy");
		pf_playerJoinedLeftLog = Resources.Load<GameObject>("MatchEventLog_PlayerJoinedLeftMatch");
		photonView = GetComponent<PhotonView>();
		// Uses a fixed view ID rather than an allocated one. It must not clash with any other view
		// in the scene, since PUN routes RPCs by view ID.
		photonView.viewID = 124;
	}

	[PunRPC]
	public void AddEvent(EventType eventType, string[] parameters)
	{
		// Events that arrive before the local character exists are dropped, because every color
		// choice compares against its team and ID.
		if (MatchController.Instance.characterController == null)
		{
			return;
		}
		GameObject logEntry = null;
		if (eventType == EventType.KilledEnemy)
		{
			logEntry = eventLogRoot.AddChild(pf_killedEnemyLog);
			// For kills, parameters[0] is the killer's player ID and parameters[1] is the
			// victim's.
			CharacterDataController.CharacterDataInMatch killer = MatchController.Instance.GetPlayerById(parameters[0]).data;
			CharacterDataController.CharacterDataInMatch victim = MatchController.Instance.GetPlayerById(parameters[1]).data;
			// Other team is red and the local player's team is green, then the local player is
			// overridden to yellow. For example, if the local player kills a teammate, the killer
			// shows yellow and the victim green.
			string killerColor = ((killer.Team != MatchController.Instance.characterController.data.Team) ? GameContrants.Colors.Red_Hex : GameContrants.Colors.Green_Hex);
			string victimColor = ((victim.Team != MatchController.Instance.characterController.data.Team) ? GameContrants.Colors.Red_Hex : GameContrants.Colors.Green_Hex);
			if (killer.ID == MatchController.Instance.characterController.data.ID)
			{
				killerColor = GameContrants.Colors.Yellow_Hex;
			}
			if (victim.ID == MatchController.Instance.characterController.data.ID)
			{
				victimColor = GameContrants.Colors.Yellow_Hex;
			}
			string message = "<color=" + killerColor + ">" + killer.Name + "</color><color=#FF9900FF> " + ScriptLocalization.Get("killed") + " </color><color=" + victimColor + ">" + victim.Name + "</color>";
			logEntry.GetChildByName("Content").GetComponent<Text>().text = message;
			Object.Destroy(logEntry, TimeShowOnScreen);
		}
		if (eventType == EventType.PlayerJoinedMatch)
		{
			// Join notices about the local player are not shown. parameters[0] holds the player ID
			// that joined.
			if (parameters[0] == MatchController.Instance.characterController.data.ID)
			{
				return;
			}

			logEntry = eventLogRoot.AddChild(pf_playerJoinedLeftLog);
			CharacterDataController.CharacterDataInMatch joinedPlayer = MatchController.Instance.GetPlayerById(parameters[0]).data;
			string joinedPlayerColor = ((joinedPlayer.Team != MatchController.Instance.characterController.data.Team) ? GameContrants.Colors.Red_Hex : GameContrants.Colors.Green_Hex);
			if (joinedPlayer.ID == MatchController.Instance.characterController.data.ID)
			{
				joinedPlayerColor = GameContrants.Colors.Yellow_Hex;
			}
			string message = "<color=" + joinedPlayerColor + ">" + joinedPlayer.Name + "</color> " + ScriptLocalization.Get("joined match");
			logEntry.GetChildByName("Content").GetComponent<Text>().text = message;
		}
		if (eventType == EventType.PlayerLeftMatch)
		{
			// Leave notices about the local player are skipped the same way.
			if (parameters[0] == MatchController.Instance.characterController.data.ID)
			{
				return;
			}

			logEntry = eventLogRoot.AddChild(pf_playerJoinedLeftLog);
			CharacterDataController.CharacterDataInMatch leftPlayer = MatchController.Instance.GetPlayerById(parameters[0]).data;
			string leftPlayerColor = ((leftPlayer.Team != MatchController.Instance.characterController.data.Team) ? GameContrants.Colors.Red_Hex : GameContrants.Colors.Green_Hex);
			if (leftPlayer.ID == MatchController.Instance.characterController.data.ID)
			{
				leftPlayerColor = GameContrants.Colors.Yellow_Hex;
			}
			string message = "<color=" + leftPlayerColor + ">" + leftPlayer.Name + "</color> left match";
			logEntry.GetChildByName("Content").GetComponent<Text>().text = message;
		}
		// Caps the feed at MaxEventOnScreen. With five entries already listed, the oldest is
		// destroyed and its slot removed before the new one is appended.
		if (currentLogs.Count >= MaxEventOnScreen)
		{
			Object.Destroy(currentLogs[0]);
			currentLogs.RemoveAt(0);
		}
		currentLogs.Add(logEntry);
		// The timed destroy removes the entry even if newer events never push it out. Its list
		// slot stays until the cap trims it.
		Object.Destroy(logEntry, TimeShowOnScreen);
	}
}
