// Stand-in for UnityEngine.AndroidJavaObject / AndroidJavaClass: the Android device and its Java side
// are not rebuilt. The calls the game makes are answered from settings and from the stand-in's own
// records (StandInAndroid); any other call returns default(T) and does nothing.
// Settings: BELRITRA_ANDROID_ID (Settings.Secure android_id), BELRITRA_ADVERTISING_ID,
// BELRITRA_LIMIT_AD_TRACKING ("1"/"true" = limited), BELRITRA_UTM_PARAMS (install referrer, e.g.
// "utm_source=a&utm_medium=b&utm_campaign=c"; default empty).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        internal AndroidJavaObject(string className)
        {
            ClassName = className;
        }

        internal string ClassName { get; private set; }

        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            return As<ReturnType>(StandInAndroid.Answer(this, methodName, args));
        }

        public void Call(string methodName, params object[] args)
        {
            StandInAndroid.Answer(this, methodName, args);
        }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            return As<ReturnType>(StandInAndroid.Answer(this, methodName, args));
        }

        public void CallStatic(string methodName, params object[] args)
        {
            StandInAndroid.Answer(this, methodName, args);
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            return As<FieldType>(StandInAndroid.Answer(this, fieldName, null));
        }

        public void Dispose()
        {
        }

        private static T As<T>(object value)
        {
            return value is T typed ? typed : default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
            : base(className)
        {
        }
    }

    /// <summary>A local notification as the game scheduled it through the notification plugin.</summary>
    public sealed class StandInNotification
    {
        public int Id { get; internal set; }
        /// <summary>Delay in milliseconds, as passed.</summary>
        public long DelayMilliseconds { get; internal set; }
        public string Title { get; internal set; }
        public string Message { get; internal set; }
    }

    /// <summary>The device's records and answers behind AndroidJavaObject.</summary>
    public static class StandInAndroid
    {
        public const string UnityPlayerClass = "com.unity3d.player.UnityPlayer";
        public const string SecureSettingsClass = "android.provider.Settings$Secure";
        public const string AdvertisingIdClientClass = "com.google.android.gms.ads.identifier.AdvertisingIdClient";
        public const string NotificationPluginClass = "com.vegasdollarsslots.raltero.localnotificationreward.UnityNotificationManager";
        public const string NotificationActivityClass = "com.vegasdollarsslots.raltero.localnotificationreward.LocalNotifyActivity";
        public const string LocalAndroidId = "5a17ad0c0ffee001";
        public const string LocalAdvertisingId = "00000000-0000-4000-8000-5a17ad0c0001";

        private static readonly List<StandInNotification> _scheduled = new List<StandInNotification>();
        private static string _pendingReward;

        /// <summary>Notifications currently scheduled (CancelAll empties it).</summary>
        public static IReadOnlyList<StandInNotification> ScheduledNotifications { get { return _scheduled; } }

        /// <summary>
        /// The player opens a notification: the next GetReward call on the notification activity returns
        /// this payload once (what the native side hands over when the app comes to the front).
        /// </summary>
        public static void OpenNotification(string payload)
        {
            _pendingReward = payload;
        }

        /// <summary>Clears the records (for tests).</summary>
        public static void Reset()
        {
            _scheduled.Clear();
            _pendingReward = null;
        }

        internal static object Answer(AndroidJavaObject target, string member, object[] args)
        {
            switch (target.ClassName + "#" + member)
            {
                case UnityPlayerClass + "#currentActivity":
                    return new AndroidJavaObject("android.app.Activity");
                case "android.app.Activity#getContentResolver":
                    return new AndroidJavaObject("android.content.ContentResolver");
                case SecureSettingsClass + "#getString":
                    return Arg(args, 1) as string == "android_id" ? Setting("BELRITRA_ANDROID_ID", LocalAndroidId) : null;
                case AdvertisingIdClientClass + "#getAdvertisingIdInfo":
                    return new AndroidJavaObject(AdvertisingIdClientClass + "$Info");
                case AdvertisingIdClientClass + "$Info#getId":
                    return Setting("BELRITRA_ADVERTISING_ID", LocalAdvertisingId);
                case AdvertisingIdClientClass + "$Info#isLimitAdTrackingEnabled":
                    var limited = Setting("BELRITRA_LIMIT_AD_TRACKING", "0").ToLowerInvariant();
                    return limited == "1" || limited == "true";
                case NotificationPluginClass + "#GetUtmParams":
                    return Setting("BELRITRA_UTM_PARAMS", string.Empty);
                case NotificationPluginClass + "#SetNotification":
                case NotificationPluginClass + "#SetRepeatingNotification":
                    Schedule(args);
                    return null;
                case NotificationPluginClass + "#CancelNotification":
                    _scheduled.RemoveAll(n => Equals(n.Id, Arg(args, 0)));
                    return null;
                case NotificationPluginClass + "#CancelAll":
                    _scheduled.Clear();
                    return null;
                case NotificationActivityClass + "#GetReward":
                    var reward = _pendingReward ?? string.Empty;
                    _pendingReward = null;
                    return reward;
                default:
                    return null;
            }
        }

        private static void Schedule(object[] args)
        {
            if (!(Arg(args, 0) is int id))
                return;
            _scheduled.RemoveAll(n => n.Id == id);
            _scheduled.Add(new StandInNotification
            {
                Id = id,
                DelayMilliseconds = Convert.ToInt64(Arg(args, 1) ?? 0L),
                Title = Arg(args, 2) as string,
                Message = Arg(args, 3) as string,
            });
        }

        private static object Arg(object[] args, int index)
        {
            return args != null && index < args.Length ? args[index] : null;
        }

        /// <summary>The environment variable's value, or fallback when it is unset or empty (shared by the SDK stand-ins).</summary>
        internal static string Setting(string name, string fallback)
        {
            var value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? fallback : value;
        }
    }
}
