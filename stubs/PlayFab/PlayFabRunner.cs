// Stand-in for PlayFab's HTTP layer (PlayFab): a hidden kept object that hands each answer to its callback on a later frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PlayFab
{
	internal class PlayFabRunner : MonoBehaviour
	{
		static PlayFabRunner instance;
		readonly List<KeyValuePair<int, Action>> pending = new List<KeyValuePair<int, Action>>();

		// Runs the request on the server now; the answer reaches its callback in a later frame's Update.
		internal static void Send<TResult>(Func<TResult> handle, Action<TResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Action deliver;
			try
			{
				TResult result = handle();
				deliver = () => { if (resultCallback != null) resultCallback(result); };
			}
			catch (PlayFabException e)
			{
				var error = new PlayFabError
				{
					HttpCode = e.Code == PlayFabErrorCode.NotAuthenticated ? 401 : 400,
					HttpStatus = e.Code == PlayFabErrorCode.NotAuthenticated ? "Unauthorized" : "BadRequest",
					Error = e.Code,
					ErrorMessage = e.Message
				};
				deliver = () =>
				{
					if (errorCallback != null) errorCallback(error);
					else Debug.LogError("PlayFab: " + error);
				};
			}
			Get().pending.Add(new KeyValuePair<int, Action>(Time.frameCount, deliver));
		}

		static PlayFabRunner Get()
		{
			if (instance == null)
			{
				var go = new GameObject("PlayFabHttp");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<PlayFabRunner>();
			}
			return instance;
		}

		void Update()
		{
			var due = pending.FindAll(p => p.Key < Time.frameCount);
			pending.RemoveAll(p => p.Key < Time.frameCount);
			foreach (var p in due)
			{
				try
				{
					p.Value();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}
	}
}
