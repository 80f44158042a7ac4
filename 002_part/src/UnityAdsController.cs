using System;
using UnityEngine;

// Stands in for the ad SDK's rewarded video call: no ad is shown here, and the ad is reported watched to the end.
public class UnityAdsController : Singleton<UnityAdsController>
{
    public void ShowAd(Action onFinished = null, Action onFailed = null)
    {
        Debug.Log("Ad stand-in: rewarded video finished");
        if (onFinished != null)
        {
            onFinished();
        }
    }
}
