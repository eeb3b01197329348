/*
 * Drives the booted game through its settings, help, about and debug screens, the force-update
 * prompt, message boxes, deep links, notifications, Tapjoy placements and analytics. Each test
 * then checks the state stack, the visible texts, the log, the opened URLs or the player balance.
 * xUnit builds a new instance per test, so every test starts the engine in the constructor and
 * ends it in Dispose, and the "Engine" collection runs these tests one at a time. Most tests begin
 * with Lobby(), which leaves a guest in the lobby with the daily bonus collected and player id 42,
 * the id that the copy and report-link assertions expect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelriTra;
using PrineFen.Foundation;
using TapjoyUnity;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
using Xunit;
using static GameProcess;

/// <summary>
/// Settings, help, about, debug screens, force update, boxes, deep links, notifications, Tapjoy and analytics in
/// the running game: booted as the start program does, pressed through the views' public On... methods as the
/// typed input taps them, native messages sent as its send command does.
/// </summary>
[Collection("Engine")]
public class ServicesTests : IDisposable
{
    public ServicesTests() { Start(); }

    public void Dispose()
    {
        // Pops every app state before the engine ends; the null-conditional skips this when no
        // state manager was ever found, as when a test fails before boot, and the following second
        // of frames lets the popped states finish exiting.
        EngineLoop.FindComponents<IAppStateManager>(true).FirstOrDefault()?.PopAll();
        EngineLoop.RunSeconds(1f);
        End();
    }

    /// <summary>Boots, continues as a guest, collects the daily bonus; a player id as an online login gives one.</summary>
    private static void Lobby()
    {
        Login();
        Tap<DailyBonusStateView>(v => v.OnCollect());
        // Initialising the player with id 42 makes the guest look as if an online login had given
        // it an id, which the help and about copy buttons and the report address then use.
        GameRoot.Tools.InitPlayer("{\"id\":42}");
    }

    private static void Link(string link)
    {
        // Delivers the link as the native onDeeplink message to the GameRoot object, then runs
        // three seconds so any state change, credit or opened URL it causes has landed before the
        // caller asserts.
        Send("GameRoot", "onDeeplink", link);
        EngineLoop.RunSeconds(3f);
    }

    [Fact]
    public void GearOpensSettingsWhoseSwitchesTurnSoundAndMusicOff()
    {
        Lobby();
        Tap<UpperHudBehaviour>(v => v.OnGearPressed());
        // Settings is pushed over the lobby rather than replacing it, and the gear press also
        // marks the HUD's gear menu as visible.
        Assert.Equal("Lobby > Settings", States);
        Assert.True(GameRoot.Tools.UpperHud.GearMenuVisible);
        Tap<SettingsStateView>(v => v.OnSound());
        Tap<SettingsStateView>(v => v.OnMusic());
        // One press of each switch turns it from its default on state to off, which the two label
        // texts confirm.
        Assert.Contains("_sound: SOUND OFF", Texts);
        Assert.Contains("_music: MUSIC OFF", Texts);
        Tap<SettingsStateView>(v => v.OnClose());
        Assert.Equal("Lobby", States);
        // Closing pops back to the lobby and also hides the gear menu that the gear press showed.
        Assert.False(GameRoot.Tools.UpperHud.GearMenuVisible);
    }

    [Fact]
    public void HelpAndAboutOpenTheirAddressesAndCopyThePlayerId()
    {
        Lobby();
        Tap<UpperHudBehaviour>(v => v.OnGearPressed());
        Tap<SettingsStateView>(v => v.OnHelp());
        Assert.Equal("Lobby > Settings > Help", States);
        // The report button opens the support form address with the player id in it, the first of
        // the three URLs checked at the end.
        Tap<HelpStateView>(v => v.OnReportProblemClick());
        Tap<HelpStateView>(v => v.OnTapToCopyUserId());
        Assert.Equal("42", UniClipboard.GetText());
        Tap<HelpStateView>(v => v.OnExitPressed());
        Tap<SettingsStateView>(v => v.OnAbout());
        Assert.Equal("Lobby > Settings > About", States);
        Tap<AboutStateView>(v => v.OnPrivacyPolicyClick());
        Tap<AboutStateView>(v => v.OnTermsOfServiceClick());
        // The clipboard is emptied so that the next assertion proves About's own copy button wrote
        // the id, not the text left by Help's copy.
        UniClipboard.SetText(string.Empty);
        Tap<AboutStateView>(v => v.OnTapToCopyUserId());
        Assert.Equal("42", UniClipboard.GetText());
        Tap<AboutStateView>(v => v.OnExit());
        Assert.Equal("Lobby > Settings", States);
        // OpenedUrls keeps the order of the taps: report form, then privacy policy, then terms of
        // service.
        Assert.Equal(new[] { "https://support.example/forms/report/def/Field10=42", "https://www.slotsgame.example/corporate/privacy.html",
            "https://www.slotsgame.example/corporate/terms.html" }, EngineLoop.OpenedUrls);
    }

    [Fact]
    public void DebugPanelButtonsDoWhatTheySay()
    {
        Lobby();
        GameRoot.Tools.OpenDebugPanel();
        EngineLoop.RunSeconds(3f);
        Assert.Equal("Lobby > DebugPanel", States);
        Assert.Contains("_assetQualityText: Asset quality: High", Texts);
        // Every active toggle of the panel is flipped once before the buttons are pressed; the
        // tuple below is what the three buttons leave after that: mini games unlocked, Tapjoy
        // unavailable and server caching off.
        foreach (Toggle toggle in EngineLoop.FindComponents<Toggle>(false)) toggle.isOn = !toggle.isOn;
        Tap<DebugPanelStateView>(v => v.OnUnlockMinigamesClick());
        Tap<DebugPanelStateView>(v => v.OnDisablePlacementsClick());
        Tap<DebugPanelStateView>(v => v.OnCachingEnabledClick());
        Assert.Equal((true, false, false), (GameRoot.Info.MiniGames.MiniGamesUnlocked, GameRoot.Tools.TapjoyManager.IsTapjoyAvailable, GameRoot.Tools.ServerApi.CachingEnabled));
        Tap<DebugPanelStateView>(v => v.OnClearCacheClick());
        Assert.Contains("Cache is cleared.", Log);
        Tap<DebugPanelStateView>(v => v.OnDlOpenurlClick());
        // Single() also asserts that the open-URL button was the only thing that opened an address
        // during this test.
        Assert.Equal("http://www.google.com", EngineLoop.OpenedUrls.Single());
        long balance = Player.Balance;
        Tap<DebugPanelStateView>(v => v.OnDlAddcreditsClick());
        // The add-credits debug button adds exactly 10000 to the balance it finds.
        Assert.Equal(balance + 10000, Player.Balance);
        Tap<DebugPanelStateView>(v => v.OnResetClick());
        // Reset puts the balance back to 50000, and the upper HUD's credit counter follows it.
        Assert.Equal((50000L, 50000L), (Player.Balance, GameRoot.Tools.UpperHud.CreditsBalance));
        Tap<DebugPanelStateView>(v => v.OnClose());
        Assert.Equal("Lobby", States);
    }

    [Fact]
    public void DebugSettingsStoreTheChosenServerAndLoadAgain()
    {
        Boot();
        // SetState replaces the whole stack with the debug settings state; choosing the staging
        // server stores its id and starts loading again, so one second later the stack reads only
        // "Loading".
        StateManager.SetState<DebugSettingsState>();
        EngineLoop.RunSeconds(3f);
        View<DebugSettingsStateView>().OnStagingServerClick();
        EngineLoop.RunSeconds(1f);
        Assert.Equal((ServerId.Staging, "Loading"), (GameRoot.Info.Settings.ServerId, States));
    }

    [Fact]
    public void AGameForANewerEngineAsksForAnUpdateThatOpensTheStore()
    {
        Lobby();
        // Replaces the mini game list with a single ritzy_ruby entry whose slotVersion of 7 is, by
        // this test's own expectation, higher than the running build plays, so clicking its
        // cabinet pushes ForceUpdate instead of opening the slot.
        GameRoot.Info.MiniGames.FromJson("{\"miniGames\":[{\"id\":1,\"name\":\"ritzy_ruby\",\"displayName\":\"Ritzy Ruby\",\"playerLevel\":1,\"slotVersion\":7}]}");
        Click("ritzy_ruby");
        Assert.Equal("Lobby > ForceUpdate", States);
        Assert.Contains("_text:  Please update to the latest version of BelriTra to play Ritzy Ruby.", Texts);
        Tap<ForceUpdateStateView>(v => v.OnOk());
        // OK opens the store page for the app's package id; Close then pops back to the bare
        // lobby.
        Assert.Equal("market://details?id=com.prinefen.belritra", EngineLoop.OpenedUrls.Single());
        Tap<ForceUpdateStateView>(v => v.OnClose());
        Assert.Equal("Lobby", States);
    }

    [Fact]
    public void BoxesReturnTheirCommandsToTheirCallers()
    {
        Boot();
        View<LoginStateView>().OnContinue();
        // Two frames are enough to catch the WaitBox pushed over Login while the guest login runs;
        // three seconds later it has given way to the lobby with the daily bonus on top.
        EngineLoop.RunFrames(2);
        Assert.Equal("Login > WaitBox", States);
        EngineLoop.RunSeconds(3f);
        Assert.Equal("Lobby > DailyBonus", States);
        Tap<DailyBonusStateView>(v => v.OnCollect());
        Click("wild_stars_and_7s");
        // A fresh guest is level 1 and wild_stars_and_7s needs level 2, so a message box explains
        // this instead of opening the slot.
        Assert.Contains("_text: Wild Stars and 7s cannot be opened because player level is too low (current: 1, required: 2).", Texts);
        Tap<MessageBoxStateView>(v => v.OnOk());
        Click("ritzy_ruby");
        Tap<UpperHudBehaviour>(v => v.OnLobbyPressed());
        // Leaving a slot asks first with a Yes button; Cancel returns to the slot, and only OK on
        // a second ask leaves for the lobby.
        Assert.Equal("MiniGame > MessageBox", States);
        Assert.Contains("_okButtonText: Yes", Texts);
        Tap<MessageBoxStateView>(v => v.OnCancel());
        Assert.Equal("MiniGame", States);
        Tap<UpperHudBehaviour>(v => v.OnLobbyPressed());
        Tap<MessageBoxStateView>(v => v.OnOk());
        Assert.Equal("Lobby", States);
    }

    [Fact]
    public void DeepLinksInTheLobbyDoTheirActions()
    {
        Lobby();
        long balance = Player.Balance;
        // The value after action= carries its own "?key=value" part. addcredits adds 5000, openurl
        // opens its percent-decoded address, and buyproduct cannot buy offline and only logs why.
        Link("belritra://open?action=addcredits?credits=5000");
        Link("x?action=openurl?url=https%3A%2F%2Fexample.com%2Fpromo%3Fa%3D1");
        Link("x?action=buyproduct?productid=belritra.credits.small");
        // The log length is taken here so that only lines written after the linkfacebook link are
        // searched for its WaitBox push.
        int lines = Log.Count;
        Link("x?action=linkfacebook");
        Assert.Contains(Log.Skip(lines), line => line.EndsWith("PushState 'WaitBox', PrineFen.Foundation.Unity.UnityPopupControllerArgs"));
        Link("x?action=notificationprompt");
        // Single() shows that the openurl link opened exactly one address, already decoded.
        Assert.Equal((balance + 5000, "https://example.com/promo?a=1"), (Player.Balance, EngineLoop.OpenedUrls.Single()));
        Assert.Contains(Log, line => line.EndsWith("Cannot purchase belritra.credits.small because the application is running in off-line mode. Please check your internet connection and restart the game."));
        Link("x?action=moveto?location=store");
        Link("x?action=moveto?location=piggybank");
        // moveto store and then moveto piggybank stack both states: the store sits above the lobby
        // and the piggy bank is on top.
        Assert.StartsWith("Lobby > Store", States);
        Assert.EndsWith("> PiggyBank", States);
        Link("x?action=moveto?location=ritzy_ruby");
        // moveto with a slot id opens that slot, and the stack is left holding only MiniGame.
        Assert.Equal("MiniGame", States);
    }

    [Fact]
    public void AnEarlyDeepLinkWaitsForTheGameToStartAndMalformedOnesAreIgnored()
    {
        Launch();
        // These links arrive before the game has finished starting. The valid moveto lobby link is
        // held and later carries the game from login into the lobby. The others are dropped: no
        // query, a moveto with no location, non-numeric credits and an unknown action.
        foreach (string link in new[] { "x?action=moveto?location=lobby", "no-query", "x?action=moveto", "x?action=addcredits?credits=lots", "x?action=unknown" })
            Send("GameRoot", "onDeeplink", link);
        EngineLoop.RunSeconds(10f);
        Assert.Equal("Lobby > DailyBonus", States);
    }

    [Fact]
    public void AHeldDeepLinkIsCarriedOutWhenTheLobbyOpens()
    {
        Launch();
        Send("GameRoot", "onDeeplink", "x?action=addcredits?credits=5000");
        EngineLoop.RunSeconds(10f);
        // Without a moveto link the game stops at Login; the held addcredits link is not applied
        // yet.
        Assert.Equal("Login", States);
        Tap<LoginStateView>(v => v.OnContinue());
        EngineLoop.RunSeconds(10f);
        // Once Continue opens the lobby, the held link adds its 5000 to the starting 50000. The
        // daily bonus was never collected, so the balance is exactly 55000.
        Assert.Equal(50000 + 5000, Player.Balance);
    }

    [Fact]
    public void DeepLinksInASlotAreCarriedOutAtOnceAndMoveToTheLobby()
    {
        Lobby();
        Click("ritzy_ruby");
        long balance = Player.Balance;
        Link("x?action=addcredits?credits=7000");
        // Inside a slot the credits are added at once, with no wait for the lobby.
        Assert.Equal(balance + 7000, Player.Balance);
        Link("x?action=moveto?location=lobby");
        Assert.Equal("Lobby", States);
    }

    [Fact]
    public void BackgroundSchedulesTheConfigNotificationsAndRewardsComeBackAsDeepLinks()
    {
        Lobby();
        long balance = Player.Balance;
        // Pausing sends the app to the background, which schedules the two configured
        // notifications, shown as id, delay in milliseconds, title and message: 3600000 ms is one
        // hour and 86400000 ms is one day.
        EngineLoop.Pause(true);
        Assert.Equal(new[] { "1 3600000 Hourly bonus: Your hourly bonus is ready!", "2 86400000 Daily bonus: Come back for your daily bonus!" },
            StandInAndroid.ScheduledNotifications.Select(n => n.Id + " " + n.DelayMilliseconds + " " + n.Title + ": " + n.Message));
        // The opened notification carries 1500 credits. Returning to the foreground pays them and
        // cancels every scheduled notification, hence the count of 0.
        StandInAndroid.OpenNotification("1500");
        EngineLoop.Pause(false);
        EngineLoop.RunSeconds(1f);
        Assert.Equal((balance + 1500, 0), (Player.Balance, StandInAndroid.ScheduledNotifications.Count));
        // A notification received while running is handed to the Services object as a deep link;
        // its 700 brings the total gain to 1500 + 700 = 2200.
        Send("Services.BelriTra", "OnNotificationReceived", "gsnvds://?action=addcredits?credits=700");
        Assert.Equal(balance + 2200, Player.Balance);
    }

    [Fact]
    public void TapjoyRequestsPlacementsAndAnswersRewardPurchaseAndDeepLinkRequests()
    {
        Login();
        // Login creates the StoreClose and LobbyEnter placements but requests content only for
        // LobbyEnter.
        Assert.Equal(new[] { "StoreClose", "LobbyEnter" }, TJPlacement.CreatedPlacements.Distinct());
        Assert.Equal(new[] { "LobbyEnter" }, TJPlacement.ContentRequests.Distinct());
        Tap<DailyBonusStateView>(v => v.OnCollect());
        GameRoot.Tools.InitPlayer("{\"id\":42}");
        long balance = Player.Balance;
        TJPlacement.SimulateRewardRequest(null, "credits", 500);
        TJPlacement.SimulatePurchaseRequest(null, "gsnvds://?action=addcredits?credits=250");
        // A 500-credit reward and a purchase request that carries an addcredits link of 250
        // together add 500 + 250 = 750.
        Assert.Equal(balance + 750, Player.Balance);
        // A purchase request naming a product id tries to buy that product; offline this shows the
        // same off-line message box that the buyproduct deep link only logs.
        TJPlacement.SimulatePurchaseRequest(null, "belritra.credits.small");
        EngineLoop.RunSeconds(3f);
        Assert.Equal("Lobby > MessageBox", States);
        Assert.Contains("_text: Cannot purchase belritra.credits.small because the application is running in off-line mode. Please check your internet connection and restart the game.", Texts);
    }

    /// <summary>After an offer closes the game asks the server for a reward's credits, for a while only when none came.</summary>
    [Fact]
    public void OnlineAnOfferClosedWithoutARewardStopsAskingTheServerForTheBalance()
    {
        Online();
        Login();
        Assert.True(EngineLoop.RunUntil(() => GameRoot.Tools.IsInitialized, 60f));
        // Dismissing offer content with no reward starts the balance checks against
        // /user/has-identity. After 60 seconds they have stopped, so ten more seconds must add no
        // request to the count taken here.
        TJPlacement.SimulateContentDismiss(null);
        EngineLoop.RunSeconds(60f);
        int asked = Host.Requests.Count(r => r == "/user/has-identity");
        EngineLoop.RunSeconds(10f);
        Assert.Equal(asked, Host.Requests.Count(r => r == "/user/has-identity"));
    }

    [Fact]
    public void TrackedEventsReachTheAnalyticsServicesAndTheUserIdIsSetAfterLogin()
    {
        Login();
        GameRoot.Tools.InitPlayer("{\"id\":42}");
        // Superset only requires these five event keys to be among those fired; other events may
        // be fired too.
        Assert.Superset(new HashSet<string> { "FirstLaunch", "AppStart", "UserLogin", "UserLoginSuccess", "LobbyEnter" }, new HashSet<string>(Kochava.FiredEvents.Select(e => e.Key)));
        Assert.Contains("First time/UserLoginSuccess [Guest] [] 0", Tapjoy.TrackedEvents.Select(e => e.ToString()));
        // After the player id arrives, both the Unity Analytics and Tapjoy user ids are "42", and
        // the guest's only Tapjoy tag is "isguest".
        Assert.Equal(("42", "42", "isguest"), (Analytics.UserId, Tapjoy.UserId, Tapjoy.UserTags.Single()));
    }
}
