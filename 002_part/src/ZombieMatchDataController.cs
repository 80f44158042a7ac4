using System;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;
using ExtensionPlugins;

// The zombie mode's settings and levels (waves of each difficulty), read from title data.
public class ZombieMatchDataController : Singleton<ZombieMatchDataController>
{
    public enum DifficultMode
    {
        Easy, Normal, Hard
    }

    [Serializable]
    public class BaseData
    {
        /// <summary>
        /// ToInt lets plain JSON numbers fill ObscuredInt fields. Fields missing from the JSON keep
        /// these defaults.
        /// </summary>
        [JsonConverter(typeof(ToInt))] public ObscuredInt MaxPlayersInTeam = 3;
        [JsonConverter(typeof(ToInt))] public ObscuredInt PlayerRespawnTime = 5;
        [JsonConverter(typeof(ToInt))] public ObscuredInt[] ItemSpawnTimes = { 15, 30 };
        public List<LevelData> ListLevelData = new List<LevelData>();

        [Serializable]
        public class LevelData
        {
            [JsonConverter(typeof(ToString))] public ObscuredString LevelID = string.Empty;
            [JsonConverter(typeof(ToString))] public ObscuredString MapID = string.Empty;
            [JsonConverter(typeof(ToString))] public ObscuredString LevelName = string.Empty;
            // One entry per DifficultMode, in the enum's order.
            public List<DetailData> ListDetailData = new List<DetailData>();

            [Serializable]
            public class DetailData
            {
                [JsonConverter(typeof(ToInt))] public ObscuredInt LimitTime = 300;
                [JsonConverter(typeof(ToInt))] public ObscuredInt EnergyRequireForSOLO = 5;
                [JsonConverter(typeof(ToInt))] public ObscuredInt EnergyRequireForTeam = 3;
                [JsonConverter(typeof(ToInt))] public ObscuredInt UnlockAtLevel = 1;
                public List<ZombieWave> ListZombieWave = new List<ZombieWave>();
                public RewardDataController.BonusRewardsInMatchOver bonusRewardsWhenComplete = new RewardDataController.BonusRewardsInMatchOver();
            }

            [Serializable]
            public class ZombieWave
            {
                public List<ZombieSequence> ListSequence = new List<ZombieSequence>();
            }

            // Amount zombies of ZombieID at ZombieLevel, spawned Time seconds after the wave starts.
            [Serializable]
            public class ZombieSequence
            {
                [JsonConverter(typeof(ToFloat))] public ObscuredFloat Time = 0;
                [JsonConverter(typeof(ToString))] public ObscuredString ZombieID = "Zombie_01";
                [JsonConverter(typeof(ToInt))] public ObscuredInt ZombieLevel = 1;
                [JsonConverter(typeof(ToInt))] public ObscuredInt Amount = 1;
            }
        }
    }

    public BaseData baseData = new BaseData();

    private const string KEYBASEDATAONSERVER = "ZombieMatchBaseData";

    public void GetAndSetData(Action onComplete = null, Action onFail = null)
    {
        GetBaseDataOnServer(() =>
        {
            if (onComplete != null) onComplete();
        }, () =>
        {
            if (onFail != null) onFail();
        });
    }

    public void GetBaseDataOnServer(Action onComplete = null, Action onFail = null)
    {
        Singleton<PlayFabManager>.Instance.GetTitleData(KEYBASEDATAONSERVER, (json) =>
        {
            // Replaces the whole object, so nothing from the earlier data or the defaults survives
            // a successful read.
            baseData = json.DeserializeObject<BaseData>();
            if (onComplete != null) onComplete();
        }, (error) =>
        {
            // On failure baseData keeps what it had: the defaults until a read succeeds.
            if (onFail != null) onFail();
        });
    }

    public BaseData.LevelData GetLevelDataByLevelID(string levelID, bool cloneToNewObject = false)
    {
        // The first level with that ID wins. Later duplicates are never returned.
        var levelData = baseData.ListLevelData.Find(x => x.LevelID == levelID);
        if (levelData == null) return null;
        // A clone can be changed without touching the shared data. Otherwise the caller gets the
        // shared instance.
        if (cloneToNewObject) return (BaseData.LevelData) Master.CloneObject(levelData);
        return levelData;
    }

    public BaseData.LevelData.DetailData GetDetailData(string levelID, DifficultMode difficultMode)
    {
        var levelData = GetLevelDataByLevelID(levelID);
        // A difficulty past the list's end gives null. With two entries, Hard (index 2) is null.
        if (levelData == null || (int)difficultMode >= levelData.ListDetailData.Count) return null;
        return levelData.ListDetailData[(int)difficultMode];
    }

    // Every zombie ID the waves of this level and difficulty spawn, each once, in order of first appearance.
    public List<string> GetZombieIDAtLevel(string levelID, DifficultMode difficultMode)
    {
        var detailData = GetDetailData(levelID, difficultMode);
        // An empty list rather than null, so callers can iterate the result directly.
        if (detailData == null) return new List<string>();
        // Distinct keeps first appearances in order. Waves [Z1, Z2] and [Z2, Z3] give Z1, Z2, Z3.
        return detailData.ListZombieWave
            .SelectMany(wave => wave.ListSequence)
            .Select(sequence => (string)sequence.ZombieID)
            .Distinct()
            .ToList();
    }

    public bool IsLevelUnlocked(BaseData.LevelData levelData, DifficultMode difficultMode = DifficultMode.Easy)
    {
        // An unknown level, or a missing difficulty, counts as locked.
        if (levelData == null || (int)difficultMode >= levelData.ListDetailData.Count) return false;
        // Inclusive: with UnlockAtLevel 5, a level-5 character has the level unlocked.
        return Singleton<CharacterDataController>.Instance.currentCharacterData.Level >= levelData.ListDetailData[(int)difficultMode].UnlockAtLevel;
    }
}
