using System;
using VoxelBusters.NativePlugins;

/// <summary>
/// Schedules the phone's local notifications.
/// </summary>
public static class MrNotifier
{
    /// <summary>
    /// Shows the body text the given number of seconds from now, repeating as asked, and returns
    /// the notification's id.
    /// </summary>
    public static string MNCreateLocalNotification(int seconds, string body, eNotificationRepeatInterval repeat = eNotificationRepeatInterval.NONE)
    {
        CrossPlatformNotification notification = new CrossPlatformNotification();
        notification.AlertBody = body;
        notification.FireDate = DateTime.Now.AddSeconds(seconds);
        notification.RepeatInterval = repeat;

        return NPBinding.NotificationService.ScheduleLocalNotification(notification);
    }
}
