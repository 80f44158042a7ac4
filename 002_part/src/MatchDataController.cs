/*
 * Keeps match settings read from PlayFab title data under a fixed key, starting from built-in
 * defaults. On success, GetBaseDataOnServer replaces the whole baseData with the deserialized
 * JSON; on failure it leaves baseData unchanged. GetAndSetData only forwards its callbacks to it.
 * The two lookup methods search the current baseData lists by ID.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ExtensionPlugins;
using Newtonsoft.Json;
using CodeStage.AntiCheat.ObscuredTypes;

public class MatchDataController : Singleton<MatchDataController> {

	/// <summary>
	/// This key selects which title data entry the fetch reads, so changing it points the fetch at
	/// a different entry.
	/// </summary>
	const string KEYBASEDATAONSERVER = "MatchBaseData_2.0";

	public BaseData baseData = new BaseData ();

	[System.Serializable]
	public class BaseData
	{
		public List<MapBaseData> listMap = new List<MapBaseData> ();
		public List<GameModeBaseData> listGameMode = new List<GameModeBaseData> ();

		/// <summary>
		/// Fields use anti-cheat obscured types, so each one names a JsonConverter in its attribute
		/// for deserialization.
		/// </summary>
		[JsonConverter(typeof(ToInt))]
		public ObscuredInt MaxTime = 30;

		[JsonConverter(typeof(ToInt))]
		public ObscuredInt MaxPlayers = 10;

		[JsonConverter(typeof(ToInt))]
		public ObscuredInt[] InitAIAmount = new ObscuredInt[]{ 2, 5 };

		[JsonConverter(typeof(ToBool))]
		public ObscuredBool AllowInitAIDruringMatch = true;

		[JsonConverter(typeof(ToInt))]
		public ObscuredInt PlayerRespawnTime = 5;

		[JsonConverter(typeof(ToInt))]
		public ObscuredInt[] ItemSpawnTime = new ObscuredInt[]{ 10, 20 };

		[JsonConverter(typeof(ToInt))]
		public ObscuredInt EnergyRequire = 5;

		public RewardDataController.BonusRewardsInMatchOver bonusRewardsInMatchOver = new RewardDataController.BonusRewardsInMatchOver ();

	}

	[System.Serializable]
	public class MapBaseData{
		[JsonConverter(typeof(ToString))]
		public ObscuredString ID = string.Empty;

		[JsonConverter(typeof(ToString))]
		public ObscuredString Name = string.Empty;
	}

	[System.Serializable]
	public class GameModeBaseData{
		[JsonConverter(typeof(ToString))]
		public ObscuredString ID = string.Empty;

		[JsonConverter(typeof(ToString))]
		public ObscuredString Name = string.Empty;
	}

	public void GetAndSetData(Action onComplete = null, Action onFail = null){
		GetBaseDataOnServer (onComplete: () => {
			if(onComplete != null) onComplete();
		}, onFail: () => {
			if(onFail != null) onFail();
		});
	}

	public void GetBaseDataOnServer(Action onComplete = null, Action onFail = null){
		Singleton<PlayFabManager>.Instance.GetTitleData(KEYBASEDATAONSERVER, (json)=>{
			// The whole object is replaced, so references taken earlier from the old baseData or
			// its lists do not see the new values.
			baseData = Extension.DeserializeObject<MatchDataController.BaseData>(json);

			if(onComplete != null) onComplete();
		}, (status)=>{
			if(onFail != null) onFail();
		});
	}

	public MapBaseData GetMapBaseDataByID(string id, bool cloneToNewObject = false){
		// Find returns the first entry whose ID matches, or null when none matches.
		MapBaseData result = baseData.listMap.Find (x => x.ID == id);
		// Without cloning, the caller receives the shared entry stored in baseData, so changes to
		// it affect later lookups.
		if (cloneToNewObject) {
			return (MapBaseData) Master.CloneObject (result);
		} else {
			return result;
		}
	}

	public GameModeBaseData GetGameModeBaseDataByID(string id, bool cloneToNewObject = false){
		GameModeBaseData result = baseData.listGameMode.Find (x => x.ID == id);
		if (cloneToNewObject) {
			return (GameModeBaseData) Master.CloneObject (result);
		} else {
			return result;
		}
	}

}
