using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using ExtensionPlugins;
using Newtonsoft.Json;

// The player's gem top-ups: the first top-up bonus, the pack of the day and the total that sets the VIP level.
public class TopUpDataController : Singleton<TopUpDataController>
{
    const string KEYBASEDATAONSERVER = "TopUpBaseData";
    const string KEYDATAONSERVER = "TopUpData";

    [Serializable]
    public class FirstTopUp
    {
        [JsonConverter(typeof(ToString))]
        public ObscuredString Description = string.Empty;
        public List<RewardDataController.RewardData> ListReward = new List<RewardDataController.RewardData>();
    }

    [Serializable]
    public class TodayPack
    {
        [JsonConverter(typeof(ToString))]
        public ObscuredString SKU = "todaypack_01";
        [JsonConverter(typeof(ToFloat))]
        public ObscuredFloat Price = 0.99f;
        public List<RewardDataController.RewardData> ListReward = new List<RewardDataController.RewardData>();
    }

    [Serializable]
    public class BaseData
    {
        public FirstTopUp FirstTopUp = new FirstTopUp();
        // One pack a day, in turn.
        public List<TodayPack> ListTodayPack = new List<TodayPack>();
    }
    public BaseData baseData = new BaseData();

    [Serializable]
    public class DataOnServer
    {
        // True until the player's first top-up has been rewarded.
        [JsonConverter(typeof(ToBool))]
        public ObscuredBool IsFirstTopUp = true;
        [JsonConverter(typeof(ToString))]
        public ObscuredString LastGotTodayPack = string.Empty;
        // Gems bought so far.
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt TotalTopUp = 0;
    }
    public DataOnServer dataOnServer = new DataOnServer();

    public void GetAndSetData(Action onComplete = null, Action onFail = null)
    {
        GetBaseDataOnServer(() =>
        {
            GetDataOnServer(onComplete, onFail);
        }, onFail);
    }

    public void GetBaseDataOnServer(Action onComplete = null, Action onFail = null)
    {
        Singleton<PlayFabManager>.Instance.GetTitleData(KEYBASEDATAONSERVER, (json) =>
        {
            // The whole base data is replaced by the title data.
            baseData = json.DeserializeObject<BaseData>();
            if (onComplete != null)
            {
                onComplete();
            }
        }, (error) =>
        {
            if (onFail != null)
            {
                onFail();
            }
        });
    }

    public void GetDataOnServer(Action onComplete = null, Action onFail = null)
    {
        Singleton<PlayFabManager>.Instance.GetPlayerData(KEYDATAONSERVER, (res) =>
        {
            dataOnServer = res.DeserializeObject<DataOnServer>();
            if (onComplete != null)
            {
                onComplete();
            }
        }, (error) =>
        {
            // A new player starts with IsFirstTopUp true, and that record is saved.
            if (error == "NoData")
            {
                dataOnServer = new DataOnServer();
                SaveDataOnServer(onComplete, onFail);
            }
            else if (onFail != null)
            {
                onFail();
            }
        });
    }

    public void SaveDataOnServer(Action onComplete = null, Action onFail = null)
    {
        Singleton<PlayFabManager>.Instance.SetPlayerData(KEYDATAONSERVER, dataOnServer.SerializeObject(), () =>
        {
            if (onComplete != null)
            {
                onComplete();
            }
        }, () =>
        {
            if (onFail != null)
            {
                onFail();
            }
        });
    }

    // Counts bought gems toward the VIP levels.
    public void AddTopUpValue(int value, Action onComplete = null, Action onFail = null)
    {
        // The total changes before the save completes, and SetData reads it at once, so the VIP
        // level follows without waiting for the server.
        dataOnServer.TotalTopUp += value;
        SaveDataOnServer(onComplete, onFail);
        Singleton<VIPDataController>.Instance.SetData();
    }

    public void DoFirstTopUp(Action onComplete = null, Action onFail = null)
    {
        // Set here first; the save only writes what is already changed here.
        dataOnServer.IsFirstTopUp = false;
        SaveDataOnServer(onComplete, onFail);
    }

    // The pack of the server's day: the packs take turns, one a day.
    public TodayPack GetTodayPack()
    {
        // With no packs set, a default pack is returned so callers always get one.
        if (baseData.ListTodayPack.Count == 0)
        {
            return new TodayPack();
        }
        // Days since DateTime.MinValue by the server's date: on day 10 with 3 packs the pack at
        // index 1 is shown, the same for every player that day.
        int day = (int)(Singleton<StatsDataController>.Instance.serverTime.Date - DateTime.MinValue).TotalDays;
        return baseData.ListTodayPack[day % baseData.ListTodayPack.Count];
    }

    public bool IsGotTodayPack()
    {
        // An empty value means no pack has been got yet.
        if (dataOnServer.LastGotTodayPack == string.Empty)
        {
            return false;
        }
        // Must be written with the same short date format as serverTime, or it never matches.
        return dataOnServer.LastGotTodayPack == Singleton<StatsDataController>.Instance.serverTime.ToShortDateString();
    }
}
