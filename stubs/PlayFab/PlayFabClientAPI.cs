// Stand-in for PlayFab's client and server SDK entry points (PlayFab): each call is answered by the in-process PlayFabLocalServer on a later frame.
using System;
using PlayFab.ClientModels;

namespace PlayFab
{
	public enum PlayFabErrorCode
	{
		InvalidParams,
		AccountNotFound,
		InvalidFacebookToken,
		NotAuthenticated,
		InsufficientFunds,
		NameNotAvailable
	}

	public class PlayFabError
	{
		public PlayFabErrorCode Error;
		public string ErrorMessage;

		public string GenerateErrorReport()
		{
			return ErrorMessage;
		}

		public override string ToString()
		{
			return Error + ": " + ErrorMessage;
		}
	}

	public class PlayFabException : Exception
	{
		public readonly PlayFabErrorCode Code;

		public PlayFabException(PlayFabErrorCode code, string message) : base(message)
		{
			Code = code;
		}
	}

	public static class PlayFabClientAPI
	{
		static PlayFabLocalServer Server
		{
			get { return PlayFabLocalServer.Current; }
		}

		public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			PlayFabRunner.Send(() => Server.LoginWithCustomID(request), resultCallback, errorCallback);
		}

		public static void LoginWithFacebook(LoginWithFacebookRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			PlayFabRunner.Send(() => Server.LoginWithFacebook(request), resultCallback, errorCallback);
		}

		public static void GetPlayerProfile(GetPlayerProfileRequest request, Action<GetPlayerProfileResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			PlayFabRunner.Send(() => Server.GetPlayerProfile(request), resultCallback, errorCallback);
		}

		public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			PlayFabRunner.Send(() => Server.GetUserData(request, false), resultCallback, errorCallback);
		}

		public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			PlayFabRunner.Send(() => Server.UpdateUserData(request, false), resultCallback, errorCallback);
		}

		public static void GetUserPublisherData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			PlayFabRunner.Send(() => Server.GetUserData(request, true), resultCallback, errorCallback);
		}

		public static void UpdateUserPublisherData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			PlayFabRunner.Send(() => Server.UpdateUserData(request, true), resultCallback, errorCallback);
		}

		public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			PlayFabRunner.Send(() => Server.UpdateUserTitleDisplayName(request), resultCallback, errorCallback);
		}

		public static void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request, Action<UpdatePlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			PlayFabRunner.Send(() => Server.UpdatePlayerStatistics(request), resultCallback, errorCallback);
		}

		public static void GetPlayerStatistics(GetPlayerStatisticsRequest request, Action<GetPlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			PlayFabRunner.Send(() => Server.GetPlayerStatistics(), resultCallback, errorCallback);
		}

		public static void GetLeaderboard(GetLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			PlayFabRunner.Send(() => Server.GetLeaderboard(request), resultCallback, errorCallback);
		}

		public static void GetLeaderboardAroundPlayer(GetLeaderboardAroundPlayerRequest request, Action<GetLeaderboardAroundPlayerResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			PlayFabRunner.Send(() => Server.GetLeaderboardAroundPlayer(request), resultCallback, errorCallback);
		}

		public static void GetUserInventory(GetUserInventoryRequest request, Action<GetUserInventoryResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			PlayFabRunner.Send(() => Server.GetUserInventory(), resultCallback, errorCallback);
		}

		public static void AddUserVirtualCurrency(AddUserVirtualCurrencyRequest request, Action<ModifyUserVirtualCurrencyResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			PlayFabRunner.Send(() => Server.ModifyVirtualCurrency(request.VirtualCurrency, request.Amount), resultCallback, errorCallback);
		}

		public static void SubtractUserVirtualCurrency(SubtractUserVirtualCurrencyRequest request, Action<ModifyUserVirtualCurrencyResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			PlayFabRunner.Send(() => Server.ModifyVirtualCurrency(request.VirtualCurrency, -request.Amount), resultCallback, errorCallback);
		}

		public static void GetTitleData(GetTitleDataRequest request, Action<GetTitleDataResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			PlayFabRunner.Send(() => Server.GetTitleData(request), resultCallback, errorCallback);
		}

		public static void GetTime(GetTimeRequest request, Action<GetTimeResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			PlayFabRunner.Send(() => new GetTimeResult { Time = Server.Now }, resultCallback, errorCallback);
		}
	}

	public static class PlayFabServerAPI
	{
		public static void GetUserAccountInfo(ServerModels.GetUserAccountInfoRequest request, Action<ServerModels.GetUserAccountInfoResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			PlayFabRunner.Send(() => PlayFabLocalServer.Current.GetUserAccountInfo(request), resultCallback, errorCallback);
		}
	}
}
