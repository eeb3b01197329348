// Stand-in for the Tapjoy SDK for Unity (namespace TapjoyUnity): the ad/offer service is not rebuilt.
// Tapjoy records the events, user id and tags it is told (public read-only records for tests; debug mode,
// user level, cohort variables and Google Play purchases are accepted and dropped) and connects when Connect() is
// called (the real SDK connects from its own scene component; here the start program or a test does
// it). Placements have no content: RequestContent records the request and raises OnRequestFailure at
// the start of the next frame (the SDK answers later); IsContentReady stays false; ShowContent does
// nothing. The offer wall's answers are sent with TJPlacement.SimulateRewardRequest /
// SimulatePurchaseRequest / SimulateContentDismiss (a deep link is a purchase request or a reward whose
// id is a URL, as the offer wall sends it).
using System.Collections.Generic;

namespace TapjoyUnity
{
    /// <summary>One TrackEvent call as told.</summary>
    public sealed class TapjoyTrackedEvent
    {
        internal TapjoyTrackedEvent(string category, string name, string parameter1, string parameter2, long value)
        {
            Category = category; Name = name; Parameter1 = parameter1; Parameter2 = parameter2; Value = value;
        }

        public string Category { get; private set; }
        public string Name { get; private set; }
        public string Parameter1 { get; private set; }
        public string Parameter2 { get; private set; }
        public long Value { get; private set; }

        public override string ToString()
        {
            return string.Format("{0}/{1} [{2}] [{3}] {4}", Category, Name, Parameter1, Parameter2, Value);
        }
    }

    public static class Tapjoy
    {
        public delegate void OnConnectSuccessHandler();

        public static event OnConnectSuccessHandler OnConnectSuccess;

        private static readonly List<TapjoyTrackedEvent> _events = new List<TapjoyTrackedEvent>();
        private static readonly List<string> _tags = new List<string>();

        public static string Version { get { return "stand-in"; } }
        public static bool IsConnected { get; private set; }

        public static IReadOnlyList<TapjoyTrackedEvent> TrackedEvents { get { return _events; } }
        public static IReadOnlyList<string> UserTags { get { return _tags; } }
        public static string UserId { get; private set; }

        /// <summary>Connects (no network) and raises OnConnectSuccess.</summary>
        public static void Connect()
        {
            IsConnected = true;
            var handler = OnConnectSuccess;
            if (handler != null)
                handler();
        }

        public static void SetDebugEnabled(bool enable) { }
        public static void SetUserID(string userId) { UserId = userId; }
        public static void SetUserLevel(int userLevel) { }
        public static void AddUserTag(string tag) { _tags.Add(tag); }
        public static void SetUserCohortVariable(int variableIndex, string value) { }

        public static void TrackEvent(string category, string name, long value)
        {
            TrackEvent(category, name, null, null, value);
        }

        public static void TrackEvent(string category, string name, string parameter1 = null, string parameter2 = null, long value = 0)
        {
            _events.Add(new TapjoyTrackedEvent(category, name, parameter1, parameter2, value));
        }

        public static void TrackPurchaseInGooglePlayStore(string skuDetails, string purchaseData, string dataSignature, string campaignId = null)
        {
        }

        /// <summary>Disconnects and clears every record, placements' included (for tests).</summary>
        public static void ResetStandIn()
        {
            IsConnected = false;
            UserId = null;
            _events.Clear();
            _tags.Clear();
            TJPlacement.ClearRecords();
        }
    }

    /// <summary>An offer-wall action awaiting the game's answer; the stand-in expects none.</summary>
    public class TJActionRequest
    {
        internal TJActionRequest() { }
    }

    public class TJPlacement
    {
        public delegate void OnRequestFailureHandler(TJPlacement placement, string error);
        public delegate void OnContentDismissHandler(TJPlacement placement);
        public delegate void OnRewardRequestHandler(TJPlacement placement, TJActionRequest request, string itemId, int quantity);
        public delegate void OnPurchaseRequestHandler(TJPlacement placement, TJActionRequest request, string productId);

        public static event OnRequestFailureHandler OnRequestFailure;
        public static event OnContentDismissHandler OnContentDismiss;
        public static event OnRewardRequestHandler OnRewardRequest;
        public static event OnPurchaseRequestHandler OnPurchaseRequest;

        private static readonly List<string> _created = new List<string>();
        private static readonly List<string> _requested = new List<string>();

        private TJPlacement(string name) { Name = name; }

        /// <summary>The placement name (stand-in record).</summary>
        public string Name { get; private set; }

        /// <summary>Names of placements created, in order.</summary>
        public static IReadOnlyList<string> CreatedPlacements { get { return _created; } }

        /// <summary>Names of placements whose content was requested, in order.</summary>
        public static IReadOnlyList<string> ContentRequests { get { return _requested; } }

        public static TJPlacement CreatePlacement(string placementName)
        {
            _created.Add(placementName);
            return new TJPlacement(placementName);
        }

        public void RequestContent()
        {
            _requested.Add(Name);
            UnityEngine.Engine.AddOp(new UnityEngine.AsyncOperation(), () =>
            {
                var handler = OnRequestFailure;
                if (handler != null)
                    handler(this, "No content available");
            });
        }

        public bool IsContentReady() { return false; }

        public void ShowContent() { }

        /// <summary>Sends the offer wall's reward request (e.g. itemId "credits"); placement may be null.</summary>
        public static void SimulateRewardRequest(TJPlacement placement, string itemId, int quantity)
        {
            var handler = OnRewardRequest;
            if (handler != null)
                handler(placement ?? new TJPlacement("Simulated"), new TJActionRequest(), itemId, quantity);
        }

        /// <summary>Sends the offer wall's purchase request; a productId holding a URL is a deep link.</summary>
        public static void SimulatePurchaseRequest(TJPlacement placement, string productId)
        {
            var handler = OnPurchaseRequest;
            if (handler != null)
                handler(placement ?? new TJPlacement("Simulated"), new TJActionRequest(), productId);
        }

        /// <summary>Reports that shown content was closed; placement may be null.</summary>
        public static void SimulateContentDismiss(TJPlacement placement)
        {
            var handler = OnContentDismiss;
            if (handler != null)
                handler(placement ?? new TJPlacement("Simulated"));
        }

        internal static void ClearRecords()
        {
            _created.Clear();
            _requested.Clear();
        }
    }
}
