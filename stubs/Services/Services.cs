// Stand-ins for the phone's outside services, each printing what it is given:
// Facebook app events, OneSignal tags, VoxelBusters local notifications, and DOTween (a tween
// reaches its end value at once).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public static class AppEventName
    {
        public const string AchievedLevel = "fb_mobile_level_achieved";
        public const string UnlockedAchievement = "fb_mobile_achievement_unlocked";
    }

    public static class AppEventParameterName
    {
        public const string Description = "fb_description";
        public const string Level = "fb_level";
    }

    public static class FB
    {
        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            string line = logEvent + (valueToSum.HasValue ? " " + valueToSum.Value : string.Empty)
                + (parameters == null ? string.Empty : " " + string.Join(" ", parameters.Select(p => p.Key + "=" + p.Value)));
            Debug.Log("[FB] " + line);
        }
    }
}

public static class OneSignal
{
    public static void SendTags(Dictionary<string, string> tags)
    {
        Debug.Log("[OneSignal] tags " + string.Join(" ", tags.Select(t => t.Key + "=" + t.Value)));
    }
}

namespace VoxelBusters.NativePlugins
{
    public enum eNotificationRepeatInterval { NONE, MINUTE, HOUR, DAY, WEEK, MONTH, YEAR }

    public class CrossPlatformNotification
    {
        public string AlertBody { get; set; }
        public System.DateTime FireDate { get; set; }
        public eNotificationRepeatInterval RepeatInterval { get; set; }
    }

    public class NotificationService
    {
        int count;

        /// <summary>Prints the notification and returns its id.</summary>
        public string ScheduleLocalNotification(CrossPlatformNotification notification)
        {
            // RepeatInterval is never read, so the notification is scheduled once and does not
            // repeat at the interval the plugin would use.
            string id = "notification" + ++count;
            Debug.Log("[Notification] " + id + " at " + notification.FireDate.ToString("u") + ": " + notification.AlertBody);
            return id;
        }
    }

    public static class NPBinding
    {
        public static NotificationService NotificationService { get; } = new NotificationService();
    }
}

namespace DG.Tweening
{
    public class Tweener { }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            target.localScale = new Vector3(endValue, endValue, endValue);
            return new Tweener();
        }
    }
}
