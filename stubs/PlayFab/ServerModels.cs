// Stand-in for PlayFab's server SDK models (PlayFab.ServerModels): the account info the game reads.
using System;

namespace PlayFab.ServerModels
{
	[Serializable]
	public class GetUserAccountInfoRequest
	{
		public string PlayFabId;
	}

	[Serializable]
	public class GetUserAccountInfoResult
	{
		public UserAccountInfo UserInfo;
	}

	[Serializable]
	public class UserAccountInfo
	{
		public string PlayFabId;
		public DateTime Created;
		public string Username;
		public UserTitleInfo TitleInfo;
		public UserCustomIdInfo CustomIdInfo;
		public UserFacebookInfo FacebookInfo;
	}

	[Serializable]
	public class UserTitleInfo
	{
		public string DisplayName;
		public DateTime Created;
		public DateTime? FirstLogin;
		public DateTime? LastLogin;
		public bool? isBanned;
	}

	[Serializable]
	public class UserCustomIdInfo
	{
		public string CustomId;
	}

	[Serializable]
	public class UserFacebookInfo
	{
		public string FacebookId;
		public string FullName;
	}
}
