using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ExtensionPlugins;
using I2.Loc;

// The PvP match settings: the player picks a map and a game mode, then finds a match with them.
public class GoToBattleDialog : DialogController
{
	[Serializable]
	public class AssignObjects
	{
		public GameObject listMapRoot;
		public GameObject listGameModeRoot;
		public Text selectedMapName;
		public Text selectedGameModeName;
		public Text energyRequire;
	}
	public AssignObjects assignObjects = new AssignObjects();

	const string LISTMAPITEMPATH = "GoToBattleDialog/ListMapItem";
	const string LISTGAMEMODEITEMPATH = "GoToBattleDialog/ListGameModeItem";

	Dictionary<string, ListMapItem> listMapItems = new Dictionary<string, ListMapItem>();
	Dictionary<string, ListGameModeItem> listGameModeItems = new Dictionary<string, ListGameModeItem>();

	public override void OnShowDialog()
	{
		// Both lists are built before the selections below, which fall back on what the lists
		// hold.
		SetListMaps();
		SetListGameModes();
		// The last choice (kept by MatchMatchingManager) is shown selected again.
		SetSelectedMap(MatchMatchingManager.mapSelected);
		SetSelectedGameMode(MatchMatchingManager.gameModeSelected.ToString());
		assignObjects.energyRequire.text = Singleton<MatchDataController>.Instance.baseData.EnergyRequire.ToString();
	}

	void SetListMaps()
	{
		listMapItems.Clear();
		assignObjects.listMapRoot.ClearAllChilds();
		GameObject pfListMapItem = Resources.Load<GameObject>(LISTMAPITEMPATH);
		// Without the prefab the list stays empty, and SetSelectedMap then keeps whatever ID it is
		// given.
		if (pfListMapItem == null)
		{
			Debug.LogWarning("No prefab " + LISTMAPITEMPATH);
			return;
		}
		foreach (MatchDataController.MapBaseData mapData in Singleton<MatchDataController>.Instance.baseData.listMap)
		{
			ListMapItem item = assignObjects.listMapRoot.AddChild(pfListMapItem).GetComponent<ListMapItem>();
			// A duplicate ID keeps the first item; the later row is not set up or tracked.
			if (item == null || listMapItems.ContainsKey(mapData.ID))
			{
				continue;
			}
			item.Set(mapData);
			listMapItems.Add(mapData.ID, item);
		}
	}

	void SetListGameModes()
	{
		listGameModeItems.Clear();
		assignObjects.listGameModeRoot.ClearAllChilds();
		GameObject pfListGameModeItem = Resources.Load<GameObject>(LISTGAMEMODEITEMPATH);
		if (pfListGameModeItem == null)
		{
			Debug.LogWarning("No prefab " + LISTGAMEMODEITEMPATH);
			return;
		}
		foreach (MatchDataController.GameModeBaseData gameModeData in Singleton<MatchDataController>.Instance.baseData.listGameMode)
		{
			ListGameModeItem item = assignObjects.listGameModeRoot.AddChild(pfListGameModeItem).GetComponent<ListGameModeItem>();
			if (item == null || listGameModeItems.ContainsKey(gameModeData.ID))
			{
				continue;
			}
			item.Set(gameModeData);
			listGameModeItems.Add(gameModeData.ID, item);
		}
	}

	// A map the list does not hold falls back to the first map listed.
	public void SetSelectedMap(string mapID)
	{
		if (!listMapItems.ContainsKey(mapID) && listMapItems.Count > 0)
		{
			mapID = new List<string>(listMapItems.Keys)[0];
		}
		// Written even when the list is empty and the ID is unknown.
		MatchMatchingManager.mapSelected = mapID;
		foreach (KeyValuePair<string, ListMapItem> item in listMapItems)
		{
			item.Value.SetSelected(item.Key == mapID);
		}
		MatchDataController.MapBaseData mapData = Singleton<MatchDataController>.Instance.GetMapBaseDataByID(mapID);
		// A map with no base data shows its raw ID instead of a translated name.
		assignObjects.selectedMapName.text = mapData != null ? ScriptLocalization.Get("Maps/" + mapData.Name) : mapID;
	}

	// The ID is a MatchController.GameMode name; one the list does not hold falls back to the first mode listed.
	public void SetSelectedGameMode(string gameModeID)
	{
		if (!listGameModeItems.ContainsKey(gameModeID) && listGameModeItems.Count > 0)
		{
			gameModeID = new List<string>(listGameModeItems.Keys)[0];
		}
		MatchController.GameMode gameMode;
		// A listed ID that is not a GameMode name falls back to Random. The ID is rewritten, so
		// only a row with the ID "Random" is highlighted.
		if (!Enum.TryParse(gameModeID, out gameMode))
		{
			gameMode = MatchController.GameMode.Random;
			gameModeID = gameMode.ToString();
		}
		MatchMatchingManager.gameModeSelected = gameMode;
		foreach (KeyValuePair<string, ListGameModeItem> item in listGameModeItems)
		{
			item.Value.SetSelected(item.Key == gameModeID);
		}
		MatchDataController.GameModeBaseData gameModeData = Singleton<MatchDataController>.Instance.GetGameModeBaseDataByID(gameModeID);
		assignObjects.selectedGameModeName.text = gameModeData != null ? ScriptLocalization.Get("Gamemodes/" + gameModeData.Name) : gameModeID;
	}

	public void FindMatchButtonOnClick()
	{
		// Each match costs energy (MatchController takes it when the match starts).
		if ((int)Singleton<MatchDataController>.Instance.baseData.EnergyRequire > (int)Singleton<EnergyDataController>.Instance.dataOnServer.CurrentEnegies)
		{
			// Short of energy, only the buy dialog opens; the tutorial and the match are
			// untouched.
			DialogController.Show("BuyEnergyDialog");
			return;
		}

		TutorialController.CheckAndHide(TutorialDataController.TutorialID.Tutorial_FindMatch);

		// The pickers write MatchMatchingManager's choice; the matching reads MatchController's.
		MatchController.currentMapID = MatchMatchingManager.mapSelected;
		MatchController.currentGameMode = MatchMatchingManager.gameModeSelected;
		MatchMatchingManager.Instance.QuickMatch(true, false);
	}
}
