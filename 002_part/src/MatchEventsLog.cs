using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using ExtensionPlugins;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Feed of kill, join and leave messages. Entries are colored relative to the local player: red for
/// the other team, green for the same team, yellow for the local player.
/// </summary>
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
		// The fixed view ID must match on every client so that AddEvent RPCs reach this object. No
		// other PhotonView may use it.
		photonView.viewID = 124;
	}

	[PunRPC]
	public void AddEvent(EventType eventType, string[] parameters)
	{
		// Colors depend on the local player's team, so events arriving before that player exists
		// are dropped.
		if (MatchController.Instance.characterController == null)
		{
			return;
		}
		GameObject gameObject = null;
		if (eventType == EventType.KilledEnemy)
		{
			gameObject = eventLogRoot.AddChild(pf_killedEnemyLog);
			// parameters[0] is the killer and parameters[1] is the victim, matching the "A killed
			// B" text.
			CharacterDataController.CharacterDataInMatch data = MatchController.Instance.GetPlayerById(parameters[0]).data;
			CharacterDataController.CharacterDataInMatch data2 = MatchController.Instance.GetPlayerById(parameters[1]).data;
			string text = ((data.Team != MatchController.Instance.characterController.data.Team) ? GameContrants.Colors.Red_Hex : GameContrants.Colors.Green_Hex);
			string text2 = ((data2.Team != MatchController.Instance.characterController.data.Team) ? GameContrants.Colors.Red_Hex : GameContrants.Colors.Green_Hex);
			if (data.ID == MatchController.Instance.characterController.data.ID)
			{
				text = GameContrants.Colors.Yellow_Hex;
			}
			if (data2.ID == MatchController.Instance.characterController.data.ID)
			{
				text2 = GameContrants.Colors.Yellow_Hex;
			}
			string text3 = "<color=" + text + ">" + data.Name + "</color><color=#FF9900FF> " + ScriptLocalization.Get("killed") + " </color><color=" + text2 + ">" + data2.Name + "</color>";
			Text component = gameObject.GetChildByName("Content").GetComponent<Text>();
			component.text = text3;
			Object.Destroy(gameObject, 7f);
		}
		if (eventType == EventType.PlayerJoinedMatch)
		{
			// Join and leave events about the local player are not shown.
			if (parameters[0] == MatchController.Instance.characterController.data.ID)
			{
				return;
			}

			gameObject = eventLogRoot.AddChild(pf_playerJoinedLeftLog);
			CharacterDataController.CharacterDataInMatch data3 = MatchController.Instance.GetPlayerById(parameters[0]).data;
			string text4 = ((data3.Team != MatchController.Instance.characterController.data.Team) ? GameContrants.Colors.Red_Hex : GameContrants.Colors.Green_Hex);
			if (data3.ID == MatchController.Instance.characterController.data.ID)
			{
				text4 = GameContrants.Colors.Yellow_Hex;
			}
			string text5 = "<color=" + text4 + ">" + data3.Name + "</color> " + ScriptLocalization.Get("joined match");
			Text component2 = gameObject.GetChildByName("Content").GetComponent<Text>();
			component2.text = text5;
		}
		if (eventType == EventType.PlayerLeftMatch)
		{
			if (parameters[0] == MatchController.Instance.characterController.data.ID)
			{
				return;
			}

			gameObject = eventLogRoot.AddChild(pf_playerJoinedLeftLog);
			CharacterDataController.CharacterDataInMatch data4 = MatchController.Instance.GetPlayerById(parameters[0]).data;
			string text6 = ((data4.Team != MatchController.Instance.characterController.data.Team) ? GameContrants.Colors.Red_Hex : GameContrants.Colors.Green_Hex);
			if (data4.ID == MatchController.Instance.characterController.data.ID)
			{
				text6 = GameContrants.Colors.Yellow_Hex;
			}
			string text7 = "<color=" + text6 + ">" + data4.Name + "</color> left match";
			Text component3 = gameObject.GetChildByName("Content").GetComponent<Text>();
			component3.text = text7;
		}
		// Removes the oldest entry before adding, which keeps at most five entries on screen.
		if (currentLogs.Count >= 5)
		{
			Object.Destroy(currentLogs[0]);
			currentLogs.RemoveAt(0);
		}
		currentLogs.Add(gameObject);
		// Each entry disappears after seven seconds even if the five-entry cap is never reached.
		Object.Destroy(gameObject, 7f);
	}
}
