/*
 * Bridges the game and a native Android notification class through static AndroidJavaClass calls,
 * driven by focus changes. When focus is lost, every entry in the injected notification collection
 * is scheduled as a local reminder. When focus returns, any reward payload held by the native
 * activity is raised as NotificationReceived, and then all scheduled reminders are cancelled.
 * Initialize must run before focus is first lost, because scheduling reads both the collection and
 * the Facebook account data. The two public On methods raise the matching events from a string
 * handed in from outside.
 */
using UnityEngine;
using System.Linq;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;

namespace BelriTra
{
    public class NotificationManager : UnityServiceManager, INotificationManager
    {
        /// <summary>
        /// Passed to the native side as its int value, so the numbers 0 to 2 must stay in step with
        /// what the Java code expects. Only Inexact is used here, as the default.
        /// </summary>
        private enum NotificationExecuteMode
        {
            Inexact = 0,
            Exact = 1,
            ExactAndAllowWhileIdle = 2
        }

        /// <summary>
        /// Fully qualified Java class names given to AndroidJavaClass. The second one is also
        /// handed to the native scheduler as the activity that the notification opens.
        /// </summary>
        private static string fullClassName = "com.vegasdollarsslots.raltero.localnotificationreward.UnityNotificationManager";
        private static string mainActivityClassName = "com.vegasdollarsslots.raltero.localnotificationreward.LocalNotifyActivity";

        private IFacebookAccountData _fbAccount;
        private INotificationCollection _notifications;
        private int _badge;

        public NotificationManager()
        {
        }

        public event System.EventHandler<DataEventArgs<string>> NotificationReceived;
        public event System.EventHandler<DataEventArgs<string>> AppStartFromPushNotification;

        public void Initialize(IFacebookAccountData fbAccount, INotificationCollection notifications)
        {
            _fbAccount = fbAccount;
            _notifications = notifications;
        }

        public void OnNotificationReceived(string payload)
        {
            FireNotification(payload);
        }

        /// <summary>
        /// Unlike FireNotification, this raises its event even when data is null or empty.
        /// </summary>
        public void OnAppStartFromPushNotification(string data)
        {
            if (this.AppStartFromPushNotification != null)
                this.AppStartFromPushNotification(this, new DataEventArgs<string>(data));
        }

        /// <summary>
        /// Gaining focus reads any reward handed over by the native activity and clears scheduled
        /// reminders; losing focus schedules them again, so reminders only fire while the app is in
        /// the background.
        /// </summary>
        private void OnApplicationFocus(bool focusStatus)
        {
            if (focusStatus)
            {
                // Each call builds a fresh Java class reference. Dispose then releases it once the
                // static call is done.
                AndroidJavaClass mainClass = new AndroidJavaClass(mainActivityClassName);
                string notificationPayload = string.Empty;
                if (mainClass != null)
                {
                    // This assumes the native activity exposes a static GetReward returning a
                    // string. Its result is empty or null when no reward is waiting, and
                    // FireNotification then stays silent.
                    notificationPayload = mainClass.CallStatic<string>("GetReward");
                    mainClass.Dispose();
                }

                FireNotification(notificationPayload);
                CancelAllNotifications();
            }
            else
            {
                SendLocalNotifications();
            }
        }

        private void SendNotification(
            int id,
            System.TimeSpan delay,
            string title,
            string message,
            string payload = null)
        {
            // The delay is cut to whole seconds through int, so a delay longer than about 68 years
            // overflows.
            SendNotification(
                id,
                (int)delay.TotalSeconds,
                title,
                message,
                Color.gray,
                payload);
        }

