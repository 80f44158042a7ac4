// Stand-in for the Facebook SDK's FB (Facebook.Unity): a local sign-in; a login gives this machine's user id and token, shares and app requests succeed.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod { GET, POST, DELETE }

	public static class FB
	{
		const string UserIdKey = "FacebookStandIn.UserId";
		const string LoggedInKey = "FacebookStandIn.LoggedIn";

		public static string AppId = "";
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
		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
		{
			PlayerLoop.Later(() =>
			{
				IsInitialized = true;
				AccessToken.CurrentAccessToken = PlayerPrefs.GetInt(LoggedInKey, 0) == 1 ? MakeToken(null) : null;
				Debug.Log("Facebook stand-in: initialized" + (IsLoggedIn ? ", logged in as " + AccessToken.CurrentAccessToken.UserId : ""));
				if (onInitComplete != null) onInitComplete();
			});
		}

		public static void ActivateApp()
		{
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			LogIn(permissions, callback);
		}

		public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			LogIn(permissions, callback);
		}

		static void LogIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			var granted = permissions == null ? new List<string>() : permissions.ToList();
			PlayerLoop.Later(() =>
			{
				if (!IsInitialized)
				{
					Report(callback, new FacebookResult { Error = "Facebook is not initialized: call FB.Init first" });
					return;
				}
				AccessToken.CurrentAccessToken = MakeToken(granted);
				PlayerPrefs.SetInt(LoggedInKey, 1);
				Debug.Log("Facebook stand-in: logged in as " + AccessToken.CurrentAccessToken.UserId);
				var data = new Dictionary<string, object>
				{
					{ "user_id", AccessToken.CurrentAccessToken.UserId },
					{ "access_token", AccessToken.CurrentAccessToken.TokenString },
					{ "granted_permissions", string.Join(",", AccessToken.CurrentAccessToken.Permissions) }
				};
				Report(callback, new FacebookResult(data) { AccessToken = AccessToken.CurrentAccessToken });
			});
		}

		// The token names the user, so a backend stand-in can tell whose it is: "standin-fb-token-<user id>".
		static AccessToken MakeToken(IEnumerable<string> permissions)
		{
			string userId = LocalUserId;
			return new AccessToken("standin-fb-token-" + userId, userId, DateTime.UtcNow.AddDays(60), permissions ?? new[] { "public_profile", "email", "user_friends" }, DateTime.UtcNow);
		}

		public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
		{
			Share("ShareLink " + contentURL, callback);
		}

		public static void FeedShare(string toId = "", Uri link = null, string linkName = "", string linkCaption = "", string linkDescription = "", Uri picture = null, string mediaSource = "", FacebookDelegate<IShareResult> callback = null)
		{
			Share("FeedShare " + link, callback);
		}

		static void Share(string what, FacebookDelegate<IShareResult> callback)
		{
			string postId = LocalUserId + "_" + DateTime.UtcNow.Ticks;
			Debug.Log("Facebook stand-in: " + what);
			PlayerLoop.Later(() => Report(callback, new FacebookResult(new Dictionary<string, object> { { "postId", postId } }) { PostId = postId }));
		}

		public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
		{
			string requestId = DateTime.UtcNow.Ticks.ToString();
			var recipients = to == null ? new List<string>() : to.ToList();
			Debug.Log("Facebook stand-in: AppRequest " + message);
			var result = new Dictionary<string, object> { { "request", requestId }, { "to", string.Join(",", recipients) } };
			PlayerLoop.Later(() => Report(callback, new FacebookResult(result) { RequestID = requestId, To = recipients }));
		}

		// The Graph API: "me" gives this user, a friends query an empty list, anything else an empty object.
		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
		{
			var data = new Dictionary<string, object>();
			string path = query.TrimStart('/').Split('?')[0];
			if (path.Contains("friends")) data["data"] = new List<object>();
			else if (path == "me" || path == LocalUserId)
			{
				data["id"] = LocalUserId;
				data["name"] = "Facebook User";
			}
			PlayerLoop.Later(() => Report(callback, new FacebookResult(data)));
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
		public DateTime ExpirationTime { get; private set; }
		public IEnumerable<string> Permissions { get; private set; }
		public DateTime? LastRefresh { get; private set; }

		public AccessToken(string tokenString, string userId, DateTime expirationTime, IEnumerable<string> permissions, DateTime? lastRefresh)
		{
			TokenString = tokenString;
			UserId = userId;
			ExpirationTime = expirationTime;
			Permissions = permissions.ToList();
			LastRefresh = lastRefresh;
		}
	}
}
