// Stand-in for VoxelBusters NativePlugins (VoxelBusters.NativePlugins), the local notifications of the
// device: the notification service keeps the scheduled notifications in a list with their ids and logs
// each one; cancelling removes them. Nothing is shown.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
    public enum eNotificationRepeatInterval { NONE, WEEK }

    public class CrossPlatformNotification
    {
        public class iOSSpecificProperties
        {
            public bool HasAction;
            public string AlertAction;
        }

        public class AndroidSpecificProperties
        {
            public string ContentTitle;
            public string TickerText;
            public string LargeIcon;
        }

        public string AlertBody;
        public DateTime FireDate;
        public eNotificationRepeatInterval RepeatInterval;
        public iOSSpecificProperties iOSProperties;
        public AndroidSpecificProperties AndroidProperties;
    }

    public class ScheduledNotification
    {
        public string Id;
        public CrossPlatformNotification Notification;
    }

    public class NotificationService
    {
        readonly List<ScheduledNotification> scheduled = new List<ScheduledNotification>();
        int lastId;

        // The notifications scheduled and not cancelled, in the order they were scheduled.
        public IReadOnlyList<ScheduledNotification> ScheduledNotifications => scheduled;

        public string ScheduleLocalNotification(CrossPlatformNotification notification)
        {
            string id = (++lastId).ToString();
            scheduled.Add(new ScheduledNotification { Id = id, Notification = notification });
            Debug.Log("Notification " + id + " scheduled for " + notification.FireDate.ToString("yyyy-MM-dd HH:mm:ss")
                + " (repeat " + notification.RepeatInterval + "): " + notification.AlertBody);
            return id;
        }

        public void CancelLocalNotification(string id)
        {
            scheduled.RemoveAll(n => n.Id == id);
        }

        public void CancelAllLocalNotification()
        {
            scheduled.Clear();
        }
    }

    public static class NPBinding
    {
        public static NotificationService NotificationService { get; } = new NotificationService();
    }
}