        /// <summary>
        /// Delay is in whole seconds. The colour is packed as 0xRRGGBB, so a pure red of (255, 0,
        /// 0) becomes 255 * 65536 = 16711680.
        /// </summary>
        private void SendNotification(
            int id,
            long delay,
            string title,
            string message,
            Color32 bgColor,
            string payload,
            bool sound = true,
            bool vibrate = true,
            bool lights = true,
            NotificationExecuteMode executeMode = NotificationExecuteMode.Inexact)
        {
            // Incremented on every scheduled reminder and reset only by ClearBadge.
            _badge++;

            var mainClass = new AndroidJavaClass(fullClassName);
            if (mainClass != null)
            {
                // The native side takes milliseconds, so seconds are multiplied by 1000; for
                // example 3600 s becomes 3,600,000.
                mainClass.CallStatic(
                    "SetNotification",
                    id,
                    delay * 1000,
                    title,
                    message,
                    message,
                    payload,
                    sound ? 1 : 0,
                    vibrate ? 1 : 0,
                    lights ? 1 : 0,
					string.Empty,
                    "notify_icon_small",
                    bgColor.r * 65536 + bgColor.g * 256 + bgColor.b,
                    (int)executeMode,
                    mainActivityClassName);
                mainClass.Dispose();
            }
        }

        /// <summary>
        /// Unlike SendNotification, this neither raises the badge count nor passes a payload or an
        /// execute mode. The timeout is also converted from seconds to milliseconds.
        /// </summary>
        private void SendRepeatingNotification(
            int id,
            long delay,
            long timeout,
            string title,
            string message,
            Color32 bgColor,
            bool sound = true,
            bool vibrate = true,
            bool lights = true)
        {
            var mainClass = new AndroidJavaClass(fullClassName);
            if (mainClass != null)
            {
                mainClass.CallStatic(
                    "SetRepeatingNotification",
                    id,
                    delay * 1000,
                    title,
                    message,
                    message,
                    timeout * 1000,
                    sound ? 1 : 0,
                    vibrate ? 1 : 0,
                    lights ? 1 : 0,
					string.Empty,
                    "notify_icon_small",
                    bgColor.r * 65536 + bgColor.g * 256 + bgColor.b,
                    mainActivityClassName);
            }
        }

        /// <summary>
        /// Clears every reminder the native class has scheduled, whatever its id. This undoes what
        /// SendLocalNotifications set up when focus was lost.
        /// </summary>
        private void CancelAllNotifications()
        {
            var mainClass = new AndroidJavaClass(fullClassName);
            if (mainClass != null)
            {
                mainClass.CallStatic("CancelAll");
                mainClass.Dispose();
            }
        }

        /// <summary>
        /// Only resets the local counter; nothing is sent to the native side.
        /// </summary>
        private void ClearBadge()
        {
            _badge = 0;
        }

        /// <summary>
        /// Each entry keeps its own Id, so scheduling again after a cancel reuses the same ids.
        /// This throws if Initialize has not supplied the collection.
        /// </summary>
        private void SendLocalNotifications()
        {
            // Sorted by delay so reminders are scheduled from the soonest on.
            foreach (var item in _notifications.OrderBy(n => n.Delay))
            {
                // A missing or empty title falls back to the application's product name, so every
                // reminder has a heading.
                string title = string.IsNullOrEmpty( item.Title ) ? Application.productName : item.Title;
                SendNotification(item.Id, item.Delay, title, FormatMessage(item.Text), item.Payload);
            }
        }

        private string FormatMessage(string text)
        {
            // Read on each call, so a name that arrives after Initialize is still used. A null
            // account reference throws a NullReferenceException here.
            var name = _fbAccount.UserFirstName;
            var hasName = !string.IsNullOrEmpty(name);
            // Prefixes the player's first name when known, e.g. "Anna, " + text; without a name
            // the text is used alone.
            return string.Format("{0}{1}{2}", name, hasName ? ", " : string.Empty, text);
        }

        private void FireNotification(string payload)
        {
            // An empty payload, such as when no reward was waiting on focus, raises no event.
            if (NotificationReceived != null && !string.IsNullOrEmpty(payload))
                NotificationReceived(this, new DataEventArgs<string>(payload));
        }
    }
}
