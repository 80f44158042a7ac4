/*
 * Holds the zombie balance table and derives level-scaled zombie stats from it. baseData starts
 * with built-in defaults and is replaced as a whole when GetBaseDataOnServer receives the title
 * data stored under KEYBASEDATAONSERVER. GetZombieDataByID returns the shared list entry unless
 * asked to clone. GetZombieDataWithLevel clones that entry and raises each stat by a per-level
 * percentage from IncreaseValueEachLevel.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;
using UnityEngine;
using ExtensionPlugins;
public class ZombieDataController : Singleton<ZombieDataController>
{
    [Serializable]
    public class BaseData
    {
        public IncreaseValueEachLevel IncreaseValueEachLevel = new IncreaseValueEachLevel();
        [JsonConverter(typeof(ToFloat))] public ObscuredFloat PercentHealthAdjustByPlayerAmount = 60f;
        /// <summary>
        /// Percent added to each multi-zombie spawn amount for every player beyond the first.
        /// ZombieMatchController.AdjustZombieAmountByPlayers reads it.
        /// </summary>
        [JsonConverter(typeof(ToFloat))] public ObscuredFloat PercentAmountByPlayerAmount = 50f;
        public List<ZombieData> ListZombieData = new List<ZombieData>();
    }

    /// <summary>
    /// Each value is the percent of a zombie's base stat added per level above 1. For example,
    /// MaxHealth 1 adds 1% of base health per level, and Gold applies to every nonzero GoldDrop
    /// entry.
    /// </summary>
    [Serializable]
    public class IncreaseValueEachLevel
    {
        [JsonConverter(typeof(ToFloat))] public ObscuredFloat MaxHealth = 1;
        [JsonConverter(typeof(ToFloat))] public ObscuredFloat Damage = 1;
        [JsonConverter(typeof(ToFloat))] public ObscuredFloat AttackSpeed = 1;
        [JsonConverter(typeof(ToFloat))] public ObscuredFloat MoveSpeed = 1;
        [JsonConverter(typeof(ToFloat))] public ObscuredFloat Armor = 1;
        [JsonConverter(typeof(ToFloat))] public ObscuredFloat Dodge = 1;
        [JsonConverter(typeof(ToFloat))] public ObscuredFloat EXP = 1;
        [JsonConverter(typeof(ToFloat))] public ObscuredFloat Gold = 100;
        
    }
    
    [Serializable]
    public class ZombieData
    {
        [JsonConverter(typeof(ToString))] public ObscuredString ID = "Zombie_01";
        [JsonConverter(typeof(ToString))] public ObscuredString Name = "Zombie Common";
        [JsonConverter(typeof(ToString))] public ObscuredString Ability = "None";
        [JsonConverter(typeof(ToFloat))] public ObscuredFloat MaxHealth = 100;
        [JsonConverter(typeof(ToFloat))] public ObscuredFloat CurrentHealth = 100;
        [JsonConverter(typeof(ToFloat))] public ObscuredFloat Damage = 10;
        [JsonConverter(typeof(ToFloat))] public ObscuredFloat AttackSpeed = 70;
        [JsonConverter(typeof(ToFloat))] public ObscuredFloat MoveSpeed = 7f;
        [JsonConverter(typeof(ToFloat))] public ObscuredFloat Armor = 100;
        [JsonConverter(typeof(ToFloat))] public ObscuredFloat Dodge = 2;
        [JsonConverter(typeof(ToFloat))] public ObscuredFloat MaxAttackRange = 3f;
        [JsonConverter(typeof(ToFloat))] public ObscuredFloat EXP = 1;
        [JsonConverter(typeof(ToInt))] public ObscuredInt[] GoldDrop = {0,1};

    }
    
    /// <summary>
    /// Replaced as a whole by GetBaseDataOnServer, so any code reading it before the server
    /// responds sees these defaults.
    /// </summary>
    public BaseData baseData = new BaseData();

    private const string KEYBASEDATAONSERVER = "ZombieBaseData";
    
    void Awake()
    {
        Debug.Log(JsonConvert.SerializeObject(baseData));
    }
    
    public void GetAndSetData(Action onComplete= null, Action onFail= null)
    {

        GetBaseDataOnServer(() =>
        {
            if (onComplete != null) onComplete();
        }, () => { if (onFail != null) onFail();});
    }

    public void GetBaseDataOnServer(Action onComplete = null, Action onFail= null)
    {
        // On success the deserialized object replaces baseData, and entries returned earlier still
        // belong to the old list. On error baseData keeps its previous value.
        PlayFabManager.Instance.GetTitleData(KEYBASEDATAONSERVER, (json) =>
        {
            baseData = json.DeserializeObject<BaseData>();
            if (onComplete != null) onComplete();
        }, (error) =>
        {
            if (onFail != null) onFail();
        });
    }

    public ZombieData GetZombieDataByID(string zombieID, bool cloneToNewObject = false)
    {
        // An empty ID returns null without searching, and an unmatched ID also returns null.
        if (zombieID == string.Empty) return null;
        var zombie = baseData.ListZombieData.Find(x => x.ID == zombieID);
        if (zombie == null) return null;
        // Without cloneToNewObject the caller gets the list entry itself, so writes to it change
        // what every later lookup returns.
        if (cloneToNewObject) return (ZombieData) Master.CloneObject(zombie);
        return zombie;
    }

    public ZombieData GetZombieDataWithLevel(string zombieID, int level)
    {
        var zombie = (ZombieData) Master.CloneObject(GetZombieDataByID(zombieID));
        if (zombie == null) return null;
       
        // Level 1 or lower returns the base stats. At level 3, level becomes 2, so MaxHealth 100
        // with increase 1 gives 100 + 2*1*100/100 = 102, and CurrentHealth is reset to that value.
        if (level > 1)
        {
            level -= 1;
            zombie.MaxHealth = zombie.MaxHealth + (level * (float) baseData.IncreaseValueEachLevel.MaxHealth * zombie.MaxHealth / 100f);
            zombie.CurrentHealth = zombie.MaxHealth;
            
            zombie.Damage = zombie.Damage + (level * (float) baseData.IncreaseValueEachLevel.Damage * zombie.Damage / 100f);
            zombie.AttackSpeed = zombie.AttackSpeed + (level * (float) baseData.IncreaseValueEachLevel.AttackSpeed * zombie.AttackSpeed / 100f);
            zombie.MoveSpeed = zombie.MoveSpeed + (level * (float) baseData.IncreaseValueEachLevel.MoveSpeed * zombie.MoveSpeed / 100f);

            zombie.Armor = zombie.Armor + (level * (float) baseData.IncreaseValueEachLevel.Armor * zombie.Armor / 100f);
            zombie.Dodge = zombie.Dodge + (level * (float) baseData.IncreaseValueEachLevel.Dodge * zombie.Dodge / 100f);
            zombie.EXP = zombie.EXP + (level * (float) baseData.IncreaseValueEachLevel.EXP * zombie.EXP / 100f);

            // With GoldDrop {0,1}, Gold 100 and level 3, the 0 stays 0 and the 1 gains
            // (int)(2*100*1/100) = 2, becoming 3. The int cast drops any fractional gain.
            for (int i = 0; i < zombie.GoldDrop.Length; i++)
            {
                if (zombie.GoldDrop[i] == 0) continue;
                zombie.GoldDrop[i] += (int)(level * (float) baseData.IncreaseValueEachLevel.Gold * (int) zombie.GoldDrop[i] / 100f);
            }
        }
        
        return zombie;
    }
}
