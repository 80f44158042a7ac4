/*
 * Holds the gift center's configuration and the player's gift progress, and answers whether each
 * kind of gift can be claimed. BaseData is read from title data under one key and DataOnServer
 * from player data under another, both as JSON deserialized into the nested classes. GetAndSetData
 * loads the configuration first and then the player record, so the IsCanGet checks should run only
 * after it completes. Claim dates are kept as strings that are empty until first set, and they are
 * compared against StatsDataController's server time by calendar day.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using ExtensionPlugins;
using Newtonsoft.Json;
using CodeStage.AntiCheat.ObscuredTypes;

public class GiftCenterDataController : Singleton<GiftCenterDataController>
{
    const string KEYBASEDATAONSERVER = "GiftCenterBaseData";
    const string KEYDATAONSERVER = "GiftCenterData";

    /// <summary>
    /// Replaced as a whole by GetBaseDataOnServer; until that succeeds it holds the defaults
    /// declared in the nested classes.
    /// </summary>
    public BaseData baseData = new BaseData();
    /// <summary>
    /// Replaced by GetDataOnServer, and written back in full by SaveDataOnServer, so any change
    /// made here persists only once SaveDataOnServer is called.
    /// </summary>
    public DataOnServer dataOnServer = new DataOnServer();

    [Serializable]
    public class BaseData
    {
        public DailyOnlineBaseData dailyOnline = new DailyOnlineBaseData();
        public DailyLoginBaseData dailyLogin = new DailyLoginBaseData();
        public DailyShareBaseData dailyShare = new DailyShareBaseData();
        public DailyInviteFriendBaseData dailyInviteFriends = new DailyInviteFriendBaseData();
        public LikeUseOnFacebookBaseData likeUseOnFacebook = new LikeUseOnFacebookBaseData();
        public TreasureChestBaseData treasureChest = new TreasureChestBaseData();
    }

    [Serializable]
    public class DailyOnlineBaseData
    {
        public List<Gift> listGift = new List<Gift>();
        [JsonConverter(typeof(ToFloat))]
        public ObscuredFloat IncreasePercentQuantityPerLevel = 5f;

        [Serializable]
        public class Gift
        {
            [JsonConverter(typeof(ToString))]
            public ObscuredString GiftID = "DailyGift_01";
            [JsonConverter(typeof(ToInt))]
            public ObscuredInt Time = 15;
            public List<RewardDataController.RewardData> listReward = new List<RewardDataController.RewardData>();
        }
    }

    [Serializable]
    public class DailyLoginBaseData
    {
        public List<RewardDataController.RewardData> listReward = new List<RewardDataController.RewardData>();
    }

    [Serializable]
    public class DailyShareBaseData
    {
        [JsonConverter(typeof(ToString))]
        public ObscuredString GiftPackID = "GiftPack_01";
    }

    [Serializable]
    public class DailyInviteFriendBaseData
    {
        [JsonConverter(typeof(ToString))]
        public ObscuredString GiftPackID = "GiftPack_02";
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt MinNumberOfFriendRequire = 10;
    }

    [Serializable]
    public class LikeUseOnFacebookBaseData
    {
        [JsonConverter(typeof(ToString))]
        public ObscuredString GiftPackID = "GiftPack_03";
    }

    [Serializable]
    public class TreasureChestBaseData : RewardDataController.RandomRewardData
    {
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt MinutesToGet = 60;
    }


    [Serializable]
    public class DataOnServer
    {
        [JsonConverter(typeof(ToListString))]
        public List<ObscuredString> listDailyOnlineGiftClaimedID = new List<ObscuredString>();

        [JsonConverter(typeof(ToString))]
        public ObscuredString firstDayCheckIn = string.Empty;
        [JsonConverter(typeof(ToString))]
        public ObscuredString lastDayCheckIn = string.Empty;
        [JsonConverter(typeof(ToString))]
        public ObscuredString lastDayShareFacebook = string.Empty;
        [JsonConverter(typeof(ToString))]
        public ObscuredString lastDayInviteFriend = string.Empty;
        [JsonConverter(typeof(ToBool))]
        public ObscuredBool likedUseOnFacebook = false;
        [JsonConverter(typeof(ToString))]
        public ObscuredString timeToGetTreasureChest = string.Empty;
    }

    /// <summary>
    /// The player data request starts only after the base data succeeds. A failure at either step
    /// calls onFail once and skips the rest, and onComplete runs only when both have succeeded.
    /// </summary>
    public void GetAndSetData(Action onComplete = null, Action onFail = null)
    {
        GetBaseDataOnServer(() =>
        {
            GetDataOnServer(() =>
            {
                onComplete?.Invoke();
            },
            () =>
            {
                onFail?.Invoke();
            });
        },
          () =>
          {
              onFail?.Invoke();
          });
    }

    public void GetBaseDataOnServer(Action onComplete = null, Action onFail = null)
    {
        Singleton<PlayFabManager>.Instance.GetTitleData(KEYBASEDATAONSERVER, (json) =>
        {
            // The whole configuration is replaced; keys missing from the JSON keep the defaults
            // set in the field initializers of the new object.
            baseData = json.DeserializeObject<BaseData>();
            onComplete?.Invoke();
        },
        (error) =>
        {
            onFail?.Invoke();

        });
    }

    public void GetDataOnServer(Action onComplete = null, Action onFail = null)
    {
        Singleton<PlayFabManager>.Instance.GetPlayerData(KEYDATAONSERVER, (res) =>
        {
            dataOnServer = res.DeserializeObject<DataOnServer>();
            onComplete?.Invoke();
        },
        (error) =>
        {
            // A "NoData" error means this player has no record yet, so the current dataOnServer
            // (defaults on a first run) is saved to create it, and that save decides whether
            // onComplete or onFail runs.
            if (error == "NoData")
            {
                Debug.Log("NoData");
                SaveDataOnServer(() =>
                {
                    onComplete?.Invoke();
                },
                ()=> {
                    onFail?.Invoke();
                });
            }
            else
            {
                onFail?.Invoke();
            }
        });
    }

    public void SaveDataOnServer(Action onComplete = null, Action onFail = null)
    {
        Debug.Log("Saved Data On Server");
        // The whole object is serialized and written under the one key, overwriting the stored
        // record rather than merging fields.
        Singleton<PlayFabManager>.Instance.SetPlayerData(KEYDATAONSERVER, dataOnServer.SerializeObject(), () => {
            onComplete?.Invoke();
        }, () => {
            onFail?.Invoke();
        });
    }

    #region get reward
    public DailyOnlineBaseData.Gift GetDailyOnlineGiftByID(string giftID)
    {
        // List.Find returns null when no gift has this ID, so callers get null for an unknown ID.
        return baseData.dailyOnline.listGift.Find(gift => gift.GiftID == giftID);
    }

    /// <summary>
    /// Returns true at the first gift whose Time has been reached by the online minutes and whose
    /// ID is not yet claimed. Example: gifts at 15 and 30 with only the first claimed and
    /// DailyOnlineTime at 1900 gives 1900 / 60 above 30, so the second gift makes this true.
    /// </summary>
    public bool IsCanGetDailyOnlineGift()
    {
        var canGet = false;
        foreach (var gift in Singleton<GiftCenterDataController>.Instance.baseData.dailyOnline.listGift)
        {
            if (gift.Time <= (Singleton<StatsDataController>.Instance.onlineTime.DailyOnlineTime / 60))
            {
                if (Singleton<GiftCenterDataController>.Instance.dataOnServer.listDailyOnlineGiftClaimedID.Count > 0)
                {
                    if (!Singleton<GiftCenterDataController>.Instance.dataOnServer.listDailyOnlineGiftClaimedID.Contains(gift.GiftID))
                    {
                        canGet = true;
                        return canGet;
                    }
                }
                else
                {
                    canGet = true;
                    return canGet;
                }
            }
        }
        return canGet;
    }

    public bool IsCanGetDailyLoginReward()
    {
        var canGet = false;
        // If either check-in date is still empty, the player has never checked in and the reward
        // is available.
        if (Singleton<GiftCenterDataController>.Instance.dataOnServer.firstDayCheckIn != System.String.Empty && Singleton<GiftCenterDataController>.Instance.dataOnServer.lastDayCheckIn != System.String.Empty)
        {
            var lastCheckInDay = DateTime.Parse(Singleton<GiftCenterDataController>.Instance.dataOnServer.lastDayCheckIn);
            // Formatting server time as a short date and parsing it back drops the time of day, so
            // both values are midnight of their day and the comparison is by calendar day only.
            var nowDay = DateTime.Parse(Singleton<StatsDataController>.Instance.serverTime.ToShortDateString());
            // A check-in earlier the same day gives equal dates and false; any other day, earlier
            // or later, gives true.
            if (lastCheckInDay != nowDay)
            {
                canGet = true;
            }
        }
        else
        {
            canGet = true;
        }
        return canGet;
    }

    public bool IsCanGetShareFacebookGift()
    {
        var canGet = false;
        // An empty date means the share gift was never claimed; otherwise it is available once the
        // server's calendar day differs from the stored one.
        if (Singleton<GiftCenterDataController>.Instance.dataOnServer.lastDayShareFacebook == System.String.Empty)
        {
            canGet = true;
        }
        else
        {
            var lastDayShareFacebook = DateTime.Parse(Singleton<GiftCenterDataController>.Instance.dataOnServer.lastDayShareFacebook);
            var nowDay = DateTime.Parse(Singleton<StatsDataController>.Instance.serverTime.ToShortDateString());
            if (lastDayShareFacebook != nowDay)
            {
                canGet = true;
            }
        }
        return canGet;
    }

    public bool IsCanGetInviteFriendsGift()
    {
        var canGet = false;
        // Same day-based rule as the share gift, using the last invite date.
        if (Singleton<GiftCenterDataController>.Instance.dataOnServer.lastDayInviteFriend == System.String.Empty)
        {
            canGet = true;
        }
        else
        {
            var lastDayInviteFriend = DateTime.Parse(Singleton<GiftCenterDataController>.Instance.dataOnServer.lastDayInviteFriend);
            var nowDay = DateTime.Parse(Singleton<StatsDataController>.Instance.serverTime.ToShortDateString());
            if (lastDayInviteFriend != nowDay)
            {
                canGet = true;
            }
        }
        return canGet;
    }

    public bool IsCanGetSocialGift()
    {
        // Has no date check: once likedUseOnFacebook is set, this gift never becomes available
        // again.
        return !Singleton<GiftCenterDataController>.Instance.dataOnServer.likedUseOnFacebook;
    }
    #endregion
}
