/*
 * Keeps the player's gemstones and gemstone chests by merging two stores: gemstone and chest
 * definitions read from title data, and per-player owned gemstones and chest free-open times read
 * from player data, both through PlayFabManager. SetData joins them into display lists (all owned,
 * set into a slot, not set), chest view data with seconds left until a free open, and summed stat
 * totals, then refreshes the gun, second weapon and character controllers. Every change (setting,
 * removing, adding, upgrading, starting a chest timer) edits dataOnServer, runs SetData again and
 * saves the whole player record. A repeating one-second invoke counts chest timers down and raises
 * UI alerts when one expires.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using ExtensionPlugins;
using Newtonsoft.Json;
using I2.Loc;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Gemstone IDs follow BaseID_Level_Slot, for example "Gemstone_Main_Damage_1_-1", where BaseID
/// itself has three underscore parts and Slot -1 means not set into a slot.
/// </summary>
public class GemstoneDataController : Singleton<GemstoneDataController>
{
    /// <summary>
    /// Title-wide definitions, replaced whole by GetBaseDataOnServer; each field is held in an
    /// Obscured type and the JSON converters map it to and from a plain value.
    /// </summary>
    [Serializable]
    public class BaseData
    {
        [JsonConverter(typeof(ToInt))] public ObscuredInt MaxLevelGemstone = 12;
        public List<Gemstone> ListGemstone = new List<Gemstone>();
        public List<GemstoneChest> ListGemstoneChest = new List<GemstoneChest>();

        /// <summary>
        /// Definition of one gemstone kind; SetData finds it by matching ID against a saved
        /// gemstone's BaseID.
        /// </summary>
        [Serializable]
        public class Gemstone
        {
            [JsonConverter(typeof(ToString))] public ObscuredString ID = "Gemstone_Main_Damage";

            /// <summary>
            /// Must equal a GemstoneType name, because SetData converts it with Enum.Parse, which
            /// throws on an unknown name.
            /// </summary>
            [JsonConverter(typeof(ToString))] public ObscuredString Type = "Main";

            [JsonConverter(typeof(ToString))] public ObscuredString Name = "Damage";

            [JsonConverter(typeof(ToString))]
            public ObscuredString Description = "Increase <value> damage";

            /// <summary>
            /// Value at level 1; SetData grows it by IncreaseValue for each level above 1.
            /// </summary>
            [JsonConverter(typeof(ToFloat))] public ObscuredFloat Value = 1f;

            [JsonConverter(typeof(ToBool))] public ObscuredBool IsPercentValue = true;

            [JsonConverter(typeof(ToFloat))] public ObscuredFloat IncreaseValue = 50;

            [JsonConverter(typeof(ToBool))] public ObscuredBool IsPercentIncreaseValue = true;

            /// <summary>
            /// Sets upgrade cost: PriceForNextUpgrade = 1 + Level * IncreasePriceForUpgrade, so
            /// level 2 with 1 here needs 3 copies.
            /// </summary>
            [JsonConverter(typeof(ToInt))] public ObscuredInt IncreasePriceForUpgrade = 1;
        }

        /// <summary>
        /// Definition of one chest; SetData builds one GemstoneChestData from each entry.
        /// </summary>
        [Serializable]
        public class GemstoneChest
        {
            [JsonConverter(typeof(ToString))] public ObscuredString ID = "GemstoneChest_01";

            [JsonConverter(typeof(ToString))] public ObscuredString Name = "Gemstone Wood Chest";

            [JsonConverter(typeof(ToString))] public ObscuredString Description = "Contains gemstone lv1-3";

            /// <summary>
            /// GetGemstoneFromChest picks one of these levels with equal chance for the rolled
            /// gemstone.
            /// </summary>
            [JsonConverter(typeof(ToInt))] public ObscuredInt[] GemstoneLevels = new ObscuredInt[] {1, 2, 3};

            [JsonConverter(typeof(ToInt))] public ObscuredInt Price = 100;

            [JsonConverter(typeof(ToString))] public ObscuredString PriceCurrencyCode = "GE";

            /// <summary>
            /// Seconds added to server time when a free open is used; IsCanOpenAnyGemstoneChest
            /// skips chests whose value is -1.
            /// </summary>
            [JsonConverter(typeof(ToInt))] public ObscuredInt TimeToFree = 3600;

            /// <summary>
            /// Passed to RewardDataController.GetRandomRewards; the first reward's ID must have a
            /// GemstoneType name as its second underscore segment.
            /// </summary>
            public RewardDataController.RandomRewardData RandomGemstoneData =
                new RewardDataController.RandomRewardData();
        }
    }

    /// <summary>
    /// Per-player state stored under the "GemstoneData" key and written back whole by
    /// SaveDataOnServer.
    /// </summary>
    [Serializable]
    public class DataOnServer
    {
        public List<Gemstone> ListGemstone = new List<Gemstone>();
        public List<DateTimeToOpenGemstoneChestFree> ListDateTimeToOpenGemstoneChestFree = new List<DateTimeToOpenGemstoneChestFree>();

        [Serializable]
        public class Gemstone
        {
            /// <summary>
            /// Identical unset gemstones share one entry whose ID ends in "_-1" and whose Quantity
            /// counts them; a set gemstone has its own entry ending in its slot number.
            /// </summary>
            [JsonConverter(typeof(ToString))] public ObscuredString ID = "Gemstone_Main_Damage_1_-1";

            [JsonConverter(typeof(ToString))] public ObscuredString BaseID = "Gemstone_Main_Damage";

            [JsonConverter(typeof(ToInt))] public ObscuredInt Level = 1;

            [JsonConverter(typeof(ToInt))] public ObscuredInt Quantity = 1;

            /// <summary>
            /// -1 means not in a slot; listGemstoneSet and listGemstoneNotSet are split on this
            /// value.
            /// </summary>
            [JsonConverter(typeof(ToInt))] public ObscuredInt Slot = 1;
        }
        
        [Serializable]
        public class DateTimeToOpenGemstoneChestFree
        {
            [JsonConverter(typeof(ToString))] public ObscuredString GemstoneChestID = "GemstoneChest_01";
            /// <summary>
            /// Empty means no timer; otherwise the sortable "s" format written by
            /// SetDateTimeToOpenGemstoneChestFree.
            /// </summary>
            [JsonConverter(typeof(ToString))] public ObscuredString DateTimeToOpenFree = string.Empty;
        }
    }

    /// <summary>
    /// Merged view of one saved gemstone with its definition, built by SetData; Value and
    /// PriceForNextUpgrade are computed for the saved level.
    /// </summary>
    [Serializable]
    public class GemstoneData
    {
        public GemstoneType Type;
        public ObscuredString ID = "Gemstone_Main_Damage_1_-1";
        public ObscuredString BaseID = "Gemstone_Main_Damage";
        public ObscuredString Name = "Damage";
        public ObscuredString Description = "Increase <value> damage";
        public ObscuredFloat Value = 1f;
        public ObscuredBool IsPercentValue = true;
        public ObscuredInt Level = 1;
        public ObscuredInt Quantity = 1;
        public ObscuredInt PriceForNextUpgrade = 1;
        public ObscuredInt Slot = 1;
    }

    /// <summary>
    /// TimeRemainingToFreeOpen starts as seconds left and is counted down each second; it becomes
    /// -1 after reaching 0 so the expiry alert fires once.
    /// </summary>
    [Serializable]
    public class GemstoneChestData
    {
        public ObscuredInt TimeRemainingToFreeOpen;
        public ObscuredString DateTimeToOpenFree;
        public ObscuredString ID = "GemstoneChest_01";
        public ObscuredString Name = "Gemstone Wood Chest";
        public ObscuredString Description = "Contains gemstone lv1-3";
        public ObscuredInt[] GemstoneLevels = new ObscuredInt[] {1, 2, 3};
        public ObscuredInt Price = 100;
        public ObscuredString PriceCurrencyCode = "GE";
        public ObscuredInt TimeToFree = 3600;

        public RewardDataController.RandomRewardData RandomGemstoneData =
            new RewardDataController.RandomRewardData();
    }

    /// <summary>
    /// Names must match the definitions' Type strings and the second segment of gemstone IDs, since
    /// both are parsed into this enum.
    /// </summary>
    public enum GemstoneType
    {
        Main = 0,
        ExtraBase = 1,
        ExtraAttack = 2
    }

    /// <summary>
    /// Per-stat sums over gemstones set into slots, rebuilt from zero by GetTotalValues.
    /// </summary>
    [Serializable]
    public class TotalValuesGet
    {
        public ObscuredFloat Damage = 0;
        public ObscuredFloat AttackSpeed = 0;
        public ObscuredFloat Accuracy = 0;
        public ObscuredFloat Critical = 0;
        public ObscuredFloat Health = 0;
        public ObscuredFloat Armor = 0;
        public ObscuredFloat MoveSpeed = 0;
        public ObscuredFloat Dodge = 0;
    }
    
    [Serializable]
    public class TimeRemainingToOpenGemstoneChest
    {
        ObscuredString gemstoneChestID;
        ObscuredInt timeRemaining;
    }

    private const string KEYBASEDATAONSERVER = "GemstoneBaseData";
    private const string KEYDATAONSERVER = "GemstoneData";

    /// <summary>
    /// Starts with empty lists, so SetData in Awake builds nothing until GetAndSetData loads real
    /// data.
    /// </summary>
    public BaseData baseData = new BaseData();
    public DataOnServer dataOnServer = new DataOnServer();

    /// <summary>
    /// Rebuilt by SetData; GetListGemstoneSet and GetListGemstoneNotSet clear the previous list
    /// objects and then assign new ones, so a caller holding an old reference ends up with an empty
    /// list.
    /// </summary>
    public List<GemstoneData> listGemstoneOwns = new List<GemstoneData>();
    public List<GemstoneData> listGemstoneSet = new List<GemstoneData>();
    public List<GemstoneData> listGemstoneNotSet = new List<GemstoneData>();

    public List<GemstoneChestData> listGemstoneChest = new List<GemstoneChestData>();
    public TotalValuesGet totalValuesGet = new TotalValuesGet();

    public List<TimeRemainingToOpenGemstoneChest> listTimeRemaining = new List<TimeRemainingToOpenGemstoneChest>();
    //Functions
    #region Main Functions

    private void Awake()
    {
        // Runs with whatever data is loaded at that moment and also starts the one-second chest
        // countdown.
        SetData();
    }

    #endregion

    #region Date On Server Functions

    /// <summary>
    /// Base data is loaded first because SetData looks up each saved gemstone's definition in
    /// baseData; onComplete runs only after both loads and SetData, and onFail runs if either load
    /// fails.
    /// </summary>
    public void GetAndSetData(Action onComplete = null, Action onFail = null)
    {
        GetBaseDataOnServer(() =>
        {
            GetDataOnServer(() =>
            {
                SetData();
                if (onComplete != null)
                    onComplete();
            }, () =>
            {
                if (onFail != null)
                    onFail();
            });
        }, () =>
        {
            if (onFail != null)
                onFail();
        });
    }

    public void GetBaseDataOnServer(Action onComplete = null, Action onFail = null)
    {
        Singleton<PlayFabManager>.Instance.GetTitleData(KEYBASEDATAONSERVER,
            (json) =>
            {
                // Replaces baseData whole, so later lookups see only the newly loaded definitions.
                baseData = json.DeserializeObject<BaseData>();
                if (onComplete != null)
                    onComplete();
            }, (error) =>
            {
                if (onFail != null)
                    onFail();
            });
    }

    public void GetDataOnServer(Action onComplete = null, Action onFail = null)
    {
        Singleton<PlayFabManager>.Instance.GetPlayerData(KEYDATAONSERVER,
            (res) =>
            {
                dataOnServer = res.DeserializeObject<DataOnServer>();
                if (onComplete != null)
                    onComplete();
            }, (error) =>
            {
                // "NoData" is treated as success: dataOnServer keeps its current contents, which
                // is empty for a player who has never saved.
                if (error == "NoData")
                {
                    if (onComplete != null)
                        onComplete();
                }
                else if (onFail != null)
                    onFail();
            });
    }

    public void SaveDataOnServer(Action onComplete = null, Action onFail = null)
    {
        // Serializes the whole dataOnServer and overwrites the stored record; the mutating methods
        // call this without callbacks.
        Singleton<PlayFabManager>.Instance.SetPlayerData(KEYDATAONSERVER, dataOnServer.SerializeObject(),
            () =>
            {
                if (onComplete != null)
                    onComplete();
            }, () =>
            {
                // On failure a localized alert is shown before onFail runs.
                DialogController.ShowConfirmAlertDialog(ScriptLocalization.Get("ActionFailed"),
                    ScriptLocalization.Get("ActionFailedContent"),
                    true, false, null, null, "Yes", "No");
                if (onFail != null)
                    onFail();
            });
    }

    #endregion

    #region Set Data

    /// <summary>
    /// Rebuilds every derived list from baseData and dataOnServer; run after any change to either
    /// of them.
    /// </summary>
    public void SetData()
    {
        listGemstoneOwns.Clear();
        listGemstoneSet.Clear();
        listGemstoneNotSet.Clear();
        listGemstoneChest.Clear();

        if (dataOnServer.ListGemstone.Count > 0)
            foreach (var savedGemstone in dataOnServer.ListGemstone)
            {
                // Each saved BaseID needs a matching definition, because the result is used
                // without a null check.
                var gemstoneBaseDataGet = GetGemstoneBaseData(savedGemstone.BaseID);

                var gemStone = new GemstoneData();
                gemStone.ID = savedGemstone.ID;
                gemStone.BaseID = savedGemstone.BaseID;
                gemStone.Type =
                    (GemstoneType) Enum.Parse(typeof(GemstoneType), gemstoneBaseDataGet.Type.ToString());
                gemStone.Name = gemstoneBaseDataGet.Name;
                gemStone.Description = gemstoneBaseDataGet.Description;
                // Percent growth is delegated to Master.IncreaseValues; linear growth adds
                // IncreaseValue per level above 1, so Value 1, IncreaseValue 50 and level 3 give 1
                // + 50 * 2 = 101.
                if (gemstoneBaseDataGet.IsPercentIncreaseValue)
                    gemStone.Value =
                        Master.IncreaseValues(gemstoneBaseDataGet.Value, savedGemstone.Level,
                            gemstoneBaseDataGet.IncreaseValue, true);
                else gemStone.Value = gemstoneBaseDataGet.Value + gemstoneBaseDataGet.IncreaseValue * (savedGemstone.Level - 1);

                gemStone.Slot = savedGemstone.Slot;
                gemStone.Level = savedGemstone.Level;
                gemStone.Quantity = savedGemstone.Quantity;
                // Example: level 1 with IncreasePriceForUpgrade 1 gives 1 + 1 * 1 = 2 copies
                // needed to upgrade.
                gemStone.PriceForNextUpgrade =
                    1 + savedGemstone.Level * gemstoneBaseDataGet.IncreasePriceForUpgrade;

                listGemstoneOwns.Add(gemStone);
            }

        // One entry is built for each chest definition, whether or not the player has a saved
        // timer for it.
        foreach (var chest in baseData.ListGemstoneChest)
        {
            var gemStoneChest = new GemstoneChestData();
            gemStoneChest.ID = chest.ID;
            gemStoneChest.Name = chest.Name;
            gemStoneChest.Description = chest.Description;
            gemStoneChest.GemstoneLevels = chest.GemstoneLevels;
            gemStoneChest.Price = chest.Price;
            gemStoneChest.PriceCurrencyCode = chest.PriceCurrencyCode;
            gemStoneChest.TimeToFree = chest.TimeToFree;
            ObscuredString dateTimeToOpenFree = string.Empty;
            // Uses the player's saved open time for this chest if one exists, otherwise an empty
            // string meaning no timer.
            if (dataOnServer.ListDateTimeToOpenGemstoneChestFree.Find(x=> x.GemstoneChestID == chest.ID) != null)
                dateTimeToOpenFree =
                    dataOnServer.ListDateTimeToOpenGemstoneChestFree.Find(x => x.GemstoneChestID == chest.ID)
                        .DateTimeToOpenFree;
            gemStoneChest.DateTimeToOpenFree = dateTimeToOpenFree;
            
            ObscuredInt timeRemaining = 0;
            if (gemStoneChest.DateTimeToOpenFree != string.Empty)
            {
                // The stored string is the sortable form ("s") written by
                // SetDateTimeToOpenGemstoneChestFree, which DateTime.Parse reads in any culture.
                DateTime dateTimeFree = DateTime.Parse(gemStoneChest.DateTimeToOpenFree);
                // Seconds from server time to the stored time, truncated to int; a stored 10:00:30
                // against a server time of 10:00:00 gives 30.
                timeRemaining = (int)(dateTimeFree - Singleton<StatsDataController>.Instance.serverTime).TotalSeconds;
            }
            else
            {
                timeRemaining = 0;
            }

            // Past times clamp to 0 so the chest counts as openable; the next countdown tick turns
            // 0 into -1 and raises the alert.
            if (timeRemaining < 0)
                timeRemaining = 0;
            
            gemStoneChest.RandomGemstoneData = chest.RandomGemstoneData;
            gemStoneChest.TimeRemainingToFreeOpen = timeRemaining;
            listGemstoneChest.Add(gemStoneChest);
        }

        // Order matters: GetTotalValues reads listGemstoneSet, so the set/not-set split must come
        // first.
        GetListGemstoneSet();
        GetListGemstoneNotSet();
        GetTotalValues();

        // Cancelling first keeps one repeating timer; without it each SetData call would add
        // another and chests would count down several seconds per second.
        CancelInvoke(nameof(TimeRemainingToOpenChestManager));
        InvokeRepeating(nameof(TimeRemainingToOpenChestManager), 1f, 1f);
    }

    /// <summary>
    /// Adds each set gemstone's Value to every stat whose name appears in its ID, then makes the
    /// weapon and character controllers recompute with the new totals.
    /// </summary>
    public void GetTotalValues()
    {
        totalValuesGet = new TotalValuesGet();
        foreach (var gemstoneSetGet in listGemstoneSet)
        {
            if (gemstoneSetGet.ID.ToString().Contains("Damage"))
                totalValuesGet.Damage = (float) totalValuesGet.Damage + (float) gemstoneSetGet.Value;

            if (gemstoneSetGet.ID.ToString().Contains("AttackSpeed"))
                totalValuesGet.AttackSpeed = (float) totalValuesGet.AttackSpeed + (float) gemstoneSetGet.Value;

            if (gemstoneSetGet.ID.ToString().Contains("Accuracy"))
                totalValuesGet.Accuracy = (float) totalValuesGet.Accuracy + (float) gemstoneSetGet.Value;

            if (gemstoneSetGet.ID.ToString().Contains("Critical"))
                totalValuesGet.Critical = (float) totalValuesGet.Critical + (float) gemstoneSetGet.Value;

            if (gemstoneSetGet.ID.ToString().Contains("Health"))
                totalValuesGet.Health = (float) totalValuesGet.Health + (float) gemstoneSetGet.Value;

            if (gemstoneSetGet.ID.ToString().Contains("Armor"))
                totalValuesGet.Armor = (float) totalValuesGet.Armor + (float) gemstoneSetGet.Value;

            if (gemstoneSetGet.ID.ToString().Contains("MoveSpeed"))
                totalValuesGet.MoveSpeed = (float) totalValuesGet.MoveSpeed + (float) gemstoneSetGet.Value;

            if (gemstoneSetGet.ID.ToString().Contains("Dodge"))
                totalValuesGet.Dodge = (float) totalValuesGet.Dodge + (float) gemstoneSetGet.Value;
        }

        // Each dependent controller is refreshed only after it has loaded its own data, and its
        // panel only when one exists in the scene.
        if (Singleton<GunDataController>.Instance.isSetData)
        {
            Singleton<GunDataController>.Instance.SetData();
            if (FindObjectOfType<GunPanelController>() != null)
                FindObjectOfType<GunPanelController>().Set(false);
        }

        if (Singleton<SecondWeaponDataController>.Instance.isSetData)
        {
            Singleton<SecondWeaponDataController>.Instance.SetData();
            if (FindObjectOfType<SecondWeaponPanelController>() != null)
                FindObjectOfType<SecondWeaponPanelController>().Set(false);
        }

        if (Singleton<CharacterDataController>.Instance.isSetData)
        {
            Singleton<CharacterDataController>.Instance.SetData(true);
            if (FindObjectOfType<CharacterPanelController>() != null)
                FindObjectOfType<CharacterPanelController>().Set();
        }
    }

    /// <summary>
    /// Returns null when no definition has this ID.
    /// </summary>
    public GemstoneDataController.BaseData.Gemstone GetGemstoneBaseData(string gemstoneID)
    {
        return baseData.ListGemstone.Find(x => x.ID == gemstoneID);
    }

    /// <summary>
    /// Searches only the merged owned list, so it reflects the last SetData.
    /// </summary>
    public GemstoneData GetGemstoneData(string gemstoneID)
    {
        return listGemstoneOwns.Find(x => x.ID == gemstoneID);
    }

    public DataOnServer.Gemstone GetGemstoneDataOnServer(string gemstoneID)
    {
        return dataOnServer.ListGemstone.Find(x => x.ID == gemstoneID);
    }

    /// <summary>
    /// Set gemstones are those whose Slot is not -1.
    /// </summary>
    public List<GemstoneData> GetListGemstoneSet()
    {
        listGemstoneSet.Clear();
        listGemstoneSet = listGemstoneOwns.FindAll(x => x.Slot != -1);
        return listGemstoneSet;
    }

    public List<GemstoneData> GetListGemstoneNotSet()
    {
        listGemstoneNotSet.Clear();
        listGemstoneNotSet = listGemstoneOwns.FindAll(x => x.Slot == -1);
        return listGemstoneNotSet;
    }

    /// <summary>
    /// Matches by the type name appearing in the ID, so ExtraBase selects
    /// "Gemstone_ExtraBase_Health_2_-1".
    /// </summary>
    public List<GemstoneData> GetListGemstoneNotSetByType(GemstoneType type)
    {
        var gemstonesOfType = new List<GemstoneData>();
        gemstonesOfType = listGemstoneNotSet.FindAll(x => x.ID.ToString().Contains(type.ToString()));
        return gemstonesOfType;
    }

    /// <summary>
    /// Takes one copy out of the stack named by gemstoneData.ID and creates a separate entry for
    /// the slot; a stack "Gemstone_Main_Damage_2_-1" of 3 put into slot 1 leaves 2 there and adds
    /// "Gemstone_Main_Damage_2_1" with Quantity 1.
    /// </summary>
    public void SetGemstoneToSlot(GemstoneData gemstoneData, int slot)
    {
        var newGemstone = new DataOnServer.Gemstone();

        // When this is the last copy, the stack entry is removed instead of dropping to zero.
        if (gemstoneData.Quantity > 1)
        {
            var gemstoneDataOnServer = dataOnServer.ListGemstone.Find(x => x.ID == gemstoneData.ID);
            gemstoneDataOnServer.Quantity = gemstoneDataOnServer.Quantity - 1;
        }
        else
        {
            dataOnServer.ListGemstone.Remove(dataOnServer.ListGemstone.Find(x => x.ID == gemstoneData.ID));
        }

        newGemstone.ID = gemstoneData.BaseID + "_" + gemstoneData.Level + "_" + slot;
        newGemstone.BaseID = gemstoneData.BaseID;
        newGemstone.Level = gemstoneData.Level;
        newGemstone.Slot = slot;
        newGemstone.Quantity = 1;
        dataOnServer.ListGemstone.Add(newGemstone);

        SetData();
        SaveDataOnServer();
    }

    /// <summary>
    /// Moves a slotted gemstone back to the unset pool: it merges into an existing unset stack of
    /// the same BaseID and level, or else the entry itself is rewritten with Slot -1 and the unset
    /// ID.
    /// </summary>
    public void RemoveGemstoneFromSlot(string gemstoneID)
    {
        var gemstoneDataOnServer = GetGemstoneDataOnServer(gemstoneID);
        // For "Gemstone_Main_Damage_2_1" this gives "Gemstone_Main_Damage_2_-1".
        var newGemstoneID = gemstoneDataOnServer.BaseID + "_" + gemstoneDataOnServer.Level + "_-1";
        var gemstoneDataOnServerNotSetSlot = GetGemstoneDataOnServer(newGemstoneID);

        if (GetGemstoneDataOnServer(newGemstoneID) != null)
        {
            gemstoneDataOnServerNotSetSlot.Quantity =
                gemstoneDataOnServerNotSetSlot.Quantity + gemstoneDataOnServer.Quantity;
            dataOnServer.ListGemstone.Remove(gemstoneDataOnServer);
        }
        else
        {
            gemstoneDataOnServer.Slot = -1;
            gemstoneDataOnServer.ID = newGemstoneID;
        }

        SetData();
        SaveDataOnServer();
    }

    /// <summary>
    /// An existing entry with this exact ID just gains quantity; otherwise the ID is split on '_'
    /// and needs at least four parts, the first three forming BaseID and the fourth a whole-number
    /// level, or int.Parse throws.
    /// </summary>
    public void AddGemstone(string gemstoneID, int quantity = 1)
    {
        if (GetGemstoneDataOnServer(gemstoneID) != null)
            GetGemstoneDataOnServer(gemstoneID).Quantity += quantity;
        else
        {
            var gemstoneDataOnServer = new DataOnServer.Gemstone();
            gemstoneDataOnServer.ID = gemstoneID;
            gemstoneDataOnServer.BaseID = gemstoneID.Split('_')[0] + "_" + gemstoneID.Split('_')[1] + "_" +
                                          gemstoneID.Split('_')[2];
            gemstoneDataOnServer.Level = int.Parse(gemstoneID.Split('_')[3]);
            // New entries are always unset, whatever slot the ID's last segment names.
            gemstoneDataOnServer.Slot = -1;
            gemstoneDataOnServer.Quantity = quantity;
            dataOnServer.ListGemstone.Add(gemstoneDataOnServer);
        }

        SetData();
        SaveDataOnServer();
        // Refreshes alerts so the new gemstone's upgrade availability shows; the gun alert is
        // checked only when the menu has no panel open.
        if (FindObjectOfType<GemstoneDialog>() != null)
            FindObjectOfType<GemstoneDialog>().CheckAlert();
        if (FindObjectOfType<UIMenuController>() != null && Singleton<UIMenuController>.Instance.assignObjects.panels.current == null)
            if (FindObjectOfType<AlertController>() != null)
                FindObjectOfType<AlertController>().CheckGun();
    }

    /// <summary>
    /// Trades PriceForNextUpgrade copies of a gemstone for one copy of the next level in the unset
    /// pool and returns the new ID, or an empty string when there are not enough copies; level 1
    /// with price 2 and Quantity 5 leaves 3 at level 1 and adds one at level 2.
    /// </summary>
    public string UpgradeGemstone(string gemstoneID)
    {
        var newGemstoneID = string.Empty;
        // The ID must be in listGemstoneOwns, since the result is dereferenced without a null
        // check.
        var gemstoneGet = GetGemstoneData(gemstoneID);
        if (gemstoneGet.Quantity >= gemstoneGet.PriceForNextUpgrade)
        {
            var levelIDNew = gemstoneGet.Level + 1;
            newGemstoneID = gemstoneGet.BaseID + "_" + levelIDNew + "_-1";
            if (GetGemstoneDataOnServer(newGemstoneID) != null)
                GetGemstoneDataOnServer(newGemstoneID).Quantity =
                    GetGemstoneDataOnServer(newGemstoneID).Quantity + 1;
            else
            {
                var gemstoneDataOnServer = new DataOnServer.Gemstone();
                gemstoneDataOnServer.ID = gemstoneGet.BaseID + "_" + levelIDNew + "_-1";
                gemstoneDataOnServer.BaseID = gemstoneGet.BaseID;
                gemstoneDataOnServer.Level = levelIDNew;
                gemstoneDataOnServer.Quantity = 1;
                gemstoneDataOnServer.Slot = -1;
                dataOnServer.ListGemstone.Add(gemstoneDataOnServer);
            }

            // A remainder of 0 removes the entry entirely rather than keeping an empty stack.
            var quantityRest = gemstoneGet.Quantity - gemstoneGet.PriceForNextUpgrade;
            if (quantityRest > 0)
                GetGemstoneDataOnServer(gemstoneID).Quantity = quantityRest;

            else
                dataOnServer.ListGemstone.Remove(GetGemstoneDataOnServer(gemstoneID));

            SetData();
            SaveDataOnServer();
        }

        return newGemstoneID;
    }

    #endregion

    #region Gemstone Functions

    /// <summary>
    /// Sum of the levels of slotted gemstones as of the last SetData; levels 2 and 3 set give 5,
    /// and nothing set gives 0.
    /// </summary>
    public int GetTotalScore()
    {
        var score = 0;
        if (listGemstoneSet.Count > 0)
            foreach (var gemstoneDataGet in listGemstoneSet)
            {
                score += gemstoneDataGet.Level;
            }

        return score;
    }

    #endregion

    #region Gemstone Chest Functions

    public void GetRemainTimeToOpenGemstoneChest(string gemstoneChestID)
    {
        listTimeRemaining.Clear();
    }

    /// <summary>
    /// Returns null when the chest ID is not in the current chest list.
    /// </summary>
    public GemstoneChestData GetGemstoneChestData(string chestID)
    {
        return listGemstoneChest.Find(x=> x.ID == chestID);
    }
    
    /// <summary>
    /// Rolls rewards from the chest's table and rewrites only the first reward's ID into a full
    /// gemstone ID by appending a random stat allowed for its type, a random chest level and "_-1",
    /// the same shape AddGemstone parses.
    /// </summary>
    public List<RewardDataController.RewardData> GetGemstoneFromChest(string chestID)
    {
        var gemstoneChestData = GetGemstoneChestData(chestID);
        var rewards = Singleton<RewardDataController>.Instance.GetRandomRewards(gemstoneChestData.RandomGemstoneData,0);
        // The first reward's ID must have a GemstoneType name as its second segment, such as
        // "Gemstone_ExtraAttack".
        var type = (GemstoneType) Enum.Parse(typeof(GemstoneType),
           rewards[0].RewardID.ToString().Split('_')[1]);
       
        // Main draws from all eight stats; ExtraAttack from the four attack stats; ExtraBase from
        // the four base stats.
        var listStatusMain = new List<string> {"Damage","AttackSpeed","Accuracy","Critical","Health","Armor","MoveSpeed","Dodge"};
        var listStatusForAttackLine = new List<string> {"Damage","AttackSpeed","Accuracy","Critical"};
        var listStatusForBaseLine = new List<string> {"Health","Armor","MoveSpeed","Dodge"};

        // Random.Range with int arguments excludes the upper bound, so every listed level can be
        // picked.
        var levelRandom = (int) gemstoneChestData.GemstoneLevels[Random.Range(0, gemstoneChestData.GemstoneLevels.Length)];
        var newID = (string) rewards[0].RewardID;
        switch (type)
        {
            case GemstoneType.Main:
                // Example: "Gemstone_Main" with Damage and level 2 becomes
                // "Gemstone_Main_Damage_2_-1".
                newID = newID + "_" + listStatusMain[Random.Range(0, listStatusMain.Count)] + "_" + levelRandom + "_-1";
                break;
            case GemstoneType.ExtraAttack:
                newID = newID + "_" + listStatusForAttackLine[Random.Range(0, listStatusForAttackLine.Count)] + "_" + levelRandom + "_-1";
                break;
            case GemstoneType.ExtraBase:
                newID = newID + "_" + listStatusForBaseLine[Random.Range(0, listStatusForBaseLine.Count)] + "_" + levelRandom + "_-1";
                break;
        }

        rewards[0].RewardID = newID;
        Debug.Log("New ID: " + newID);
        return rewards;
    }

    /// <summary>
    /// Requests server time first, then in the callback sets this chest's free-open time to
    /// serverTime plus the chest's TimeToFree, inserting or updating the saved entry, and rebuilds
    /// and saves.
    /// </summary>
    public void SetDateTimeToOpenGemstoneChestFree(string gemstoneChestID)
    {
        Debug.Log("SetDateTimeToOpenGemstoneChestFree: " + gemstoneChestID);
         Singleton<StatsDataController>.Instance.GetDateTimeOnServer ((dateTime) => {
             // The chest ID must exist in baseData, because Find's result is used directly.
             var dateTimeToOpenFree = Singleton<StatsDataController>.Instance.serverTime.AddSeconds((int) baseData
                 .ListGemstoneChest.Find(x => x.ID == gemstoneChestID).TimeToFree);
             Debug.Log("SetDateTimeToOpenGemstoneChestFree: " + gemstoneChestID +"-"+ dateTimeToOpenFree);
             if (dataOnServer.ListDateTimeToOpenGemstoneChestFree.Find(x => x.GemstoneChestID == gemstoneChestID) != null)
             {
                 Debug.Log("SetDateTimeToOpenGemstoneChestFree 2: " + gemstoneChestID +"-"+ dateTimeToOpenFree);
                 // The "s" format is what SetData parses back when computing seconds remaining.
                 dataOnServer.ListDateTimeToOpenGemstoneChestFree
                     .Find(x => x.GemstoneChestID == gemstoneChestID).DateTimeToOpenFree = dateTimeToOpenFree.ToString("s");
             }
             else
             {
                 var newDateTimeToOpenGemstoneChestFree = new GemstoneDataController.DataOnServer.DateTimeToOpenGemstoneChestFree();
                 newDateTimeToOpenGemstoneChestFree.GemstoneChestID = gemstoneChestID;
                 newDateTimeToOpenGemstoneChestFree.DateTimeToOpenFree = dateTimeToOpenFree.ToString("s");
                 dataOnServer.ListDateTimeToOpenGemstoneChestFree.Add(newDateTimeToOpenGemstoneChestFree);
             }
          
             SetData();
             SaveDataOnServer();
            });
    }
    
    /// <summary>
    /// Called once per second; positive timers drop by one, and a timer seen at 0 becomes -1 with
    /// the UI alerts refreshed, so a timer going 2, 1, 0, -1 alerts exactly once.
    /// </summary>
    private void TimeRemainingToOpenChestManager()
    {
        foreach (var chest in listGemstoneChest)
        {
            if (chest.TimeRemainingToFreeOpen > 0)
                chest.TimeRemainingToFreeOpen--;
            else if (chest.TimeRemainingToFreeOpen == 0)
            {
                chest.TimeRemainingToFreeOpen = -1;
                if (FindObjectOfType<GemstoneDialog>() != null)
                    FindObjectOfType<GemstoneDialog>().CheckAlert();
                if (FindObjectOfType<UIMenuController>() != null && Singleton<UIMenuController>.Instance.assignObjects.panels.current == null)
                    if (FindObjectOfType<AlertController>() != null)
                        FindObjectOfType<AlertController>().CheckGun();
            }
        }
    }

    /// <summary>
    /// True if any chest that allows free opening has 0 or -1 seconds left; false for an empty
    /// list.
    /// </summary>
    public bool IsCanOpenAnyGemstoneChest()
    {
        foreach (var chest in listGemstoneChest)
        {
            if (chest.TimeToFree == -1)
                continue;

            if (chest.TimeRemainingToFreeOpen <= 0)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Only unset gemstones are checked, using the same quantity test as UpgradeGemstone.
    /// </summary>
    public bool IsCanUpgradeAnyGemstone()
    {
        foreach (var gemstone in listGemstoneNotSet)
        {
            if (gemstone.Quantity >= gemstone.PriceForNextUpgrade)
                return true;
        }

        return false;
    }

    #endregion
}
