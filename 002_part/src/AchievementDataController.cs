/*
 * Loads achievement definitions from PlayFab title data and per-player achievement state from
 * PlayFab player data, then merges them into listAchievementItemData, which SetData rebuilds
 * whenever progress or steps change. GetAndSetData is the entry point and fixes the order:
 * definitions load first, because seeding a new player's entries and every merge read baseData.
 * Step counts completed stages starting from 1, and both the requirement and the reward quantities
 * grow from their first values by Step - 1 applications of their increase rates. Achievement EXP
 * accumulates into a rank, and the rank drives the four stat bonuses computed by SetBonusData.
 */
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using ExtensionPlugins;
using Newtonsoft.Json;

public class AchievementDataController : Singleton<AchievementDataController>
{
    /// <summary>
    /// Key for the definitions in title data, which all players share; the state key below is read
    /// and written per player.
    /// </summary>
    private const string KEYBASEDATAONSERVER = "AchievementBaseData";
    private const string KEYDATAONSERVER = "AchievementData";

    /// <summary>
    /// Definitions as stored under the title data key; GetMaxEXP indexes RankBaseData directly by
    /// rank number.
    /// </summary>
    [System.Serializable]
    public class BaseData
    {
        public List<AchievementItemBaseData> ListAchievementItem = new List<AchievementItemBaseData>();
        public List<RankBaseData> RankBaseData = new List<RankBaseData>();
        public BonusBaseData BonusBaseData = new BonusBaseData();

    }

    /// <summary>
    /// Per-player state; a new object starts at rank 1 with 0 EXP.
    /// </summary>
    [System.Serializable]
    public class DataOnServer
    {
        public List<AchievementItemDataOnServer> ListAchievementItem = new List<AchievementItemDataOnServer>();
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt CurrentAchievementRank = 1;
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt CurrentAchievementEXP = 0;
    }
    
    [System.Serializable]
    public class AchievementItemBaseData
    {
        [JsonConverter(typeof(ToString))]
        public ObscuredString ID = "Achievement_LevelUp";
        [JsonConverter(typeof(ToString))]
        public ObscuredString Name = "Level Up";
        [JsonConverter(typeof(ToString))]
        public ObscuredString Description = "Level Up";
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt Point = 15;
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt FirstRequirementValue = 15;
        
        [JsonConverter(typeof(ToFloat))]
        public ObscuredFloat IncreaseValueAfterComplete = 10f;
        [JsonConverter(typeof(ToFloat))]
        public ObscuredFloat IncreaseRewardQuantityAfterComplete  = 20f;
        
        public List<RewardDataController.RewardData> ListReward = new List<RewardDataController.RewardData>();
    }
    
    /// <summary>
    /// The player's state for one achievement, matched to its definition by ID; Step begins at 1
    /// and ProgressValue at 0.
    /// </summary>
    [System.Serializable]
    public class AchievementItemDataOnServer
    {
        [JsonConverter(typeof(ToString))]
        public ObscuredString ID = "Achievement_LevelUp";
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt ProgressValue = 0;
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt Step = 1;
    }

    /// <summary>
    /// Merged view built by SetData: definition fields are copied, ProgressValue and Step come from
    /// the player entry, and RequirementValue and reward quantities are scaled for the current
    /// Step.
    /// </summary>
    [System.Serializable]
    public class AchievementItemData
    {
        public ObscuredString ID = "Achievement_LevelUp";
        public ObscuredString Name = "Level Up";
        public ObscuredString Description = "Level Up";
        public ObscuredInt Point = 15;
        public ObscuredInt FirstRequirementValue = 15;
        /// <summary>
        /// Requirement for the current Step, taken from GetRequirementValueAchievementItem; it
        /// equals FirstRequirementValue when the player has no entry.
        /// </summary>
        public ObscuredInt RequirementValue = 15;
        public ObscuredFloat IncreaseValueAfterComplete = 10f;
        public ObscuredFloat IncreaseRewardQuantityAfterComplete  = 20f;
        public ObscuredInt ProgressValue = 0;
        public ObscuredInt Step = 1;
        public List<RewardDataController.RewardData> ListReward = new List<RewardDataController.RewardData>();
    }

    [System.Serializable]
    public class RankBaseData
    {
        [JsonConverter(typeof(ToString))]
        public ObscuredString RankName = "Private Adept";
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt PointRequire = 0;
    }

