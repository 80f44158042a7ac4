// Stand-in for PlayFab's client SDK models (PlayFab.ClientModels): the requests, results and records the game's calls use.
using System;
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
	public enum UserDataPermission { Private, Public }

	[Serializable]
	public class LoginWithCustomIDRequest
	{
		public string TitleId;
		public string CustomId;
		public bool? CreateAccount;
	}

	[Serializable]
	public class LoginWithFacebookRequest
	{
		public string TitleId;
		public string AccessToken;
		public bool? CreateAccount;
	}

	[Serializable]
	public class LoginResult
	{
		public string PlayFabId;
		public string SessionTicket;
		public bool NewlyCreated;
		public DateTime? LastLoginTime;
	}

	[Serializable]
	public class PlayerProfileModel
	{
		public string PlayerId;
		public string TitleId;
		public string DisplayName;
		public DateTime? Created;
		public DateTime? LastLogin;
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
		public UserDataPermission? Permission;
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
		public uint DataVersion;
	}

	[Serializable]
	public class UpdateUserDataRequest
	{
		public Dictionary<string, string> Data;
		public List<string> KeysToRemove;
		public UserDataPermission? Permission;
	}

	[Serializable]
	public class UpdateUserDataResult
	{
		public uint DataVersion;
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
		public uint? Version;
	}

	[Serializable]
	public class StatisticValue
	{
		public string StatisticName;
		public int Value;
		public uint Version;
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
		public List<string> StatisticNames;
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
		public string DisplayName;
		public int StatValue;
		public int Position;
		public PlayerProfileModel Profile;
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
		public string PlayFabId;
		public int? MaxResultsCount;
	}

	[Serializable]
	public class GetLeaderboardResult
	{
		public List<PlayerLeaderboardEntry> Leaderboard;
		public int Version;
	}

	[Serializable]
	public class GetLeaderboardAroundPlayerResult
	{
		public List<PlayerLeaderboardEntry> Leaderboard;
		public int Version;
	}

	[Serializable]
	public class ItemInstance
	{
		public string ItemId;
		public string ItemInstanceId;
		public string ItemClass;
		public string CatalogVersion;
		public string DisplayName;
		public DateTime? PurchaseDate;
		public int? RemainingUses;
		public Dictionary<string, string> CustomData;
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
		public string PlayFabId;
		public string VirtualCurrency;
		public int BalanceChange;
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
