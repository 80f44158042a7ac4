/*
 * Holds the reward configuration loaded from the title data store and turns lists of rewards into
 * changes in the game's other controllers. GetAndSetData loads baseData first and then the
 * per-player dataOnServer. The kill formulas and the random picker read baseData, so they use the
 * field initializer defaults until that first load succeeds. GetRandomRewards rolls concrete
 * RewardData entries from weighted tables, and GotRewards sends each entry to the matching
 * currency, item, weapon, skin or gemstone controller, then chains the congratulation, level-up
 * and gift pack dialogs. currentRewardInMatch adds up EXP and gold during a match through EarnEXP
 * and EarnGold.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using Facebook.Unity;
using Newtonsoft.Json;
using PlayFab.ClientModels;
using System;
using System.Collections.Generic;
using UnityEngine;

using ExtensionPlugins;

/// <summary>
/// Reached through the shared Instance from the Singleton base, which is how GotRewards calls back
/// into GetRandomRewards and how other controllers reach these methods.
/// </summary>
public class RewardDataController : Singleton<RewardDataController> {
    public enum RewardTypes
    {
        Gold, Gem, Item, BuffItem, MiniGameTicket, GiftPack
    }

    #region BaseData
    /// <summary>
    /// Root of the JSON stored under KEYBASEDATAONSERVER. Properties missing from that JSON keep
    /// the initializer values here, because Newtonsoft fills a freshly constructed object.
    /// </summary>
    [Serializable]
    public class BaseData
    {
        /// <summary>
        /// Read by GetEXPKilledEnemy and GetGoldKilledEnemy for regular matches.
        /// </summary>
        public RewardBaseDataInMatch rewardInMatch = new RewardBaseDataInMatch();
        /// <summary>
        /// Only its EXPChangingPerKillPerDiffLevel and MaxEXPChangingPerKillPerDiffLevel are read
        /// here, by GetEXPKilledZombie, as a percentage per zombie level and a cap on the added
        /// EXP.
        /// </summary>
        public RewardBaseDataInMatch rewardInZombieMatch = new RewardBaseDataInMatch();
        /// <summary>
        /// GetGiftPackRewards searches this by GiftPackID.
        /// </summary>
        public GiftPackRewards giftPackRewards = new GiftPackRewards();
        public List<RewardData> trainingRewards = new List<RewardData>();
    }

    [Serializable]
    public class RewardBaseDataInMatch
    {
        /// <summary>
        /// Flat EXP for any kill. GetEXPKilledEnemy adds EXPChangingPerKillPerDiffLevel for each
        /// level the victim has above the killer, capped at MaxEXPChangingPerKillPerDiffLevel. With
        /// these defaults a kill is worth 10 plus at most 10.
        /// </summary>
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt EXPPerKill = 10;
        [JsonConverter(typeof(ToFloat))]
        public ObscuredFloat EXPChangingPerKillPerDiffLevel = 1;
        [JsonConverter(typeof(ToFloat))]
        public ObscuredFloat MaxEXPChangingPerKillPerDiffLevel = 10;
        /// <summary>
        /// Gold counterpart of the EXP fields above. With the defaults GetGoldKilledEnemy returns
        /// 20 plus 2 per level of gap, with the bonus capped at 20.
        /// </summary>
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt GoldPerKill = 20;
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt GoldChangingPerKillPerDiffLevel = 2;
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt MaxGoldChangingPerKillPerDiffLevel = 20;
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt[] GoldBonusPerKill = { 1, 1, 1, 2, 2, 2, 2, 2, 3, 3, 3, 3, 3, 4, 4, 5 };
        [JsonConverter(typeof(ToFloat))]
        public ObscuredFloat PercentBonusEXPForVictory = 20;
        [JsonConverter(typeof(ToFloat))]
        public ObscuredFloat PercentBonusGoldForVictory = 20;
        [JsonConverter(typeof(ToFloat))]
        public ObscuredFloat PercentBonusEXPFor1st = 20;
        [JsonConverter(typeof(ToFloat))]
        public ObscuredFloat PercentBonusGoldFor1st = 20;
        [JsonConverter(typeof(ToFloat))]
        public ObscuredFloat PercentBonusEXPFor2st = 10;
        [JsonConverter(typeof(ToFloat))]
        public ObscuredFloat PercentBonusGoldFor2st = 10;
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt GemWhenWin = 10;
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt GemWhenLose = 5;
    }

    [Serializable]
    public class BonusRewardsInMatchOver
    {
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt TotalRewards = 5;
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt MaxRewardCanPick = 1;
        public RandomRewardData RandomPickRewards = new RandomRewardData();
        public RandomRewardData RandomRemainingRewards = new RandomRewardData();
    }

    [Serializable]
    public class GiftPackRewards
    {
        public List<GiftPackData> listGiftPack = new List<GiftPackData>();

        [Serializable]
        public class GiftPackData: RandomRewardData
        {
            [JsonConverter(typeof(ToString))]
            public ObscuredString GiftPackID = "GiftPack_01";
        }
    }

    [Serializable]
    public class RandomRewardData
    {
        /// <summary>
        /// When GetRandomRewards gets numberOfReward 0, one element chosen uniformly sets how many
        /// rolls happen. For example, {1, 1, 2} gives two rolls one time in three. In that case the
        /// array must hold at least one element.
        /// </summary>
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt[] NumberOfRewards;
        public List<RewardDetail> ListRewardDetail = new List<RewardDetail>();

        [Serializable]
        public class RewardDetail
        {
            /// <summary>
            /// GetRandomRewards treats an empty RewardID as "no band matched". An entry configured
            /// with an empty ID therefore acts like a miss and falls back to a uniform pick.
            /// </summary>
            [JsonConverter(typeof(ToString))]
            public ObscuredString RewardID = string.Empty;
            /// <summary>
            /// For each pick, one element is chosen uniformly as the quantity, so repeating a value
            /// raises its odds.
            /// </summary>
            [JsonConverter(typeof(ToInt))]
            public ObscuredInt[] Quantity;
            /// <summary>
            /// Width of this entry's band on the 0–99 roll, in percent. Bands are laid end to end
            /// in list order.
            /// </summary>
            [JsonConverter(typeof(ToFloat))]
            public ObscuredFloat RatePick = 0;
        }
    }

    [Serializable]
    public class RewardData
    {
        [JsonConverter(typeof(ToString))]
        public ObscuredString RewardID;
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt Quantity;
    }

    [Serializable]
    public class CurrentRewardInMatch
    {
        /// <summary>
        /// These are floats even though EarnGold adds ints, so gold and EXP totals share one
        /// numeric type here.
        /// </summary>
        public ObscuredFloat EXPEarned = 0;
        public ObscuredFloat GoldEarned = 0;
        public ObscuredFloat GemEarned = 0;
    }
    #endregion

    #region Data On Server
    public BaseData baseData = new BaseData();
    /// <summary>
    /// Fetched and saved per player, while baseData is title-wide configuration.
    /// </summary>
    public DataOnServer dataOnServer = new DataOnServer();
    /// <summary>
    /// Title-wide key read through GetTitleData. The per-player key below goes through
    /// Get/SetPlayerData.
    /// </summary>
    private const string KEYBASEDATAONSERVER = "RewardBaseData_2.0";
    private const string KEYDATAONSERVER = "RewardData_2.0";
    /// <summary>
    /// Has no fields, so a save writes an empty object. GetDataOnServer relies on the record
    /// existing, not on its content.
    /// </summary>
    [Serializable]
    public class DataOnServer
    {
    }

    /// <summary>
    /// Only EarnEXP and EarnGold change this, and nothing in this class resets it.
    /// </summary>
    public CurrentRewardInMatch currentRewardInMatch = new CurrentRewardInMatch();

    private void Start()
    {
    }

    /// <summary>
    /// Player data is fetched only after the base data succeeded. A base failure skips the second
    /// request and calls onFail once. Either step's failure reaches the same onFail.
    /// </summary>
    public void GetAndSetData(Action onComplete = null, Action onFail = null)
    {
        GetBaseDataOnServer(() => GetDataOnServer(() =>
        {
            if (onComplete != null) onComplete();
        }, () =>
        {
            if (onFail != null) onFail();
        }), () =>
        {
            if (onFail != null) onFail();
        });
    }

    public void GetBaseDataOnServer(Action onComplete = null ,Action onFail = null)
    {
        // Replaces baseData as a whole, so any values set earlier at runtime are lost on reload.
        Singleton<PlayFabManager>.Instance.GetTitleData(KEYBASEDATAONSERVER, res => {
            baseData = res.DeserializeObject<BaseData>();
            if (onComplete != null) onComplete();
        }, error => {
            if (onFail != null) onFail();
        });
    }

    public void GetDataOnServer(Action onComplete = null, Action onFail = null)
    {
        // On success the stored player object replaces dataOnServer.
        Singleton<PlayFabManager>.Instance.GetPlayerData(KEYDATAONSERVER, res => {
            dataOnServer = res.DeserializeObject<DataOnServer>();
            if (onComplete != null) onComplete();
        }, error => {
            // A "NoData" error means the player has no record yet. Saving the current object
            // creates one, and that save's result decides success, so a new player completes
            // instead of failing.
            if (error == "NoData")
                SaveDataOnServer(() => {
                    if (onComplete != null) onComplete();
                }, () => {
                    if (onFail != null) onFail();
                });
            else
                if (onFail != null) onFail();
        });
    }

    public void SaveDataOnServer(Action onComplete = null, Action onFail = null)
    {
        Debug.Log("Saved Data");
        // Writes the serialized dataOnServer under the per-player key. The callbacks only forward
        // to the optional handlers.
        Singleton<PlayFabManager>.Instance.SetPlayerData(RewardDataController.KEYDATAONSERVER, dataOnServer.SerializeObject(), () => {if (onComplete != null) onComplete(); }, () => { if (onFail != null) onFail(); });
    }
    #endregion

    #region Get Rewards

    /// <summary>
    /// Grants every entry by testing substrings of its ID, so the branch order matters. "BuffItem"
    /// is tested before "Item", "GunFragsBox" before "GunFrags" before "Gun", and
    /// "SecondWeaponFragsBox" before "SecondWeaponFrags". "Gold" and "Gem" must match exactly, and
    /// an ID that matches no branch grants nothing.
    /// </summary>
    public void GotRewards(List<RewardData> rewards, bool isShowCongratulationDialog = false)
    {
        // Captured before any EXP entry is granted, so the comparisons after the loop detect a
        // level-up caused by this batch.
        int levelBefore = (int)Singleton<CharacterDataController>.Instance.dataOnServer.Level;
        // Gift packs are not opened inside the loop. They are collected here and opened by a
        // dialog after the congratulation and level-up dialogs.
        List<ObscuredString> listGiftPack = new List<ObscuredString>();
        foreach (var rewardData in rewards)
        {
            if (rewardData.RewardID == "Gold")
            {
                Singleton<CurrencyController>.Instance.Gold += (int)rewardData.Quantity;
            }
            else if (rewardData.RewardID == "Gem")
            {
                Singleton<CurrencyController>.Instance.Gem += (int)rewardData.Quantity;
            }
            else if (((string)rewardData.RewardID).Contains("BuffItem"))
            {
                Singleton<ItemDataController>.Instance.AddBuffItem((string)rewardData.RewardID, (int)rewardData.Quantity, true);
            }
            else if (((string)rewardData.RewardID).Contains("Item"))
            {
                Singleton<ItemDataController>.Instance.AddItem((string)rewardData.RewardID, (int)rewardData.Quantity, true);
            }
            else if (((string)rewardData.RewardID).Contains("Ticket"))
            {
                Singleton<MiniGameDataController>.Instance.AddTicket((int)rewardData.Quantity);
            }
            else if (((string)rewardData.RewardID).Contains("EXP"))
            {
                // The character panel and the menu header show level data, so whichever of them is
                // in the scene is refreshed after EXP is granted.
                Singleton<CharacterDataController>.Instance.GotEXP((int)rewardData.Quantity);
                if(GameObject.FindObjectOfType<CharacterPanelController>() != null)
                {
                    GameObject.FindObjectOfType<CharacterPanelController>().Set();
                }
                if (GameObject.FindObjectOfType<UIMenuController>() != null)
                {
                    GameObject.FindObjectOfType<UIMenuController>().SetCharacterBaseInfo();
                }
            }
            else if(((string)rewardData.RewardID).Contains("GiftPack"))
            {
                // A quantity of n adds n separate entries so each pack opens on its own. A
                // quantity of 1 or less still adds exactly one. For example, 3 gives three entries
                // and 0 gives one.
                if ((int)rewardData.Quantity > 1)
                {
                    for (int i = 0; i < (int)rewardData.Quantity; i++)
                    {
                        listGiftPack.Add(rewardData.RewardID);
                    }
                }
                else
                {
                    listGiftPack.Add(rewardData.RewardID);
                }
            }
            else if (((string)rewardData.RewardID).Contains("CharacterSkin"))
            {
                Singleton<CharacterSkinDataController>.Instance.UnlockCharacterSkin((string)rewardData.RewardID, true);
                if (GameObject.FindObjectOfType<CharacterPanelController>() != null)
                {
                    GameObject.FindObjectOfType<CharacterPanelController>().Set();
                }
            }
            else if (((string)rewardData.RewardID).Contains("GunFragsBox"))
            {
                // A box is turned into concrete frags by rolling the box's own table and taking
                // the first result.
                var boxData = Singleton<GunDataController>.Instance.listFragsBox.Find(x => x.ID == rewardData.RewardID);
                var reward = RewardDataController.Instance.GetRandomRewards(boxData.RandomFragsData)[0];
                // The frags key joins the second and third underscore-separated parts of the
                // rolled ID, so an ID shaped A_B_C passes B_C. The ID needs at least two
                // underscores.
                Singleton<GunDataController>.Instance.AddGunFrags(((string)reward.RewardID).Split('_')[1] + "_" + ((string)reward.RewardID).Split('_')[2], (int)reward.Quantity, true);
                if (GameObject.FindObjectOfType<GunPanelController>() != null)
                {
                    GameObject.FindObjectOfType<GunPanelController>().Set(true);
                }
                // Overwrites the caller's entry in place, so the congratulation dialog and the
                // caller's list show the frags actually granted rather than the box.
                rewardData.RewardID = reward.RewardID;
                rewardData.Quantity = reward.Quantity;
            }
            else if (((string)rewardData.RewardID).Contains("GunFrags"))
            {
                Singleton<GunDataController>.Instance.AddGunFrags(((string)rewardData.RewardID).Split('_')[1] + "_" + ((string)rewardData.RewardID).Split('_')[2], (int)rewardData.Quantity, true);
                if (GameObject.FindObjectOfType<GunPanelController>() != null)
                {
                    GameObject.FindObjectOfType<GunPanelController>().Set(true);
                }
            }
            else if (((string)rewardData.RewardID).Contains("Gun"))
            {
                Singleton<GunDataController>.Instance.UnlockGun((string)rewardData.RewardID, true);
                if (GameObject.FindObjectOfType<GunPanelController>() != null)
                {
                    GameObject.FindObjectOfType<GunPanelController>().Set(true);
                }
            }
            else if (((string)rewardData.RewardID).Contains("SecondWeaponFragsBox"))
            {
                var boxData = Singleton<SecondWeaponDataController>.Instance.listFragsBox.Find(x => x.ID == rewardData.RewardID);
                var reward = RewardDataController.Instance.GetRandomRewards(boxData.RandomFragsData)[0];
                Singleton<SecondWeaponDataController>.Instance.AddSecondWeaponFrags(((string)reward.RewardID).Split('_')[1] + "_" + ((string)reward.RewardID).Split('_')[2], (int)reward.Quantity, true);
                if (GameObject.FindObjectOfType<SecondWeaponPanelController>() != null)
                {
                    GameObject.FindObjectOfType<SecondWeaponPanelController>().Set(true);
                }
                // Same in-place rewrite as the gun box branch, so callers see the second-weapon
                // frags that were granted.
                rewardData.RewardID = reward.RewardID;
                rewardData.Quantity = reward.Quantity;
            }
            else if (((string)rewardData.RewardID).Contains("SecondWeaponFrags"))
            {
                Singleton<SecondWeaponDataController>.Instance.AddSecondWeaponFrags(((string)rewardData.RewardID).Split('_')[1] + "_" + ((string)rewardData.RewardID).Split('_')[2], (int)rewardData.Quantity, true);
                if (GameObject.FindObjectOfType<SecondWeaponPanelController>() != null)
                {
                    GameObject.FindObjectOfType<SecondWeaponPanelController>().Set(true);
                }
            }
            else if (((string)rewardData.RewardID).Contains("Axe") || ((string)rewardData.RewardID).Contains("Sword"))
            {
                Singleton<SecondWeaponDataController>.Instance.UnlockSecondWeapon((string)rewardData.RewardID, true);
                if (GameObject.FindObjectOfType<SecondWeaponPanelController>() != null)
                {
                    GameObject.FindObjectOfType<SecondWeaponPanelController>().Set(true);
                }
            }
            else if (((string)rewardData.RewardID).Contains("Gemstone"))
            {
                // Adds one gemstone per entry whatever the entry's Quantity is.
                Singleton<GemstoneDataController>.Instance.AddGemstone((string)rewardData.RewardID, 1);
            }
        }
        if (isShowCongratulationDialog)
        {
            var cgs = DialogController.Show("CongratulationDialog", saveLast: true).GetComponent<CongratulationDialog>();
            CongratulationDialog.Type cgsType = CongratulationDialog.Type.GotReward;
            // The dialog type is decided from the first reward alone. Any ID containing "Frags",
            // gun or second weapon, selects the weapon frags layout.
            if (((string)rewards[0].RewardID).Contains("Frags"))
            {
                cgsType = CongratulationDialog.Type.GotWeaponFrags;
            }
            else if (((string)rewards[0].RewardID).Contains("Gemstone"))
            {
                cgsType = CongratulationDialog.Type.GotGemstone;
            }
            cgs.Set(cgsType, rewards);
            // Dialogs chain through onCloseComplete: rewards, then level-up, then gift packs. Each
            // later dialog is only shown after the one before it closes.
            if (levelBefore < (int)Singleton<CharacterDataController>.Instance.dataOnServer.Level)
            {
                cgs.onCloseComplete = () => {
                    Debug.Log("2");
                    cgs = DialogController.Show("CongratulationDialog", saveLast: true).GetComponent<CongratulationDialog>();
                    cgs.Set(CongratulationDialog.Type.LevelUp);
                    if (listGiftPack.Count > 0)
                    {
                        cgs.onCloseComplete = () =>
                        {
                            DialogController.Show("OpenGiftPackDialog").GetComponent<OpenGiftPackDialog>().Set(listGiftPack);
                        };
                    }
                };
            }
            else
            {
                if (listGiftPack.Count > 0)
                {
                    Debug.Log("4");
                    cgs.onCloseComplete = () =>
                    {
                        DialogController.Show("OpenGiftPackDialog").GetComponent<OpenGiftPackDialog>().Set(listGiftPack);
                    };
                }
            }
        }
        else
        {
            // With no reward dialog, the level-up and gift pack dialogs appear after a 2 second
            // delay. Without a level-up, the gift packs open directly.
            Extension.WaitAndDo(2f, () =>
            {
                if (levelBefore < (int)Singleton<CharacterDataController>.Instance.dataOnServer.Level)
                {
                    var cgs = DialogController.Show("CongratulationDialog", saveLast: true).GetComponent<CongratulationDialog>();
                    cgs.Set(CongratulationDialog.Type.LevelUp);
                    if (listGiftPack.Count > 0)
                    {
                        cgs.onCloseComplete = () =>
                        {
                            DialogController.Show("OpenGiftPackDialog").GetComponent<OpenGiftPackDialog>().Set(listGiftPack);
                        };
                    }
                }
                else
                {
                    if (listGiftPack.Count > 0)
                    {
                        DialogController.Show("OpenGiftPackDialog").GetComponent<OpenGiftPackDialog>().Set(listGiftPack);
                    }
                }
            });
        }
    }

    /// <summary>
    /// Adds to the running match total. The caller decides when a match starts and how the total is
    /// used.
    /// </summary>
    public void EarnEXP(float exp)
    {
        currentRewardInMatch.EXPEarned += exp;
    }

    public void EarnGold(int gold)
    {
        currentRewardInMatch.GoldEarned += gold;
    }

    /// <summary>
    /// Only a victim above the killer earns a bonus. With defaults, killer 5 against victim 8 gives
    /// gap 3, bonus 3 and 13 EXP, and a gap of 15 is capped at 10 for 20 EXP. An equal or lower
    /// victim gives the flat 10.
    /// </summary>
    public ObscuredFloat GetEXPKilledEnemy(int killerLevel, int victimLevel)
    {
        var levelGap = victimLevel - killerLevel;
        var bonus = 0f;
        if (levelGap > 0)
        {
            bonus = levelGap * (float)baseData.rewardInMatch.EXPChangingPerKillPerDiffLevel;
            if (bonus > (float)baseData.rewardInMatch.MaxEXPChangingPerKillPerDiffLevel)
            {
                bonus = (float)baseData.rewardInMatch.MaxEXPChangingPerKillPerDiffLevel;
            }
        }
        return (int)baseData.rewardInMatch.EXPPerKill + bonus;
    }

    public ObscuredFloat GetEXPKilledZombie(float currentEXP, int zombieLevel)
    {
        var totalEXP = 0f;
        if (zombieLevel > 0)
        {
            // EXP grows by EXPChangingPerKillPerDiffLevel percent of currentEXP per zombie level,
            // the growth capped at MaxEXPChangingPerKillPerDiffLevel. With defaults 1 and 10,
            // currentEXP 5 at level 20 gives 20·1/100·5 + 5 = 6. Level zero or below yields 0, not
            // currentEXP.
            totalEXP = zombieLevel * (float)baseData.rewardInZombieMatch.EXPChangingPerKillPerDiffLevel / 100f * currentEXP;
            if (totalEXP > (float)baseData.rewardInZombieMatch.MaxEXPChangingPerKillPerDiffLevel)
            {
                totalEXP = (float)baseData.rewardInZombieMatch.MaxEXPChangingPerKillPerDiffLevel;
            }
            totalEXP += currentEXP;
        }
        return totalEXP;
    }

    /// <summary>
    /// With defaults, a gap of 3 gives a bonus of 6 and 26 gold. A gap of 15 gives 30, capped to
    /// 20, so 40 gold. An equal or lower victim gives the flat 20.
    /// </summary>
    public int GetGoldKilledEnemy(int killerLevel, int victimLevel)
    {
        var levelGap = victimLevel - killerLevel;
        var bonus = 0;
        if (levelGap > 0)
        {
            bonus = levelGap * (int)baseData.rewardInMatch.GoldChangingPerKillPerDiffLevel;
            if (bonus > (int)baseData.rewardInMatch.MaxGoldChangingPerKillPerDiffLevel)
            {
                bonus = (int)baseData.rewardInMatch.MaxGoldChangingPerKillPerDiffLevel;
            }
        }
        return (int)baseData.rewardInMatch.GoldPerKill + bonus;
    }

    public ObscuredInt MaxRankCanGetRewardMatch5Players = 1;
    public ObscuredInt MaxRankCanGetRewardMatch10Players = 2;

    /// <summary>
    /// Finds the first pack whose GiftPackID matches and rolls its table. The number of rolls comes
    /// from the pack's own NumberOfRewards.
    /// </summary>
    public List<RewardData> GetGiftPackRewards(string giftPackID)
    {
        var giftPackData = baseData.giftPackRewards.listGiftPack.Find(x => x.GiftPackID == giftPackID);
        return GetRandomRewards(giftPackData);
    }

    /// <summary>
    /// Each roll is independent, so the same entry can come back more than once. Generic IDs are
    /// turned into concrete ones before being returned. Passing a positive numberOfReward skips the
    /// NumberOfRewards draw.
    /// </summary>
    public List<RewardData> GetRandomRewards(RandomRewardData randomRewardData, int numberOfReward = 0)
    {
        if (numberOfReward == 0)
        {
            numberOfReward = (int)randomRewardData.NumberOfRewards[UnityEngine.Random.Range(0, randomRewardData.NumberOfRewards.Length)];
        }

        List<RewardData> listReturn = new List<RewardData>();
        for (int i = 0; i < numberOfReward; i++)
        {
            int roll = UnityEngine.Random.Range(0, 100);
            int tempTotalRate = 0;
            float bandStart = 0;
            // A fresh placeholder with an empty RewardID on every roll, so a miss is detectable
            // below.
            RandomRewardData.RewardDetail rewardDetail = new RandomRewardData.RewardDetail();
            for (int j = 0; j < randomRewardData.ListRewardDetail.Count; j++)
            {
                // Bands are cumulative over RatePick. For rates 50, 30, 20 the roll 0–49 picks the
                // first, 50–79 the second and 80–99 the third. The int Range is exclusive at the
                // top, so the roll stops at 99.
                if (roll >= bandStart && roll < bandStart + (float)randomRewardData.ListRewardDetail[j].RatePick)
                {
                    rewardDetail = randomRewardData.ListRewardDetail[j];
                    break;
                }
                bandStart += (float)randomRewardData.ListRewardDetail[j].RatePick;
            }

            // The placeholder still has its default ID when no band was hit. That happens when
            // the rates sum below the roll. In that case one entry is picked
            // uniformly instead.
            if (rewardDetail.RewardID == string.Empty)
            {
                rewardDetail = randomRewardData.ListRewardDetail[UnityEngine.Random.Range(0, randomRewardData.ListRewardDetail.Count)];
            }
            var rewardID = rewardDetail.RewardID;
            // The quantity is drawn before the ID is resolved. The frags box and gemstone chest
            // branches replace it with the quantity of their own result.
            var quantity = rewardDetail.Quantity[UnityEngine.Random.Range(0, rewardDetail.Quantity.Length)];
            // An ID containing "BuffItem" with no underscore stands for any buff item, drawn
            // uniformly from ItemDataController's list. An ID with an underscore is kept as given.
            if (((string)rewardDetail.RewardID).Contains("BuffItem"))
            {
                if (((string)rewardDetail.RewardID).Contains("_"))
                {
                    rewardID = rewardDetail.RewardID;
                }
                else
                {
                    var buffItem = Singleton<ItemDataController>.Instance.baseData.listBuffItem[UnityEngine.Random.Range(0, Singleton<ItemDataController>.Instance.baseData.listBuffItem.Count)];
                    rewardID = buffItem.ID;
                }
            }
            else if (((string)rewardDetail.RewardID).Contains("Item"))
            {
                if (((string)rewardDetail.RewardID).Contains("_"))
                {
                    rewardID = rewardDetail.RewardID;
                }
                else
                {
                    var item = Singleton<ItemDataController>.Instance.baseData.listItem[UnityEngine.Random.Range(0, Singleton<ItemDataController>.Instance.baseData.listItem.Count)];
                    // Redraws until the ID does not contain "Energy", so a generic Item reward
                    // never yields an energy item.
                    while (((string)item.ID).Contains("Energy"))
                    {
                        item = Singleton<ItemDataController>.Instance.baseData.listItem[UnityEngine.Random.Range(0, Singleton<ItemDataController>.Instance.baseData.listItem.Count)];
                    }
                    rewardID = item.ID;
                }
            }
            else if (((string)rewardDetail.RewardID).Contains("GunFragsBox"))
            {
                // The box is resolved by calling this method on the box's own table and keeping
                // only the first result's ID and quantity.
                var boxData = Singleton<GunDataController>.Instance.GetFragsBoxDataByID(rewardDetail.RewardID);
                var frags = GetRandomRewards(boxData.RandomFragsData);
                rewardID = frags[0].RewardID;
                quantity = frags[0].Quantity;
            }
            else if (((string)rewardDetail.RewardID).Contains("SecondWeaponFragsBox"))
            {
                var boxData = Singleton<SecondWeaponDataController>.Instance.GetFragsBoxDataByID(rewardDetail.RewardID);
                var frags = GetRandomRewards(boxData.RandomFragsData);
                rewardID = frags[0].RewardID;
                quantity = frags[0].Quantity;
            }
            else if(((string)rewardDetail.RewardID).Contains("GemstoneChest"))
            {
                // The chest's contents come from GemstoneDataController. Only the first returned
                // gemstone and its quantity are kept.
                var result = Singleton<GemstoneDataController>.Instance.GetGemstoneFromChest(rewardDetail.RewardID);
                Debug.Log("Random GemstoneChest : " + result[0].RewardID + "-" + result[0].Quantity);
                rewardID = result[0].RewardID;
                quantity = result[0].Quantity;
            }
            else if (((string)rewardDetail.RewardID).Contains("GiftPack"))
            {
                // An ID with no underscore becomes one of GiftPack_00 through GiftPack_04, because
                // the int Range excludes 5.
                if (((string)rewardDetail.RewardID).Split('_').Length > 1)
                {
                    rewardID = rewardDetail.RewardID;
                }
                else
                {
                    rewardID = "GiftPack_0" + UnityEngine.Random.Range(0, 5);
                }
            }
            listReturn.Add(new RewardData() { RewardID = rewardID, Quantity = quantity });
        }
        return listReturn;
    }

    /// <summary>
    /// Compares against the first entry with the same ID. With checkQuantity the result is true
    /// only if that entry's quantity is equal. Otherwise a match on ID alone is enough.
    /// </summary>
    public bool CheckRewardInListReward(List<RewardData> listReward, RewardData rewardData, bool checkQuantity = false)
    {
        if (listReward.Find(x => x.RewardID == rewardData.RewardID) != null)
        {
            if (checkQuantity)
            {
                Debug.Log("Exist gold quantity");
                if ((int)listReward.Find(x => x.RewardID == rewardData.RewardID).Quantity == (int)rewardData.Quantity)
                    return true;
            }
            else
            {
                return true;
            }
        }
        return false;
    }

    #endregion
}
