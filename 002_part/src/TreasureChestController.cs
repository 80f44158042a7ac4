/*
 * Counts down to the next treasure chest. The target time is stored as a date string in
 * GiftCenterDataController's server data, and GetTimeRemaining turns it into whole seconds left
 * against server time. TimeInterval decrements a local copy once per second and updates the label,
 * then shows the open text at zero. ResetTime writes a new target MinutesToGet ahead of server
 * time, saves it and restarts the countdown.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class TreasureChestController : Singleton<TreasureChestController>
{
    public ButtonController treasureChestButton;
    public ObscuredInt timeRemaining = 0;
    public UnityEngine.UI.Text txtTimeRemaining;
    public UnityEngine.UI.Text txtOpen;
    // Use this for initialization
    void Start()
    {
        getTimeRemaining();
        TimeInterval();
    }

    public int getTimeRemaining()
    {
        timeRemaining = GetTimeRemaining();
        return timeRemaining;
    }

    public static int GetTimeRemaining()
    {
        // An empty stored time means there is no wait, so the result is 0.
        if (Singleton<GiftCenterDataController>.Instance.dataOnServer.timeToGetTreasureChest == string.Empty)
        {
            return 0;
        }

        DateTime timeToGetFree = DateTime.Parse(Singleton<GiftCenterDataController>.Instance.dataOnServer.timeToGetTreasureChest);
        TimeSpan timeRemaining = timeToGetFree.Subtract(Singleton<StatsDataController>.Instance.serverTime);

        // A target already in the past gives 0. For example, a target of 10:05:00 against a server
        // time of 10:00:30 gives 270 seconds.
        if (timeRemaining.TotalSeconds > 0)
        {
            return (int)timeRemaining.TotalSeconds;
        }
        return 0;
    }

    private void TimeInterval()
    {
        // Each tick schedules the next one by calling itself, and the chain ends once the count
        // reaches zero. The labels change only while a UIMenuController exists, but the counter
        // keeps ticking regardless.
        ExtensionPlugins.Extension.WaitAndDo(1f, () =>
        {
            timeRemaining--;

            if (timeRemaining > 0)
            {
                if (FindObjectOfType<UIMenuController>() != null)
                {
                    txtTimeRemaining.gameObject.SetActive(true);
                    txtOpen.gameObject.SetActive(false);
                    txtTimeRemaining.text = Master.ConvertSecondsToHours(timeRemaining);
                    treasureChestButton.enabled = true;
                }
            }
            else
            {
                if (FindObjectOfType<UIMenuController>() != null)
                {
                    txtTimeRemaining.gameObject.SetActive(false);
                    txtOpen.gameObject.SetActive(true);
                    treasureChestButton.enabled = true;
                }
                return;
            }
            TimeInterval();
        }, this);
    }

    public void ShowTreasureChestDialog()
    {
        DialogController.Show("OpenTreasureChestDialog");
    }

    public void ResetTime()
    {
        DateTime timeToGetTreasureChestFree = Singleton<StatsDataController>.Instance.serverTime.AddMinutes((int)Singleton<GiftCenterDataController>.Instance.baseData.treasureChest.MinutesToGet);
        // The "s" format writes a sortable date-time string that DateTime.Parse reads back in
        // GetTimeRemaining.
        Singleton<GiftCenterDataController>.Instance.dataOnServer.timeToGetTreasureChest = timeToGetTreasureChestFree.ToString("s");
        Singleton<GiftCenterDataController>.Instance.SaveDataOnServer();
        getTimeRemaining();
        TimeInterval();
    }
}
