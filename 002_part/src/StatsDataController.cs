using System;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using ExtensionPlugins;
using Newtonsoft.Json;

// The player's server clock, login and daily online time, the stats of the current match and the career totals (PlayFab statistics, read by the leaderboards).
public class StatsDataController : Singleton<StatsDataController>
{
    const string KEYLASTLOGINTIMEONSERVER = "LastLoginTime";
    const string KEYDAILYONLINETIMEONSERVER = "DailyOnlineTime";
    /// <summary>
    /// Online time is saved every 60 counted seconds, and also on pause and quit.
    /// </summary>
    const int SECONDSTOSAVEONLINETIME = 60;

    public enum StatisticName
    {
        TotalKills,
        TotalDead,
        TotalWins,
        TotalLosses,
        TotalScores
    }

    [Serializable]
    public class StatsInMatch
    {
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt Kills = 0;
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt Dead = 0;
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt Score = 0;
    }
    public StatsInMatch statsInMatch = new StatsInMatch();

    // The career totals; each is the PlayFab statistic of the same name.
    [Serializable]
    public class DataOnServer
    {
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt TotalKills = 0;
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt TotalDead = 0;
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt TotalWins = 0;
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt TotalLosses = 0;
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt TotalScores = 0;
    }
    public DataOnServer dataOnServer = new DataOnServer();

    [Serializable]
    public class OnlineTime
    {
        [JsonConverter(typeof(ToString))]
        public ObscuredString Day = string.Empty;
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt DailyOnlineTime = 0;
    }
    public OnlineTime onlineTime = new OnlineTime();

    // Counted in this session only.
    public int PlayedMatchTimes = 0;
    public int OpenMenuTimes = 0;

    /// <summary>
    /// The last server time and the game's clock when it came; serverTime moves on from this pair.
    /// </summary>
    DateTime lastServerTime;
    float realtimeAtLastServerTime;
    bool hasServerTime;

    // The server's time now: the last time the server gave, moved on by the game's clock since then.
    public DateTime serverTime
    {
        get
        {
            if (!hasServerTime)
            {
                // Until the server first answers, the device's UTC clock stands in.
                return DateTime.UtcNow;
            }
            // Time.realtimeSinceStartup does not follow Time.timeScale. If the server gave
            // 12:00:00 at realtime 100 s, then at realtime 160 s this returns 12:01:00.
            return lastServerTime.AddSeconds(Time.realtimeSinceStartup - realtimeAtLastServerTime);
        }
    }

    string Today
    {
        // Compared as text with the saved Day, so the format must stay the same between saves; a
        // change of culture starts a new day.
        get { return serverTime.ToShortDateString(); }
    }

    #region Server time

    public void GetDateTimeOnServer(Action<DateTime> onComplete = null, Action onFail = null)
    {
        Singleton<PlayFabManager>.Instance.GetServerTime((dateTime) =>
        {
            lastServerTime = dateTime;
            realtimeAtLastServerTime = Time.realtimeSinceStartup;
            hasServerTime = true;
            if (onComplete != null)
            {
                onComplete(dateTime);
            }
        }, () =>
        {
            if (onFail != null)
            {
                onFail();
            }
        });
    }

