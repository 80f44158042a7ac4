using System;
using System.Collections.Generic;
using Facebook.Unity;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

// The game's door to PlayFab: login, title data, player and publisher data, name, statistics, leaderboards and currency.
public class PlayFabManager : Singleton<PlayFabManager>
{
    public enum LoginType
    {
        Facebook,
        CustomID
    }

    /// <summary>
    /// Strings handed to onFail, which also receives the service's own error messages. Callers tell
    /// the cases apart by comparing text.
    /// </summary>
    public const string NODATA = "NoData";
    public const string TAKEN = "TAKEN";
    const string DEVICEIDKEY = "DeviceID";

    public string playFabId;
    public PlayerProfileModel playerProfile = new PlayerProfileModel();
    public Dictionary<string, int> virtualCurrency = new Dictionary<string, int>();

    // This device's ID: made once and kept in PlayerPrefs, so a guest logs in to the same account every time.
    public static string GetDeviceID()
    {
        string deviceID = PlayerPrefs.GetString(DEVICEIDKEY, string.Empty);
        if (string.IsNullOrEmpty(deviceID))
        {
            // 32 hex digits with no hyphens. When PlayerPrefs is cleared, a new ID is made and,
            // since CreateAccount is set, a new account with it.
            deviceID = Guid.NewGuid().ToString("N");
            PlayerPrefs.SetString(DEVICEIDKEY, deviceID);
            PlayerPrefs.Save();
        }
        return deviceID;
    }

    static void LogError(string action, PlayFabError error)
    {
        // Failures are logged as warnings; each method then calls its own onFail.
        Debug.LogWarning("PlayFab " + action + " failed: " + error.GenerateErrorReport());
    }

    #region Login

    public void Login(Action onComplete, Action onFail = null, LoginType loginType = LoginType.CustomID)
    {
        Action<LoginResult> onLogin = result =>
        {
            playFabId = result.PlayFabId;
            // The profile is reset to just the ID. The display name and the rest stay empty until
            // GetPlayerProfile.
            playerProfile = new PlayerProfileModel { PlayerId = result.PlayFabId };
            onComplete?.Invoke();
        };
        Action<PlayFabError> onError = error =>
        {
            LogError("Login", error);
            onFail?.Invoke();
        };

        if (loginType == LoginType.CustomID)
        {
            // CreateAccount makes an account the first time this device ID logs in.
            PlayFabClientAPI.LoginWithCustomID(new LoginWithCustomIDRequest { CustomId = GetDeviceID(), CreateAccount = true }, onLogin, onError);
            return;
        }

        Action<string> loginWithToken = token =>
        {
            PlayFabClientAPI.LoginWithFacebook(new LoginWithFacebookRequest { AccessToken = token, CreateAccount = true }, onLogin, onError);
        };
        // A Facebook token already held is used without showing the Facebook login.
        if (AccessToken.CurrentAccessToken != null)
        {
            loginWithToken(AccessToken.CurrentAccessToken.TokenString);
        }
        else
        {
            FB.LogInWithReadPermissions(new List<string> { "public_profile", "email", "user_friends" }, result =>
            {
                // The token is checked instead of the result: a cancelled or failed Facebook login
                // leaves none.
                if (AccessToken.CurrentAccessToken != null)
                {
                    loginWithToken(AccessToken.CurrentAccessToken.TokenString);
                }
                else
                {
                    Debug.LogWarning("Facebook login failed");
                    onFail?.Invoke();
                }
            });
        }
    }

    // After login: reads this player's data records, then the inventory call's currency.
    public void GetAllData(Action onComplete, Action onFail = null)
    {
        PlayFabClientAPI.GetUserData(new GetUserDataRequest(), result =>
        {
            // onComplete waits for the inventory call, which refreshes virtualCurrency. A failure
            // of either call reaches onFail.
            GetCurrentInventory(inventoryResult => onComplete?.Invoke(), onFail);
        }, error =>
        {
            LogError("GetAllData", error);
            onFail?.Invoke();
        });
    }

    public void GetPlayerProfile(Action<GetPlayerProfileResult> onComplete, Action onFail = null)
    {
        PlayFabClientAPI.GetPlayerProfile(new GetPlayerProfileRequest { PlayFabId = playFabId }, result =>
        {
            // The local profile is replaced by the one the service returns.
            playerProfile = result.PlayerProfile;
            onComplete?.Invoke(result);
        }, error =>
        {
            LogError("GetPlayerProfile", error);
            onFail?.Invoke();
        });
    }

    public void GetUserAccountInfo(Action<PlayFab.ServerModels.GetUserAccountInfoResult> onComplete, Action onFail = null)
    {
        // Goes through PlayFab's server API, while the rest of this class uses the client API.
        PlayFabServerAPI.GetUserAccountInfo(new PlayFab.ServerModels.GetUserAccountInfoRequest { PlayFabId = playFabId }, result =>
        {
            onComplete?.Invoke(result);
        }, error =>
        {
            LogError("GetUserAccountInfo", error);
            onFail?.Invoke();
        });
    }

