// Stand-in for the Facebook SDK's FB (Facebook.Unity): a local sign-in; a login gives this machine's user id and token, shares and app requests succeed.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public static class FB
	{
		const string UserIdKey = "FacebookStandIn.UserId";
		const string LoggedInKey = "FacebookStandIn.LoggedIn";

		public static bool IsInitialized { get; private set; }

		public static bool IsLoggedIn
		{
			get { return AccessToken.CurrentAccessToken != null; }
		}

		// The user id of this machine: made once and kept in PlayerPrefs.
		internal static string LocalUserId
		{
			get
			{
				string id = PlayerPrefs.GetString(UserIdKey, "");
				if (id == "")
				{
					var random = new System.Random();
					id = "10" + string.Concat(Enumerable.Range(0, 13).Select(i => random.Next(10).ToString()));
					PlayerPrefs.SetString(UserIdKey, id);
				}
				return id;
			}
		}

		internal static bool StillLoggedIn(AccessToken token)
		{
			return PlayerPrefs.GetInt(LoggedInKey, 0) == 1 && PlayerPrefs.GetString(UserIdKey, "") == token.UserId;
		}

		// Initializes on the next frame; a login kept from an earlier start is restored, as the SDK does.
		public static void Init(InitDelegate onInitComplete = null)
		{
			PlayerLoop.Later(() =>
			{
				IsInitialized = true;
				AccessToken.CurrentAccessToken = PlayerPrefs.GetInt(LoggedInKey, 0) == 1 ? MakeToken() : null;
				Debug.Log("Facebook stand-in: initialized" + (IsLoggedIn ? ", logged in as " + AccessToken.CurrentAccessToken.UserId : ""));
				if (onInitComplete != null) onInitComplete();
			});
		}

		public static void ActivateApp()
		{
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			PlayerLoop.Later(() =>
			{
				if (!IsInitialized)
				{
					Report(callback, new FacebookResult { Error = "Facebook is not initialized: call FB.Init first" });
					return;
				}
				AccessToken.CurrentAccessToken = MakeToken();
				PlayerPrefs.SetInt(LoggedInKey, 1);
				Debug.Log("Facebook stand-in: logged in as " + AccessToken.CurrentAccessToken.UserId);
				Report(callback, new FacebookResult());
			});
		}

		// The token names the user, so a backend stand-in can tell whose it is: "standin-fb-token-<user id>".
		static AccessToken MakeToken()
		{
			string userId = LocalUserId;
			return new AccessToken("standin-fb-token-" + userId, userId);
		}

		public static void FeedShare(string toId = "", Uri link = null, string linkName = "", string linkCaption = "", string linkDescription = "", Uri picture = null, string mediaSource = "", FacebookDelegate<IShareResult> callback = null)
		{
			Debug.Log("Facebook stand-in: FeedShare " + link);
			PlayerLoop.Later(() => Report(callback, new FacebookResult()));
		}

		public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
		{
			Debug.Log("Facebook stand-in: AppRequest " + message);
			PlayerLoop.Later(() => Report(callback, new FacebookResult()));
		}

		static void Report<T>(FacebookDelegate<T> callback, FacebookResult result) where T : class, IResult
		{
			if (callback != null) callback(result as T);
		}
	}

	public class AccessToken
	{
		static AccessToken current;

		// Valid while the save folder says this user is logged in, so a fresh save folder starts logged out.
		public static AccessToken CurrentAccessToken
		{
			get { return current != null && FB.StillLoggedIn(current) ? current : null; }
			internal set { current = value; }
		}

		public string TokenString { get; private set; }
		public string UserId { get; private set; }

		public AccessToken(string tokenString, string userId)
		{
			TokenString = tokenString;
			UserId = userId;
		}
	}
}