    [System.Serializable]
    public class BonusBaseData
    {
        public BonusData Health = new BonusData();
        public BonusData Armor = new BonusData();
        public BonusData MoveSpeed = new BonusData();
        public BonusData Dodge = new BonusData();
        
        [System.Serializable]
        public class BonusData 
        {
            [JsonConverter(typeof(ToFloat))]
            public ObscuredFloat FirstValue = 1f;
            [JsonConverter(typeof(ToFloat))]
            public ObscuredFloat IncreaseValue = 1f;
            /// <summary>
            /// SetBonusData overwrites this from the rank, so any value loaded from title data is
            /// replaced once that runs.
            /// </summary>
            [JsonConverter(typeof(ToFloat))]
            public ObscuredFloat FinalValue = 0f;
        }
        
    }    
    
    
    /// <summary>
    /// Replaced as a whole on each definitions load; SetBonusData also writes the FinalValue fields
    /// inside it.
    /// </summary>
    public BaseData baseData = new BaseData();
    public DataOnServer dataOnServer = new DataOnServer();

    /// <summary>
    /// Derived only: every SetData call clears and refills it with new objects, so items held from
    /// earlier calls are no longer the list's items after the next rebuild.
    /// </summary>
    public List<AchievementItemData> listAchievementItemData = new List<AchievementItemData>();

    /// <summary>
    /// Member names double as ID strings through ToString(), so a renamed member no longer matches
    /// its definition.
    /// </summary>
    public enum AchievementID
    {
        Achievement_LevelUp,
        Achievement_KillEnemy,
        Achievement_CompleteMatch,
        Achievement_VictoryInMatch,
        Achievement_CompleteZombieLevelForest,
        Achievement_CompleteZombieLevelCity,
        Achievement_CompleteZombieLevelDesert,
        Achievement_UsingItem_Health,
        Achievement_UsingItem_Bomb,
        Achievement_UsingItem_Rocket,
        Achievement_UsingItem_Shield,
        Achievement_UsingItem_Magnet,
        Achievement_EarnGold,
        Achievement_EarnGem,
        Achievement_UpgradeGun,
        Achievement_UpgradeSecondWeapon,
        Achievement_CompleteDailyQuest,
        Achievement_OpenTreasureChest,
        Achievement_PlayMiniGame,
    }

    public void GetAndSetData(System.Action onComplete = null, System.Action onFail = null)
    {
        // Player data is requested only after the definitions arrive, and either failure ends in
        // onFail, so onComplete runs only when both loads succeed.
        GetBaseDataOnServer(() => GetDataOnServer(() =>
        {
            // Level-up progress is taken from the character level rather than counted, and this
            // write stays in memory until the next SaveDataOnServer. It needs an
            // Achievement_LevelUp entry in the player list.
            GetAchievementItemDataOnServer(AchievementID.Achievement_LevelUp.ToString()).ProgressValue =
                Singleton<CharacterDataController>.Instance.currentCharacterData.Level;
            
            // Rank bonuses are recomputed here because the definitions load has just replaced
            // baseData and its FinalValue fields.
            SetBonusData();
            SetData();
            
            onComplete?.Invoke();
        }, () =>
        {
            onFail?.Invoke();
        }), () =>
        {
            onFail?.Invoke();
        });
    }

    public void GetBaseDataOnServer(System.Action onComplete = null, System.Action onFail = null)
    {
        Singleton<PlayFabManager>.Instance.GetTitleData(KEYBASEDATAONSERVER, (json) =>
        {
            // baseData is replaced only on success; after a failure it keeps its previous
            // contents.
            baseData = json.DeserializeObject<BaseData>();
            onComplete?.Invoke();
        }, (error) =>
        {
            onFail?.Invoke();
        });
    }
    
