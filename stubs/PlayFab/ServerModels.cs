// Stand-in for PlayFab's server SDK models (PlayFab.ServerModels): the account-info call the game makes; it reads none of the account's fields.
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
	}
}
