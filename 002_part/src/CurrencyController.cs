using System;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using ExtensionPlugins;
using Newtonsoft.Json;

// The player's gold and gems, kept as PlayFab virtual currency, and the currency packs the shop sells.
public class CurrencyController : Singleton<CurrencyController>
{
    const string KEYBASEDATAONSERVER = "CurrencyBaseData";

    public const string GOLDCODE = "GO";
    public const string GEMCODE = "GE";

    [Serializable]
    public class CurrencyPack
    {
        public string ID = "GemPack_01";
        public string SKU = "gempack_01";
        public string DisplayName = "Gem Pack";
        public string Description = string.Empty;
        public string CurrencyCode = GEMCODE;
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt Value = 100;
        // Real money for a pack bought in the store; gems for a gold pack.
        [JsonConverter(typeof(ToFloat))]
        public ObscuredFloat Price = 0.99f;
    }

    [Serializable]
    public class BaseData
    {
        // What a new player starts with.
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt InitialGold = 0;
        [JsonConverter(typeof(ToInt))]
        public ObscuredInt InitialGem = 0;
        public List<CurrencyPack> ListCurrencyPack = new List<CurrencyPack>();
    }
    public BaseData baseData = new BaseData();

    ObscuredInt gold = 0;
    ObscuredInt gem = 0;

    // Setting a new total sends the change to the server.
    public ObscuredInt Gold
    {
        get { return gold; }
        // Assigning runs ChangeCurrency with no callbacks, so a refused change shows only once the
        // balances are reread.
        set { SetGold(value); }
    }

    public ObscuredInt Gem
    {
        get { return gem; }
        set { SetGem(value); }
    }

    public void GetAndSetData(Action onComplete = null, Action onFail = null)
    {
        GetBaseDataOnServer(() =>
        {
            // Base data comes first, so the initial amounts are known when a new player is found.
            GetDataOnServer(onComplete, onFail);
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

    // A player who never held either currency is new and gets the initial amounts.
    public void GetDataOnServer(Action onComplete = null, Action onFail = null)
    {
        Singleton<PlayFabManager>.Instance.GetCurrentInventory((result) =>
        {
            // A null currency map counts as empty, so the player is treated as new.
            Dictionary<string, int> virtualCurrency = result.VirtualCurrency ?? new Dictionary<string, int>();
            // Only a player holding neither code counts as new; a player holding just one is read
            // as is.
            if (!virtualCurrency.ContainsKey(GOLDCODE) && !virtualCurrency.ContainsKey(GEMCODE))
            {
                // Zeroed so ChangeCurrency sends the whole initial amount as the difference, e.g.
                // InitialGold 500 sends +500; isEarned false keeps it out of the achievements.
                gold = 0;
                gem = 0;
                ChangeCurrency(GOLDCODE, baseData.InitialGold, () =>
                {
                    // Gem is set only after gold succeeds; a gold failure skips it and calls
                    // onFail.
                    ChangeCurrency(GEMCODE, baseData.InitialGem, onComplete, onFail, false);
                }, onFail, false);
                return;
            }

            gold = Singleton<PlayFabManager>.Instance.GetVirtualCurrency(GOLDCODE);
            gem = Singleton<PlayFabManager>.Instance.GetVirtualCurrency(GEMCODE);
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

    public void SetGold(int newTotal, Action onComplete = null, Action onFail = null)
    {
        ChangeCurrency(GOLDCODE, newTotal, onComplete, onFail);
    }

    public void SetGem(int newTotal, Action onComplete = null, Action onFail = null)
    {
        ChangeCurrency(GEMCODE, newTotal, onComplete, onFail);
    }

    public int GetCurrencyByCode(string currencyCode)
    {
        if (currencyCode == GOLDCODE)
        {
            return gold;
        }
        if (currencyCode == GEMCODE)
        {
            return gem;
        }
        return 0;
    }

    // Adds amount (a cost is negative) to the currency of that code.
    public void UpdateCurrencyByCode(string currencyCode, int amount, Action onComplete = null, Action onFail = null)
    {
        // E.g. 300 gold and amount -500 gives -200, which ChangeCurrency clamps to 0, so the
        // server is sent -300.
        ChangeCurrency(currencyCode, GetCurrencyByCode(currencyCode) + amount, onComplete, onFail);
    }

    // The new total shows at once; the server gets the difference, and a refused change puts the server's balance back.
    // What is earned (all but a new player's initial amounts) counts toward the earn gold and gem achievements.
    void ChangeCurrency(string currencyCode, int newTotal, Action onComplete, Action onFail, bool isEarned = true)
    {
        if (currencyCode != GOLDCODE && currencyCode != GEMCODE)
        {
            Debug.LogWarning("Unknown currency " + currencyCode);
            if (onFail != null)
            {
                onFail();
            }
            return;
        }

        if (newTotal < 0)
        {
            newTotal = 0;
        }
        // Taken before the local total is overwritten; the server is sent only this difference.
        int change = newTotal - GetCurrencyByCode(currencyCode);
        if (currencyCode == GOLDCODE)
        {
            gold = newTotal;
        }
        else
        {
            gem = newTotal;
        }
        RefreshCurrencyTexts();

        if (change > 0 && isEarned)
        {
            AchievementDataController.AchievementID achievementID = currencyCode == GOLDCODE ? AchievementDataController.AchievementID.Achievement_EarnGold : AchievementDataController.AchievementID.Achievement_EarnGem;
            Singleton<AchievementDataController>.Instance.IncreaseProgressAchievement(achievementID.ToString(), change);
        }

        // An unchanged total sends nothing to the server and completes at once.
        if (change == 0)
        {
            if (onComplete != null)
            {
                onComplete();
            }
            return;
        }

        Singleton<PlayFabManager>.Instance.ChangeVirtualCurrency(currencyCode, change, (balance) =>
        {
            if (onComplete != null)
            {
                onComplete();
            }
        }, () =>
        {
            // onFail runs at once, before the reread of both balances comes back.
            Singleton<PlayFabManager>.Instance.GetCurrentInventory((result) =>
            {
                gold = Singleton<PlayFabManager>.Instance.GetVirtualCurrency(GOLDCODE);
                gem = Singleton<PlayFabManager>.Instance.GetVirtualCurrency(GEMCODE);
                RefreshCurrencyTexts();
            });
            if (onFail != null)
            {
                onFail();
            }
        });
    }

    void RefreshCurrencyTexts()
    {
        // Outside the menu no texts are refreshed.
        UIMenuController menu = FindObjectOfType<UIMenuController>();
        if (menu != null)
        {
            menu.SetCurrency();
        }
    }
}
