using System;
using System.Collections.Generic;
using System.Globalization;
using I2.Loc;
using UnityEngine;

// The reminders the game schedules for free boxes, chests and the treasure chest. No notification service here: they are kept in a list with their times and logged.
public class LocalNotificationController : Singleton<LocalNotificationController>
{
    public enum NotificationID
    {
        FreeGunFragsBox,
        FreeSecondWeaponFragsBox,
        FreeGemstoneChest,
        TreasureChest
    }

    [Serializable]
    public class Notification
    {
        public NotificationID ID;
        public string Title;
        public string Message;
        // Server time (UTC).
        public DateTime FireTime;
    }
    public List<Notification> listNotification = new List<Notification>();

    DateTime Now
    {
        get { return Singleton<StatsDataController>.Instance.serverTime; }
    }

    // After login: one reminder for the next free open of each kind that is still waiting.
    public void SetAllNotifications()
    {
        // Rebuilt from nothing, so a reminder whose time has passed is dropped.
        listNotification.Clear();

        foreach (GunDataController.FragsBoxData fragsBox in Singleton<GunDataController>.Instance.listFragsBox)
        {
            // With several boxes of one kind, ScheduleIfLater keeps the earliest time, because
            // there is one reminder per kind.
            ScheduleIfLater(NotificationID.FreeGunFragsBox, fragsBox.DateTimeToOpenFree);
        }
        foreach (SecondWeaponDataController.FragsBoxData fragsBox in Singleton<SecondWeaponDataController>.Instance.listFragsBox)
        {
            ScheduleIfLater(NotificationID.FreeSecondWeaponFragsBox, fragsBox.DateTimeToOpenFree);
        }
        foreach (GemstoneDataController.GemstoneChestData gemstoneChest in Singleton<GemstoneDataController>.Instance.listGemstoneChest)
        {
            ScheduleIfLater(NotificationID.FreeGemstoneChest, gemstoneChest.DateTimeToOpenFree);
        }
        ScheduleIfLater(NotificationID.TreasureChest, Singleton<GiftCenterDataController>.Instance.dataOnServer.timeToGetTreasureChest);
    }

    // Called as a box is opened for free: it is free again after its waiting time.
    public void SetOpenFreeGunFragsBoxNotification()
    {
        // int.MaxValue stands for "no box found", and ScheduleIn then schedules nothing.
        int seconds = int.MaxValue;
        foreach (GunDataController.FragsBoxData fragsBox in Singleton<GunDataController>.Instance.listFragsBox)
        {
            // Only boxes that have a waiting time and can be opened now count, and the shortest
            // wait wins. Waits of 3600 and 7200 give a reminder in 3600 s.
            if (fragsBox.TimeToFree > 0 && fragsBox.TimeRemainingToFreeOpen <= 0)
            {
                seconds = Math.Min(seconds, (int)fragsBox.TimeToFree);
            }
        }
        ScheduleIn(NotificationID.FreeGunFragsBox, seconds);
    }

    public void SetOpenFreeSecondWeaponFragsBoxNotification()
    {
        int seconds = int.MaxValue;
        foreach (SecondWeaponDataController.FragsBoxData fragsBox in Singleton<SecondWeaponDataController>.Instance.listFragsBox)
        {
            if (fragsBox.TimeToFree > 0 && fragsBox.TimeRemainingToFreeOpen <= 0)
            {
                seconds = Math.Min(seconds, (int)fragsBox.TimeToFree);
            }
        }
        ScheduleIn(NotificationID.FreeSecondWeaponFragsBox, seconds);
    }

    public void SetOpenFreeGemstoneChestNotification()
    {
        int seconds = int.MaxValue;
        foreach (GemstoneDataController.GemstoneChestData gemstoneChest in Singleton<GemstoneDataController>.Instance.listGemstoneChest)
        {
            if (gemstoneChest.TimeToFree > 0 && gemstoneChest.TimeRemainingToFreeOpen <= 0)
            {
                seconds = Math.Min(seconds, (int)gemstoneChest.TimeToFree);
            }
        }
        ScheduleIn(NotificationID.FreeGemstoneChest, seconds);
    }

    public void SetOpenTreasureChestNotification()
    {
        // MinutesToGet of 30 gives a reminder in 1800 s. A value of 0 or less schedules nothing.
        ScheduleIn(NotificationID.TreasureChest, Singleton<GiftCenterDataController>.Instance.baseData.treasureChest.MinutesToGet * 60);
    }

    void ScheduleIfLater(NotificationID id, string dateTime)
    {
        DateTime fireTime;
        // The time text is read with the device's current culture. Text that does not parse is
        // dropped without a log.
        if (string.IsNullOrEmpty(dateTime) || !DateTime.TryParse(dateTime, CultureInfo.CurrentCulture, DateTimeStyles.None, out fireTime))
        {
            return;
        }
        if (fireTime <= Now)
        {
            return;
        }
        Notification scheduled = listNotification.Find(x => x.ID == id);
        // An earlier or equal reminder of the same kind is kept.
        if (scheduled != null && scheduled.FireTime <= fireTime)
        {
            return;
        }
        Schedule(id, fireTime);
    }

    void ScheduleIn(NotificationID id, int seconds)
    {
        if (seconds <= 0 || seconds == int.MaxValue)
        {
            return;
        }
        Schedule(id, Now.AddSeconds(seconds));
    }

    // One reminder of each kind: a new one replaces the last.
    void Schedule(NotificationID id, DateTime fireTime)
    {
        listNotification.RemoveAll(x => x.ID == id);
        Notification notification = new Notification();
        notification.ID = id;
        // The localisation keys are built from the enum member's name, so renaming a member
        // changes its keys.
        notification.Title = ScriptLocalization.Get("Notification_" + id + "_Title");
        notification.Message = ScriptLocalization.Get("Notification_" + id + "_Message");
        notification.FireTime = fireTime;
        listNotification.Add(notification);
        Debug.Log("Notification " + id + " scheduled for " + fireTime.ToString("u") + " (in " + (int)(fireTime - Now).TotalSeconds + " s): " + notification.Title);
    }
}
