/*
 * Tracks a player's energy, which refills over time. The limits come from PlayFab title data, and
 * the player's count and next refill deadline are kept as PlayFab player data. GetAndSetData loads
 * the limits, then the player record, then calls SetData. SetData compares the stored deadline
 * with StatsDataController's server time, credits refills missed while away, and starts a
 * one-second countdown. The countdown, UpdateEnergy and the resume handler all lead back into
 * SetData, and most changes are saved through SaveDataOnServer.
 */
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using ExtensionPlugins;
using Newtonsoft.Json;

public class EnergyDataController : Singleton<EnergyDataController>
{
    /// <summary>
    /// Key for the shared limits in title data; the next key holds this player's own record.
    /// </summary>
    const string KEYBASEDATAONSERVER = "EnergyBaseData";
    const string KEYDATAONSERVER = "EnergyData";

    /// <summary>
    /// Refill rules; these defaults apply only until GetBaseDataOnServer replaces the whole object
    /// with the server copy.
    /// </summary>
    [Serializable]
    public class BaseData
    {
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt MaxEnergies = 100;
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt EnergiesRechargeEachTime = 5;
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt TimeToRecharge = 3600;
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt PricePerEngery = 1;
    }
    public BaseData baseData = new BaseData();

    /// <summary>
    /// DateTimeToTheNextRecharge is server time in the sortable "s" format and stays empty until a
    /// deadline is first set; TimeRemainingToTheNextRecharge is seconds left, or -1 when energy is
    /// full and nothing is pending.
    /// </summary>
    [Serializable]
    public class DataOnServer
    {
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt CurrentEnegies = 100;
        [JsonConverter(typeof(ToString))]
        public ObscuredString DateTimeToTheNextRecharge = string.Empty;
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt TimeRemainingToTheNextRecharge = 100; 
    }
    public DataOnServer dataOnServer = new DataOnServer();

    bool isWaitingForUnPause;

    // Use this for initialization
    void Start()
    {
    }