    // onFail gets "TAKEN" when another player has this name, else the service's message.
    public void UpdateDisplayName(string displayName, Action onComplete, Action<string> onFail = null)
    {
        PlayFabClientAPI.UpdateUserTitleDisplayName(new UpdateUserTitleDisplayNameRequest { DisplayName = displayName }, result =>
        {
            // The local profile takes the name the service accepted.
            playerProfile.DisplayName = result.DisplayName;
            onComplete?.Invoke();
        }, error =>
        {
            LogError("UpdateDisplayName", error);
            onFail?.Invoke(error.Error == PlayFabErrorCode.NameNotAvailable ? TAKEN : error.ErrorMessage);
        });
    }

    #endregion

    #region Title data

    // onFail gets "NoData" when the title has no such key.
    public void GetTitleData(string key, Action<string> onComplete, Action<string> onFail = null)
    {
        PlayFabClientAPI.GetTitleData(new GetTitleDataRequest { Keys = new List<string> { key } }, result =>
        {
            string value;
            // A missing key gives "NoData", while a failed request passes on the service's
            // message.
            if (result.Data != null && result.Data.TryGetValue(key, out value))
            {
                onComplete?.Invoke(value);
            }
            else
            {
                Debug.LogWarning("Title data \"" + key + "\" not found");
                onFail?.Invoke(NODATA);
            }
        }, error =>
        {
            LogError("GetTitleData " + key, error);
            onFail?.Invoke(error.ErrorMessage);
        });
    }

    #endregion

    #region Player data

    // onFail gets "NoData" when nothing was ever saved under this key.
    public void GetPlayerData(string key, Action<string> onComplete, Action<string> onFail = null)
    {
        // With no PlayFabId the request reads the logged-in player's own data.
        PlayFabClientAPI.GetUserData(new GetUserDataRequest { Keys = new List<string> { key } }, result =>
        {
            UserDataRecord record;
            if (result.Data != null && result.Data.TryGetValue(key, out record))
            {
                onComplete?.Invoke(record.Value);
            }
            else
            {
                onFail?.Invoke(NODATA);
            }
        }, error =>
        {
            LogError("GetPlayerData " + key, error);
            onFail?.Invoke(error.ErrorMessage);
        });
    }

    public void SetPlayerData(string key, string value, Action onComplete = null, Action onFail = null)
    {
        // Only this key is written; the player's other keys are left as they are.
        PlayFabClientAPI.UpdateUserData(new UpdateUserDataRequest { Data = new Dictionary<string, string> { { key, value } } }, result =>
        {
            onComplete?.Invoke();
        }, error =>
        {
            LogError("SetPlayerData " + key, error);
            onFail?.Invoke();
        });
    }

    public void RemovePlayerData(string key, Action onComplete = null, Action onFail = null)
    {
        // Deletes the key, after which GetPlayerData reports "NoData" for it.
        PlayFabClientAPI.UpdateUserData(new UpdateUserDataRequest { KeysToRemove = new List<string> { key } }, result =>
        {
            onComplete?.Invoke();
        }, error =>
        {
            LogError("RemovePlayerData " + key, error);
            onFail?.Invoke();
        });
    }

    #endregion

    #region Publisher data

    public void SetUserPublisherData(Dictionary<string, string> data, Action onComplete = null, Action onFail = null)
    {
        PlayFabClientAPI.UpdateUserPublisherData(new UpdateUserDataRequest { Data = data }, result =>
        {
            onComplete?.Invoke();
        }, error =>
        {
            LogError("SetUserPublisherData", error);
            onFail?.Invoke();
        });
    }

    // Any player's publisher data; an empty Data when that player never set any.
    public void GetUserPublisherData(string userID, Action<GetUserDataResult> onComplete, Action onFail = null)
    {
        // userID can be any player's PlayFab ID, not only this player's.
        PlayFabClientAPI.GetUserPublisherData(new GetUserDataRequest { PlayFabId = userID }, result =>
        {
            onComplete?.Invoke(result);
        }, error =>
        {
            LogError("GetUserPublisherData " + userID, error);
            onFail?.Invoke();
        });
    }

    #endregion

    #region Statistics and leaderboards

    public void UpdateStatistics(Dictionary<string, int> statistics, Action onComplete = null, Action onFail = null)
    {
        List<StatisticUpdate> updates = new List<StatisticUpdate>();
        foreach (var statistic in statistics)
        {
            updates.Add(new StatisticUpdate { StatisticName = statistic.Key, Value = statistic.Value });
        }
        PlayFabClientAPI.UpdatePlayerStatistics(new UpdatePlayerStatisticsRequest { Statistics = updates }, result =>
        {
            onComplete?.Invoke();
        }, error =>
        {
            LogError("UpdateStatistics", error);
            onFail?.Invoke();
        });
    }

