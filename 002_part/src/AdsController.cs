/*
 * Reads ad settings from PlayFab title data and decides from them, the player's country and
 * StatsDataController counters whether an ad is due after a match or in the menu. The Check
 * methods also trigger the ad, while IsShowAdsAfterMatchCompleted only answers. Rewarded videos
 * are handed on to UnityAdsController.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;
using ExtensionPlugins;

public class AdsController : Singleton<AdsController>
{
    private const string KEYBASEDATAONSERVER = "AdsSetting";

    /// <summary>
    /// Settings as loaded from the title data key; each check reads them on every call, so a reload
    /// takes effect at once.
    /// </summary>
    [System.Serializable]
    public class BaseData
    {
        [JsonConverter(typeof(ToBool))]
        public ObscuredBool ShowAdsAfterCompleteMatch;
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt Frequency;
        [JsonConverter(typeof(ToBool))]
        public ObscuredBool ShowAdsInMenu;
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt FrequencyShowAdsInMenu;
        [JsonConverter(typeof(ToBool))]
        public ObscuredBool ShowAdsWhenOpenBox;
        [JsonConverter(typeof(ToBool))]
        public ObscuredBool ShowGetFreeGemOfferWallButton;
        [JsonConverter(typeof(ToListInt))]
        public List<ObscuredInt> GemGetWhenWatchVideoAd = new List<ObscuredInt>()
            {1, 1, 1, 2, 2, 3};

        [JsonConverter(typeof(ToString))]
        public ObscuredString Network = "Admob";
        [JsonConverter(typeof(ToListString))]
        public List<ObscuredString> AvailableCountries = new List<ObscuredString>();
        
        public BaseData()
        {
            
        }
    }

    public BaseData baseData = new BaseData();
    public AdsController()
    {

    }
    /// <summary>
    /// baseData is replaced only on success; after a failure the previous settings stay in use.
    /// </summary>
    public void GetBaseDataOnServer(System.Action onComplete = null, System.Action onFail = null)
    {
        Singleton<PlayFabManager>.Instance.GetTitleData(KEYBASEDATAONSERVER, (json) =>
        {
            baseData = JsonConvert.DeserializeObject<BaseData>(json);
            onComplete?.Invoke();
        }, (error) =>
        {
            onFail?.Invoke();
        });
    }

    public bool AvailableCountry()
    {
        // An empty country list allows every country; otherwise the character's CountryCode must
        // appear in it.
        if (baseData.AvailableCountries.Count > 0 && !baseData.AvailableCountries.Contains(Singleton<CharacterDataController>.Instance.currentCharacterData.CountryCode))
        {
            return false;
        }
        return true;
    }
    public bool IsShowAdsAfterMatchCompleted()
    {
        if (!baseData.ShowAdsAfterCompleteMatch)
        {
            return false;
        }
        // Frequency divides the played-match count: with Frequency 3, matches 3, 6 and 9 qualify,
        // and a count of 0 qualifies as well. A Frequency of 0 makes the modulo throw
        // DivideByZeroException.
        if (Singleton<StatsDataController>.Instance.PlayedMatchTimes % (int)baseData.Frequency == 0)
        {
            // Same country rule as AvailableCountry, checked here only after the frequency test
            // passes.
            if (baseData.AvailableCountries.Count > 0 && !baseData.AvailableCountries.Contains(Singleton<CharacterDataController>.Instance.currentCharacterData.CountryCode))
            {
                return false;
            }

            return true;
        }
        else
        {
            return false;
        }
    }
    public bool CheckAndShowAdsAfterMatchCompleted()
    {
        if (!baseData.ShowAdsAfterCompleteMatch)
        {
            return false;
        }
        if (!AvailableCountry())
        {
            return false;
        }
        // Same test as IsShowAdsAfterMatchCompleted, but the ad is started and true is returned
        // without waiting for it to finish.
        if (Singleton<StatsDataController>.Instance.PlayedMatchTimes % (int)baseData.Frequency == 0)
        {
            ShowRewardedVideo();
            return true;
        }
        else
        {
            return false;
        }
    }
    public bool CheckAndShowAdsInMenu()
    {
        if (!baseData.ShowAdsInMenu)
        {
            return false;
        }
        if (!AvailableCountry())
        {
            return false;
        }
        // Uses the menu-open count with FrequencyShowAdsInMenu the same way: with 2, every second
        // opening qualifies.
        if (Singleton<StatsDataController>.Instance.OpenMenuTimes % (int)baseData.FrequencyShowAdsInMenu == 0)
        {
            ShowInterstitialAd();
            return true;
        }
        else
        {
            return false;
        }
    }

    public void ShowRewardedVideo(System.Action onComplete = null, System.Action onFail = null)
    {
        // Both callbacks are handed to UnityAdsController unchanged.
        Singleton<UnityAdsController>.Instance.ShowAd(onComplete, onFail);
    }

    public void ShowInterstitialAd()
    {

    }
}
