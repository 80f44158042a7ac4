// Stand-in for the PlayFab service itself (PlayFab): accounts, player and publisher data, names, statistics, currency and title data, kept in PlayFab.json in the save folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab
{
	public class PlayFabLocalServer
	{
		public class Player
		{
			public string PlayFabId;
			public string CustomId;
			public string FacebookId;
			public string DisplayName;
			public Dictionary<string, UserDataRecord> Data = new Dictionary<string, UserDataRecord>();
			public Dictionary<string, UserDataRecord> PublisherData = new Dictionary<string, UserDataRecord>();
			public Dictionary<string, StatisticValue> Statistics = new Dictionary<string, StatisticValue>();
			public Dictionary<string, int> VirtualCurrency = new Dictionary<string, int>();
			public List<ItemInstance> Inventory = new List<ItemInstance>();
		}

		public class State
		{
			public DateTime Clock;
			public List<Player> Players = new List<Player>();
		}

		static PlayFabLocalServer current;
		static readonly JsonSerializerSettings settings = new JsonSerializerSettings
		{
			Formatting = Formatting.Indented,
			NullValueHandling = NullValueHandling.Ignore,
			Converters = { new StringEnumConverter() }
		};

		public readonly string FilePath;
		public readonly State state;
		public string SessionPlayFabId;
		DateTime clockBase;
		float realtimeBase;
		DateTime lastNow;

		// The server of the current save folder, loaded from its file on first use (or when the folder changes).
		public static PlayFabLocalServer Current
		{
			get
			{
				string path = Path.Combine(Application.persistentDataPath, "PlayFab.json");
				if (current == null || current.FilePath != path) current = new PlayFabLocalServer(path);
				return current;
			}
		}

		// Forgets the in-memory server and session, as a restart of the game does; the next call reads the file again.
		public static void Restart()
		{
			current = null;
		}

		PlayFabLocalServer(string path)
		{
			FilePath = path;
			state = File.Exists(path) ? JsonConvert.DeserializeObject<State>(File.ReadAllText(path), settings) : new State();
			lastNow = state.Clock;
			clockBase = DateTime.UtcNow > state.Clock ? DateTime.UtcNow : state.Clock;
			realtimeBase = Time.realtimeSinceStartup;
		}

		// Server time (UTC): starts at the wall clock, runs with the game's clock, never goes back.
		public DateTime Now
		{
			get
			{
				float realtime = Time.realtimeSinceStartup;
				if (realtime < realtimeBase)
				{
					clockBase = lastNow;
					realtimeBase = realtime;
				}
				DateTime now = DateTime.SpecifyKind(clockBase.AddSeconds(realtime - realtimeBase), DateTimeKind.Utc);
				if (now < lastNow) now = lastNow;
				lastNow = now;
				return now;
			}
		}

		void Save()
		{
			state.Clock = Now;
			string temp = FilePath + ".tmp";
			File.WriteAllText(temp, JsonConvert.SerializeObject(state, settings));
			File.Move(temp, FilePath, true);
		}

		static void Fail(PlayFabErrorCode code, string message)
		{
			throw new PlayFabException(code, message);
		}

		Player Me()
		{
			Player me = SessionPlayFabId == null ? null : Find(SessionPlayFabId);
			if (me == null) Fail(PlayFabErrorCode.NotAuthenticated, "Must be logged in to call this method");
			return me;
		}

		Player Find(string playFabId)
		{
			return state.Players.Find(p => p.PlayFabId == playFabId);
		}

		Player FindOrMe(string playFabId)
		{
			Player me = Me();
			if (string.IsNullOrEmpty(playFabId)) return me;
			Player player = Find(playFabId);
			if (player == null) Fail(PlayFabErrorCode.AccountNotFound, "User not found");
			return player;
		}

		LoginResult Login(Func<Player, bool> match, bool create, Action<Player> link)
		{
			Player player = state.Players.Find(p => match(p));
			if (player == null)
			{
				if (!create) Fail(PlayFabErrorCode.AccountNotFound, "User not found");
				string id;
				do id = Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant(); while (Find(id) != null);
				player = new Player { PlayFabId = id };
				link(player);
				state.Players.Add(player);
			}
			SessionPlayFabId = player.PlayFabId;
			Save();
			return new LoginResult { PlayFabId = player.PlayFabId };
		}

		public LoginResult LoginWithCustomID(LoginWithCustomIDRequest request)
		{
			if (string.IsNullOrEmpty(request.CustomId)) Fail(PlayFabErrorCode.InvalidParams, "Invalid input parameters: CustomId is required");
			return Login(p => p.CustomId == request.CustomId, request.CreateAccount == true, p => p.CustomId = request.CustomId);
		}

		// The real service asks Facebook whose token this is; here the Facebook stand-in's current token answers.
		public LoginResult LoginWithFacebook(LoginWithFacebookRequest request)
		{
			Facebook.Unity.AccessToken token = Facebook.Unity.AccessToken.CurrentAccessToken;
			if (string.IsNullOrEmpty(request.AccessToken) || token == null || token.TokenString != request.AccessToken || string.IsNullOrEmpty(token.UserId))
			{
				Fail(PlayFabErrorCode.InvalidFacebookToken, "Invalid Facebook token");
			}
			string facebookId = token.UserId;
			return Login(p => p.FacebookId == facebookId, request.CreateAccount == true, p => p.FacebookId = facebookId);
		}

		public GetPlayerProfileResult GetPlayerProfile(GetPlayerProfileRequest request)
		{
			Player player = FindOrMe(request.PlayFabId);
			return new GetPlayerProfileResult { PlayerProfile = new PlayerProfileModel { PlayerId = player.PlayFabId, DisplayName = player.DisplayName } };
		}

		public ServerModels.GetUserAccountInfoResult GetUserAccountInfo(ServerModels.GetUserAccountInfoRequest request)
		{
			Player player = Find(request.PlayFabId ?? "");
			if (player == null) Fail(PlayFabErrorCode.AccountNotFound, "User not found");
			// The result carries no UserInfo in this stub, unlike PlayFab, which returns the
			// account's details; only the missing-account check is kept.
			return new ServerModels.GetUserAccountInfoResult();
		}

		// Player data (publisher: false) or publisher data (true). Player data is private (the game writes it so), so another
		// player's is not readable; publisher data is readable for any player.
		public GetUserDataResult GetUserData(GetUserDataRequest request, bool publisher)
		{
			Player me = Me();
			Player player = FindOrMe(request.PlayFabId);
			var data = new Dictionary<string, UserDataRecord>();
			foreach (var pair in publisher ? player.PublisherData : player.Data)
			{
				if (request.Keys != null && request.Keys.Count > 0 && !request.Keys.Contains(pair.Key)) continue;
				if (!publisher && player != me) continue;
				data[pair.Key] = new UserDataRecord { Value = pair.Value.Value, LastUpdated = pair.Value.LastUpdated };
			}
			return new GetUserDataResult { Data = data };
		}

		// A null value removes its key, as KeysToRemove does.
		public UpdateUserDataResult UpdateUserData(UpdateUserDataRequest request, bool publisher)
		{
			Player me = Me();
			Dictionary<string, UserDataRecord> records = publisher ? me.PublisherData : me.Data;
			if ((request.Data == null || request.Data.Count == 0) && (request.KeysToRemove == null || request.KeysToRemove.Count == 0))
			{
				Fail(PlayFabErrorCode.InvalidParams, "Invalid input parameters: Data or KeysToRemove is required");
			}
			DateTime now = Now;
			if (request.Data != null)
			{
				foreach (var pair in request.Data)
				{
					if (pair.Value == null) records.Remove(pair.Key);
					else records[pair.Key] = new UserDataRecord { Value = pair.Value, LastUpdated = now };
				}
			}
			if (request.KeysToRemove != null)
			{
				foreach (string key in request.KeysToRemove) records.Remove(key);
			}
			Save();
			return new UpdateUserDataResult();
		}

		public UpdateUserTitleDisplayNameResult UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request)
		{
			Player me = Me();
			string name = request.DisplayName;
			// Only a blank name is refused in this stub; PlayFab also requires a display name of 3
			// to 25 characters.
			if (string.IsNullOrWhiteSpace(name)) Fail(PlayFabErrorCode.InvalidParams, "Invalid input parameters: DisplayName is required");
			if (state.Players.Exists(p => p != me && string.Equals(p.DisplayName, name, StringComparison.OrdinalIgnoreCase)))
			{
				Fail(PlayFabErrorCode.NameNotAvailable, "Name not available");
			}
			me.DisplayName = name;
			Save();
			return new UpdateUserTitleDisplayNameResult { DisplayName = name };
		}

		// Each update replaces the statistic's value (the "last" aggregation).
		public UpdatePlayerStatisticsResult UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request)
		{
			Player me = Me();
			if (request.Statistics == null || request.Statistics.Count == 0) Fail(PlayFabErrorCode.InvalidParams, "Invalid input parameters: Statistics is required");
			foreach (StatisticUpdate update in request.Statistics)
			{
				if (string.IsNullOrEmpty(update.StatisticName)) Fail(PlayFabErrorCode.InvalidParams, "Invalid input parameters: StatisticName is required");
				me.Statistics[update.StatisticName] = new StatisticValue { StatisticName = update.StatisticName, Value = update.Value };
			}
			Save();
			return new UpdatePlayerStatisticsResult();
		}

		public GetPlayerStatisticsResult GetPlayerStatistics()
		{
			Player me = Me();
			var list = me.Statistics.Values.Select(s => new StatisticValue { StatisticName = s.StatisticName, Value = s.Value }).ToList();
			return new GetPlayerStatisticsResult { Statistics = list };
		}

		// Highest value first; equal values in PlayFabId order. Positions are zero-based.
		List<Player> Ranked(string statisticName)
		{
			if (string.IsNullOrEmpty(statisticName)) Fail(PlayFabErrorCode.InvalidParams, "Invalid input parameters: StatisticName is required");
			return state.Players.Where(p => p.Statistics.ContainsKey(statisticName))
				.OrderByDescending(p => p.Statistics[statisticName].Value)
				.ThenBy(p => p.PlayFabId, StringComparer.Ordinal)
				.ToList();
		}

		PlayerLeaderboardEntry Entry(Player player, string statisticName, int position)
		{
			StatisticValue value;
			player.Statistics.TryGetValue(statisticName, out value);
			return new PlayerLeaderboardEntry { PlayFabId = player.PlayFabId, StatValue = value == null ? 0 : value.Value, Position = position };
		}

		static int Count(int? maxResultsCount)
		{
			int count = maxResultsCount ?? 10;
			if (count < 0 || count > 100) Fail(PlayFabErrorCode.InvalidParams, "Invalid input parameters: MaxResultsCount must be between 0 and 100");
			return count;
		}

		public GetLeaderboardResult GetLeaderboard(GetLeaderboardRequest request)
		{
			Me();
			int count = Count(request.MaxResultsCount);
			if (request.StartPosition < 0) Fail(PlayFabErrorCode.InvalidParams, "Invalid input parameters: StartPosition must not be negative");
			List<Player> ranked = Ranked(request.StatisticName);
			var list = new List<PlayerLeaderboardEntry>();
			for (int i = request.StartPosition; i < ranked.Count && list.Count < count; i++) list.Add(Entry(ranked[i], request.StatisticName, i));
			return new GetLeaderboardResult { Leaderboard = list };
		}

		// The window of entries around the player; a player without the statistic stands last, at 0.
		public GetLeaderboardAroundPlayerResult GetLeaderboardAroundPlayer(GetLeaderboardAroundPlayerRequest request)
		{
			Player player = Me();
			int count = Count(request.MaxResultsCount);
			List<Player> ranked = Ranked(request.StatisticName);
			if (!ranked.Contains(player)) ranked.Add(player);
			int index = ranked.IndexOf(player);
			int start = Math.Max(0, Math.Min(index - (count - 1) / 2, ranked.Count - count));
			var list = new List<PlayerLeaderboardEntry>();
			for (int i = start; i < ranked.Count && list.Count < count; i++) list.Add(Entry(ranked[i], request.StatisticName, i));
			return new GetLeaderboardAroundPlayerResult { Leaderboard = list };
		}

		public GetUserInventoryResult GetUserInventory()
		{
			Player me = Me();
			return new GetUserInventoryResult
			{
				Inventory = me.Inventory.Select(i => JsonConvert.DeserializeObject<ItemInstance>(JsonConvert.SerializeObject(i))).ToList(),
				VirtualCurrency = new Dictionary<string, int>(me.VirtualCurrency)
			};
		}

		// Adds (or with a negative change, subtracts) currency; a balance never goes below zero.
		public ModifyUserVirtualCurrencyResult ModifyVirtualCurrency(string code, int change)
		{
			Player me = Me();
			if (string.IsNullOrEmpty(code)) Fail(PlayFabErrorCode.InvalidParams, "Invalid input parameters: VirtualCurrency is required");
			int balance;
			me.VirtualCurrency.TryGetValue(code, out balance);
			if (balance + change < 0) Fail(PlayFabErrorCode.InsufficientFunds, "Insufficient funds");
			me.VirtualCurrency[code] = balance + change;
			Save();
			return new ModifyUserVirtualCurrencyResult { Balance = balance + change };
		}

		// Title data: one file per key, data/TitleData/<key>.json. A key without a file is left out of the result.
		public GetTitleDataResult GetTitleData(GetTitleDataRequest request)
		{
			string folder = Path.Combine(Application.dataPath, "TitleData");
			var data = new Dictionary<string, string>();
			IEnumerable<string> keys = request.Keys != null && request.Keys.Count > 0 ? request.Keys
				: Directory.Exists(folder) ? Directory.GetFiles(folder, "*.json").Select(Path.GetFileNameWithoutExtension) : Enumerable.Empty<string>();
			foreach (string key in keys)
			{
				string file = Path.Combine(folder, key + ".json");
				if (key.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 && File.Exists(file)) data[key] = File.ReadAllText(file);
			}
			return new GetTitleDataResult { Data = data };
		}
	}
}