    // This player's statistics by name; a statistic never set is absent.
    public void GetStatistics(Action<Dictionary<string, int>> onComplete, Action onFail = null)
    {
        PlayFabClientAPI.GetPlayerStatistics(new GetPlayerStatisticsRequest(), result =>
        {
            Dictionary<string, int> statistics = new Dictionary<string, int>();
            foreach (var statistic in result.Statistics)
            {
                // The indexer is used, so a repeated name keeps its last value.
                statistics[statistic.StatisticName] = statistic.Value;
            }
            onComplete?.Invoke(statistics);
        }, error =>
        {
            LogError("GetStatistics", error);
            onFail?.Invoke();
        });
    }

    // Entries from startPosition (zero-based), highest value first.
    public void GetLeaderBoard(string statisticName, int startPosition, int maxResultsCount, Action<List<PlayerLeaderboardEntry>> onComplete, Action onFail = null)
    {
        PlayFabClientAPI.GetLeaderboard(new GetLeaderboardRequest { StatisticName = statisticName, StartPosition = startPosition, MaxResultsCount = maxResultsCount }, result =>
        {
            onComplete?.Invoke(result.Leaderboard);
        }, error =>
        {
            LogError("GetLeaderBoard " + statisticName, error);
            onFail?.Invoke();
        });
    }

    // This player's entry (zero-based Position); without a value the player stands last with 0.
    public void GetMyPositionInLeaderBoard(string statisticName, Action<PlayerLeaderboardEntry> onComplete, Action onFail = null)
    {
        // Asks for one entry around this player and then matches it by playFabId. No match calls
        // onFail.
        PlayFabClientAPI.GetLeaderboardAroundPlayer(new GetLeaderboardAroundPlayerRequest { StatisticName = statisticName, MaxResultsCount = 1 }, result =>
        {
            PlayerLeaderboardEntry entry = result.Leaderboard.Find(x => x.PlayFabId == playFabId);
            if (entry != null)
            {
                onComplete?.Invoke(entry);
            }
            else
            {
                onFail?.Invoke();
            }
        }, error =>
        {
            LogError("GetMyPositionInLeaderBoard " + statisticName, error);
            onFail?.Invoke();
        });
    }

    #endregion

    #region Inventory and currency

    public void GetCurrentInventory(Action<GetUserInventoryResult> onComplete = null, Action onFail = null)
    {
        PlayFabClientAPI.GetUserInventory(new GetUserInventoryRequest(), result =>
        {
            // The whole cache is replaced by the balances the service returns.
            virtualCurrency = result.VirtualCurrency;
            onComplete?.Invoke(result);
        }, error =>
        {
            LogError("GetCurrentInventory", error);
            onFail?.Invoke();
        });
    }

    public int GetVirtualCurrency(string currencyCode)
    {
        int balance;
        // Left at 0 when the code is absent, so an unknown currency reads 0, as does any currency
        // before the first inventory read.
        virtualCurrency.TryGetValue(currencyCode, out balance);
        return balance;
    }

    // Adds amount (subtracts when negative); onComplete gets the new balance. A balance can't go below 0.
    public void ChangeVirtualCurrency(string currencyCode, int amount, Action<int> onComplete = null, Action onFail = null)
    {
        Action<ModifyUserVirtualCurrencyResult> onChanged = result =>
        {
            // The cache takes the balance the service reports rather than one worked out locally.
            virtualCurrency[currencyCode] = result.Balance;
            onComplete?.Invoke(result.Balance);
        };
        Action<PlayFabError> onError = error =>
        {
            LogError("ChangeVirtualCurrency " + currencyCode, error);
            onFail?.Invoke();
        };
        // An amount of 0 goes to Add. A negative amount is sent to Subtract as a positive one, so
        // -50 subtracts 50.
        if (amount >= 0)
        {
            PlayFabClientAPI.AddUserVirtualCurrency(new AddUserVirtualCurrencyRequest { VirtualCurrency = currencyCode, Amount = amount }, onChanged, onError);
        }
        else
        {
            PlayFabClientAPI.SubtractUserVirtualCurrency(new SubtractUserVirtualCurrencyRequest { VirtualCurrency = currencyCode, Amount = -amount }, onChanged, onError);
        }
    }

    #endregion

    public void GetServerTime(Action<DateTime> onComplete, Action onFail = null)
    {
        PlayFabClientAPI.GetTime(new GetTimeRequest(), result =>
        {
            onComplete?.Invoke(result.Time);
        }, error =>
        {
            LogError("GetServerTime", error);
            onFail?.Invoke();
        });
    }
}
