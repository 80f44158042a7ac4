// Stand-in for PlayFab's HTTP layer (PlayFab): each answer reaches its callback on a later frame.
using System;
using UnityEngine;

namespace PlayFab
{
	internal static class PlayFabRunner
	{
		// Runs the request on the server now; the answer reaches its callback on a later frame.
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
					Error = e.Code,
					ErrorMessage = e.Message
				};
				deliver = () =>
				{
					if (errorCallback != null) errorCallback(error);
					else Debug.LogError("PlayFab: " + error);
				};
			}
			PlayerLoop.Later(deliver);
		}
	}
}
