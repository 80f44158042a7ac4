/*
 * Builds the game's second-weapon state by merging title-wide base data with the player's own
 * saved entries, then exposes it to menus, shops and alerts. GetAndSetData loads base data, then
 * player data, then migrates any old-format save, and finally calls SetData. SetData rebuilds
 * listSecondWeaponData (stats with upgrade, breakthrough and gemstone bonuses) and listFragsBox
 * (chest timers), and restarts a one-second countdown. Every mutating call (upgrade, breakthrough,
 * buy, unlock, frag changes, chest timers) edits dataOnServer, reruns SetData so the derived lists
 * match, and writes the whole dataOnServer back under one player-data key. The query and price
 * methods read only the derived lists, so they need SetData to have run first.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using ExtensionPlugins;
using I2.Loc;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Reached from elsewhere through Singleton&lt;SecondWeaponDataController&gt;.Instance. The two
/// loaded stores are baseData and dataOnServer; everything else on the class is derived from them
/// by SetData.
/// </summary>
public class SecondWeaponDataController : Singleton<SecondWeaponDataController>
{
    /// <summary>
    /// Not stored anywhere. SetData picks it from the ID prefix before the first underscore, so
    /// "Sword_02" gives Sword and any other prefix gives Axe.
    /// </summary>
    public enum Types
    {
        Sword,
        Axe
    }

    /// <summary>
    /// The integer value of each member is also the index into UpgradedTimes: Damage 0, AttackSpeed
    /// 1, Accuracy 2, Critical 3. SetData, GetPriceForNextUpgrade and IsCanUpgradeSecondWeapon all
    /// rely on this order.
    /// </summary>
    public enum ValueType
    {
        Damage,
        AttackSpeed,
        Accuracy,
        Critical
    }

    /// <summary>
    /// Title-data key read by GetBaseDataOnServer; the JSON under it replaces baseData as a whole.
    /// </summary>
    private const string KEYBASEDATAONSERVER = "SecondWeaponBaseData_2.0";

    /// <summary>
    /// Player-data key for dataOnServer. SaveDataOnServer always writes the whole object, never a
    /// single weapon.
    /// </summary>
    private const string KEYDATAONSERVER = "SecondWeapons_2.0";

    /// <summary>
    /// The player's own progress and the only state that is saved. Counts such as upgrades,
    /// breakthroughs and frags are changed here first, then copied into the derived lists by
    /// SetData.
    /// </summary>
    public DataOnServer dataOnServer = new DataOnServer();

    /// <summary>
    /// Rebuilt by each SetData; between rebuilds the one-second countdown lowers
    /// TimeRemainingToFreeOpen in place.
    /// </summary>
    public List<FragsBoxData> listFragsBox = new List<FragsBoxData>();

    /// <summary>
    /// One entry per weapon, rebuilt by GetRatingOfValuesOfSecondWeapons from listSecondWeaponData.
    /// </summary>
    public List<RatingValuesOfSecondWeapon> ratingValuesOfSecondWeapons = new List<RatingValuesOfSecondWeapon>();

    /// <summary>
    /// Shared configuration: weapon stats, upgrade and breakthrough percentages, limits and chest
    /// definitions.
    /// </summary>
    public BaseData baseData = new BaseData();

    /// <summary>
    /// One entry per weapon in baseData.listSecondWeapon, in that order. A saved weapon whose ID
    /// has no base entry is left out.
    /// </summary>
    public List<SecondWeaponData> listSecondWeaponData = new List<SecondWeaponData>();

    /// <summary>
    /// Set to true at the end of SetData; nothing in this class sets it back to false.
    /// </summary>
    public ObscuredBool isSetData = false;

    /// <summary>
    /// Root of what is saved under KEYDATAONSERVER.
    /// </summary>
    [Serializable]
    public class DataOnServer
    {
        [JsonConverter(typeof(ToString))]
        public ObscuredString EquippedSecondWeaponID = "Sword_01";

        /// <summary>
        /// Holds at most what the mutating methods add; they look an entry up by ID before creating
        /// one, so each ID is added once.
        /// </summary>
        public List<SecondWeaponDataOnServer> ListSecondWeapon = new List<SecondWeaponDataOnServer>();

        /// <summary>
        /// One entry per chest that has had a free open started. A chest without an entry counts as
        /// ready.
        /// </summary>
        public List<DateTimeToOpenFragsBoxFree> ListDateTimeToOpenFragsBoxFree = new List<DateTimeToOpenFragsBoxFree>();
    }

    [Serializable]
    public class SecondWeaponDataOnServer
    {
        [JsonConverter(typeof(ToString))]
        public ObscuredString SecondWeaponID = string.Empty;

        /// <summary>
        /// Four slots, indexed by ValueType. SetData reads slots 0 to 3 directly, so a saved list
        /// shorter than four would break it.
        /// </summary>
        [JsonConverter(typeof(ToListInt))]
        public List<ObscuredInt> UpgradedTimes = new List<ObscuredInt>()
        {
            0,
            0,
            0,
            0
        };

        [JsonConverter(typeof(ToInt))]
        public ObscuredInt BreakthroughTimes = 0;

        [JsonConverter(typeof(ToInt))]
        public ObscuredInt Frags = 0;

        /// <summary>
        /// Defaults to false, so an entry created only to hold frags (AddSecondWeaponFrags) stays
        /// locked until UnlockSecondWeapon runs.
        /// </summary>
        [JsonConverter(typeof(ToBool))]
        public ObscuredBool IsUnlocked;
    }

    [Serializable]
    public class DateTimeToOpenFragsBoxFree
    {
        [JsonConverter(typeof(ToString))]
        public ObscuredString FragsBoxID = "GemstoneChest_01";

        /// <summary>
        /// Written in the sortable form ("s") and read back with DateTime.Parse, which reads it in
        /// any device culture. An empty value means no timer has been started, which SetData
        /// turns into 0 seconds remaining, so the chest can be opened.
        /// </summary>
        [JsonConverter(typeof(ToString))]
        public ObscuredString DateTimeToOpenFree = string.Empty;
    }

    /// <summary>
    /// Deserialized from KEYBASEDATAONSERVER; these field defaults apply only to keys missing from
    /// that JSON.
    /// </summary>
    [Serializable]
    public class BaseData
    {
        /// <summary>
        /// Percent of the base value added per upgrade step of that stat. Steps add linearly: 5
        /// Damage upgrades at 3% on base 30 add 30 × 0.03 × 5 = 4.5.
        /// </summary>
        [Serializable]
        public class PercentIncreasePerUpgrade
        {
            [JsonConverter(typeof(ToFloat))]
            public ObscuredFloat Damage = 3f;

            [JsonConverter(typeof(ToFloat))]
            public ObscuredFloat FireRate = 0.5f;

            [JsonConverter(typeof(ToFloat))]
            public ObscuredFloat Accuracy = 1f;

            [JsonConverter(typeof(ToFloat))]
            public ObscuredFloat Critical = 2f;
        }

        /// <summary>
        /// Percent of the base value added per breakthrough; one breakthrough count raises all four
        /// stats together.
        /// </summary>
        [Serializable]
        public class PercentIncreasePerBreakthrough
        {
            [JsonConverter(typeof(ToFloat))]
            public ObscuredFloat Damage = 4f;

            [JsonConverter(typeof(ToFloat))]
            public ObscuredFloat FireRate = 1f;

            [JsonConverter(typeof(ToFloat))]
            public ObscuredFloat Accuracy = 1f;

            [JsonConverter(typeof(ToFloat))]
            public ObscuredFloat Critical = 2f;
        }

        [Serializable]
        public class FragsData
        {
            [Serializable]
            public class FragsBox
            {
                [JsonConverter(typeof(ToString))]
                public ObscuredString ID = "SecondWeaponFragsBoxID_01";

                [JsonConverter(typeof(ToString))]
                public ObscuredString Name = "SecondWeapon Frags Box Normal";

                [JsonConverter(typeof(ToInt))]
                public ObscuredInt Price = 50;

                [JsonConverter(typeof(ToString))]
                public ObscuredString PriceCurrencyCode = "GE";

                /// <summary>
                /// Seconds added to server time when a free open starts. IsCanOpenAnyFragsBox skips
                /// boxes whose value is -1.
                /// </summary>
                [JsonConverter(typeof(ToInt))]
                public ObscuredInt TimeToFree = 3600;

                /// <summary>
                /// Copied by reference into FragsBoxData by SetData;
                /// GetListFragsInSecondWeaponFragsBox reads its reward IDs.
                /// </summary>
                public RewardDataController.RandomRewardData RandomFragsData = new RewardDataController.RandomRewardData();
            }

            public List<FragsBox> ListFragsBox = new List<FragsBox>();
        }

        public List<SecondWeaponBaseData> listSecondWeapon = new List<SecondWeaponBaseData>();

        /// <summary>
        /// In this class only IsCanUpgradeSecondWeapon compares against it.
        /// </summary>
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt MaxUpgradeTimes = 30;

        /// <summary>
        /// In this class only IsCanBreakthroughAnySecondWeapon compares against it.
        /// </summary>
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt MaxBreakthroughTimes = 30;

        public PercentIncreasePerUpgrade percentIncreasePerUpgrade = new PercentIncreasePerUpgrade();

        public PercentIncreasePerBreakthrough percentIncreasePerBreakthrough = new PercentIncreasePerBreakthrough();

        /// <summary>
        /// Passed with FirstPriceUpgrade and the stat's upgrade count to Master.IncreaseValues in
        /// GetPriceForNextUpgrade.
        /// </summary>
        [JsonConverter(typeof(ToFloat))]
        public ObscuredFloat percentPriceIncreasePerUpgrade = 30f;

        public FragsData fragsData = new FragsData();
    }

    /// <summary>
    /// ID must look like "&lt;Type&gt;_&lt;number&gt;": SetData reads the part before the
    /// underscore and GetMaxOwnSecondWeaponIndex parses the part after it.
    /// </summary>
    [Serializable]
    public class SecondWeaponBaseData
    {
        [JsonConverter(typeof(ToString))]
        public ObscuredString ID = "Sword_01";

        [JsonConverter(typeof(ToString))]
        public ObscuredString Name = "Lase Sword";

        [JsonConverter(typeof(ToFloat))]
        public ObscuredFloat Damage = 30f;

        /// <summary>
        /// Becomes the AttackSpeed stat in SecondWeaponData.
        /// </summary>
        [JsonConverter(typeof(ToFloat))]
        public ObscuredFloat FireRate = 80f;

        [JsonConverter(typeof(ToFloat))]
        public ObscuredFloat Accuracy = 75f;

        /// <summary>
        /// The gemstone critical bonus is added to this as a flat amount, not as a percent of it.
        /// </summary>
        [JsonConverter(typeof(ToFloat))]
        public ObscuredFloat Critical = 2f;

        [JsonConverter(typeof(ToString))]
        public ObscuredString Ability = "None";

        [JsonConverter(typeof(ToFloat))]
        public ObscuredFloat[] OtherParameters;

        /// <summary>
        /// Frags needed to unlock the weapon; BuySecondWeapon and IsCanUnlockAnySecondWeapon
        /// compare Frags against it.
        /// </summary>
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt Price = 10;

        [JsonConverter(typeof(ToInt))]
        public ObscuredInt LevelRequire;

        [JsonConverter(typeof(ToBool))]
        public ObscuredBool RequireFragsToUnlock = true;

        [JsonConverter(typeof(ToInt))]
        public ObscuredInt FirstPriceUpgrade = 100;

        /// <summary>
        /// Breakthrough cost in frags before any breakthrough; GetPriceBreakthrough adds
        /// IncreasePricePerBreakthough per breakthrough done.
        /// </summary>
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt FirstPriceBreakthrough = 5;

        [JsonConverter(typeof(ToInt))]
        public ObscuredInt IncreasePricePerBreakthough = 1;
    }

    /// <summary>
    /// Derived view built by SetData from one base entry and the matching saved entry; changing it
    /// does not change what is saved.
    /// </summary>
    [Serializable]
    public class SecondWeaponData
    {
        /// <summary>
        /// Base comes from base data. Upgrade is the upgrade bonus plus the gemstone bonus.
        /// Breakthrough is the breakthrough bonus. Final is their sum. SetData rounds all
        /// of them except Base to two decimals.
        /// </summary>
        [Serializable]
        public class ValueDetail
        {
            public ObscuredFloat Final;

            public ObscuredFloat Base;

            public ObscuredFloat Upgrade;

            public ObscuredFloat Breakthrough;
        }

        public ObscuredString ID;

        public ObscuredString Name;

        public Types Type;

        public ValueDetail Damage = new ValueDetail();

        public ValueDetail AttackSpeed = new ValueDetail();

        public ValueDetail Accuracy = new ValueDetail();

        public ValueDetail Critical = new ValueDetail();

        public ObscuredString Ability = "None";

        public ObscuredFloat[] OtherParameters;

        /// <summary>
        /// When the player has a saved entry, SetData assigns that entry's list itself, so this and
        /// the saved UpgradedTimes are the same List object.
        /// </summary>
        public List<ObscuredInt> UpgradedTimes = new List<ObscuredInt>();

        public ObscuredInt BreakthroughTimes;

        public ObscuredInt LevelRequire;

        public ObscuredInt Price;

        public ObscuredInt Frags;

        public ObscuredBool IsUnlocked;

        public ObscuredBool RequireFragsToUnlock = true;

        public ObscuredInt FirstPriceUpgrade = 100;

        public ObscuredInt FirstPriceBreakthrough = 5;

        public ObscuredInt IncreasePricePerBreakthough = 1;
    }

    /// <summary>
    /// Per-chest view built by SetData from base chest data plus the player's timer.
    /// </summary>
    [Serializable]
    public class FragsBoxData
    {
        public ObscuredString ID = "SecondWeaponFragsBox_1";

        public ObscuredString Name = "SecondWeapon Frags Box Normal";

        public ObscuredInt Price = 50;

        public ObscuredString PriceCurrencyCode = "GE";

        public ObscuredInt TimeToFree = 3600;

        /// <summary>
        /// SetData always overwrites this default with the saved value or an empty string.
        /// </summary>
        public ObscuredString DateTimeToOpenFree = "12:00:00 03/12/2018";

        /// <summary>
        /// Seconds until a free open. Positive counts down each second; 0 means ready and not yet
        /// announced; -1 means ready and the alert refresh has already run.
        /// </summary>
        public ObscuredInt TimeRemainingToFreeOpen;

        public RewardDataController.RandomRewardData RandomFragsData = new RewardDataController.RandomRewardData();
    }

    /// <summary>
    /// Each stat scaled against the widened range of all weapons' Final values, so values land
    /// between 0 and 1.
    /// </summary>
    [Serializable]
    public class RatingValuesOfSecondWeapon
    {
        public string SecondWeaponID;

        public float Damage;

        public float AttackSpeed;

        public float Accuracy;

        public float Critical;
    }

    /// <summary>
    /// Shape of the old "SecondWeapons" save, read only by GetOldSecondWeaponData.
    /// </summary>
    [Serializable]
    public class OldSecondWeaponDataOnServer
    {
        [Serializable]
        public class SecondWeaponData
        {
            [JsonConverter(typeof(ToString))]
            public ObscuredString SecondWeaponID = string.Empty;

            /// <summary>
            /// A single upgrade count per weapon; the migration copies it into all four new slots.
            /// </summary>
            [JsonConverter(typeof(ToInt))]
            public ObscuredInt UpgradedTimes = 0;
        }

        [JsonConverter(typeof(ToString))]
        public ObscuredString EquippedSecondWeaponID = string.Empty;

        public List<SecondWeaponData> ListSecondWeapon = new List<SecondWeaponData>();
    }

    /// <summary>
    /// Only in the scene named "Menu", and only from whatever data is already held; it does not
    /// load from the server.
    /// </summary>
    private void Start()
    {
        if (SceneManager.GetActiveScene().name == "Menu")
        {
            SetData();
            GetRatingOfValuesOfSecondWeapons();
        }
    }

    /// <summary>
    /// Order matters. Base data must be in place before SetData walks it. The player data must be
    /// loaded before the old-format migration, which may replace its weapon list.
    /// GetOldSecondWeaponData goes on when the old key cannot be read, so SetData runs once the
    /// player data has loaded; a failed load, migration save or key removal calls onFail.
    /// </summary>
    public void GetAndSetData(Action onComplete = null, Action onFail = null)
    {
        GetBaseDataOnServer(delegate
        {
            GetDataOnServer(delegate
            {
                GetOldSecondWeaponData(delegate
                {
                    SetData();
                    if (onComplete != null)
                    {
                        onComplete();
                    }
                }, onFail);
            }, delegate
            {
                if (onFail != null)
                {
                    onFail();
                }
            });
        }, delegate
        {
            if (onFail != null)
            {
                onFail();
            }
        });
    }

    /// <summary>
    /// Rebuilds both derived lists from baseData and dataOnServer, discarding any previous entries,
    /// so it must run again after every change to either store.
    /// </summary>
    public void SetData()
    {
        listSecondWeaponData.Clear();
        foreach (SecondWeaponBaseData secondWeaponBaseData in baseData.listSecondWeapon)
        {
            SecondWeaponData secondWeaponData = new SecondWeaponData();
            string secondWeaponID = secondWeaponBaseData.ID;
            // Defaults for a weapon the player has no saved entry for: no upgrades, no
            // breakthroughs, no frags, locked.
            int breakthroughTimes = 0;
            int frags = 0;
            List<ObscuredInt> upgradedTimes = new List<ObscuredInt>
            {
                0,
                0,
                0,
                0
            };
            // Matching is by exact ID; an entry whose ID is in no base data entry is never read
            // here.
            SecondWeaponDataOnServer secondWeaponDataOnServer = dataOnServer.ListSecondWeapon.Find((SecondWeaponDataOnServer x) => x.SecondWeaponID == secondWeaponBaseData.ID);
            if (secondWeaponDataOnServer != null)
            {
                upgradedTimes = secondWeaponDataOnServer.UpgradedTimes;
                breakthroughTimes = secondWeaponDataOnServer.BreakthroughTimes;
                frags = secondWeaponDataOnServer.Frags;
                secondWeaponData.IsUnlocked = secondWeaponDataOnServer.IsUnlocked;
            }
            else
            {
                secondWeaponData.IsUnlocked = false;
            }
            if (secondWeaponBaseData.ID.ToString().Split('_')[0] == "Sword")
            {
                secondWeaponData.Type = Types.Sword;
            }
            else
            {
                secondWeaponData.Type = Types.Axe;
            }
            secondWeaponData.ID = secondWeaponBaseData.ID;
            secondWeaponData.Name = secondWeaponBaseData.Name;
            secondWeaponData.Ability = secondWeaponBaseData.Ability;
            // The array from base data is shared, not copied.
            secondWeaponData.OtherParameters = secondWeaponBaseData.OtherParameters;
            secondWeaponData.LevelRequire = secondWeaponBaseData.LevelRequire;
            secondWeaponData.Price = secondWeaponBaseData.Price;
            secondWeaponData.UpgradedTimes = upgradedTimes;
            secondWeaponData.BreakthroughTimes = breakthroughTimes;
            // Stat order in UpgradedTimes follows ValueType: 0 Damage, 1 AttackSpeed, 2 Accuracy,
            // 3 Critical.
            secondWeaponData.Damage = GetValueDetailUpgraded(secondWeaponBaseData.Damage, baseData.percentIncreasePerUpgrade.Damage, upgradedTimes[0], baseData.percentIncreasePerBreakthrough.Damage, breakthroughTimes);
            secondWeaponData.AttackSpeed = GetValueDetailUpgraded(secondWeaponBaseData.FireRate, baseData.percentIncreasePerUpgrade.FireRate, upgradedTimes[1], baseData.percentIncreasePerBreakthrough.FireRate, breakthroughTimes);
            secondWeaponData.Accuracy = GetValueDetailUpgraded(secondWeaponBaseData.Accuracy, baseData.percentIncreasePerUpgrade.Accuracy, upgradedTimes[2], baseData.percentIncreasePerBreakthrough.Accuracy, breakthroughTimes);
            secondWeaponData.Critical = GetValueDetailUpgraded(secondWeaponBaseData.Critical, baseData.percentIncreasePerUpgrade.Critical, upgradedTimes[3], baseData.percentIncreasePerBreakthrough.Critical, breakthroughTimes);
            // Gemstone bonuses for Damage, AttackSpeed and Accuracy are percents of Base, added to
            // both Upgrade and Final: base 30 with a 10 gemstone Damage gives 3 more.
            secondWeaponData.Damage.Upgrade += (float)secondWeaponData.Damage.Base * (float)Singleton<GemstoneDataController>.Instance.totalValuesGet.Damage / 100f;
            secondWeaponData.Damage.Final += (float)secondWeaponData.Damage.Base * (float)Singleton<GemstoneDataController>.Instance.totalValuesGet.Damage / 100f;
            secondWeaponData.AttackSpeed.Upgrade += (float)secondWeaponData.AttackSpeed.Base * (float)Singleton<GemstoneDataController>.Instance.totalValuesGet.AttackSpeed / 100f;
            secondWeaponData.AttackSpeed.Final += (float)secondWeaponData.AttackSpeed.Base * (float)Singleton<GemstoneDataController>.Instance.totalValuesGet.AttackSpeed / 100f;
            secondWeaponData.Accuracy.Upgrade += (float)secondWeaponData.Accuracy.Base * (float)Singleton<GemstoneDataController>.Instance.totalValuesGet.Accuracy / 100f;
            secondWeaponData.Accuracy.Final += (float)secondWeaponData.Accuracy.Base * (float)Singleton<GemstoneDataController>.Instance.totalValuesGet.Accuracy / 100f;
            // Critical takes the gemstone value as a flat amount, so 2 base plus a 1.5 gemstone
            // Critical gives a Final of at least 3.5.
            secondWeaponData.Critical.Upgrade += (float)Singleton<GemstoneDataController>.Instance.totalValuesGet.Critical;
            secondWeaponData.Critical.Final += (float)Singleton<GemstoneDataController>.Instance.totalValuesGet.Critical;
            // Rounding happens after the gemstone bonus is added, since the bonus can bring back
            // digits beyond the second decimal. Math.Round's default rounds halves to the even
            // digit.
            secondWeaponData.Damage.Upgrade = (float)Math.Round((float)secondWeaponData.Damage.Upgrade, 2);
            secondWeaponData.Damage.Final = (float)Math.Round((float)secondWeaponData.Damage.Final, 2);
            secondWeaponData.Damage.Breakthrough = (float)Math.Round((float)secondWeaponData.Damage.Breakthrough, 2);
            secondWeaponData.AttackSpeed.Upgrade = (float)Math.Round((float)secondWeaponData.AttackSpeed.Upgrade, 2);
            secondWeaponData.AttackSpeed.Final = (float)Math.Round((float)secondWeaponData.AttackSpeed.Final, 2);
            secondWeaponData.AttackSpeed.Breakthrough = (float)Math.Round((float)secondWeaponData.AttackSpeed.Breakthrough, 2);
            secondWeaponData.Accuracy.Upgrade = (float)Math.Round((float)secondWeaponData.Accuracy.Upgrade, 2);
            secondWeaponData.Accuracy.Final = (float)Math.Round((float)secondWeaponData.Accuracy.Final, 2);
            secondWeaponData.Accuracy.Breakthrough = (float)Math.Round((float)secondWeaponData.Accuracy.Breakthrough, 2);
            secondWeaponData.Critical.Upgrade = (float)Math.Round((float)secondWeaponData.Critical.Upgrade, 2);
            secondWeaponData.Critical.Final = (float)Math.Round((float)secondWeaponData.Critical.Final, 2);
            secondWeaponData.Critical.Breakthrough = (float)Math.Round((float)secondWeaponData.Critical.Breakthrough, 2);
            secondWeaponData.Frags = frags;
            secondWeaponData.RequireFragsToUnlock = secondWeaponBaseData.RequireFragsToUnlock;
            secondWeaponData.FirstPriceUpgrade = secondWeaponBaseData.FirstPriceUpgrade;
            secondWeaponData.FirstPriceBreakthrough = secondWeaponBaseData.FirstPriceBreakthrough;
            secondWeaponData.IncreasePricePerBreakthough = secondWeaponBaseData.IncreasePricePerBreakthough;
            listSecondWeaponData.Add(secondWeaponData);
            // Runs once per weapon added; only the run after the last weapon covers the whole
            // list.
            GetRatingOfValuesOfSecondWeapons();
        }
        // Every chest in base data gets an entry, whether or not the player has ever opened it.
        listFragsBox.Clear();
        foreach (BaseData.FragsData.FragsBox baseFragsBox in baseData.fragsData.ListFragsBox)
        {
            FragsBoxData fragsBoxData = new FragsBoxData();
            fragsBoxData.ID = baseFragsBox.ID;
            fragsBoxData.Name = baseFragsBox.Name;
            fragsBoxData.Price = baseFragsBox.Price;
            fragsBoxData.PriceCurrencyCode = baseFragsBox.PriceCurrencyCode;
            fragsBoxData.TimeToFree = baseFragsBox.TimeToFree;
            fragsBoxData.RandomFragsData = baseFragsBox.RandomFragsData;
            ObscuredString personalDateTimeToOpenFree = string.Empty;
            // A missing timer entry leaves the value empty, which the next step turns into 0
            // seconds remaining.
            if (dataOnServer.ListDateTimeToOpenFragsBoxFree.Find((DateTimeToOpenFragsBoxFree x) => x.FragsBoxID == baseFragsBox.ID) != null)
            {
                personalDateTimeToOpenFree = dataOnServer.ListDateTimeToOpenFragsBoxFree.Find((DateTimeToOpenFragsBoxFree x) => x.FragsBoxID == baseFragsBox.ID).DateTimeToOpenFree;
            }
            fragsBoxData.DateTimeToOpenFree = personalDateTimeToOpenFree;
            ObscuredInt timeRemainingToFreeOpen = 0;
            if (fragsBoxData.DateTimeToOpenFree != string.Empty)
            {
                // Seconds between the saved open time and StatsDataController's serverTime,
                // truncated by the int cast: 29.6 seconds left gives 29. A time already passed
                // gives a negative number, which the countdown leaves as it is.
                timeRemainingToFreeOpen = (int)(DateTime.Parse(fragsBoxData.DateTimeToOpenFree) - Singleton<StatsDataController>.Instance.serverTime).TotalSeconds;
            }
            else
            {
                timeRemainingToFreeOpen = 0;
            }
            fragsBoxData.TimeRemainingToFreeOpen = timeRemainingToFreeOpen;
            listFragsBox.Add(fragsBoxData);
        }
        // Cancelling first keeps exactly one repeater running; without it every SetData call would
        // add another and the timers would fall by several seconds per second.
        CancelInvoke("TimeRemainingToOpenFragsBox");
        InvokeRepeating("TimeRemainingToOpenFragsBox", 1f, 1f);
        isSetData = true;
    }

    /// <summary>
    /// Runs every second once SetData has started it. The 0 to -1 step happens once per timer, so
    /// the alert refresh fires once when a countdown finishes.
    /// </summary>
    private void TimeRemainingToOpenFragsBox()
    {
        foreach (FragsBoxData fragsBox in listFragsBox)
        {
            if ((int)fragsBox.TimeRemainingToFreeOpen > 0)
            {
                fragsBox.TimeRemainingToFreeOpen = (int)fragsBox.TimeRemainingToFreeOpen - 1;
            }
            else if ((int)fragsBox.TimeRemainingToFreeOpen == 0)
            {
                // Marks the chest as announced so this branch does not run again until SetData
                // resets the value.
                fragsBox.TimeRemainingToFreeOpen = -1;
                if (UnityEngine.Object.FindObjectOfType<SecondWeaponPanelController>() != null)
                {
                    UnityEngine.Object.FindObjectOfType<SecondWeaponPanelController>().CheckAlert();
                }
                // The AlertController check runs only when the menu has no panel open; the weapon
                // panel is refreshed whenever it exists.
                if (UnityEngine.Object.FindObjectOfType<UIMenuController>() != null && Singleton<UIMenuController>.Instance.assignObjects.panels.current == null && UnityEngine.Object.FindObjectOfType<AlertController>() != null)
                {
                    UnityEngine.Object.FindObjectOfType<AlertController>().CheckSecondWeapon();
                }
            }
        }
    }

    /// <summary>
    /// Upgrade and Breakthrough are each rounded to one decimal before being summed. Base 30, 3% ×
    /// 5 upgrades = 4.5, 4% × 2 breakthroughs = 2.4, Final 36.9.
    /// </summary>
    public SecondWeaponData.ValueDetail GetValueDetailUpgraded(float baseValue, float percentIncrease, int upgradedTimes, float percentIncreaseBreakthrough, float breakthroughTimes)
    {
        SecondWeaponData.ValueDetail valueDetail = new SecondWeaponData.ValueDetail();
        valueDetail.Base = baseValue;
        valueDetail.Upgrade = (float)Math.Round((double)(baseValue * (percentIncrease / 100f) * upgradedTimes), 1);
        valueDetail.Breakthrough = (float)Math.Round((double)(baseValue * (percentIncreaseBreakthrough / 100f) * breakthroughTimes), 1);
        valueDetail.Final = (float)Math.Round((double)((float)baseValue + (float)valueDetail.Upgrade + (float)valueDetail.Breakthrough), 2);
        return valueDetail;
    }

    /// <summary>
    /// Replaces baseData with what the server returns; SetData must run afterwards for the derived
    /// lists to change.
    /// </summary>
    public void GetBaseDataOnServer(Action onComplete = null, Action onFail = null)
    {
        Singleton<PlayFabManager>.Instance.GetTitleData(KEYBASEDATAONSERVER, delegate(string json)
        {
            baseData = Extension.DeserializeObject<BaseData>(json);
            if (onComplete != null)
            {
                onComplete();
            }
        }, delegate
        {
            if (onFail != null)
            {
                onFail();
            }
        });
    }

    /// <summary>
    /// On success, replaces dataOnServer with the deserialized save; no derived list changes until
    /// SetData runs.
    /// </summary>
    public void GetDataOnServer(Action onComplete = null, Action onFail = null)
    {
        Singleton<PlayFabManager>.Instance.GetPlayerData(KEYDATAONSERVER, delegate(string res)
        {
            dataOnServer = Extension.DeserializeObject<DataOnServer>(res);
            if (onComplete != null)
            {
                onComplete();
            }
        }, delegate(string error)
        {
            // "NoData" is treated as a first run. Sword_01 and Axe_01 are created unlocked,
            // Sword_01 is equipped, and the result is saved before completing. Any other error
            // goes to onFail.
            if (error == "NoData")
            {
                SecondWeaponDataOnServer secondWeaponDataOnServer = new SecondWeaponDataOnServer();
                secondWeaponDataOnServer.SecondWeaponID = "Sword_01";
                secondWeaponDataOnServer.IsUnlocked = true;
                dataOnServer.ListSecondWeapon.Add(secondWeaponDataOnServer);
                secondWeaponDataOnServer = new SecondWeaponDataOnServer();
                secondWeaponDataOnServer.SecondWeaponID = "Axe_01";
                secondWeaponDataOnServer.IsUnlocked = true;
                dataOnServer.ListSecondWeapon.Add(secondWeaponDataOnServer);
                dataOnServer.EquippedSecondWeaponID = "Sword_01";
                // onComplete runs only after the new save succeeds.
                SaveDataOnServer(delegate
                {
                    SetData();
                    if (onComplete != null)
                    {
                        onComplete();
                    }
                }, delegate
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
    /// Filters the derived list, so it reflects the last SetData.
    /// </summary>
    public List<SecondWeaponData> GetListSecondWeaponBought()
    {
        List<SecondWeaponData> list = new List<SecondWeaponData>();
        foreach (SecondWeaponData secondWeaponData in listSecondWeaponData)
        {
            if (secondWeaponData.IsUnlocked)
            {
                list.Add(secondWeaponData);
            }
        }
        return list;
    }

    public List<SecondWeaponData> GetListSecondWeaponNotBought()
    {
        List<SecondWeaponData> list = new List<SecondWeaponData>();
        foreach (SecondWeaponData secondWeaponData in listSecondWeaponData)
        {
            if (!secondWeaponData.IsUnlocked)
            {
                list.Add(secondWeaponData);
            }
        }
        return list;
    }

    /// <summary>
    /// Writes the whole dataOnServer as one JSON string under KEYDATAONSERVER.
    /// </summary>
    public void SaveDataOnServer(Action onComplete = null, Action onFail = null)
    {
        Singleton<PlayFabManager>.Instance.SetPlayerData(KEYDATAONSERVER, Extension.SerializeObject(dataOnServer), delegate
        {
            if (onComplete != null)
            {
                onComplete();
            }
        }, delegate
        {
            // The failure dialog is shown before onFail, even when the caller passed no callbacks.
            DialogController.ShowConfirmAlertDialog(ScriptLocalization.Get("ActionFailed"), ScriptLocalization.Get("ActionFailedContent"), true, false, null, null, "Yes", "No");
            if (onFail != null)
            {
                onFail();
            }
        });
    }

    /// <summary>
    /// Returns null when no base entry has the ID; with cloneToNewObject the caller gets
    /// Master.CloneObject's result rather than the stored entry.
    /// </summary>
    public SecondWeaponBaseData GetBaseDataByID(string id, bool cloneToNewObject = false)
    {
        SecondWeaponBaseData secondWeaponBaseData = this.baseData.listSecondWeapon.Find((SecondWeaponBaseData x) => x.ID == id);
        if (cloneToNewObject)
        {
            return (SecondWeaponBaseData)Master.CloneObject(secondWeaponBaseData);
        }
        return secondWeaponBaseData;
    }

    /// <summary>
    /// Searches the derived list, so the result reflects the last SetData; null when the ID is not
    /// found.
    /// </summary>
    public SecondWeaponData GetSecondWeaponDataByID(string id, bool cloneToNewObject = false)
    {
        SecondWeaponData secondWeaponData = listSecondWeaponData.Find((SecondWeaponData x) => x.ID == id);
        if (cloneToNewObject)
        {
            return (SecondWeaponData)Master.CloneObject(secondWeaponData);
        }
        return secondWeaponData;
    }

    /// <summary>
    /// Needs at least one weapon in listSecondWeaponData, since Enumerable.Max and Min throw on an
    /// empty sequence.
    /// </summary>
    public void GetRatingOfValuesOfSecondWeapons()
    {
        ratingValuesOfSecondWeapons.Clear();
        float maxDamage = listSecondWeaponData.Max((SecondWeaponData x) => (float)x.Damage.Final);
        float maxAttackSpeed = listSecondWeaponData.Max((SecondWeaponData x) => (float)x.AttackSpeed.Final);
        float maxAccuracy = listSecondWeaponData.Max((SecondWeaponData x) => (float)x.Accuracy.Final);
        float maxCritical = listSecondWeaponData.Max((SecondWeaponData x) => (float)x.Critical.Final);
        float minDamage = listSecondWeaponData.Min((SecondWeaponData x) => (float)x.Damage.Final);
        float minAttackSpeed = listSecondWeaponData.Min((SecondWeaponData x) => (float)x.AttackSpeed.Final);
        float minAccuracy = listSecondWeaponData.Min((SecondWeaponData x) => (float)x.Accuracy.Final);
        float minCritical = listSecondWeaponData.Min((SecondWeaponData x) => (float)x.Critical.Final);
        // Widens the range per stat so that no weapon sits exactly at 0 or 1: Damage by 50%,
        // AttackSpeed 20%, Accuracy 30%, Critical 70%.
        minDamage -= minDamage * 0.5f;
        minAttackSpeed -= minAttackSpeed * 0.2f;
        minAccuracy -= minAccuracy * 0.3f;
        minCritical -= minCritical * 0.7f;
        maxDamage += maxDamage * 0.5f;
        maxAttackSpeed += maxAttackSpeed * 0.2f;
        maxAccuracy += maxAccuracy * 0.3f;
        maxCritical += maxCritical * 0.7f;
        foreach (SecondWeaponData secondWeaponData in listSecondWeaponData)
        {
            RatingValuesOfSecondWeapon ratingValuesOfSecondWeapon = new RatingValuesOfSecondWeapon();
            ratingValuesOfSecondWeapon.SecondWeaponID = secondWeaponData.ID;
            // Rates Base against the range built from Final values. With Damage Finals 30 and 60
            // the range becomes 15 to 90, so a base of 30 rates (30 − 15) / 75 = 0.2.
            ratingValuesOfSecondWeapon.Damage = ((float)secondWeaponData.Damage.Base - minDamage) / (maxDamage - minDamage);
            ratingValuesOfSecondWeapon.AttackSpeed = ((float)secondWeaponData.AttackSpeed.Base - minAttackSpeed) / (maxAttackSpeed - minAttackSpeed);
            ratingValuesOfSecondWeapon.Accuracy = ((float)secondWeaponData.Accuracy.Base - minAccuracy) / (maxAccuracy - minAccuracy);
            ratingValuesOfSecondWeapon.Critical = ((float)secondWeaponData.Critical.Base - minCritical) / (maxCritical - minCritical);
            ratingValuesOfSecondWeapons.Add(ratingValuesOfSecondWeapon);
        }
    }

    /// <summary>
    /// Returns null for an ID without a rating.
    /// </summary>
    public RatingValuesOfSecondWeapon GetRatingValuesOfSecondWeapon(string secondWeaponID)
    {
        return ratingValuesOfSecondWeapons.Find((RatingValuesOfSecondWeapon x) => x.SecondWeaponID == secondWeaponID);
    }

    /// <summary>
    /// The ID must have a rating; Find gives null otherwise and the property read throws.
    /// </summary>
    public float GetRatingValueOfSecondWeapon(string secondWeaponID, ValueType valueType)
    {
        RatingValuesOfSecondWeapon ratingValuesOfSecondWeapon = ratingValuesOfSecondWeapons.Find((RatingValuesOfSecondWeapon x) => x.SecondWeaponID == secondWeaponID);
        switch (valueType)
        {
            case ValueType.Damage:
                return ratingValuesOfSecondWeapon.Damage;
            case ValueType.AttackSpeed:
                return ratingValuesOfSecondWeapon.AttackSpeed;
            case ValueType.Accuracy:
                return ratingValuesOfSecondWeapon.Accuracy;
            case ValueType.Critical:
                return ratingValuesOfSecondWeapon.Critical;
            default:
                return 0f;
        }
    }

    /// <summary>
    /// The current upgrade count of the chosen stat decides the price, so each stat has its own
    /// price curve.
    /// </summary>
    public int GetPriceForNextUpgrade(string secondWeaponID, ValueType valueType)
    {
        SecondWeaponData secondWeaponData = GetSecondWeaponDataByID(secondWeaponID);
        return (int)Master.IncreaseValues(secondWeaponData.FirstPriceUpgrade, secondWeaponData.UpgradedTimes[(int)valueType], baseData.percentPriceIncreasePerUpgrade, true);
    }

    /// <summary>
    /// Linear in frags: first price 5, 3 breakthroughs done, 1 per breakthrough gives 5 + 3 × 1 =
    /// 8.
    /// </summary>
    public int GetPriceBreakthrough(string secondWeaponID)
    {
        SecondWeaponData secondWeaponData = GetSecondWeaponDataByID(secondWeaponID);
        return secondWeaponData.FirstPriceBreakthrough + (int)secondWeaponData.BreakthroughTimes * (int)secondWeaponData.IncreasePricePerBreakthough;
    }

    /// <summary>
    /// Gold is taken and the count raised before the save is sent; onComplete runs without waiting
    /// for the save result.
    /// </summary>
    public void UpgradeSecondWeapon(string secondWeaponID, ValueType valueType, Action onComplete = null, Action onFail = null)
    {
        SecondWeaponData secondWeaponData = GetSecondWeaponDataByID(secondWeaponID);
        int priceForNextUpgrade = GetPriceForNextUpgrade(secondWeaponID, valueType);
        Debug.Log("Price:" + priceForNextUpgrade);
        if ((int)Singleton<CurrencyController>.Instance.Gold >= priceForNextUpgrade)
        {
            Singleton<CurrencyController>.Instance.Gold -= priceForNextUpgrade;
            // The weapon must already have a saved entry, or this Find returns null and the
            // increment throws.
            dataOnServer.ListSecondWeapon.Find((SecondWeaponDataOnServer x) => x.SecondWeaponID == secondWeaponID).UpgradedTimes[(int)valueType]++;
            // SetData runs before saving so the derived stats and prices already use the new
            // count.
            SetData();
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
    }

    /// <summary>
    /// Pays with the weapon's own frags, not gold. The weapon must have a saved entry for the
    /// increment to work.
    /// </summary>
    public void BreakthroughSecondWeapon(string secondWeaponID, Action onComplete = null, Action onFail = null)
    {
        SecondWeaponData secondWeaponData = GetSecondWeaponDataByID(secondWeaponID);
        int priceBreakthrough = GetPriceBreakthrough(secondWeaponID);
        if ((int)secondWeaponData.Frags >= priceBreakthrough)
        {
            dataOnServer.ListSecondWeapon.Find((SecondWeaponDataOnServer x) => x.SecondWeaponID == secondWeaponID).BreakthroughTimes++;
            SetData();
            // The subtraction saves by default, and the explicit save after it writes the same
            // state again.
            SubtractSecondWeaponFrags(secondWeaponID, priceBreakthrough);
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
    }

    /// <summary>
    /// Unlocks without saving, subtracts the price in frags (which saves), then saves once more.
    /// </summary>
    public void BuySecondWeapon(string secondWeaponID, Action onComplete = null, Action onFail = null)
    {
        SecondWeaponData secondWeaponData = GetSecondWeaponDataByID(secondWeaponID);
        ObscuredInt price = secondWeaponData.Price;
        if ((int)secondWeaponData.Frags >= (int)price)
        {
            UnlockSecondWeapon(secondWeaponID, false);
            SubtractSecondWeaponFrags(secondWeaponID, (int)secondWeaponData.Price);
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
    }

    /// <summary>
    /// Creates the saved entry when missing, with four zero upgrade slots, so later upgrade and
    /// breakthrough calls can find it.
    /// </summary>
    public void UnlockSecondWeapon(string secondWeaponID, bool saveOnServer = true)
    {
        if (dataOnServer.ListSecondWeapon.Find((SecondWeaponDataOnServer x) => x.SecondWeaponID == secondWeaponID) != null)
        {
            dataOnServer.ListSecondWeapon.Find((SecondWeaponDataOnServer x) => x.SecondWeaponID == secondWeaponID).IsUnlocked = true;
        }
        else
        {
            SecondWeaponDataOnServer secondWeaponDataOnServer = new SecondWeaponDataOnServer();
            secondWeaponDataOnServer.SecondWeaponID = secondWeaponID;
            secondWeaponDataOnServer.IsUnlocked = true;
            dataOnServer.ListSecondWeapon.Add(secondWeaponDataOnServer);
        }
        SetData();
        if (saveOnServer)
        {
            SaveDataOnServer();
        }
    }

    /// <summary>
    /// Does not check that the weapon is unlocked. CharacterDataController is refreshed right away,
    /// before the save completes.
    /// </summary>
    public void EquipSecondWeapon(string secondWeaponID, Action onComplete = null, Action onFail = null)
    {
        dataOnServer.EquippedSecondWeaponID = secondWeaponID;
        SaveDataOnServer(onComplete, onFail);
        Singleton<CharacterDataController>.Instance.SetData(true);
    }

    /// <summary>
    /// Only Final values change; Base, Upgrade and Breakthrough stay as they were. Passing -1 uses
    /// CharacterDataController's IncreasePercentPowerUp. Final 50 with 20% becomes 60.
    /// </summary>
    public SecondWeaponData GetDataPowerUp(SecondWeaponData currentSecondWeaponData, float increasePercent = -1f)
    {
        if (increasePercent == -1f)
        {
            increasePercent = Singleton<CharacterDataController>.Instance.baseData.IncreasePercentPowerUp;
        }
        // The changes are made on the object Master.CloneObject returns, not on the argument
        // passed in.
        SecondWeaponData secondWeaponData = (SecondWeaponData)Master.CloneObject(currentSecondWeaponData);
        secondWeaponData.Damage.Final += (float)secondWeaponData.Damage.Final * (increasePercent / 100f);
        secondWeaponData.AttackSpeed.Final += (float)secondWeaponData.AttackSpeed.Final * (increasePercent / 100f);
        // AttackSpeed alone is capped, at 100.
        if ((float)secondWeaponData.AttackSpeed.Final > 100f)
        {
            secondWeaponData.AttackSpeed.Final = 100f;
        }
        secondWeaponData.Accuracy.Final += (float)secondWeaponData.Accuracy.Final * (increasePercent / 100f);
        secondWeaponData.Critical.Final += (float)secondWeaponData.Critical.Final * (increasePercent / 100f);
        return secondWeaponData;
    }

    /// <summary>
    /// Returns null for a ValueType outside the four members.
    /// </summary>
    public SecondWeaponData.ValueDetail GetValueDetail(ValueType valueType, SecondWeaponData secondWeaponData)
    {
        switch (valueType)
        {
            case ValueType.Damage:
                return secondWeaponData.Damage;
            case ValueType.AttackSpeed:
                return secondWeaponData.AttackSpeed;
            case ValueType.Accuracy:
                return secondWeaponData.Accuracy;
            case ValueType.Critical:
                return secondWeaponData.Critical;
            default:
                return null;
        }
    }

    /// <summary>
    /// Inclusive: a weapon with LevelRequire 5 is listed at level 5.
    /// </summary>
    public List<SecondWeaponData> GetListSecondWeaponAvaiableAtLevel(ObscuredInt level)
    {
        return listSecondWeaponData.Where((SecondWeaponData x) => x.LevelRequire <= level).ToList();
    }

    /// <summary>
    /// A missing entry is created with the amount and left locked. The weapon panel and alert
    /// refresh whenever the object exists, even when saveOnServer is false.
    /// </summary>
    public void AddSecondWeaponFrags(string secondWeaponID, int amount = 1, bool saveOnServer = true)
    {
        if (dataOnServer.ListSecondWeapon.Find((SecondWeaponDataOnServer x) => x.SecondWeaponID == secondWeaponID) != null)
        {
            dataOnServer.ListSecondWeapon.Find((SecondWeaponDataOnServer x) => x.SecondWeaponID == secondWeaponID).Frags += amount;
        }
        else
        {
            SecondWeaponDataOnServer secondWeaponDataOnServer = new SecondWeaponDataOnServer();
            secondWeaponDataOnServer.SecondWeaponID = secondWeaponID;
            secondWeaponDataOnServer.Frags = amount;
            dataOnServer.ListSecondWeapon.Add(secondWeaponDataOnServer);
        }
        SetData();
        if (saveOnServer)
        {
            SaveDataOnServer();
        }
        if (UnityEngine.Object.FindObjectOfType<SecondWeaponPanelController>() != null)
        {
            UnityEngine.Object.FindObjectOfType<SecondWeaponPanelController>().Set(false);
            UnityEngine.Object.FindObjectOfType<SecondWeaponPanelController>().CheckAlert();
        }
        if (UnityEngine.Object.FindObjectOfType<UIMenuController>() != null && Singleton<UIMenuController>.Instance.assignObjects.panels.current == null && UnityEngine.Object.FindObjectOfType<AlertController>() != null)
        {
            UnityEngine.Object.FindObjectOfType<AlertController>().CheckSecondWeapon();
        }
    }

    /// <summary>
    /// Does nothing, not even a refresh, when the weapon has no saved entry.
    /// </summary>
    public void SubtractSecondWeaponFrags(string secondWeaponID, int amount = 1, bool saveOnServer = true)
    {
        if (dataOnServer.ListSecondWeapon.Find((SecondWeaponDataOnServer x) => x.SecondWeaponID == secondWeaponID) != null)
        {
            dataOnServer.ListSecondWeapon.Find((SecondWeaponDataOnServer x) => x.SecondWeaponID == secondWeaponID).Frags -= amount;
            SetData();
            if (saveOnServer)
            {
                SaveDataOnServer();
            }
            if (UnityEngine.Object.FindObjectOfType<SecondWeaponPanelController>() != null)
            {
                UnityEngine.Object.FindObjectOfType<SecondWeaponPanelController>().Set(false);
                UnityEngine.Object.FindObjectOfType<SecondWeaponPanelController>().CheckAlert();
            }
            if (UnityEngine.Object.FindObjectOfType<UIMenuController>() != null && Singleton<UIMenuController>.Instance.assignObjects.panels.current == null && UnityEngine.Object.FindObjectOfType<AlertController>() != null)
            {
                UnityEngine.Object.FindObjectOfType<AlertController>().CheckSecondWeapon();
            }
        }
    }

    /// <summary>
    /// Reads the saved entry directly, so it is current even before SetData runs; 0 when there is
    /// no entry.
    /// </summary>
    public int GetSecondWeaponFrags(string secondWeaponID)
    {
        int result = 0;
        if (dataOnServer.ListSecondWeapon.Find((SecondWeaponDataOnServer x) => x.SecondWeaponID == secondWeaponID) != null)
        {
            result = dataOnServer.ListSecondWeapon.Find((SecondWeaponDataOnServer x) => x.SecondWeaponID == secondWeaponID).Frags;
        }
        return result;
    }

    /// <summary>
    /// Searches the derived list; null for an unknown ID.
    /// </summary>
    public FragsBoxData GetFragsBoxDataByID(string id)
    {
        return listFragsBox.Find((FragsBoxData x) => x.ID == id);
    }

    /// <summary>
    /// Starts the free-open timer: the open time becomes server time plus the chest's TimeToFree,
    /// saved in the sortable "s" form.
    /// </summary>
    public void SetDateTimeToOpenSecondWeaponFragsBoxFree(string secondWeaponBoxID)
    {
        // Looked up before the server time request, so the callback edits this entry or adds a new
        // one.
        DateTimeToOpenFragsBoxFree timeToOpen = dataOnServer.ListDateTimeToOpenFragsBoxFree.Find((DateTimeToOpenFragsBoxFree x) => x.FragsBoxID == secondWeaponBoxID);
        Singleton<StatsDataController>.Instance.GetDateTimeOnServer(delegate(DateTime dateTime)
        {
            int timeToFree = baseData.fragsData.ListFragsBox.Find((BaseData.FragsData.FragsBox x) => x.ID == secondWeaponBoxID).TimeToFree;
            // TimeToFree 3600 sets the open time one hour after serverTime.
            DateTime openTime = Singleton<StatsDataController>.Instance.serverTime.AddSeconds(timeToFree);
            if (timeToOpen != null)
            {
                timeToOpen.DateTimeToOpenFree = openTime.ToString("s");
            }
            else
            {
                DateTimeToOpenFragsBoxFree dateTimeToOpenFragsBoxFree = new DateTimeToOpenFragsBoxFree();
                dateTimeToOpenFragsBoxFree.FragsBoxID = secondWeaponBoxID;
                dateTimeToOpenFragsBoxFree.DateTimeToOpenFree = openTime.ToString("s");
                dataOnServer.ListDateTimeToOpenFragsBoxFree.Add(dateTimeToOpenFragsBoxFree);
            }
            // SetData turns the new open time into TimeRemainingToFreeOpen and restarts the
            // countdown before saving.
            SetData();
            SaveDataOnServer();
        });
    }

    /// <summary>
    /// Distinct reward IDs in the order first seen; an unknown chest ID gives an empty list.
    /// </summary>
    public List<string> GetListFragsInSecondWeaponFragsBox(string secondWeaponFragsBoxID)
    {
        List<string> list = new List<string>();
        FragsBoxData fragsBoxData = listFragsBox.Find((FragsBoxData x) => x.ID == secondWeaponFragsBoxID);
        if (fragsBoxData != null)
        {
            foreach (RewardDataController.RandomRewardData.RewardDetail rewardDetail in fragsBoxData.RandomFragsData.ListRewardDetail)
            {
                string rewardID = rewardDetail.RewardID;
                if (!list.Contains(rewardID))
                {
                    list.Add(rewardID);
                }
            }
        }
        return list;
    }

    /// <summary>
    /// Moves the old "SecondWeapons" save into the new format. If the old save has entries, the
    /// current weapon list is cleared, which drops its frags and breakthroughs. The single old
    /// upgrade count is copied to all four stats and every migrated weapon is unlocked. The old key
    /// is removed only after the new save succeeds. onComplete runs after both steps, or straight
    /// away when the old key cannot be read; a failed save or removal calls onFail.
    /// </summary>
    public void GetOldSecondWeaponData(Action onComplete = null, Action onFail = null)
    {
        Singleton<PlayFabManager>.Instance.GetPlayerData("SecondWeapons", delegate(string res)
        {
            OldSecondWeaponDataOnServer oldSecondWeaponDataOnServer = new OldSecondWeaponDataOnServer();
            oldSecondWeaponDataOnServer = JsonConvert.DeserializeObject<OldSecondWeaponDataOnServer>(res);
            // Only a non-empty old list replaces the current weapon list; otherwise dataOnServer
            // is left as loaded.
            if (oldSecondWeaponDataOnServer.ListSecondWeapon.Count > 0)
            {
                dataOnServer.ListSecondWeapon.Clear();
                foreach (OldSecondWeaponDataOnServer.SecondWeaponData oldSecondWeapon in oldSecondWeaponDataOnServer.ListSecondWeapon)
                {
                    SecondWeaponDataOnServer secondWeaponDataOnServer = new SecondWeaponDataOnServer();
                    secondWeaponDataOnServer.SecondWeaponID = oldSecondWeapon.SecondWeaponID;
                    // The single old count is written into all four ValueType slots.
                    secondWeaponDataOnServer.UpgradedTimes[0] = oldSecondWeapon.UpgradedTimes;
                    secondWeaponDataOnServer.UpgradedTimes[1] = oldSecondWeapon.UpgradedTimes;
                    secondWeaponDataOnServer.UpgradedTimes[2] = oldSecondWeapon.UpgradedTimes;
                    secondWeaponDataOnServer.UpgradedTimes[3] = oldSecondWeapon.UpgradedTimes;
                    secondWeaponDataOnServer.IsUnlocked = true;
                    dataOnServer.ListSecondWeapon.Add(secondWeaponDataOnServer);
                    // Takes the old equipped ID; the value is the same on every pass.
                    dataOnServer.EquippedSecondWeaponID = oldSecondWeaponDataOnServer.EquippedSecondWeaponID;
                }
            }
            // Runs whether or not anything was migrated, and the old key is then removed.
            SaveDataOnServer(delegate
            {
                Singleton<PlayFabManager>.Instance.RemovePlayerData("SecondWeapons", delegate
                {
                    if (onComplete != null)
                    {
                        onComplete();
                    }
                }, onFail);
            }, onFail);
        }, delegate
        {
            // A failed read of the old key, for whatever reason, counts as nothing to migrate.
            if (onComplete != null)
            {
                onComplete();
            }
        });
    }

    /// <summary>
    /// A timer that is 0 or already announced (-1) both count as ready.
    /// </summary>
    public bool IsCanOpenAnyFragsBox()
    {
        foreach (FragsBoxData fragsBox in Singleton<SecondWeaponDataController>.Instance.listFragsBox)
        {
            if (fragsBox.TimeToFree == -1)
            {
                continue;
            }
            if ((int)fragsBox.TimeRemainingToFreeOpen <= 0)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// True when a locked weapon has at least as many frags as its Price.
    /// </summary>
    public bool IsCanUnlockAnySecondWeapon()
    {
        foreach (SecondWeaponData secondWeaponData in listSecondWeaponData)
        {
            if (secondWeaponData.IsUnlocked)
            {
                continue;
            }
            if (!secondWeaponData.IsUnlocked && (int)secondWeaponData.Frags >= (int)secondWeaponData.Price)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Needs an unlocked weapon with enough frags for its next breakthrough and a count still below
    /// MaxBreakthroughTimes.
    /// </summary>
    public bool IsCanBreakthroughAnySecondWeapon()
    {
        foreach (SecondWeaponData secondWeaponData in listSecondWeaponData)
        {
            if (!secondWeaponData.IsUnlocked)
            {
                continue;
            }
            if (secondWeaponData.IsUnlocked)
            {
                int priceBreakthrough = GetPriceBreakthrough(secondWeaponData.ID);
                if ((int)secondWeaponData.Frags >= priceBreakthrough && (int)secondWeaponData.BreakthroughTimes < (int)baseData.MaxBreakthroughTimes)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Returns true for the first unlocked weapon and stat that is both affordable with current
    /// gold and below MaxUpgradeTimes.
    /// </summary>
    public bool IsCanUpgradeSecondWeapon()
    {
        foreach (SecondWeaponData secondWeaponData in listSecondWeaponData)
        {
            if (!secondWeaponData.IsUnlocked)
            {
                continue;
            }
            // Checks all four stats in ValueType order and stops at the first that is both
            // affordable and below the limit.
            for (int i = 0; i < 4; i++)
            {
                int priceForNextUpgrade = GetPriceForNextUpgrade(secondWeaponData.ID, (ValueType)i);
                if (priceForNextUpgrade <= (int)Singleton<CurrencyController>.Instance.Gold && (int)secondWeaponData.UpgradedTimes[i] < (int)baseData.MaxUpgradeTimes)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Highest number after the underscore among unlocked weapons: Sword_01 and Axe_03 unlocked
    /// gives 3. Returns 0 when none are unlocked.
    /// </summary>
    public int GetMaxOwnSecondWeaponIndex()
    {
        int result = 0;
        foreach (SecondWeaponData secondWeaponData in listSecondWeaponData)
        {
            if (secondWeaponData.IsUnlocked)
            {
                // The part after the first underscore must parse as an int, or int.Parse throws.
                int index = int.Parse(secondWeaponData.ID.ToString().Split('_')[1]);
                if (index > result)
                {
                    result = index;
                }
            }
        }
        return result;
    }
}
