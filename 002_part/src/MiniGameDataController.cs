/*
 * Loads lucky-wheel settings and the player's mini-game state from PlayFab, keeps the ticket count
 * saved, and builds the wheel's slot layout. GetAndSetData chains the two loads: shared base data
 * first, then per-player data. The results live in the public baseData and dataOnServer fields,
 * which the rest of the class and other components read. Each change to dataOnServer is written
 * back through SaveDataOnServer, which serializes the whole object under one player-data key.
 * GetLuckyWheelRewards picks reward counts and quantities from baseData, spaces gold slots around
 * the wheel, and fills the remaining slots with the other rewards.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using ExtensionPlugins;
using Newtonsoft.Json;
using UnityEngine;

public class MiniGameDataController : Singleton<MiniGameDataController>
{
    #region Keys
    /// <summary>
    /// Title-data key holding the shared BaseData JSON, read by GetBaseDataOnServer.
    /// </summary>
    const string KEYBASEDATAONSERVER = "MiniGamesBaseData";
    /// <summary>
    /// Player-data key holding this player's DataOnServer JSON, used for both reads and saves.
    /// </summary>
    const string KEYDATAONSERVER = "MiniGamesData";
    #endregion

    #region BaseData

    [Serializable]
    public class BaseData
    {
        public LuckyWheelBaseData luckyWheelBaseData = new LuckyWheelBaseData();
    }

    /// <summary>
    /// Wheel settings that inherit ListRewardDetail from RandomRewardData. GetLuckyWheelRewards
    /// looks up entries there by RewardID: Gold, Gem, Item, BuffItem, MiniGameTicket, and the first
    /// ID containing GiftPack. The initializers apply until server JSON replaces the object.
    /// </summary>
    [Serializable]
    public class LuckyWheelBaseData : RewardDataController.RandomRewardData
    {
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt TicketRequire = 1;
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt TotalSlots = 10;
        /// <summary>
        /// Candidate counts of gold slots, one picked at random per build, so the defaults give 3
        /// or 4 gold slots.
        /// </summary>
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt[] GoldSlots = new ObscuredInt[] { 3, 4 };
        /// <summary>
        /// Candidate counts of gem slots, giving 2 or 3 with the defaults; TotalSlots minus both
        /// picks leaves 3 to 5 slots for other reward types.
        /// </summary>
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt[] GemSlots = new ObscuredInt[] { 2, 3 };
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt[] MinMaxWheelForce = new ObscuredInt[] { 500, 800 };
        [JsonConverter(typeof(ToFloat))]
        public ObscuredFloat RateWinningGold = 60;
        [JsonConverter(typeof(ToFloat))]
        public ObscuredFloat RateWinningGem = 10;
        [JsonConverter(typeof(ToFloat))]
        public ObscuredFloat RateWinningItem = 10;
        [JsonConverter(typeof(ToFloat))]
        public ObscuredFloat RateWinningBuffItem = 10;
        [JsonConverter(typeof(ToFloat))]
        public ObscuredFloat RateWinningMiniGameTicket = 5;
        [JsonConverter(typeof(ToFloat))]
        public ObscuredFloat RateWinningGiftPack = 5;
    }
    #endregion

    #region DataOnServer
    /// <summary>
    /// Per-player state stored under KEYDATAONSERVER; the whole object is serialized on every save.
    /// </summary>
    [Serializable]
    public class DataOnServer
    {
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt MiniGameTickets = 0;
        /// <summary>
        /// Last generated wheel layout, one entry per slot in wheel order, stored only when
        /// GetLuckyWheelRewards is asked to save.
        /// </summary>
        public List<RewardDataController.RewardData> currentLuckyWheelRewards = new List<RewardDataController.RewardData>();
    }
    #endregion

    /// <summary>
    /// Replaced as a whole by GetBaseDataOnServer, so references taken before a load keep pointing
    /// at the old object.
    /// </summary>
    public BaseData baseData = new BaseData();

    void Start()
    {
    }

    /// <summary>
    /// Base data loads before player data, and player data is requested only after the base load
    /// succeeds; a failure in either step calls onFail.
    /// </summary>
    public void GetAndSetData(Action onComplete = null, Action onFail = null)
    {
        GetBaseDataOnServer(() =>
        {
            GetDataOnServer(() =>
            {
                onComplete?.Invoke();
            }, () =>
            {
                onFail?.Invoke();
            });
        }, () =>
        {
            onFail?.Invoke();
        });
    }
    public void GetBaseDataOnServer(Action onComplete = null, Action onFail = null)
    {
        PlayFabManager.Instance.GetTitleData(KEYBASEDATAONSERVER, (json) =>
        {
            // The deserialized object replaces the defaults entirely, not field by field.
            baseData = json.DeserializeObject<BaseData>();
            onComplete?.Invoke();
        }, (error) =>
        {
            onFail?.Invoke();
        });
    }

    public DataOnServer dataOnServer = new DataOnServer();
    public void GetDataOnServer(Action onComplete = null, Action onFail = null)
    {
        PlayFabManager.Instance.GetPlayerData(KEYDATAONSERVER, (res) =>
        {
            dataOnServer = res.DeserializeObject<DataOnServer>();
            onComplete?.Invoke();
        }, (error) =>
        {
            // A missing record is treated as a first run: the current in-memory dataOnServer is
            // saved to create it, and the load reports success once that save succeeds.
            if (error == "NoData")
            {
                SaveDataOnServer(() =>
                {
                    onComplete?.Invoke();
                }, () =>
                {
                    onFail?.Invoke();
                });
            }
            else onFail?.Invoke();
        });
    }
    public void SaveDataOnServer(Action onComplete = null, Action onFail = null)
    {
        Debug.Log("Svae Data");
        // Writes the whole dataOnServer as JSON, overwriting the stored record.
        PlayFabManager.Instance.SetPlayerData(KEYDATAONSERVER, dataOnServer.SerializeObject(), () =>
        {
            onComplete?.Invoke();
        }, () =>
        {
            onFail?.Invoke();
        });
    }

    public void AddTicket(int quantiy = 1)
    {
        // The local count changes right away, but the save starts without callbacks, so callers
        // are not told whether it reached the server.
        dataOnServer.MiniGameTickets += quantiy;
        SaveDataOnServer();
    }
    public void ConsumeTicket(int quantity = 1)
    {
        // Follows the same pattern as AddTicket, subtracting the quantity.
        dataOnServer.MiniGameTickets -= quantity;
        SaveDataOnServer();
    }

    /// <summary>
    /// Returns TotalSlots rewards in wheel order. Gold rewards are generated first, so they sit at
    /// the front of the list; the placement step relies on this when it moves the first
    /// NumberGoldSlot entries into spaced positions. Passing false builds a preview without
    /// touching dataOnServer.
    /// </summary>
    public List<RewardDataController.RewardData> GetLuckyWheelRewards(bool isSaveOnServer = true)
    {
        var listRewards = new List<RewardDataController.RewardData>();

        //Generate GoldReward
        int NumberGoldSlot = baseData.luckyWheelBaseData.GoldSlots[UnityEngine.Random.Range(0, baseData.luckyWheelBaseData.GoldSlots.Length)];
        // Each gold slot draws a quantity from the Gold entry's Quantity array and redraws while
        // CheckRewardInListReward returns true for that draw against listRewards. The loop ends
        // only once some quantity passes that check.
        for (int i = 0; i < NumberGoldSlot; i++)
        {
            RewardDataController.RewardData rewardData = new RewardDataController.RewardData();
            rewardData.RewardID = "Gold";
            rewardData.Quantity = baseData.luckyWheelBaseData.ListRewardDetail.Find(detail => detail.RewardID == "Gold").Quantity[UnityEngine.Random.Range(0, baseData.luckyWheelBaseData.ListRewardDetail.Find(detail => detail.RewardID == "Gold").Quantity.Length)];
            while (Singleton<RewardDataController>.Instance.CheckRewardInListReward(listRewards, rewardData, true))
            {
                rewardData.Quantity = baseData.luckyWheelBaseData.ListRewardDetail.Find(detail => detail.RewardID == "Gold").Quantity[UnityEngine.Random.Range(0, baseData.luckyWheelBaseData.ListRewardDetail.Find(detail => detail.RewardID == "Gold").Quantity.Length)];
            }

            listRewards.Add(rewardData);
        }

        //Generate GemReward
        int NumberGemSlot = baseData.luckyWheelBaseData.GemSlots[UnityEngine.Random.Range(0, baseData.luckyWheelBaseData.GemSlots.Length)];
        // Gem slots follow the same draw-and-recheck rule, using the Gem entry.
        for (int i = 0; i < NumberGemSlot; i++)
        {
            RewardDataController.RewardData rewardData = new RewardDataController.RewardData();
            rewardData.RewardID = "Gem";
            rewardData.Quantity = baseData.luckyWheelBaseData.ListRewardDetail.Find(detail => detail.RewardID == "Gem").Quantity[UnityEngine.Random.Range(0, baseData.luckyWheelBaseData.ListRewardDetail.Find(detail => detail.RewardID == "Gem").Quantity.Length)];
            while (Singleton<RewardDataController>.Instance.CheckRewardInListReward(listRewards, rewardData, true))
            {
                rewardData.Quantity = baseData.luckyWheelBaseData.ListRewardDetail.Find(detail => detail.RewardID == "Gem").Quantity[UnityEngine.Random.Range(0, baseData.luckyWheelBaseData.ListRewardDetail.Find(detail => detail.RewardID == "Gem").Quantity.Length)];
            }

            listRewards.Add(rewardData);
        }


        //Generate Random each type of reward eg. Item, BuffItem or GemPack
        int NumberOtherSlot = baseData.luckyWheelBaseData.TotalSlots - NumberGoldSlot - NumberGemSlot;
        Debug.Log(NumberGoldSlot + "-" + NumberGemSlot + "-" + NumberOtherSlot);
        // Other slots are assigned by position: i=0 a random gift pack, 1 a mini-game ticket, 2 an
        // item, 3 a buff item, 4 onward extra gold. With defaults, gold 4 and gem 3 leave 3 slots,
        // giving a gift pack, a ticket and an item but no buff item. Gold 3 and gem 2 leave 5,
        // adding a buff item and one more gold.
        for (int i = 0; i < NumberOtherSlot; i++)
        {
            if (i == 0)
            {
                RewardDataController.RewardData rewardData = new RewardDataController.RewardData();
                // The ID comes from RewardDataController's gift pack list, while the quantity
                // comes from the first ListRewardDetail entry whose ID contains GiftPack.
                rewardData.RewardID = Singleton<RewardDataController>.Instance.baseData.giftPackRewards.listGiftPack[UnityEngine.Random.Range(0, Singleton<RewardDataController>.Instance.baseData.giftPackRewards.listGiftPack.Count)].GiftPackID;
                rewardData.Quantity = baseData.luckyWheelBaseData.ListRewardDetail.Find(detail => detail.RewardID.ToString().Contains("GiftPack")).Quantity[UnityEngine.Random.Range(0, baseData.luckyWheelBaseData.ListRewardDetail.Find(detail => detail.RewardID.ToString().Contains("GiftPack")).Quantity.Length)];
                listRewards.Add(rewardData);
            }
            if (i == 1)
            {
                RewardDataController.RewardData rewardData = new RewardDataController.RewardData();
                rewardData.RewardID = "MiniGameTicket";
                rewardData.Quantity = baseData.luckyWheelBaseData.ListRewardDetail.Find(detail => detail.RewardID == "MiniGameTicket").Quantity[UnityEngine.Random.Range(0, baseData.luckyWheelBaseData.ListRewardDetail.Find(detail => detail.RewardID == "MiniGameTicket").Quantity.Length)];
                listRewards.Add(rewardData);
            }
            if (i == 2)
            {
                RewardDataController.RewardData rewardData = new RewardDataController.RewardData();
                rewardData.RewardID = Singleton<ItemDataController>.Instance.baseData.listItem[UnityEngine.Random.Range(0, Singleton<ItemDataController>.Instance.baseData.listItem.Count)].ID;
                // Items whose ID contains Energy are redrawn until a different ID comes up.
                while (rewardData.RewardID.ToString().Contains("Energy"))
                {
                    rewardData.RewardID = Singleton<ItemDataController>.Instance.baseData.listItem[UnityEngine.Random.Range(0, Singleton<ItemDataController>.Instance.baseData.listItem.Count)].ID;
                }
                rewardData.Quantity = baseData.luckyWheelBaseData.ListRewardDetail.Find(detail => detail.RewardID == "Item").Quantity[UnityEngine.Random.Range(0, baseData.luckyWheelBaseData.ListRewardDetail.Find(detail => detail.RewardID == "Item").Quantity.Length)];
                listRewards.Add(rewardData);
            }
            if (i == 3)
            {
                RewardDataController.RewardData rewardData = new RewardDataController.RewardData();
                rewardData.RewardID = Singleton<ItemDataController>.Instance.baseData.listBuffItem[UnityEngine.Random.Range(0, Singleton<ItemDataController>.Instance.baseData.listBuffItem.Count)].ID;
                rewardData.Quantity = baseData.luckyWheelBaseData.ListRewardDetail.Find(detail => detail.RewardID == "BuffItem").Quantity[UnityEngine.Random.Range(0, baseData.luckyWheelBaseData.ListRewardDetail.Find(detail => detail.RewardID == "BuffItem").Quantity.Length)];
                listRewards.Add(rewardData);
            }
            if (i >= 4)
            {
                RewardDataController.RewardData rewardData = new RewardDataController.RewardData();
                // These extra gold rewards come after the gem and other rewards in the list, so
                // the RemoveAt(0) loop below leaves them, and they are placed like any non-gold
                // reward.
                rewardData.RewardID = "Gold";
                rewardData.Quantity = baseData.luckyWheelBaseData.ListRewardDetail.Find(detail => detail.RewardID == "Gold").Quantity[UnityEngine.Random.Range(0, baseData.luckyWheelBaseData.ListRewardDetail.Find(detail => detail.RewardID == "Gold").Quantity.Length)];
                while (Singleton<RewardDataController>.Instance.CheckRewardInListReward(listRewards, rewardData, true))
                {
                    rewardData.Quantity = baseData.luckyWheelBaseData.ListRewardDetail.Find(detail => detail.RewardID == "Gold").Quantity[UnityEngine.Random.Range(0, baseData.luckyWheelBaseData.ListRewardDetail.Find(detail => detail.RewardID == "Gold").Quantity.Length)];
                }
                listRewards.Add(rewardData);
            }
        }

        ////Sort for wheel days
        RewardDataController.RewardData[] SortRewards = new RewardDataController.RewardData[baseData.luckyWheelBaseData.TotalSlots];
        // Holds each wheel index not yet taken by a gold reward; gold placement removes from it,
        // and the remaining indices are filled in order afterwards.
        List<int> listIndexUnique = new List<int>();
        for (int i = 0; i < baseData.luckyWheelBaseData.TotalSlots; i++)
        {
            listIndexUnique.Add(i);
        }
        // Gold rewards are laid out from a random start, stepping 2 or 3 indices (Range with ints
        // excludes the upper bound) and wrapping past the end. Example: TotalSlots 10, start 8,
        // steps 3 then 2 give indices 8, 1 and 3.
        int RandomIndex = UnityEngine.Random.Range(0, baseData.luckyWheelBaseData.TotalSlots);
        for (int i = 0; i < NumberGoldSlot; i++)
        {
            SortRewards[RandomIndex] = listRewards[i];
            //remove index in list index
            listIndexUnique.Remove(RandomIndex);

            RandomIndex += UnityEngine.Random.Range(2, 4);
            if (RandomIndex > baseData.luckyWheelBaseData.TotalSlots - 1)
            {
                RandomIndex -= baseData.luckyWheelBaseData.TotalSlots;
            }
        }

        // Drops the gold rewards just placed; this only works because gold was added to
        // listRewards first.
        for (int i = 0; i < NumberGoldSlot; i++)
        {
            listRewards.RemoveAt(0);
        }

        listRewards.Shuffle();
        // After removal, listRewards holds TotalSlots minus NumberGoldSlot entries, the same count
        // as the free indices, so each free slot gets one reward in the order left by the Shuffle
        // call.
        for (int i = 0; i < listIndexUnique.Count; i++)
        {
            SortRewards[listIndexUnique[i]] = listRewards[i];
        }


        // The list now follows wheel index order.
        listRewards = new List<RewardDataController.RewardData>(SortRewards);

        // Stores the same list instance that is returned, so changes the caller makes to it also
        // show in dataOnServer until the next load.
        if (isSaveOnServer)
        {
            dataOnServer.currentLuckyWheelRewards = listRewards;
            SaveDataOnServer();
        }


        return listRewards;
    }
}