    public void GetDataOnServer(System.Action onComplete = null, System.Action onFail = null)
    {
        Singleton<PlayFabManager>.Instance.GetPlayerData(KEYDATAONSERVER, (res) =>
        {
            dataOnServer = res.DeserializeObject<DataOnServer>();
            
            // A saved object with no entries is treated like a new player: one entry per
            // definition is seeded at step 1 with 0 progress and saved before completing.
            if (dataOnServer.ListAchievementItem.Count <= 0)
            {
                foreach (var achievementItemBaseData in baseData.ListAchievementItem)
                {
                    AchievementItemDataOnServer achievementItemDataOnServer = new AchievementItemDataOnServer();
                    achievementItemDataOnServer.ID = achievementItemBaseData.ID;
                    achievementItemDataOnServer.ProgressValue = 0;
                    achievementItemDataOnServer.Step = 1;
                    
                    dataOnServer.ListAchievementItem.Add(achievementItemDataOnServer);
                }
                // onComplete waits for the seeding save, so a failed save reports onFail even
                // though the in-memory state is already seeded.
                SaveDataOnServer(() =>
                {
                    onComplete?.Invoke();
                }, () =>
                {
                    onFail?.Invoke();
                });
            }
            else
            {
                onComplete?.Invoke();
            }
        }, (error) =>
        {
            // Only the "NoData" error seeds a new player; any other error fails. Here dataOnServer
            // is not replaced, so the seeded entries are added to the list the current object
            // already holds.
            if (error == "NoData")
            {
                foreach (var achievementItemBaseData in baseData.ListAchievementItem)
                {
                    AchievementItemDataOnServer achievementItemDataOnServer = new AchievementItemDataOnServer();
                    achievementItemDataOnServer.ID = achievementItemBaseData.ID;
                    achievementItemDataOnServer.ProgressValue = 0;
                    achievementItemDataOnServer.Step = 1;
                    
                    dataOnServer.ListAchievementItem.Add(achievementItemDataOnServer);
                }
                SaveDataOnServer(() =>
                {
                    onComplete?.Invoke();
                }, () =>
                {
                    onFail?.Invoke();
                });
            }
            else
            {
                onFail?.Invoke();
            }
        });
    }

    public void SetData()
    {
        // Only IDs present in baseData appear in the rebuilt list; player entries whose IDs have
        // no definition are left out.
        listAchievementItemData.Clear();
        
        foreach (var achievementItemBaseData in baseData.ListAchievementItem)
        {
            AchievementItemData achievementItemData = new AchievementItemData();
            achievementItemData.ID = achievementItemBaseData.ID;
            achievementItemData.Name = achievementItemBaseData.Name;
            achievementItemData.Description = achievementItemBaseData.Description;
            achievementItemData.Point = achievementItemBaseData.Point;
            achievementItemData.FirstRequirementValue = achievementItemBaseData.FirstRequirementValue;
            achievementItemData.IncreaseValueAfterComplete = achievementItemBaseData.IncreaseValueAfterComplete;
            achievementItemData.IncreaseRewardQuantityAfterComplete = achievementItemBaseData.IncreaseRewardQuantityAfterComplete;
            // Reward quantities are rewritten below, so this list must not be the definition's own
            // list, or the definition quantities would be scaled too.
            achievementItemData.ListReward = (List<RewardDataController.RewardData>) Master.CloneObject(achievementItemBaseData.ListReward);

            AchievementItemDataOnServer achievementItemDataOnServer =dataOnServer.ListAchievementItem.Find(x => x.ID == achievementItemBaseData.ID);
            if (achievementItemDataOnServer != null)
            {
                achievementItemData.ProgressValue = achievementItemDataOnServer.ProgressValue;
                achievementItemData.Step = achievementItemDataOnServer.Step;
                achievementItemData.RequirementValue = GetRequirementValueAchievementItem(achievementItemBaseData.ID);
            }
            else
            {
                // Without a player entry Step keeps its default 1, so the reward loop below passes
                // 0 completions.
                achievementItemData.RequirementValue = achievementItemBaseData.FirstRequirementValue;
            }

            for (int i = 0; i < achievementItemData.ListReward.Count; i++)
            {
                // Scales each reward by Step - 1 completions at
                // IncreaseRewardQuantityAfterComplete; the last argument is true here and false in
                // the requirement calculation. The int cast drops any fraction.
                achievementItemData.ListReward[i].Quantity = (int)Master.IncreaseValues(achievementItemData.ListReward[i].Quantity, (int)achievementItemData.Step - 1, achievementItemBaseData.IncreaseRewardQuantityAfterComplete, true);
            }
            
            listAchievementItemData.Add(achievementItemData);
        }
    }

    public void SaveDataOnServer(System.Action onComplete = null, System.Action onFail = null)
    {
        // Sends the whole player state under the player data key; callers such as GotEXP pass no
        // callbacks and carry on without waiting.
        Singleton<PlayFabManager>.Instance.SetPlayerData(KEYDATAONSERVER, dataOnServer.SerializeObject(), () =>
        {
           onComplete?.Invoke();
        }, () =>
        {
            onFail?.Invoke();
        });
    }

