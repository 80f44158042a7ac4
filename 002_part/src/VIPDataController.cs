using System;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using ExtensionPlugins;
using Newtonsoft.Json;

// The player's VIP level, reached by the gems topped up, and its benefits (ListBenefit[0] the EXP bonus %, [1] the gold bonus %).
public class VIPDataController : Singleton<VIPDataController>
{
    const string KEYBASEDATAONSERVER = "VIPBaseData";
    const string KEYDATAONSERVER = "VIPData";

    [Serializable]
    public class Benefit
    {
        [JsonConverter(typeof(ToString))]
        public ObscuredString ID = "BonusEXP";
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt Value = 0;
    }

    [Serializable]
    public class VIPData
    {
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt VIP = 1;
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt TopUpRequire = 100;
        public List<Benefit> ListBenefit = new List<Benefit>();
    }

    [Serializable]
    public class BaseData
    {
        public List<VIPData> ListVIP = new List<VIPData>();
    }
    public BaseData baseData = new BaseData();

    [Serializable]
    public class DataOnServer
    {
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt CurrentVIP = 0;
    }
    public DataOnServer dataOnServer = new DataOnServer();

    public bool hasVIP;
    public VIPData currentVIPData;

    public void GetAndSetData(Action onComplete = null, Action onFail = null)
    {
        GetBaseDataOnServer(() =>
        {
            GetDataOnServer(() =>
            {
                // Run only after both the base data and the player's level are loaded. The top-up
                // total is read from TopUpDataController as it stands.
                SetData();
                if (onComplete != null)
                {
                    onComplete();
                }
            }, onFail);
        }, onFail);
    }

    public void GetBaseDataOnServer(Action onComplete = null, Action onFail = null)
    {
        Singleton<PlayFabManager>.Instance.GetTitleData(KEYBASEDATAONSERVER, (json) =>
        {
            baseData = json.DeserializeObject<BaseData>();
            // Sorted by level, lowest first.
            baseData.ListVIP.Sort((a, b) => ((int)a.VIP).CompareTo((int)b.VIP));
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

    // The highest level the top-up total reaches (a level once reached is kept); saved when it rises.
    public void SetData()
    {
        int totalTopUp = Singleton<TopUpDataController>.Instance.dataOnServer.TotalTopUp;
        int reachedVIP = 0;
        foreach (VIPData vipData in baseData.ListVIP)
        {
            // The highest level whose requirement is met: with 1 at 100 and 2 at 500, a total of
            // 600 gives 2.
            if (totalTopUp >= vipData.TopUpRequire && vipData.VIP > reachedVIP)
            {
                reachedVIP = vipData.VIP;
            }
        }

        // The level is only ever raised here, never lowered.
        if (reachedVIP > dataOnServer.CurrentVIP)
        {
            dataOnServer.CurrentVIP = reachedVIP;
            SaveDataOnServer();
        }

        currentVIPData = GetVIPData(dataOnServer.CurrentVIP);
        // False at level 0, or when the base data has no entry for the level.
        hasVIP = dataOnServer.CurrentVIP > 0 && currentVIPData != null;
    }

    VIPData GetVIPData(int vip)
    {
        // Null when no entry has this level.
        return baseData.ListVIP.Find(x => x.VIP == vip);
    }
}
