// Stand-in for PlayFab's client SDK models (PlayFab.ClientModels): the requests, results and records the game's calls use.
using System;
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
	[Serializable]
	public class LoginWithCustomIDRequest
	{
		public string CustomId;
		public bool? CreateAccount;
	}

	[Serializable]
	public class LoginWithFacebookRequest
	{
		public string AccessToken;
		public bool? CreateAccount;
	}

	[Serializable]
	public class LoginResult
	{
		public string PlayFabId;
	}

	[Serializable]
	public class PlayerProfileModel
	{
		public string PlayerId;
		public string DisplayName;
	}

	[Serializable]
	public class GetPlayerProfileRequest
	{
		public string PlayFabId;
	}

	[Serializable]
	public class GetPlayerProfileResult
	{
		public PlayerProfileModel PlayerProfile;
	}

	[Serializable]
	public class UserDataRecord
	{
		public string Value;
		public DateTime LastUpdated;
	}

	[Serializable]
	public class GetUserDataRequest
	{
		public string PlayFabId;
		public List<string> Keys;
	}

	[Serializable]
	public class GetUserDataResult
	{
		public Dictionary<string, UserDataRecord> Data;
	}

	[Serializable]
	public class UpdateUserDataRequest
	{
		public Dictionary<string, string> Data;
		public List<string> KeysToRemove;
	}

	[Serializable]
	public class UpdateUserDataResult
	{
	}

	[Serializable]
	public class UpdateUserTitleDisplayNameRequest
	{
		public string DisplayName;
	}

	[Serializable]
	public class UpdateUserTitleDisplayNameResult
	{
		public string DisplayName;
	}

	[Serializable]
	public class StatisticUpdate
	{
		public string StatisticName;
		public int Value;
	}

	[Serializable]
	public class StatisticValue
	{
		public string StatisticName;
		public int Value;
	}

	[Serializable]
	public class UpdatePlayerStatisticsRequest
	{
		public List<StatisticUpdate> Statistics;
	}

	[Serializable]
	public class UpdatePlayerStatisticsResult
	{
	}

	[Serializable]
	public class GetPlayerStatisticsRequest
	{
	}

	[Serializable]
	public class GetPlayerStatisticsResult
	{
		public List<StatisticValue> Statistics;
	}

	[Serializable]
	public class PlayerLeaderboardEntry
	{
		public string PlayFabId;
		public int StatValue;
		public int Position;
	}

	[Serializable]
	public class GetLeaderboardRequest
	{
		public string StatisticName;
		public int StartPosition;
		public int? MaxResultsCount;
	}

	[Serializable]
	public class GetLeaderboardAroundPlayerRequest
	{
		public string StatisticName;
		public int? MaxResultsCount;
	}

	[Serializable]
	public class GetLeaderboardResult
	{
		public List<PlayerLeaderboardEntry> Leaderboard;
	}

	[Serializable]
	public class GetLeaderboardAroundPlayerResult
	{
		public List<PlayerLeaderboardEntry> Leaderboard;
	}

	[Serializable]
	public class ItemInstance
	{
	}

	[Serializable]
	public class GetUserInventoryRequest
	{
	}

	[Serializable]
	public class GetUserInventoryResult
	{
		public List<ItemInstance> Inventory;
		public Dictionary<string, int> VirtualCurrency;
	}

	[Serializable]
	public class AddUserVirtualCurrencyRequest
	{
		public string VirtualCurrency;
		public int Amount;
	}

	[Serializable]
	public class SubtractUserVirtualCurrencyRequest
	{
		public string VirtualCurrency;
		public int Amount;
	}

	[Serializable]
	public class ModifyUserVirtualCurrencyResult
	{
		public int Balance;
	}

	[Serializable]
	public class GetTitleDataRequest
	{
		public List<string> Keys;
	}

	[Serializable]
	public class GetTitleDataResult
	{
		public Dictionary<string, string> Data;
	}

	[Serializable]
	public class GetTimeRequest
	{
	}

	[Serializable]
	public class GetTimeResult
	{
		public DateTime Time;
	}
}
