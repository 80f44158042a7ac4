/*
 * Merges a shared gun catalog with each player's saved gun progress and frags-box timers, and
 * keeps the merged result ready for the game. GetAndSetData loads the catalog into baseData, then
 * the player record into dataOnServer, migrates any legacy record, and calls SetData. SetData
 * rebuilds listGunData, listFragsBox and the stat ratings from those two sources. Most actions
 * that change progress (upgrade, breakthrough, unlock, adding or spending frags, starting a box
 * timer) edit dataOnServer, call SetData so the derived lists match, and send the whole record
 * through SaveDataOnServer. A repeating one-second invoke counts down the box timers and refreshes
 * alerts when one reaches zero.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;
using ExtensionPlugins;
using Newtonsoft.Json;
using I2.Loc;
using UnityEngine.SceneManagement;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// State shared by all callers: baseData is the catalog, dataOnServer is the player's saved record,
/// and the other public lists are derived from both by SetData. isSetData becomes true after the
/// first SetData, and nothing here sets it back.
/// </summary>
public class GunDataController : Singleton<GunDataController>
{
    #region CLASS
    [System.Serializable]

    public class DataOnServer
    {
        /// <summary>
        /// Gun currently equipped. EquipGun writes it, and a new player starts with "Gun_01".
        /// </summary>
        [JsonConverter(typeof(ToString))] public ObscuredString EquippedGunID = string.Empty;
        /// <summary>
        /// Holds entries only for guns the player has touched. SetData treats a catalog gun with no
        /// entry here as locked, with no upgrades, breakthroughs or frags.
        /// </summary>
        public List<GunDataOnServer> ListGun = new List<GunDataOnServer>();
        /// <summary>
        /// Holds one entry for each frags box whose free-open timer has been started. SetData gives
        /// a box without an entry a remaining time of 0.
        /// </summary>
        public List<DateTimeToOpenFragsBoxFree> ListDateTimeToOpenFragsBoxFree = new List<DateTimeToOpenFragsBoxFree>();
    }
    [System.Serializable]
    public class GunDataOnServer
    {
        [JsonConverter(typeof(ToString))] public ObscuredString GunID = string.Empty;
        /// <summary>
        /// One upgrade count per stat, indexed by (int)ValueType: 0 Damage, 1 FireRate, 2 Accuracy,
        /// 3 Critical. SetData reads indexes 0 to 3, so the list needs at least four items.
        /// </summary>
        [JsonConverter(typeof(ToListInt))] public List<ObscuredInt> UpgradedTimes = new List<ObscuredInt>() { 0, 0, 0, 0 };
        /// <summary>
        /// A single breakthrough count that raises all four stats.
        /// </summary>
        [JsonConverter(typeof(ToInt))] public ObscuredInt BreakthroughTimes = 0;
        /// <summary>
        /// Fragment balance for this gun. BuyGun and BreakthroughGun spend it, and AddGunFrags and
        /// SubtractGunFrags change it directly.
        /// </summary>
        [JsonConverter(typeof(ToInt))] public ObscuredInt Frags = 0;
        [JsonConverter(typeof(ToBool))] public ObscuredBool IsUnlocked;

    }
    [System.Serializable]
    public class DateTimeToOpenFragsBoxFree 
    {
        [JsonConverter(typeof(ToString))] public ObscuredString FragsBoxID = "GemstoneChest_01";
        /// <summary>
        /// Sortable "s" time string. Empty means no timer has been started.
        /// </summary>
        [JsonConverter(typeof(ToString))] public ObscuredString DateTimeToOpenFree = string.Empty;
    }
    [System.Serializable]
    public class BaseData
    {
        /// <summary>
        /// Per-stat cap read by IsCanUpgradeGun. MaxBreakthroughTimes below is read by
        /// IsCanBreakthroughAnyGun.
        /// </summary>
        [JsonConverter(typeof(ToInt))] public ObscuredInt MaxUpgradeTimes = 30;
        [JsonConverter(typeof(ToInt))] public ObscuredInt MaxBreakthroughTimes = 30;
        public List<GunBaseData> listGun = new List<GunBaseData>();
        /// <summary>
        /// Percent of a stat's base value gained per upgrade level. GetValueDetailUpgraded does the
        /// arithmetic.
        /// </summary>
        public PercentIncreasePerUpgrade percentIncreasePerUpgrade = new PercentIncreasePerUpgrade();
        public PercentIncreasePerBreakthrough percentIncreasePerBreakthrough = new PercentIncreasePerBreakthrough();
        /// <summary>
        /// Growth rate that GetPriceForNextUpgrade passes to Master.IncreaseValues, together with
        /// the stat's current upgrade count.
        /// </summary>
        [JsonConverter(typeof(ToFloat))] public ObscuredFloat percentPriceIncreasePerUpgrade = 30;
        public FragsData fragsData = new FragsData();
        [System.Serializable]
        public class PercentIncreasePerUpgrade
        {
            [JsonConverter(typeof(ToFloat))] public ObscuredFloat Damage = 3;
            [JsonConverter(typeof(ToFloat))] public ObscuredFloat FireRate = 0.5f;
            [JsonConverter(typeof(ToFloat))] public ObscuredFloat Accuracy = 1;
            [JsonConverter(typeof(ToFloat))] public ObscuredFloat Critical = 2;
        }
        [System.Serializable]
        public class PercentIncreasePerBreakthrough
        {
            [JsonConverter(typeof(ToFloat))] public ObscuredFloat Damage = 4;
            [JsonConverter(typeof(ToFloat))] public ObscuredFloat FireRate = 1;
            [JsonConverter(typeof(ToFloat))] public ObscuredFloat Accuracy = 1;
            [JsonConverter(typeof(ToFloat))] public ObscuredFloat Critical = 2;
        }
        [System.Serializable]
        public class FragsData
        {
            public List<FragsBox> ListFragsBox = new List<FragsBox>();
            [System.Serializable]
            public class FragsBox
            {
                [JsonConverter(typeof(ToString))] public ObscuredString ID = "GunFragsBoxID_01";
                [JsonConverter(typeof(ToString))] public ObscuredString Name = "Gun Frags Box Normal";
                [JsonConverter(typeof(ToInt))] public ObscuredInt Price = 50;
                [JsonConverter(typeof(ToString))] public ObscuredString PriceCurrencyCode = "GE";
                /// <summary>
                /// Seconds added to the server time when a free-open timer starts. A value of -1
                /// makes IsCanOpenAnyFragsBox ignore the box.
                /// </summary>
                [JsonConverter(typeof(ToInt))] public ObscuredInt TimeToFree = 3600;
                /// <summary>
                /// Reward table for the box. GetListFragsInGunFragsBox lists its distinct
                /// RewardIDs.
                /// </summary>
                public RewardDataController.RandomRewardData RandomFragsData = new RewardDataController.RandomRewardData();
            }
        }
    }
    [System.Serializable]
    public class OldGunDataOnServer
    {
        /// <summary>
        /// Shape of the legacy record under the "Guns" key. Only GetOldGunData reads it.
        /// </summary>
        [JsonConverter(typeof(ToString))] public ObscuredString EquippedGunID = string.Empty;
        public List<GunData> ListGun = new List<GunData>();
        [System.Serializable]
        public class GunData
        {
            [JsonConverter(typeof(ToString))] public ObscuredString GunID = string.Empty;
            /// <summary>
            /// A single upgrade count, which the migration copies into all four per-stat counts.
            /// </summary>
            [JsonConverter(typeof(ToInt))] public ObscuredInt UpgradedTimes = 0;
        }
    }
    [System.Serializable]
    public class GunBaseData
    {
        /// <summary>
        /// Catalog entry. Its stat fields hold the base values that upgrades, breakthroughs and
        /// gemstone bonuses build on.
        /// </summary>
        [JsonConverter(typeof(ToString))] public ObscuredString ID = "Gun_01";
        [JsonConverter(typeof(ToString))] public ObscuredString Name = "Lase Gun";
        [JsonConverter(typeof(ToFloat))] public ObscuredFloat Damage = 30;
        [JsonConverter(typeof(ToFloat))] public ObscuredFloat FireRate = 80;
        [JsonConverter(typeof(ToFloat))] public ObscuredFloat Accuracy = 75;
        [JsonConverter(typeof(ToFloat))] public ObscuredFloat Critical = 2f;
        [JsonConverter(typeof(ToString))] public ObscuredString Ability = "None";
        [JsonConverter(typeof(ToFloat))] public ObscuredFloat[] OtherParameters;
        /// <summary>
        /// Minimum level, compared inclusively by GetListGunAvaiableAtLevel.
        /// </summary>
        [JsonConverter(typeof(ToInt))] public ObscuredInt LevelRequire;
        /// <summary>
        /// Unlock cost in frags, checked by BuyGun and IsCanUnlockAnyGun.
        /// </summary>
        [JsonConverter(typeof(ToInt))] public ObscuredInt Price = 10;
        [JsonConverter(typeof(ToBool))] public ObscuredBool RequireFragsToUnlock = true;
        /// <summary>
        /// Gold cost of a stat's first upgrade. Prices for later upgrades come from
        /// Master.IncreaseValues.
        /// </summary>
        [JsonConverter(typeof(ToInt))] public ObscuredInt FirstPriceUpgrade = 100;
        /// <summary>
        /// Frags cost of the first breakthrough. Each completed breakthrough adds
        /// IncreasePricePerBreakthough to it (see GetPriceBreakthrough).
        /// </summary>
        [JsonConverter(typeof(ToInt))] public ObscuredInt FirstPriceBreakthrough = 5;
        [JsonConverter(typeof(ToInt))] public ObscuredInt IncreasePricePerBreakthough = 1;
    }
    [System.Serializable]
    public class GunData
    {
        public ObscuredString ID;
        public ObscuredString Name;
        public ObscuredString Ability = "None";
        public ObscuredFloat[] OtherParameters;
        public ObscuredInt LevelRequire;
        public ObscuredInt Price;
        public ObscuredInt BreakthroughTimes;
        public ObscuredInt Frags;
        public ObscuredBool IsUnlocked;
        public ValueDetail Damage = new ValueDetail();
        public ValueDetail FireRate = new ValueDetail();
        public ValueDetail Accuracy = new ValueDetail();
        public ValueDetail Critical = new ValueDetail();
        public List<ObscuredInt> UpgradedTimes = new List<ObscuredInt>() { 0, 0, 0, 0 };
        public ObscuredBool RequireFragsToUnlock = true;
        public ObscuredInt FirstPriceUpgrade = 100;
        public ObscuredInt FirstPriceBreakthrough = 5;
        public ObscuredInt IncreasePricePerBreakthough = 1;

        [System.Serializable]
        public class ValueDetail
        {
            public ObscuredFloat Final;
            public ObscuredFloat Base;
            public ObscuredFloat Upgrade;
            public ObscuredFloat Breakthrough;
        }
    }
    [System.Serializable]
    public class FragsBoxData
    {
        public ObscuredString ID = "GunFragsBoxID_01";
        public ObscuredString Name = "Gun Frags Box Normal";
        public ObscuredInt Price = 50;
        public ObscuredString PriceCurrencyCode = "GE";
        public ObscuredInt TimeToFree = 3600;
        /// <summary>
        /// Default value only. SetData always overwrites it with the saved time or an empty string.
        /// </summary>
        public ObscuredString DateTimeToOpenFree = "12:00:00 03/12/2018";
        /// <summary>
        /// Seconds until the free open. It drops by one each second and moves to -1 on the tick
        /// after it reaches 0. It is already negative when the saved time has passed before SetData
        /// runs.
        /// </summary>
        public ObscuredInt TimeRemainingToFreeOpen;
        public RewardDataController.RandomRewardData RandomFragsData = new RewardDataController.RandomRewardData();
    }
    [System.Serializable]
    public class RatingValuesOfGun
    {
        public string GunID;
        public float Damage,FireRate,Accuracy,Critical;
    }
    #endregion

    #region ENUM
    /// <summary>
    /// Member order matches the UpgradedTimes indexes. Code casts between the two, so reordering
    /// the members breaks that mapping.
    /// </summary>
    public enum ValueType
    {
        Damage, FireRate, Accuracy, Critical
    }
    #endregion

    public DataOnServer dataOnServer = new DataOnServer();
    /// <summary>
    /// Derived from baseData and dataOnServer. Each SetData clears it and refills it with new
    /// objects.
    /// </summary>
    public List<GunData> listGunData = new List<GunData>();
    /// <summary>
    /// Derived by SetData with one item per catalog box. TimeRemainingToOpenFragsBox ticks its
    /// countdowns.
    /// </summary>
    public List<FragsBoxData> listFragsBox = new List<FragsBoxData>();
    public List<RatingValuesOfGun> ratingValuesOfGuns = new List<RatingValuesOfGun>();
    public BaseData baseData = new BaseData();
    public ObscuredBool isSetData = false;

    /// <summary>
    /// Runs only in the Menu scene. It builds the derived lists from whatever baseData and
    /// dataOnServer hold at that moment and fetches nothing.
    /// </summary>
    void Start()
    {
        if (SceneManager.GetActiveScene().name.Equals("Menu"))
        {
            SetData();
            GetRatingOfValuesOfGuns();
        }
    }

    /// <summary>
    /// Keys passed to PlayFabManager. The catalog is read as title data and the player record as
    /// player data.
    /// </summary>
    private const string KEYBASEDATAONSERVER = "GunBaseData_2.0";
    private const string KEYDATAONSERVER = "Guns_2.0";

    #region DATA SERVER
    /// <summary>
    /// Loads in a fixed order: catalog, player record, legacy migration, then SetData. Each step
    /// starts only after the previous one succeeds. A failure in either of the first two steps
    /// calls onFail and skips the rest, while the migration step calls onComplete even when the
    /// legacy read fails.
    /// </summary>
    public void GetAndSetData(Action onComplete = null, Action onFail = null)
    {
        GetBaseDataOnServer(() =>
        {
            GetDataOnServer(() =>
            {
                GetOldGunData(() => {
                    SetData();
                    if (onComplete != null) onComplete();
                }, onFail);
            }, () =>
            {
                if (onFail != null) onFail();
            });
        }, () =>
        {
            if (onFail != null) onFail();
        });
    }
    /// <summary>
    /// Rebuilds listGunData and listFragsBox from baseData and dataOnServer. Catalog order sets
    /// list order, and saved entries for IDs missing from the catalog are ignored. It ends by
    /// restarting the countdown tick and setting isSetData.
    /// </summary>
    public void SetData()
    {
        listGunData.Clear();
        foreach (GunBaseData gunBaseData in baseData.listGun)
        {
            GunData gunData = new GunData();
            string id = gunBaseData.ID;
            int breakthroughTimes = 0;
            int frags = 0;
            List<ObscuredInt> upgradedTimes = new List<ObscuredInt>() { 0, 0, 0, 0 };
            // Matches by ID. With no saved entry, the zero defaults above stay in place and the
            // gun is locked.
            GunDataOnServer gunDataOnServer = dataOnServer.ListGun.Find((GunDataOnServer x) => { return x.GunID == gunBaseData.ID; });
            if (gunDataOnServer != null)
            {
                upgradedTimes = gunDataOnServer.UpgradedTimes;
                breakthroughTimes = gunDataOnServer.BreakthroughTimes;
                frags = gunDataOnServer.Frags;
                gunData.IsUnlocked = gunDataOnServer.IsUnlocked;
            }
            else
            {
                gunData.IsUnlocked = false;
            }
            gunData.ID = gunBaseData.ID;
            gunData.Name = gunBaseData.Name;
            gunData.Ability = gunBaseData.Ability;
            gunData.OtherParameters = gunBaseData.OtherParameters;
            gunData.LevelRequire = gunBaseData.LevelRequire;
            gunData.Price = gunBaseData.Price;
            gunData.UpgradedTimes = upgradedTimes;
            gunData.BreakthroughTimes = breakthroughTimes;
            // Each stat uses its own count from UpgradedTimes, while the one breakthrough count
            // applies to all four stats.
            gunData.Damage = GetValueDetailUpgraded(gunBaseData.Damage,
                baseData.percentIncreasePerUpgrade.Damage, upgradedTimes[0],
                baseData.percentIncreasePerBreakthrough.Damage, breakthroughTimes);
            gunData.FireRate = GetValueDetailUpgraded(gunBaseData.FireRate,
                baseData.percentIncreasePerUpgrade.FireRate, upgradedTimes[1],
                baseData.percentIncreasePerBreakthrough.FireRate, breakthroughTimes);
            gunData.Accuracy = GetValueDetailUpgraded(gunBaseData.Accuracy,
                baseData.percentIncreasePerUpgrade.Accuracy, upgradedTimes[2],
                baseData.percentIncreasePerBreakthrough.Accuracy, breakthroughTimes);
            gunData.Critical = GetValueDetailUpgraded(gunBaseData.Critical,
                baseData.percentIncreasePerUpgrade.Critical, upgradedTimes[3],
                baseData.percentIncreasePerBreakthrough.Critical, breakthroughTimes);
            // Gemstone bonuses: Damage, FireRate and Accuracy gain a percent of Base, and Critical
            // gains a flat amount. Example: Base damage 30 with a gemstone Damage total of 10 adds
            // 30 * 10 / 100 = 3 to both Upgrade and Final.
            gunData.Damage.Upgrade += gunData.Damage.Base * Singleton<GemstoneDataController>.Instance.totalValuesGet.Damage / 100;
            gunData.Damage.Final += gunData.Damage.Base * Singleton<GemstoneDataController>.Instance.totalValuesGet.Damage / 100;
            gunData.FireRate.Upgrade += gunData.FireRate.Base * Singleton<GemstoneDataController>.Instance.totalValuesGet.AttackSpeed / 100;
            gunData.FireRate.Final += gunData.FireRate.Base * Singleton<GemstoneDataController>.Instance.totalValuesGet.AttackSpeed / 100;
            gunData.Accuracy.Upgrade += gunData.Accuracy.Base * Singleton<GemstoneDataController>.Instance.totalValuesGet.Accuracy / 100;
            gunData.Accuracy.Final += gunData.Accuracy.Base * Singleton<GemstoneDataController>.Instance.totalValuesGet.Accuracy / 100;
            gunData.Critical.Upgrade += Singleton<GemstoneDataController>.Instance.totalValuesGet.Critical;
            gunData.Critical.Final += Singleton<GemstoneDataController>.Instance.totalValuesGet.Critical;
            // Rounds the parts and the total to two decimals once the bonus is in. Base keeps the
            // catalog value unrounded.
            gunData.Damage.Upgrade = (float)Math.Round(gunData.Damage.Upgrade, 2);
            gunData.Damage.Final = (float)Math.Round(gunData.Damage.Final, 2);
            gunData.Damage.Breakthrough = (float)Math.Round(gunData.Damage.Breakthrough, 2);
            gunData.FireRate.Upgrade = (float)Math.Round(gunData.FireRate.Upgrade, 2);
            gunData.FireRate.Final = (float)Math.Round(gunData.FireRate.Final, 2);
            gunData.FireRate.Breakthrough = (float)Math.Round(gunData.FireRate.Breakthrough, 2);
            gunData.Accuracy.Upgrade = (float)Math.Round(gunData.Accuracy.Upgrade, 2);
            gunData.Accuracy.Final = (float)Math.Round(gunData.Accuracy.Final, 2);
            gunData.Accuracy.Breakthrough = (float)Math.Round(gunData.Accuracy.Breakthrough, 2);
            gunData.Critical.Upgrade = (float)Math.Round(gunData.Critical.Upgrade, 2);
            gunData.Critical.Final = (float)Math.Round(gunData.Critical.Final, 2);
            gunData.Critical.Breakthrough = (float)Math.Round(gunData.Critical.Breakthrough, 2);
            gunData.Frags = frags;
            gunData.RequireFragsToUnlock = gunBaseData.RequireFragsToUnlock;
            gunData.FirstPriceUpgrade = gunBaseData.FirstPriceUpgrade;
            gunData.FirstPriceBreakthrough = gunBaseData.FirstPriceBreakthrough;
            gunData.IncreasePricePerBreakthough = gunBaseData.IncreasePricePerBreakthough;
            listGunData.Add(gunData);

            // Runs once per gun, each time over the guns added so far, so only the last pass
            // covers the whole list. It is not reached when the catalog is empty.
            GetRatingOfValuesOfGuns();
        }

        listFragsBox.Clear();
        foreach (BaseData.FragsData.FragsBox fragsBox in baseData.fragsData.ListFragsBox)
        {
            FragsBoxData fragsBoxData = new FragsBoxData();
            fragsBoxData.ID = fragsBox.ID;
            fragsBoxData.Name = fragsBox.Name;
            fragsBoxData.Price = fragsBox.Price;
            fragsBoxData.PriceCurrencyCode = fragsBox.PriceCurrencyCode;
            fragsBoxData.TimeToFree = fragsBox.TimeToFree;
            // Shares the catalog's reward table object instead of building a new one.
            fragsBoxData.RandomFragsData = fragsBox.RandomFragsData;

            ObscuredString dateTimeToOpen = string.Empty;
            // A box with no saved entry keeps the empty string, and so a remaining time of 0.
            if (dataOnServer.ListDateTimeToOpenFragsBoxFree.Find((DateTimeToOpenFragsBoxFree x) => { return x.FragsBoxID == fragsBox.ID; }) != null)
            {
                dateTimeToOpen = dataOnServer.ListDateTimeToOpenFragsBoxFree.Find((DateTimeToOpenFragsBoxFree x) => { return x.FragsBoxID == fragsBox.ID; }).DateTimeToOpenFree;
            }
            fragsBoxData.DateTimeToOpenFree = dateTimeToOpen;
            ObscuredInt timeRemaining = 0;
            if (fragsBoxData.DateTimeToOpenFree != string.Empty)
            {
                // Seconds left until the free open, taken against the server clock. The result is
                // negative once that time has passed. The string is written in the sortable form
                // ("s") by SetDateTimeToOpenGunFragsBoxFree, which DateTime.Parse reads in any
                // culture. Example: opening at 12:30:00 with server time 12:00:00
                // gives 1800.
                timeRemaining = (int)(DateTime.Parse(fragsBoxData.DateTimeToOpenFree) - Singleton<StatsDataController>.Instance.serverTime).TotalSeconds;
            }
            else
            {
                timeRemaining = 0;
            }

            fragsBoxData.TimeRemainingToFreeOpen = timeRemaining;
            listFragsBox.Add(fragsBoxData);
        }

        // InvokeRepeating adds another schedule on every call, and SetData runs after most
        // changes. Cancelling by name first leaves a single one-second tick running and restarts
        // its phase.
        CancelInvoke("TimeRemainingToOpenFragsBox");
        InvokeRepeating("TimeRemainingToOpenFragsBox", 1f, 1f);

        isSetData = true;
    }
    /// <summary>
    /// Runs each second. A positive count drops by one, and a count of exactly 0 moves to -1 and
    /// refreshes the alerts. Example: 2, then 1, then 0, then -1, with the refresh on the third
    /// tick. A count that starts negative skips both branches and triggers no refresh here.
    /// </summary>
    void TimeRemainingToOpenFragsBox()
    {
        foreach (var item in listFragsBox)
        {
            if (item.TimeRemainingToFreeOpen > 0)
            {
                item.TimeRemainingToFreeOpen -= 1;
            }
            else if (item.TimeRemainingToFreeOpen == 0)
            {
                item.TimeRemainingToFreeOpen = -1;
                if (FindObjectOfType<GunPanelController>() != null) FindObjectOfType<GunPanelController>().CheckAlert();
                // The AlertController check runs only while UIMenuController reports no current
                // panel.
                if (FindObjectOfType<UIMenuController>() != null && Singleton<UIMenuController>.Instance.assignObjects.panels.current == null
                    && FindObjectOfType<AlertController>() != null) FindObjectOfType<AlertController>().CheckGun();
            }
        }
    }
    /// <summary>
    /// Computes one stat's breakdown. Example: base 30 at 3% per upgrade with 5 upgrades gives
    /// Upgrade 30 * 0.03 * 5 = 4.5, and 4% per breakthrough with 2 breakthroughs gives Breakthrough
    /// 2.4, so Final is 36.9. The parts round to one decimal and Final to two.
    /// </summary>
    public GunData.ValueDetail GetValueDetailUpgraded(float baseValue, float percentIncrease, int upgradedTimes,
        float percentIncreaseBreakthrough, float breakthroughTimes)
    {
        GunData.ValueDetail detail = new GunData.ValueDetail();
        detail.Base = baseValue;
        detail.Upgrade = (float)Math.Round(baseValue * (percentIncrease / 100) * upgradedTimes, 1);
        detail.Breakthrough = (float)Math.Round(baseValue * (percentIncreaseBreakthrough / 100) * breakthroughTimes, 1);
        detail.Final = (float)Math.Round(baseValue + detail.Upgrade + detail.Breakthrough, 2);
        return detail;
    }

    /// <summary>
    /// On success, replaces baseData with the deserialized title data. On error, baseData keeps its
    /// current value and only onFail runs.
    /// </summary>
    public void GetBaseDataOnServer(Action onComplete = null, Action onFail = null)
    {
        Singleton<PlayFabManager>.Instance.GetTitleData(KEYBASEDATAONSERVER, (json) =>
        {
            baseData = ExtensionPlugins.Extension.DeserializeObject<BaseData>(json);
            if (onComplete != null) onComplete();

        }, (error) =>
        {
            if (onFail != null) onFail();
        });
    }
    /// <summary>
    /// Replaces dataOnServer with the saved record. The error "NoData" marks a new player: two
    /// starter guns are added unlocked, Gun_01 is equipped, the record is saved, and SetData runs
    /// before onComplete. Any other error only calls onFail.
    /// </summary>
    public void GetDataOnServer(Action onComplete = null, Action onFail = null)
    {
        Singleton<PlayFabManager>.Instance.GetPlayerData(KEYDATAONSERVER, delegate(string res)
        {

            dataOnServer = ExtensionPlugins.Extension.DeserializeObject<DataOnServer>(res);
            if (onComplete != null)
            {
                onComplete();
            }
        }, delegate(string error)
        {
            if (error == "NoData")
            {
                // Appends to the current list without clearing it first.
                dataOnServer.ListGun.Add(new GunDataOnServer
                {
                    GunID = "Gun_01",
                    IsUnlocked = true
                });
                dataOnServer.ListGun.Add(new GunDataOnServer
                {
                    GunID = "Gun_02",
                    IsUnlocked = true
                });
                dataOnServer.EquippedGunID = "Gun_01";
                SaveDataOnServer(() =>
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
            }
            else if (onFail != null)
            {
                onFail();
            }
        });
    }
    /// <summary>
    /// Sends the whole dataOnServer record, serialized, under the player key. On failure, a
    /// localized dialog appears before onFail runs. Most callers pass no callbacks, so their local
    /// changes stay in place even when the save fails.
    /// </summary>
    public void SaveDataOnServer(Action onComplete = null, Action onFail = null)
    {
        Singleton<PlayFabManager>.Instance.SetPlayerData(KEYDATAONSERVER, dataOnServer.SerializeObject(), delegate
        {
            if (onComplete != null)
            {
                onComplete();
            }
        }, delegate
        {
            DialogController.ShowConfirmAlertDialog(ScriptLocalization.Get("ActionFailed"), ScriptLocalization.Get("ActionFailedContent"), true, false, null, null, "Yes", "No");
            if (onFail != null) onFail();
        });
    }
    #endregion

    #region GET DATA
    /// <summary>
    /// Without cloneToNewObject, an unknown id returns null and a known id returns the live catalog
    /// entry, so edits to the result change baseData.
    /// </summary>
    public GunBaseData GetBaseDataByID(string id, bool cloneToNewObject = false)
    {
        GunBaseData data = baseData.listGun.Find((GunBaseData x) => { return x.ID == id; });
        if (cloneToNewObject)
        {
            return (GunBaseData)Master.CloneObject(data);
        }
        else
        {
            return data;
        }
    }
    /// <summary>
    /// Returns null for an empty or unknown id. Without cloning, the result is the live object in
    /// listGunData. The next SetData replaces that object, so a held reference stops reflecting
    /// later changes.
    /// </summary>
    public GunData GetGunDataByID(string id, bool cloneToNewObject = false)
    {
        if (id == string.Empty) return null;
        GunData data = listGunData.Find((GunData x) => { return x.ID == id; });
        if (data == null) return null;
        else if (cloneToNewObject)
        {
            return (GunData)Master.CloneObject(data);
        }
        else
        {
            return data;
        }
    }
    /// <summary>
    /// Unlocked guns in catalog order. GetListGunDataNotBought below returns the locked ones.
    /// </summary>
    public List<GunData> GetListGunDataBought()
    {
        List<GunData> listResult = new List<GunData>();
        foreach (GunData gunData in listGunData)
        {
            if (gunData.IsUnlocked)
            {
                listResult.Add(gunData);
            }
        }
        return listResult;
    }
    public List<GunData> GetListGunDataNotBought()
    {
        List<GunData> listResult = new List<GunData>();
        foreach (GunData gunData in listGunData)
        {
            if (!gunData.IsUnlocked)
            {
                listResult.Add(gunData);
            }
        }
        return listResult;
    }
    
    /// <summary>
    /// Rates each gun's Base stats against the spread of all guns' Final stats. Both ends of the
    /// spread are widened by 50% for damage, 20% for fire rate, 30% for accuracy and 70% for
    /// critical. Example: Final damages of 20 and 40 widen to 10 and 60, so a Base damage of 20
    /// rates (20 - 10) / 50 = 0.2. listGunData must not be empty, because LINQ Max and Min throw on
    /// an empty sequence.
    /// </summary>
    public void GetRatingOfValuesOfGuns()
    {
        ratingValuesOfGuns.Clear();
        float max_damage = listGunData.Max((GunData x) => { return x.Damage.Final; });
        float max_firerate = listGunData.Max((GunData x) => { return x.FireRate.Final; });
        float max_accuracy = listGunData.Max((GunData x) => { return x.Accuracy.Final; });
        float max_critical = listGunData.Max((GunData x) => { return x.Critical.Final; });
        float min_damage = listGunData.Min((GunData x) => { return x.Damage.Final; });
        float min_firerate = listGunData.Min((GunData x) => { return x.FireRate.Final; });
        float min_accuracy = listGunData.Min((GunData x) => { return x.Accuracy.Final; });
        float min_critical = listGunData.Min((GunData x) => { return x.Critical.Final; });

        min_damage -= (min_damage) * 0.5f;
        min_firerate -= (min_firerate) * 0.2f;
        min_accuracy -= (min_accuracy) * 0.3f;
        min_critical -= (min_critical) * 0.7f;
        max_damage += (max_damage) * 0.5f;
        max_firerate += (max_firerate) * 0.2f;
        max_accuracy += (max_accuracy) * 0.3f;
        max_critical += (max_critical) * 0.7f;

        foreach (GunData gunData in listGunData)
        {
            RatingValuesOfGun ratingValuesOfGun = new RatingValuesOfGun();
            ratingValuesOfGun.GunID = gunData.ID;
            ratingValuesOfGun.Damage = ((gunData.Damage.Base - min_damage) / (max_damage - min_damage));
            ratingValuesOfGun.FireRate = ((gunData.FireRate.Base - min_firerate) / (max_firerate - min_firerate));
            ratingValuesOfGun.Accuracy = ((gunData.Accuracy.Base - min_accuracy) / (max_accuracy - min_accuracy));
            ratingValuesOfGun.Critical = ((gunData.Critical.Base - min_critical) / (max_critical - min_critical));
            ratingValuesOfGuns.Add(ratingValuesOfGun);
        }
    }
    /// <summary>
    /// Null when the gun has no rating.
    /// </summary>
    public RatingValuesOfGun GetRatingValuesOfGun(string gunID)
    {
        return ratingValuesOfGuns.Find((RatingValuesOfGun x) => { return x.GunID == gunID; });
    }
    /// <summary>
    /// The gun must have a rating, because the result of Find is used without a null check. The
    /// final return is reached only for a ValueType value outside the four members.
    /// </summary>
    public float GetRatingValueOfGun(string gunID, ValueType valueType)
    {
        RatingValuesOfGun rating = ratingValuesOfGuns.Find((RatingValuesOfGun x) => { return x.GunID == gunID; });
        switch (valueType)
        {
            case ValueType.Damage:
                return rating.Damage;
            case ValueType.FireRate:
                return rating.FireRate;
            case ValueType.Accuracy:
                return rating.Accuracy;
            case ValueType.Critical:
                return rating.Critical;
        }
        return 0;
    }
    #endregion

    /// <summary>
    /// Prices the next upgrade of one stat from the gun's first upgrade price, that stat's current
    /// count and the catalog growth rate. The gun must exist in listGunData.
    /// </summary>
    public int GetPriceForNextUpgrade(string gunID, ValueType valueType)
    {
        GunData gunData = GetGunDataByID(gunID);
        int price = Master.IncreaseValues(gunData.FirstPriceUpgrade, gunData.UpgradedTimes[(int)valueType], baseData.percentPriceIncreasePerUpgrade, true);
        return price;
    }
    /// <summary>
    /// Rises linearly with completed breakthroughs. Example: first price 5, increase 1 and 3
    /// breakthroughs done gives 5 + 3 * 1 = 8 frags.
    /// </summary>
    public int GetPriceBreakthrough(string gunID)
    {
        GunData gunData = GetGunDataByID(gunID);
        int price = gunData.FirstPriceBreakthrough + gunData.BreakthroughTimes * gunData.IncreasePricePerBreakthough;
        return price;
    }
    /// <summary>
    /// Spends gold on one upgrade of one stat. The price comes from the count before the increment
    /// below.
    /// </summary>
    public void UpgradeGun(string gunID, ValueType valueType, Action onComplete = null, Action onFail = null)
    {
        GunData gunData = GetGunDataByID(gunID);
        ObscuredInt price = GetPriceForNextUpgrade(gunID, valueType);
        Debug.Log("UpgradeGun: " + gunID);
        if (Singleton<CurrencyController>.Instance.Gold >= price)
        {
            Singleton<CurrencyController>.Instance.Gold -= price;
            // Gold is taken first, then the persisted counter is raised, and SetData rebuilds
            // listGunData from it. The postfix ++ leaves the old count in the variable. The gun
            // must already have a server entry. With too little gold nothing changes and onFail
            // runs.
            var dataServerUpgradeTimes = dataOnServer.ListGun.Find(x => x.GunID == gunID).UpgradedTimes[(int)valueType]++;
            SetData();
            SaveDataOnServer();
            // Runs as soon as the save has been sent, not when it finishes.
            if (onComplete != null)
            {
                onComplete();
            }
        }
        else
        {
            if (onFail != null)
            {
                onFail();
            }
        }
    }
    /// <summary>
    /// Spends frags on a breakthrough that raises all four stats. The price uses the count before
    /// the increment. Example: 10 frags against a price of 8 leaves 2 frags and one more
    /// breakthrough. The gun needs a saved entry.
    /// </summary>
    public void BreakthroughGun(string gunID, Action onComplete = null, Action onFail = null)
    {
        GunData gunData = GetGunDataByID(gunID);
        ObscuredInt price = GetPriceBreakthrough(gunID);
        if (gunData.Frags >= price)
        {
            dataOnServer.ListGun.Find(x => x.GunID == gunID).BreakthroughTimes++;
            SetData();
            // With its default arguments, SubtractGunFrags also rebuilds the lists, saves, and
            // refreshes the gun panel and alerts.
            SubtractGunFrags(gunID, price);
            SaveDataOnServer();
            if (onComplete != null)
            {
                onComplete();
            }
        }
        else
        {
            if (onFail != null)
            {
                onFail();
            }
        }
    }
    /// <summary>
    /// Unlocks a gun paid for with that gun's own frags. Example: Price 30 with 45 frags unlocks it
    /// and leaves 15. UnlockGun and SubtractGunFrags each start a save, and onComplete waits for
    /// neither.
    /// </summary>
    public void BuyGun(string gunID, Action onComplete = null, Action onFail = null)
    {
        GunData gunData = GetGunDataByID(gunID);
        ObscuredInt price = gunData.Price;

        if (gunData.Frags >= gunData.Price)
        {
            UnlockGun(gunID);
            SubtractGunFrags(gunID, gunData.Price);
            if (onComplete != null)
            {
                onComplete();
            }
        }
        else
        {
            if (onFail != null)
            {
                onFail();
            }
        }
    }

    /// <summary>
    /// Marks the gun unlocked, first creating a saved entry with zero counts and frags if none
    /// exists, then rebuilds the lists. Passing saveOnServer false lets a caller combine several
    /// changes into one later save.
    /// </summary>
    public void UnlockGun(string gunID, bool saveOnServer = true)
    {
        if (dataOnServer.ListGun.Find((GunDataOnServer x) => { return x.GunID == gunID; }) != null)
        {
            dataOnServer.ListGun.Find((GunDataOnServer x) => { return x.GunID == gunID; }).IsUnlocked = true;
        }
        else
        {
            GunDataOnServer gunDataOnServer = new GunDataOnServer();
            gunDataOnServer.GunID = gunID;
            gunDataOnServer.IsUnlocked = true;
            dataOnServer.ListGun.Add(gunDataOnServer);
        }
        SetData();

        if (saveOnServer)
        {
            SaveDataOnServer();
        }
    }
    /// <summary>
    /// Adds frags, creating a locked saved entry if the gun has none, so frags can build up before
    /// an unlock. It then rebuilds, saves if asked, and refreshes the gun panel and alerts when
    /// those objects are in the scene.
    /// </summary>
    public void AddGunFrags(string gunID, int amount = 1, bool saveOnServer = true)
    {
        if (dataOnServer.ListGun.Find((GunDataOnServer x) => { return x.GunID == gunID; }) != null)
        {
            var gunDataOnserver = dataOnServer.ListGun.Find((GunDataOnServer x) => { return x.GunID == gunID; });
            gunDataOnserver.Frags += amount;
        }
        else
        {
            GunDataOnServer gunDataOnServer = new GunDataOnServer();
            gunDataOnServer.GunID = gunID;
            gunDataOnServer.Frags = amount;
            dataOnServer.ListGun.Add(gunDataOnServer);
        }
        SetData();
        if (saveOnServer)
        {
            SaveDataOnServer();
        }
        if (FindObjectOfType<GunPanelController>() != null)
        {
            FindObjectOfType<GunPanelController>().Set(false);
            FindObjectOfType<GunPanelController>().CheckAlert();
        }
        if (FindObjectOfType<UIMenuController>() != null && Singleton<UIMenuController>.Instance.assignObjects.panels.current == null
            && FindObjectOfType<AlertController>() != null) FindObjectOfType<AlertController>().CheckGun();
    }
    /// <summary>
    /// Removes frags only from a gun that already has a saved entry. Otherwise nothing happens, not
    /// even a save or refresh. BuyGun and BreakthroughGun compare the balance with the price before
    /// calling this.
    /// </summary>
    public void SubtractGunFrags(string gunID, int amount = 1, bool saveOnServer = true)
    {
        if (dataOnServer.ListGun.Find((GunDataOnServer x) => { return x.GunID == gunID; }) != null)
        {
            var gunDataOnserver = dataOnServer.ListGun.Find((GunDataOnServer x) => { return x.GunID == gunID; });
            gunDataOnserver.Frags -= amount;
            SetData();
            if (saveOnServer)
            {
                SaveDataOnServer();
            }
            if (FindObjectOfType<GunPanelController>() != null)
            {
                FindObjectOfType<GunPanelController>().Set(false);
                FindObjectOfType<GunPanelController>().CheckAlert();
            }
            if (FindObjectOfType<UIMenuController>() != null && Singleton<UIMenuController>.Instance.assignObjects.panels.current == null
                && FindObjectOfType<AlertController>() != null) FindObjectOfType<AlertController>().CheckGun();
        }
    }
    /// <summary>
    /// Reads the saved entry directly, so the value is current even before SetData runs. Returns 0
    /// for a gun with no entry.
    /// </summary>
    public int GetGunFrags(string gunID)
    {
        int result = 0;
        if (dataOnServer.ListGun.Find((GunDataOnServer x) => { return x.GunID == gunID; }) != null)
        {
            result = dataOnServer.ListGun.Find((GunDataOnServer x) => { return x.GunID == gunID; }).Frags;
        }
        return result;
    }
    /// <summary>
    /// Null for an unknown box. The result is a derived object that the next SetData replaces.
    /// </summary>
    public FragsBoxData GetFragsBoxDataByID(string id)
    {
        return listFragsBox.Find((FragsBoxData x) => { return x.ID == id; });
    }
    /// <summary>
    /// Sets the equipped gun and starts the save. CharacterDataController.SetData(true) runs at
    /// once without waiting for the save, and the derived gun lists are not rebuilt.
    /// </summary>
    public void EquipGun(string gunID, Action onComplete = null, Action onFail = null)
    {
        dataOnServer.EquippedGunID = gunID;
        SaveDataOnServer(onComplete, onFail);
        Singleton<CharacterDataController>.Instance.SetData(true);
    }
    /// <summary>
    /// Raises each stat's Final by a percent on the object returned by Master.CloneObject. An
    /// increasePercent of -1 means the value from CharacterDataController's IncreasePercentPowerUp
    /// is used. Only FireRate is capped, at 100. Example: 20% turns FireRate 90 into 108, which is
    /// capped to 100, and Damage 36.9 into 44.28.
    /// </summary>
    public GunData GetDataPowerUp(GunData currentGunData, float increasePercent = -1)
    {
        if (increasePercent == -1) increasePercent = Singleton<CharacterDataController>.Instance.baseData.IncreasePercentPowerUp;
        GunData dataPowerUp = (GunData)Master.CloneObject(currentGunData);
        dataPowerUp.Damage.Final += dataPowerUp.Damage.Final * (increasePercent / 100);
        dataPowerUp.FireRate.Final += dataPowerUp.FireRate.Final * (increasePercent / 100);
        if (dataPowerUp.FireRate.Final > 100)
        {
            dataPowerUp.FireRate.Final = 100f;
        }
        dataPowerUp.Accuracy.Final += dataPowerUp.Accuracy.Final * (increasePercent / 100);
        dataPowerUp.Critical.Final += dataPowerUp.Critical.Final * (increasePercent / 100);
        return dataPowerUp;
    }
    /// <summary>
    /// Returns the gun's live ValueDetail for the stat, or null for a value outside the four
    /// members.
    /// </summary>
    public GunData.ValueDetail GetValueDetail(ValueType valueType, GunData gunData)
    {
        switch (valueType)
        {
            case ValueType.Damage:
                return gunData.Damage;
            case ValueType.FireRate:
                return gunData.FireRate;
            case ValueType.Accuracy:
                return gunData.Accuracy;
            case ValueType.Critical:
                return gunData.Critical;
        }
        return null;
    }
    /// <summary>
    /// Includes locked and unlocked guns alike, and guns whose LevelRequire equals the level.
    /// </summary>
    public List<GunData> GetListGunAvaiableAtLevel(ObscuredInt level)
    {
        List<GunData> result = new List<GunData>();
        result = listGunData.Where((GunData x) => { return (int)x.LevelRequire <= (int)level; }).ToList();
        return result;
    }
    /// <summary>
    /// Starts a box's free-open timer at the server time plus the box's TimeToFree, stored in the
    /// sortable "s" form that SetData parses. Example: server time 12:00:00 with TimeToFree 3600
    /// stores 13:00:00 on the same day. The existing entry is found before the server time request,
    /// and the box ID must exist in the catalog.
    /// </summary>
    public void SetDateTimeToOpenGunFragsBoxFree(string gunFragsBoxID)
    {
        DateTimeToOpenFragsBoxFree timeToOpen = dataOnServer.ListDateTimeToOpenFragsBoxFree.Find((DateTimeToOpenFragsBoxFree x) => { return x.FragsBoxID == gunFragsBoxID; });
        // The callback uses StatsDataController's serverTime field, not its own dateTime argument.
        Singleton<StatsDataController>.Instance.GetDateTimeOnServer((dateTime) =>
        {

            DateTime dateTimeOpen = Singleton<StatsDataController>.Instance.serverTime.AddSeconds(
              baseData.fragsData.ListFragsBox.Find((BaseData.FragsData.FragsBox x) => { return x.ID == gunFragsBoxID; }).TimeToFree
            );
            if (timeToOpen != null)
            {
                timeToOpen.DateTimeToOpenFree = dateTimeOpen.ToString("s");
            }
            else
            {
                DateTimeToOpenFragsBoxFree dateTimeToOpenFragsBoxFree = new DateTimeToOpenFragsBoxFree();
                dateTimeToOpenFragsBoxFree.FragsBoxID = gunFragsBoxID;
                dateTimeToOpenFragsBoxFree.DateTimeToOpenFree = dateTimeOpen.ToString("s");
                dataOnServer.ListDateTimeToOpenFragsBoxFree.Add(dateTimeToOpenFragsBoxFree);
            }
            // SetData turns the new time into a countdown before the save is sent.
            SetData();
            SaveDataOnServer();
        });
    }
    /// <summary>
    /// Distinct RewardIDs in order of first appearance. Empty for an unknown box.
    /// </summary>
    public List<string> GetListFragsInGunFragsBox(string gunFragsBoxID)
    {
        List<string> result = new List<string>();
        FragsBoxData fragsBox = listFragsBox.Find((FragsBoxData x) => { return x.ID == gunFragsBoxID; });
        if (fragsBox != null)
        {
            foreach (RewardDataController.RandomRewardData.RewardDetail detail in fragsBox.RandomFragsData.ListRewardDetail)
            {
                string rewardID = detail.RewardID;
                if (!result.Contains(rewardID))
                {
                    result.Add(rewardID);
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Migrates data saved under the old "Guns" key. Its single upgrade count is copied to all four
    /// stats, and every listed gun is marked unlocked. A non-empty old list replaces the current
    /// gun list entirely. After the new data is saved, the old key is removed so the migration does
    /// not repeat. A read error simply continues; a failed save or removal calls onFail.
    /// </summary>
    public void GetOldGunData(Action onComplete = null, Action onFail = null)
    {
        Singleton<PlayFabManager>.Instance.GetPlayerData("Guns", delegate (string res)
        {
            OldGunDataOnServer oldGunDataOnServer = new OldGunDataOnServer();
            oldGunDataOnServer = JsonConvert.DeserializeObject<OldGunDataOnServer>(res);
            // An empty legacy list leaves the current guns as they are, but the save and key
            // removal below still run.
            if (oldGunDataOnServer.ListGun.Count > 0)
            {
                dataOnServer.ListGun.Clear();
                foreach (OldGunDataOnServer.GunData oldGunData in oldGunDataOnServer.ListGun)
                {
                    GunDataOnServer gunDataOnServer = new GunDataOnServer();
                    gunDataOnServer.GunID = oldGunData.GunID;
                    gunDataOnServer.UpgradedTimes[0] = oldGunData.UpgradedTimes;
                    gunDataOnServer.UpgradedTimes[1] = oldGunData.UpgradedTimes;
                    gunDataOnServer.UpgradedTimes[2] = oldGunData.UpgradedTimes;
                    gunDataOnServer.UpgradedTimes[3] = oldGunData.UpgradedTimes;
                    gunDataOnServer.IsUnlocked = true;
                    dataOnServer.ListGun.Add(gunDataOnServer);
                    // Gets the same value on every pass. Because it sits inside the loop, it
                    // changes only when the legacy list has at least one gun.
                    dataOnServer.EquippedGunID = oldGunDataOnServer.EquippedGunID;
                }
            }
            SaveDataOnServer(() => {
                Singleton<PlayFabManager>.Instance.RemovePlayerData("Guns", ()=> {
                    if (onComplete != null) onComplete();
                }, onFail);
            }, onFail);
        }, (error) =>
        {
            // Any read error, including the absence of a legacy record, counts as nothing to
            // migrate.
            if (onComplete != null) onComplete();
        });
    }
    /// <summary>
    /// True when a box with a free timer (TimeToFree other than -1) is due. Counts that went
    /// negative long ago also count as due.
    /// </summary>
    public bool IsCanOpenAnyFragsBox()
    {
        foreach (var item in Singleton<GunDataController>.Instance.listFragsBox)
        {
            if (item.TimeToFree == -1) continue;
            if (item.TimeRemainingToFreeOpen <= 0)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Returns true at the first locked gun whose frags cover its unlock Price.
    /// </summary>
    public bool IsCanUnlockAnyGun()
    {
        foreach (var item in listGunData)
        {
            if(item.IsUnlocked)
            {
                continue;
            }
            if (item.IsUnlocked == false && item.Frags >= item.Price)
            {
                Debug.Log("IsCanUnlockAnyGun");
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Returns true at the first unlocked gun that can afford a breakthrough and is still below
    /// MaxBreakthroughTimes.
    /// </summary>
    public bool IsCanBreakthroughAnyGun()
    {
        foreach (var item in listGunData)
        {
            if (item.IsUnlocked == false)
            {
                continue;
            }
            if (item.IsUnlocked)
            {
                int breakthroughPrice = GetPriceBreakthrough(item.ID);
                if (item.Frags >= breakthroughPrice
                    && item.BreakthroughTimes < baseData.MaxBreakthroughTimes)
                {
                    return true;
                }
            }

        }
        return false;
    }
    /// <summary>
    /// True when some unlocked gun has a stat whose next upgrade costs no more than the current
    /// gold and whose count is still below MaxUpgradeTimes. The loop index serves as both the
    /// ValueType and the UpgradedTimes index.
    /// </summary>
    public bool IsCanUpgradeGun()
    {
        foreach (var item in listGunData)
        {
            if (item.IsUnlocked == false)
            {
                continue;
            }
            for (int i = 0; i < 4; i++)
            {
                int upgradePrice = GetPriceForNextUpgrade(item.ID, (ValueType)i);
                if (upgradePrice <= Singleton<CurrencyController>.Instance.Gold
                    && item.UpgradedTimes[i] < baseData.MaxUpgradeTimes)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Highest numeric suffix among unlocked gun IDs, or 0 when no gun is unlocked. Example:
    /// unlocked Gun_02 and Gun_07 give 7. Each unlocked ID needs an underscore followed by an
    /// integer, or the index or int.Parse throws.
    /// </summary>
    public int GetMaxOwnGunIndex()
    {
        int maxGunIndex = 0;
        foreach (var item in listGunData)
        {
            if (item.IsUnlocked)
            {
                int index = int.Parse(item.ID.ToString().Split('_')[1]);
                if (index > maxGunIndex)
                {
                    maxGunIndex = index;
                }
            }
        }
        return maxGunIndex;
    }
}