    /// <summary>
    /// These lookups return null for an unknown ID, and the first match when IDs repeat.
    /// </summary>
    public AchievementItemData GetAchievementItemData(string achievementItemID)
    {
        return listAchievementItemData.Find(x => x.ID == achievementItemID);
    }
    public AchievementItemBaseData GetAchievementItemBaseData(string achievementItemID)
    {
        return baseData.ListAchievementItem.Find(x => x.ID == achievementItemID);
    }
    public AchievementItemDataOnServer GetAchievementItemDataOnServer(string achievementItemID)
    {
        return dataOnServer.ListAchievementItem.Find(x => x.ID == achievementItemID);
    }

    public int GetMaxEXP()
    {
        // The rank number is used directly as the index, so rank 1 reads RankBaseData[1] and the
        // rank must stay below RankBaseData.Count.
        return baseData.RankBaseData[dataOnServer.CurrentAchievementRank].PointRequire;
    }

    public bool GotEXP(int exp)
    {
        // EXP is a running total that a rank-up does not reduce, so each PointRequire is compared
        // with all EXP earned so far. At most one rank is gained per call, even when exp passes
        // several thresholds.
        dataOnServer.CurrentAchievementEXP += exp;
        int maxEXP = GetMaxEXP();
        if (dataOnServer.CurrentAchievementEXP >= maxEXP)
        {
            dataOnServer.CurrentAchievementRank += 1;
            
            // Bonuses are recomputed before CharacterDataController.SetData(true) runs, so the new
            // rank's FinalValues are already in place by then.
            SetBonusData();

            Singleton<CharacterDataController>.Instance.SetData(true);
            SaveDataOnServer();
            Singleton<CharacterDataController>.Instance.SetPublisherData();
            return true;
        }
        else
        {
            SaveDataOnServer();
            // Only this branch rebuilds listAchievementItemData; the rank-up branch leaves it as
            // it was.
            SetData();
            return false;
        }
    }

    public void SetReward(bool isFirstSet = true)
    {
        for (int i = 0; i < listAchievementItemData.Count; i++)
        {
            // Pairs listAchievementItemData[i] with baseData.ListAchievementItem[i], which lines
            // up because SetData builds the list in definition order; both lists must keep the
            // same order and length.
            for (int j = 0; j < baseData.ListAchievementItem[i].ListReward.Count; j++)
            {
                int step = 1;
                if (GetAchievementItemDataOnServer(listAchievementItemData[i].ID) != null)
                {
                    step = GetAchievementItemDataOnServer(listAchievementItemData[i].ID).Step;
                }    
                listAchievementItemData[i].ListReward[j].Quantity =(int) Master.IncreaseValues(
                    listAchievementItemData[i].ListReward[j].Quantity, step - 1,
                    baseData.ListAchievementItem[i].IncreaseRewardQuantityAfterComplete, true);
            }
        }
    }

    public int GetRequirementValueAchievementItem(string achievementItemID)
    {
        var achievementItemBase = GetAchievementItemBaseData(achievementItemID);
        var achievementItemOnServer = GetAchievementItemDataOnServer(achievementItemID);
        // Step 1 means no completions: the loop below runs zero times and the other branch passes
        // 0, so both return FirstRequirementValue. The definition for the ID must exist, since its
        // fields are read without a null check.
        int step = 1;
        if (achievementItemOnServer != null)
        {
            step = achievementItemOnServer.Step;
        }

        // A percentage whose invariant text contains '.' uses the decaying formula below; other
        // values go through Master.IncreaseValues.
        if (((float)achievementItemBase.IncreaseValueAfterComplete).ToString(System.Globalization.CultureInfo.InvariantCulture).Split('.').Length > 1)
        {
            float previousRequirement = 0;
            float requirement = (int)achievementItemBase.FirstRequirementValue;
            float increasePercent = (float)achievementItemBase.IncreaseValueAfterComplete;
            
            // Each step adds increasePercent% of the previous step's increase, not of the whole value. With
            // FirstRequirementValue 100 and 10.5, step 2 gives 110.5 and step 3 gives 110.5 + 10.5
            // * 0.105 = 111.6025. The cast then truncates these to 110 and 111.
            for (int i = 1; i < step; i++)
            {
                float lastIncrease = requirement - previousRequirement;
                float increase = lastIncrease * (increasePercent/100);
                previousRequirement = requirement;
                requirement += increase;
            }
            return (int) requirement;
        }
        else
        {
            // Whole-number rates come here, with Step - 1 completions and false as the last
            // argument.
            return (int) Master.IncreaseValues(achievementItemBase.FirstRequirementValue, step - 1,
                achievementItemBase.IncreaseValueAfterComplete, false);
        }
        
    }