    /// <summary>
    /// Base data must load before player data, because the no-record branch of GetDataOnServer and
    /// SetData both read baseData; a failure at either step calls onFail and skips SetData.
    /// </summary>
    public void GetAndSetData(Action onComplete = null, Action onFail = null)
    {
        GetBaseDataOnServer(() => {

            GetDataOnServer(() =>
            {
                SetData();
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

        }, () =>
        {
            if (onFail != null)
            {
                onFail();
            }
        });
    }

    public void GetBaseDataOnServer(Action onComplete = null, Action onFail = null)
    {
        Singleton<PlayFabManager>.Instance.GetTitleData(KEYBASEDATAONSERVER, (json) =>
        {
            baseData = Extension.DeserializeObject<BaseData>(json);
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
            dataOnServer = Extension.DeserializeObject<DataOnServer>(res);
            if (onComplete != null)
            {
                onComplete();
            }
        }, (error) =>
        {
            // "NoData" means the player has no saved record: they start full with nothing pending,
            // the record is saved without waiting for the result, and the load counts as success.
            if (error == "NoData")
            {
                dataOnServer.CurrentEnegies = baseData.MaxEnergies;
                dataOnServer.TimeRemainingToTheNextRecharge = -1;
                SaveDataOnServer();
                if (onComplete != null)
                {
                    onComplete();
                }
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

    public void SetData()
    {
        if(dataOnServer.CurrentEnegies >= baseData.MaxEnergies)
        {
            // Full energy => no recharge pending
            dataOnServer.TimeRemainingToTheNextRecharge = -1;
            CancelInvoke("TimeRemainingToRechargeManager");
            return;
        }

        // Below max with no deadline yet: start a full interval from now and save it.
        if (dataOnServer.DateTimeToTheNextRecharge == string.Empty && dataOnServer.CurrentEnegies < baseData.MaxEnergies)
        {
            SetDateTimeToRecharge(-1, true);
            dataOnServer.TimeRemainingToTheNextRecharge = baseData.TimeToRecharge;
        }
        else
        {
            // Seconds left are the stored deadline minus current server time; a negative value
            // means the deadline passed while no countdown was running.
            dataOnServer.TimeRemainingToTheNextRecharge = (int)(DateTime.Parse(dataOnServer.DateTimeToTheNextRecharge) - Singleton<StatsDataController>.Instance.serverTime).TotalSeconds;
        }

        if (dataOnServer.TimeRemainingToTheNextRecharge <= 0)
        {
            // Credit one refill for the passed deadline plus one for each whole interval since.
            // With TimeToRecharge 3600 and 5 per refill, 4000 seconds past gives 4000/3600 = 1, so
            // 5 + 5 = 10 energy, and the next deadline is 3600 - 4000 % 3600 = 3200 seconds away.
            int passedTime = -dataOnServer.TimeRemainingToTheNextRecharge;

            int totalEnergyRecharge = ((passedTime / baseData.TimeToRecharge) * baseData.EnergiesRechargeEachTime) + baseData.EnergiesRechargeEachTime;

            int remaining = passedTime;
            if(passedTime >= baseData.TimeToRecharge)
            {
                remaining = baseData.TimeToRecharge - passedTime % baseData.TimeToRecharge;
            }
            else
            {
                remaining = baseData.TimeToRecharge - passedTime;
            }
            if(remaining == 0)
            {
                remaining = baseData.TimeToRecharge;
            }
            SetDateTimeToRecharge(remaining, true);
            UpdateEnergy(totalEnergyRecharge, true);
            dataOnServer.TimeRemainingToTheNextRecharge = remaining;
        }

        // Cancelling first leaves only one countdown running however often SetData is called; it
        // ticks every second after a one-second delay.
        CancelInvoke("TimeRemainingToRechargeManager");
        InvokeRepeating("TimeRemainingToRechargeManager", 1, 1);
    }

    void TimeRemainingToRechargeManager()
    {
        if (dataOnServer.CurrentEnegies >= baseData.MaxEnergies)
        {
            // Full energy => no recharge pending
            dataOnServer.TimeRemainingToTheNextRecharge = -1;
            CancelInvoke("TimeRemainingToRechargeManager");
            return;
        }

        // At zero the countdown stops and adds one refill; if energy is still below max, it
        // fetches server time, sets a fresh full interval, and lets SetData restart the countdown.
        dataOnServer.TimeRemainingToTheNextRecharge -= 1;
        if (dataOnServer.TimeRemainingToTheNextRecharge <= 0)
        {
            CancelInvoke("TimeRemainingToRechargeManager");
            UpdateEnergy(baseData.EnergiesRechargeEachTime);
            if(dataOnServer.CurrentEnegies < baseData.MaxEnergies)
            {
                Singleton<StatsDataController>.Instance.GetDateTimeOnServer((dateTime) => {
                    SetDateTimeToRecharge(-1, true);
                    SetData();
                });
            }
            else
                dataOnServer.TimeRemainingToTheNextRecharge = -1;
        }
    }

    /// <summary>
    /// Passing -1 means one full TimeToRecharge interval from current server time.
    /// </summary>
    void SetDateTimeToRecharge(int second = -1, bool isSaveOnServer = true)
    {
        if(second == -1)
        {
            second = baseData.TimeToRecharge;
        }

        dataOnServer.DateTimeToTheNextRecharge = Singleton<StatsDataController>.Instance.serverTime.AddSeconds(second).ToString("s");
        if(isSaveOnServer)
        {
            SaveDataOnServer();
        }
    }

    public void UpdateEnergy(int amount, bool isSaveOnServer = true)
    {
        dataOnServer.CurrentEnegies += amount;
        if(dataOnServer.CurrentEnegies > baseData.MaxEnergies)
        {
            dataOnServer.CurrentEnegies = baseData.MaxEnergies;
        }

        // Spending while full (-1) must start the refill clock: after server time is fetched, a
        // new deadline is set without saving, SetData starts the countdown, and one save follows
        // if requested.
        if (amount < 0 && dataOnServer.TimeRemainingToTheNextRecharge == -1)
        {
            Singleton<StatsDataController>.Instance.GetDateTimeOnServer((dateTime) => {
                SetDateTimeToRecharge(-1, false);
                SetData();
                if (isSaveOnServer)
                {
                    SaveDataOnServer();
                }
            });
        }
        else
        {
            if (isSaveOnServer)
            {
                SaveDataOnServer();
            }
        }
    }

    void OnApplicationPause(bool pause)
    {
        if(pause)
        {
            isWaitingForUnPause = true;
        }
        else
        {
            // On resume, server time is fetched again and SetData recomputes from the stored
            // deadline, so refills that fell due while paused are credited.
            if (!pause && isWaitingForUnPause)
            {
                isWaitingForUnPause = false;
                Singleton<StatsDataController>.Instance.GetDateTimeOnServer((dateTime) =>
                {
                    SetData();
                });
            }
        }
        
    }
}
