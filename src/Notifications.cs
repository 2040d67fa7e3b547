using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Local notifications of the device (a daily bonus reminder). The program keeps the scheduled
/// ones; this build runs on no phone, so none is shown by the system.
/// </summary>
public static class Notifications {
    internal class LocalNotification {
        public DateTime fireDateUtc;
        public string body;
        public string title;
    }

    static readonly List<LocalNotification> scheduled = new List<LocalNotification>();

    public static void ScheduleLocalNotification(DateTime fireDateUtc, string body, string title) {
        scheduled.Add(new LocalNotification { fireDateUtc = fireDateUtc, body = body, title = title });
        Debug.Log("Local notification at " + fireDateUtc + ": " + title);
    }

    public static void RemoveAllLocalNotifications() {
        scheduled.Clear();
    }
}
