// Stand-in for Unity Analytics (namespace UnityEngine.Analytics): the analytics service is not
// rebuilt; calls are recorded in memory (read by tests) and answered Ok.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled, InvalidData, UnsupportedPlatform }

    public static class Analytics
    {
        private static readonly List<string> _userIds = new List<string>();

        /// <summary>Every user id passed to SetUserId, in order.</summary>
        public static IReadOnlyList<string> RecordedUserIds { get { return _userIds; } }

        /// <summary>The last user id set, or null.</summary>
        public static string UserId { get { return _userIds.Count == 0 ? null : _userIds[_userIds.Count - 1]; } }

        public static AnalyticsResult SetUserId(string userId)
        {
            _userIds.Add(userId);
            return AnalyticsResult.Ok;
        }

        /// <summary>Clears the records (for tests).</summary>
        public static void ResetRecords()
        {
            _userIds.Clear();
        }
    }
}