    /// <summary>
    /// Rank 1 or lower gives no bonus. Rank r above 1 gives FirstValue + IncreaseValue * (r - 2); with
    /// FirstValue 2 and IncreaseValue 1 at rank 4, that is 2 + 1 * 2 = 4. Results are stored on
    /// baseData, so they must be recomputed after every definitions reload.
    /// </summary>
    public void SetBonusData()
    {
        if (dataOnServer.CurrentAchievementRank > 1)
        {
            baseData.BonusBaseData.Health.FinalValue =baseData.BonusBaseData.Health.FirstValue + baseData.BonusBaseData.Health.IncreaseValue*(dataOnServer.CurrentAchievementRank-2);
            baseData.BonusBaseData.Armor.FinalValue =baseData.BonusBaseData.Armor.FirstValue + baseData.BonusBaseData.Armor.IncreaseValue*(dataOnServer.CurrentAchievementRank-2);
            baseData.BonusBaseData.MoveSpeed.FinalValue =baseData.BonusBaseData.MoveSpeed.FirstValue + baseData.BonusBaseData.MoveSpeed.IncreaseValue*(dataOnServer.CurrentAchievementRank-2);
            baseData.BonusBaseData.Dodge.FinalValue =baseData.BonusBaseData.Dodge.FirstValue + baseData.BonusBaseData.Dodge.IncreaseValue*(dataOnServer.CurrentAchievementRank-2);
        }
        else
        {
            baseData.BonusBaseData.Health.FinalValue =0;
            baseData.BonusBaseData.Armor.FinalValue =0;
            baseData.BonusBaseData.MoveSpeed.FinalValue =0;
            baseData.BonusBaseData.Dodge.FinalValue =0;
        }
    }
    
    /// <summary>
    /// Records completed stages: Step grows by amount and ProgressValue is left unchanged. An
    /// unknown ID gets a new entry whose Step starts at the default 1, so amount 1 yields step 2.
    /// </summary>
    public void IncreaseStepAchievement(string achievementID, int amount = 1)
    {
        if (GetAchievementItemDataOnServer(achievementID) != null)
        {
            GetAchievementItemDataOnServer(achievementID).Step += amount;
        }
        else
        {
            AchievementItemDataOnServer achievementItemDataOnServer = new AchievementItemDataOnServer();
            achievementItemDataOnServer.ID = achievementID;
            achievementItemDataOnServer.ProgressValue = 0;
            achievementItemDataOnServer.Step += amount;
                    
            dataOnServer.ListAchievementItem.Add(achievementItemDataOnServer);   
        }

        // The save is not awaited; SetData rebuilds from the in-memory state at once, so the
        // merged list shows the change whether or not the save succeeds.
        SaveDataOnServer();
        SetData();
        return;
    }
    
    /// <summary>
    /// An unknown ID gets a new entry at step 1 holding amount. The save and rebuild work as in
    /// IncreaseStepAchievement.
    /// </summary>
    public void IncreaseProgressAchievement(string achievementID, int amount = 1)
    {
        if (GetAchievementItemDataOnServer(achievementID) != null)
        {
            GetAchievementItemDataOnServer(achievementID).ProgressValue += amount;
        }
        else
        {
            AchievementItemDataOnServer achievementItemDataOnServer = new AchievementItemDataOnServer();
            achievementItemDataOnServer.ID = achievementID;
            achievementItemDataOnServer.ProgressValue += amount;
            achievementItemDataOnServer.Step = 1;
                    
            dataOnServer.ListAchievementItem.Add(achievementItemDataOnServer);   
        }
        
        SaveDataOnServer();
        SetData();
        return;
    }

    public bool HaveAchievementCompleted()
    {
        // Returns true at the first player entry whose progress reaches the requirement for its
        // current step, and false for an empty list. Each entry's ID needs a matching definition
        // for the requirement lookup.
        foreach (var item in dataOnServer.ListAchievementItem)
        {
            int requireValue = Singleton<AchievementDataController>.Instance.GetRequirementValueAchievementItem(item.ID);
            int currentValue = item.ProgressValue;
            if (currentValue >= requireValue)
                return true;
        }

        return false;
    }
}