    public void SetLastLoginTime(Action onComplete = null, Action onFail = null)
    {
        GetDateTimeOnServer((dateTime) =>
        {
            // The "o" format keeps the full date, time and offset.
            Singleton<PlayFabManager>.Instance.SetPlayerData(KEYLASTLOGINTIMEONSERVER, dateTime.ToString("o"), () =>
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
        }, onFail);
    }

    #endregion

    #region Statistics

    public void GetDataOnServer(Action onComplete = null, Action onFail = null)
    {
        GetStatisticsOnServer(onComplete, onFail);
    }

    // Reads the totals back from the server's statistics (a statistic never set counts 0).
    public void GetStatisticsOnServer(Action onComplete = null, Action onFail = null)
    {
        Singleton<PlayFabManager>.Instance.GetStatistics((statistics) =>
        {
            dataOnServer.TotalKills = GetStatistic(statistics, StatisticName.TotalKills);
            dataOnServer.TotalDead = GetStatistic(statistics, StatisticName.TotalDead);
            dataOnServer.TotalWins = GetStatistic(statistics, StatisticName.TotalWins);
            dataOnServer.TotalLosses = GetStatistic(statistics, StatisticName.TotalLosses);
            dataOnServer.TotalScores = GetStatistic(statistics, StatisticName.TotalScores);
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

    int GetStatistic(Dictionary<string, int> statistics, StatisticName statisticName)
    {
        int value;
        // A missing statistic leaves value at 0.
        statistics.TryGetValue(statisticName.ToString(), out value);
        return value;
    }

    public void SaveDataOnServer(Action onComplete = null, Action onFail = null)
    {
        // All five totals are sent on each save as whole values, not as increases.
        Dictionary<string, int> statistics = new Dictionary<string, int>()
        {
            {StatisticName.TotalKills.ToString(), dataOnServer.TotalKills},
            {StatisticName.TotalDead.ToString(), dataOnServer.TotalDead},
            {StatisticName.TotalWins.ToString(), dataOnServer.TotalWins},
            {StatisticName.TotalLosses.ToString(), dataOnServer.TotalLosses},
            {StatisticName.TotalScores.ToString(), dataOnServer.TotalScores}
        };

        Singleton<PlayFabManager>.Instance.UpdateStatistics(statistics, () =>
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

    #endregion

    #region Daily online time

    // The seconds played today by the server's date; a record of an earlier day starts today again from 0.
    public void GetDailyOnlineTimeOnServer(Action<int> onComplete = null, Action onFail = null)
    {
        // The server time is fetched first, so Today is the server's date.
        GetDateTimeOnServer((dateTime) =>
        {
            Singleton<PlayFabManager>.Instance.GetPlayerData(KEYDAILYONLINETIMEONSERVER, (json) =>
            {
                // An empty record has an empty Day, which never equals Today, so it starts a new
                // day.
                onlineTime = json.DeserializeObject<OnlineTime>() ?? new OnlineTime();
                if (onlineTime.Day != Today)
                {
                    StartNewDay();
                }
                if (onComplete != null)
                {
                    onComplete(onlineTime.DailyOnlineTime);
                }
            }, (error) =>
            {
                // "NoData" means the player has no record yet: today starts from 0.
                if (error == "NoData")
                {
                    StartNewDay();
                    if (onComplete != null)
                    {
                        onComplete(onlineTime.DailyOnlineTime);
                    }
                }
                else if (onFail != null)
                {
                    onFail();
                }
            });
        }, onFail);
    }

    public void StartCountDailyOnlineTime()
    {
        // Cancelled first, so a second call does not run two counters that would count 2 seconds a
        // second.
        CancelInvoke("CountDailyOnlineTime");
        InvokeRepeating("CountDailyOnlineTime", 1f, 1f);
    }

    void CountDailyOnlineTime()
    {
        // The second that crosses midnight is not counted.
        if (onlineTime.Day != Today)
        {
            StartNewDay();
            return;
        }

        onlineTime.DailyOnlineTime += 1;
        // Saves at 60, 120, 180 seconds and so on.
        if (onlineTime.DailyOnlineTime % SECONDSTOSAVEONLINETIME == 0)
        {
            SaveDailyOnlineTimeOnServer();
        }
    }

    // A new day: the online time counts from 0 and the online gifts claimed yesterday can be claimed again.
    void StartNewDay()
    {
        onlineTime.Day = Today;
        onlineTime.DailyOnlineTime = 0;
        SaveDailyOnlineTimeOnServer();

        // The gift data is saved only when there was something to clear.
        if (Singleton<GiftCenterDataController>.Instance.dataOnServer.listDailyOnlineGiftClaimedID.Count > 0)
        {
            Singleton<GiftCenterDataController>.Instance.dataOnServer.listDailyOnlineGiftClaimedID.Clear();
            Singleton<GiftCenterDataController>.Instance.SaveDataOnServer();
        }
    }

    public void SaveDailyOnlineTimeOnServer(Action onComplete = null, Action onFail = null)
    {
        Singleton<PlayFabManager>.Instance.SetPlayerData(KEYDAILYONLINETIMEONSERVER, onlineTime.SerializeObject(), () =>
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

    void OnApplicationPause(bool pause)
    {
        // Only once counting has started, so nothing is written before the day was loaded.
        if (pause && IsInvoking("CountDailyOnlineTime"))
        {
            SaveDailyOnlineTimeOnServer();
        }
    }

    void OnApplicationQuit()
    {
        if (IsInvoking("CountDailyOnlineTime"))
        {
            SaveDailyOnlineTimeOnServer();
        }
    }

    #endregion
}
