// Stand-in for the Kochava attribution SDK (global namespace): the attribution service is not
// rebuilt. It hands out a stable device id (BELRITRA_KOCHAVA_DEVICE_ID, else a fixed local id) and
// records fired events in memory (FiredEvents, read by tests).
using System.Collections.Generic;
using UnityEngine;

public class Kochava : MonoBehaviour
{
    public const string LocalDeviceId = "KALOCALSTANDIN00000000000000000001";

    public static string GetKochavaDeviceId()
    {
        return StandInAndroid.Setting("BELRITRA_KOCHAVA_DEVICE_ID", LocalDeviceId);
    }

    private static readonly List<KeyValuePair<string, string>> _events = new List<KeyValuePair<string, string>>();

    /// <summary>Every FireEvent call as (event name, data), in order.</summary>
    public static IReadOnlyList<KeyValuePair<string, string>> FiredEvents { get { return _events; } }

    public static void FireEvent(string eventName, string eventData)
    {
        _events.Add(new KeyValuePair<string, string>(eventName, eventData));
    }

    /// <summary>Clears the records (for tests).</summary>
    public static void ResetRecords()
    {
        _events.Clear();
    }
}
