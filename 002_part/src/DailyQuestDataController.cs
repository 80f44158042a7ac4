using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using ExtensionPlugins;
using Newtonsoft.Json;

// The daily quests from title data and this player's progress on them, which starts again each day by the server's date.
public class DailyQuestDataController : Singleton<DailyQuestDataController>
{
    const string KEYBASEDATAONSERVER = "DailyQuestBaseData";
    const string KEYDATAONSERVER = "DailyQuestData";

    public enum DailyQuestID
    {
        DailyQuest_KillEnemy,
        DailyQuest_CompleteMatch,
        DailyQuest_VictoryInMatch,
        DailyQuest_CompleteZombieLevelForest,
        DailyQuest_CompleteZombieLevelCity,
        DailyQuest_CompleteZombieLevelDesert,
        DailyQuest_UsingItem_Health,
        DailyQuest_UsingItem_Bomb,
        DailyQuest_UsingItem_Rocket,
        DailyQuest_UsingItem_Shield,
        DailyQuest_UsingItem_Magnet,
        DailyQuest_OpenTreasurechest,
        DailyQuest_PlayMiniGame,
    }

    [Serializable]
    public class DailyQuestBaseData
    {
        [JsonConverter(typeof(ToString))]
        public ObscuredString ID = "DailyQuest_CompleteMatch";
        [JsonConverter(typeof(ToString))]
        public ObscuredString Description = "Complete matches";
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt RequirementValue = 1;
        public List<RewardDataController.RewardData> ListReward = new List<RewardDataController.RewardData>();
    }

    [Serializable]
    public class BaseData
    {
        public List<DailyQuestBaseData> ListDailyQuest = new List<DailyQuestBaseData>();
    }
    public BaseData baseData = new BaseData();

    [Serializable]
    public class DailyQuestDataOnServer
    {
        [JsonConverter(typeof(ToString))]
        public ObscuredString ID = "DailyQuest_CompleteMatch";
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt ProgressValue = 0;
        [JsonConverter(typeof(ToBool))]
        public ObscuredBool IsClaimed = false;
    }

    [Serializable]
    public class DataOnServer
    {
        // The server's date these quests belong to.
        [JsonConverter(typeof(ToString))]
        public ObscuredString Day = string.Empty;
        public List<DailyQuestDataOnServer> ListDailyQuest = new List<DailyQuestDataOnServer>();
    }
    public DataOnServer dataOnServer = new DataOnServer();

    public void GetAndSetData(Action onComplete = null, Action onFail = null)
    {
        GetBaseDataOnServer(() =>
        {
            GetDataOnServer(() =>
            {
                // A new day's reset is saved before onComplete; an unchanged day saves nothing.
                if (CheckNewDay())
                {
                    SaveDataOnServer(onComplete, onFail);
                }
                else if (onComplete != null)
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
            // Only "NoData", a player with no saved quests, starts from new data; any other error
            // fails.
            if (error == "NoData")
            {
                dataOnServer = new DataOnServer();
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

    // On a new server day every quest starts again from 0, unclaimed. True when it did.
    bool CheckNewDay()
    {
        // ToShortDateString follows the current culture, so a Day saved under another date format
        // reads as a new day.
        string today = Singleton<StatsDataController>.Instance.serverTime.ToShortDateString();
        if (dataOnServer.Day == today)
        {
            return false;
        }

        dataOnServer.Day = today;
        // Progress is dropped and the list is rebuilt in the base data's order, one unclaimed
        // entry per quest.
        dataOnServer.ListDailyQuest.Clear();
        foreach (DailyQuestBaseData dailyQuestBaseData in baseData.ListDailyQuest)
        {
            DailyQuestDataOnServer dailyQuest = new DailyQuestDataOnServer();
            dailyQuest.ID = dailyQuestBaseData.ID;
            dataOnServer.ListDailyQuest.Add(dailyQuest);
        }
        return true;
    }

    public DailyQuestBaseData GetDailyQuestBaseData(string dailyQuestID)
    {
        return baseData.ListDailyQuest.Find(x => x.ID == dailyQuestID);
    }

    public DailyQuestDataOnServer GetDailyQuestDataOnServer(string dailyQuestID)
    {
        return dataOnServer.ListDailyQuest.Find(x => x.ID == dailyQuestID);
    }

    // A quest that reaches its requirement counts once toward the daily quest achievement.
    public void IncreaseProgressDailyQuest(string dailyQuestID, int value = 1)
    {
        CheckNewDay();

        DailyQuestBaseData dailyQuestBaseData = GetDailyQuestBaseData(dailyQuestID);
        // On these early returns, a new-day reset made by CheckNewDay stays local until the next
        // save.
        if (dailyQuestBaseData == null || value <= 0)
        {
            return;
        }

        DailyQuestDataOnServer dailyQuest = GetDailyQuestDataOnServer(dailyQuestID);
        // A quest in the base data but not yet in the player's list, e.g. one added since the day
        // began, gets an entry here.
        if (dailyQuest == null)
        {
            dailyQuest = new DailyQuestDataOnServer();
            dailyQuest.ID = dailyQuestID;
            dataOnServer.ListDailyQuest.Add(dailyQuest);
        }
        // A claimed quest takes no more progress until the day changes.
        if (dailyQuest.IsClaimed)
        {
            return;
        }

        // Read before adding, so the achievement counts only the crossing. With requirement 5,
        // progress 4 and value 3, the total of 7 is capped at 5 and counts once; later calls start
        // at 5 and do not count again.
        bool wasCompleted = dailyQuest.ProgressValue >= dailyQuestBaseData.RequirementValue;
        dailyQuest.ProgressValue += value;
        if (dailyQuest.ProgressValue > dailyQuestBaseData.RequirementValue)
        {
            dailyQuest.ProgressValue = dailyQuestBaseData.RequirementValue;
        }
        // Every increase saves the whole data to the server.
        SaveDataOnServer();

        if (!wasCompleted && dailyQuest.ProgressValue >= dailyQuestBaseData.RequirementValue)
        {
            Singleton<AchievementDataController>.Instance.IncreaseProgressAchievement(AchievementDataController.AchievementID.Achievement_CompleteDailyQuest.ToString(), 1);
        }
    }
}
