// Stand-in for Unity Analytics (namespace UnityEngine.Analytics): the analytics service is not
// rebuilt; the user id set is kept in memory (read by tests) and every call is answered Ok.

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled, InvalidData, UnsupportedPlatform }

    public static class Analytics
    {
        /// <summary>The last user id set, or null.</summary>
        public static string UserId { get; private set; }

        public static AnalyticsResult SetUserId(string userId)
        {
            UserId = userId;
            return AnalyticsResult.Ok;
        }

        /// <summary>Clears the records (for tests).</summary>
        public static void ResetRecords()
        {
            UserId = null;
        }
    }
}
