using System;
using System.Collections.Generic;
using Facebook.Unity;
using I2.Loc;
using UnityEngine;

// The game's Facebook features: starts the SDK, shares the game on the player's feed and invites friends.
public class FacebookController : Singleton<FacebookController>
{
    public string shareLink = "https://www.facebook.com/";

    bool isInitializing;
    readonly List<Action> listWaitingForInit = new List<Action>();

    void Awake()
    {
        Initialize();
    }

    void Initialize()
    {
        // One FB.Init at a time; calls made meanwhile wait in listWaitingForInit.
        if (FB.IsInitialized || isInitializing)
        {
            return;
        }
        isInitializing = true;
        FB.Init(() =>
        {
            isInitializing = false;
            FB.ActivateApp();
            // Copied and cleared before running, so an action that queues again does not alter the
            // list being looped.
            List<Action> waiting = new List<Action>(listWaitingForInit);
            listWaitingForInit.Clear();
            foreach (Action action in waiting)
            {
                action();
            }
        });
    }

    public void FeedShare(Action onComplete = null, Action onFail = null)
    {
        DoWhenInitialized(() =>
        {
            FB.FeedShare(string.Empty, new Uri(shareLink), ScriptLocalization.Get("ShareTitle"), string.Empty, ScriptLocalization.Get("ShareDescription"), null, string.Empty, (result) =>
            {
                Report("FeedShare", result, onComplete, onFail);
            });
        }, onFail);
    }

    public void AppRequest(Action onComplete = null, Action onFail = null)
    {
        DoWhenInitialized(() =>
        {
            FB.AppRequest(ScriptLocalization.Get("InviteFriendsMessage"), null, null, null, null, string.Empty, ScriptLocalization.Get("InviteFriendsTitle"), (result) =>
            {
                Report("AppRequest", result, onComplete, onFail);
            });
        }, onFail);
    }

    void DoWhenInitialized(Action action, Action onFail)
    {
        if (FB.IsInitialized)
        {
            action();
            return;
        }
        listWaitingForInit.Add(() =>
        {
            // Checked again when the init callback runs; if the SDK is still not initialized,
            // onFail runs instead.
            if (FB.IsInitialized)
            {
                action();
            }
            else if (onFail != null)
            {
                onFail();
            }
        });
        Initialize();
    }

    void Report(string what, IResult result, Action onComplete, Action onFail)
    {
        // A null result, an error or a cancel all count as failure.
        if (result == null || !string.IsNullOrEmpty(result.Error) || result.Cancelled)
        {
            Debug.Log("Facebook " + what + " not done" + (result != null && !string.IsNullOrEmpty(result.Error) ? ": " + result.Error : ""));
            if (onFail != null)
            {
                onFail();
            }
            return;
        }
        if (onComplete != null)
        {
            onComplete();
        }
    }
}
