/*
 * Runs the whole game on the engine loop against a game server hosted in the test process,
 * checking what the client requests and which states and texts it shows. Each test starts the
 * engine and the server in its constructor and ends both in Dispose. StopServer and Online(port)
 * take the server down mid-test and bring it back on the same port. The host records every request
 * path, and the tests count these paths to prove what was fetched and when. EngineLoop.RunUntil
 * advances frames until a condition holds or a time limit passes, and the assertions show the
 * current state chain when it fails.
 */
using System;
using System.Linq;
using BelriTra;
using Facebook.Unity;
using PrineFen.Foundation;
using PrineFen.Foundation.Serialization;
using UnityEngine;
using Xunit;
using static GameProcess;

/// <summary>Online play: the game and its server client (008) against the stand-in game server hosted in-process.</summary>
[Collection("Engine")]
public class OnlineTests : IDisposable
{
    /// <summary>
    /// Sharing the Engine collection keeps these tests from running in parallel, since they all
    /// drive one engine and one hosted server.
    /// </summary>
    public OnlineTests()
    {
        Start();
        Online();
    }

    public void Dispose() { End(); }

    /// <summary>
    /// Read through GameRoot on each use rather than kept, so it follows whatever game is currently
    /// running.
    /// </summary>
    private static IServerApi Server { get { return GameRoot.Tools.ServerApi; } }

    /// <summary>
    /// Counts exact matches only, so a different path or one with a query string is not counted.
    /// </summary>
    private static int Requests(string path) { return Host.Requests.Count(r => r == path); }

    /// <summary>Starts the game as the start program does and runs it until it shows the given state.</summary>
    private static void BootTo(string state)
    {
        // The state chain is passed as the failure message, so a timeout shows where the boot
        // stopped.
        Launch();
        Assert.True(EngineLoop.RunUntil(() => States == state, 30f), States);
        // One more second lets the reached state's view finish appearing before the test reads or
        // taps it.
        EngineLoop.RunSeconds(1f);
    }

    private static void LoginAsGuest()
    {
        BootTo("Login");
        // Continuing without Facebook sends the guest login, /auth/login, rather than
        // /auth/auth-by-fb.
        View<LoginStateView>().OnContinue();
        Assert.True(EngineLoop.RunUntil(() => States.StartsWith("Lobby"), 30f), States);
        // A guest's id comes with the reply to the first player update; the lobby has opened.
        Assert.True(EngineLoop.RunUntil(() => GameRoot.Tools.IsInitialized, 10f));
    }

    /// <summary>A request of the game's client run to its end.</summary>
    private static T Run<T>(T request) where T : IServerRequest
    {
        // Waits up to ten seconds of engine frames and hands back the same request, so its result
        // can be read in one expression.
        Assert.True(EngineLoop.RunUntil(() => request.IsCompleted, 10f));
        return request;
    }

    [Fact]
    public void SessionStartsOnTheServerAndLoadingTakesItsAssetListAndLobbyBundle()
    {
        BootTo("Login");

        // A successful boot leaves the client online, not in offline mode, after asking once each
        // for the version, the Android asset list and the lobby bundle.
        Assert.True(Server.IsServerOnline);
        Assert.False(Server.IsOfflineMode);
        Assert.Equal(1, Requests("/auth/get-version"));
        Assert.Equal(1, Requests("/v2/android/assets.json"));
        Assert.Equal(1, Requests("/v2/android/assetbundles/lobby_main"));
    }

    /// <summary>This client sends version 11 with its session request.</summary>
    [Fact]
    public void AServerThatNoLongerAcceptsThisClientStopsItAtForceUpdateAfterLoading()
    {
        StopServer();
        // Restarts the host refusing any client below version 12, one above this client's 11.
        Online(lowestClientVersion: 12);
        BootTo("Loading > ForceUpdate");
        // Ten more seconds show that the game stays at ForceUpdate rather than moving on.
        EngineLoop.RunSeconds(10f);

        Assert.Equal("Loading > ForceUpdate", States);
        Assert.Contains("_text: Please update to the latest version of " + Application.productName + ".", Texts);
        // The game config is never requested once the version is refused.
        Assert.DoesNotContain("/game/get-game-config", Host.Requests);
    }

    [Fact]
    public void WithTheServerDownTheGameFallsBackToOfflinePlay()
    {
        StopServer();
        // With no server, the boot skips the login screen and reaches the lobby.
        BootTo("Lobby");

        Assert.True(Server.IsOfflineMode);
        Assert.False(Server.IsServerOnline);
        // A mini-game still opens while the client is offline.
        Assert.True(GameRoot.Tools.OpenMiniGame("ritzy_ruby", null));
        Assert.True(EngineLoop.RunUntil(() => States == "MiniGame", 10f), States);
    }

    [Fact]
    public void GuestLoginGetsAPlayerIdAndTheServersConfigs()
    {
        LoginAsGuest();

        Assert.True(GameRoot.Tools.IsLoggedIn);
        // Only requests from the login onward count, so configs fetched before it cannot satisfy
        // the checks.
        var afterLogin = Host.Requests.SkipWhile(r => r != "/auth/login").ToArray();
        Assert.Contains("/game/get-game-config", afterLogin);
        Assert.Contains("/game/get-mini-games-config", afterLogin);
        Assert.Contains("/game/get-store-config", afterLogin);
    }

    [Fact]
    public void PlayersStateSyncsToTheServerAsItChanges()
    {
        LoginAsGuest();
        Player.AddBalance(1234, PlayerOperationId.PromotionalRewards);
        // Two updates are expected: the one made during the login and the one for the added 1234
        // credits.
        Assert.True(EngineLoop.RunUntil(() => Requests("/user/update-user-state") == 2, 10f));

        var reply = Run(Server.GetPlayerInfo());
        // The server's stored balance equals the client's, showing that the change was synced.
        Assert.Equal(Player.Balance, Json.DeserializeNode(reply.Result).Attributes.GetInt64("balance", 0));
    }

    /// <summary>A guest's synced state, then after a restart a Facebook login that the server links to that player.</summary>
    [Fact]
    public void FacebookLoginLinksTheDevicesPlayerAndTheHudShowsItsProfile()
    {
        LoginAsGuest();
        Player.AddBalance(1234, PlayerOperationId.PromotionalRewards);
        Assert.True(EngineLoop.RunUntil(() => Requests("/user/update-user-state") == 2, 10f));
        long balance = Player.Balance;
        // After the restart the game boots again and stops at Login.
        Restart();

        BootTo("Login");
        View<LoginStateView>().OnLoginFacebook();
        Assert.True(EngineLoop.RunUntil(() => States.StartsWith("Lobby"), 30f), States);
        Assert.Equal(FB.LocalUserId, Player.FacebookId);
        // The HUD groups thousands with spaces: a balance of 1234567 formats as 1,234,567 and is
        // shown as 1 234 567. Seeing the guest's synced balance here shows the Facebook player is
        // linked to it.
        Assert.Contains("_creditBalance: " + balance.ToString("#,0").Replace(",", " "), Texts);
    }

    /// <summary>The server goes down after it answered the login: the configs fail, and the login screen lets the player try again.</summary>
    [Fact]
    public void ConfigsThatFailAfterALoginLeaveTheLoginScreenOpenToTryAgain()
    {
        BootTo("Login");
        // The port is kept so that Online(port) brings the server back at the address the client
        // still uses.
        int port = Host.Port;
        // Runs the guest login and then the Facebook login, and expects each to fail and recover
        // the same way.
        foreach (var (path, login) in new (string, Action<LoginStateView>)[] { ("/auth/login", v => v.OnContinue()), ("/auth/auth-by-fb", v => v.OnLoginFacebook()) })
        {
            login(View<LoginStateView>());
            Assert.True(EngineLoop.RunUntil(() => Host.Requests.Contains(path), 10f));
            // Stopping the server once the login request has arrived makes the config requests
            // that follow it fail.
            StopServer();
            Assert.True(EngineLoop.RunUntil(() => States == "Login > MessageBox", 10f), States);
            EngineLoop.RunSeconds(1f);
            Tap<MessageBoxStateView>(v => v.OnOk());
            Assert.Equal("Login", States);
            // The guest button is interactable again, so the login can be retried.
            Assert.True(EngineLoop.FindComponents<UnityEngine.UI.Button>(false).Single(b => b.name == "_guestButton").interactable);
            Online(port);
        }
        View<LoginStateView>().OnContinue();
        // With the server back, a guest login now reaches the lobby.
        Assert.True(EngineLoop.RunUntil(() => States.StartsWith("Lobby"), 30f), States);
    }

    /// <summary>The server's reply gives the streak its collect starts: day 1 is today, the next day is tomorrow.</summary>
    [Fact]
    public void ANewFacebookPlayersFirstDailyBonusIsDayOne()
    {
        BootTo("Login");
        View<LoginStateView>().OnLoginFacebook();
        Assert.True(EngineLoop.RunUntil(() => States == "Lobby > DailyBonus", 30f), States);
        EngineLoop.RunSeconds(1f);
        // The first day shows no label, the second shows Tomorrow and the third Day 3, so the
        // streak starts today.
        Assert.Equal(new[] { "_day: ", "_day: Tomorrow", "_day: Day 3" }, Texts.Where(t => t.StartsWith("_day: ")).Take(3));
    }

    [Fact]
    public void TournamentShowsTheLeaderboardUpdatesAfterAWinAndPaysAFinishedRound()
    {
        LoginAsGuest();
        Assert.True(GameRoot.Tools.OpenMiniGame("ritzy_ruby", null));
        Assert.True(EngineLoop.RunUntil(InPhase<BetPhase>, 10f), States);
        // The tournament of the open slot, which the server reported as active with three entries.
        var tournament = View<MiniGameState>().SlotTournament;
        Assert.True(tournament.IsActive);
        Assert.Equal(3, tournament.Leaderboard.Count);

        // A round with no entries yet shows the player alone, at rank 1.
        tournament.FromJson("{\"tournamentSettingsInfo\":{},\"tournamentInfo\":{\"miniGameId\":1,\"active\":true,\"timeRemaining\":600,\"winners\":3,\"leaderboard\":[]}}");
        EngineLoop.RunSeconds(1f);
        // The two texts from Rank: 1 onward are the rank and score lines, with 0 points for the
        // empty round.
        Assert.Equal(new[] { "Rank: 1", "Score: 0" }, Texts.SkipWhile(t => t != "Rank: 1").Take(2));

        // The debug console fixes the next reel stops at 0,0,0, which gives a winning spin.
        View<DebugConsoleBehaviour>().OnStopsEntered("0,0,0");
        View<LowerHudBehaviour>().OnSpinPressed();
        // The refresh after the win lists the player beside the server's three entries.
        Assert.True(EngineLoop.RunUntil(() => tournament.Leaderboard.Count == 4, 30f));
        EngineLoop.RunSeconds(1f);
        var me = Enumerable.Range(0, 4).Select(i => tournament.Leaderboard[i]).Single(e => e.UserId == Player.Id);
        // The 17500 points put the player at rank 1, and the view shows the score grouped as 17
        // 500.
        Assert.Equal((1, 17500), (me.Rank, me.TournamentPoints));
        Assert.Equal(new[] { "Rank: 1", "Score: 17 500" }, Texts.SkipWhile(t => t != "Rank: 1").Take(2));
        // The view's prize pool matches the tournament's.
        Assert.Equal(tournament.PrizePool, View<TournamentView>().PrizePool);

        // After a spin without a win the periodic refresh still runs and sees the round end.
        Assert.True(EngineLoop.RunUntil(InPhase<LevelUpStateView>, 10f), States);
        // The win's XP has levelled the player up, so that dialog is closed before the next spin.
        Tap<LevelUpStateView>(v => v.OnButtonOkClick());
        View<DebugConsoleBehaviour>().OnStopsEntered("1,3,5");
        Tap<LowerHudBehaviour>(v => v.OnSpinPressed());
        // Ends the round for mini-game 1; the periodic refresh then reports it as finished.
        Host.EndTournament(1);
        Assert.True(EngineLoop.RunUntil(() => States.EndsWith("TournamentWinReward"), 30f), States);
        EngineLoop.RunSeconds(1f);
        long balance = Player.Balance;
        View<TournamentWinRewardStateView>().OnCollect();
        EngineLoop.RunSeconds(5f);
        // Collecting adds exactly the tournament's reward to the balance.
        Assert.Equal(balance + tournament.Reward, Player.Balance);
    }

    [Fact]
    public void AnErrorLoggedByTheGameIsReportedToTheServer()
    {
        BootTo("Login");
        Debug.LogError("online test error");
        EngineLoop.RunSeconds(1f);

        // Reads back the errors the host received, from the address named by BELRITRA_SERVER_URL.
        var errors = new WWW("https://" + Environment.GetEnvironmentVariable("BELRITRA_SERVER_URL") + "/analytics/errors");
        Assert.True(EngineLoop.RunUntil(() => errors.isDone, 10f));
        Assert.Contains("online test error", errors.text);
    }

    /// <summary>Opened as the debug panel's deep link does, after its clear-cache button.</summary>
    [Fact]
    public void ASlotNotInTheCacheOpensThroughTheLoadStateDownloadingItsBundle()
    {
        LoginAsGuest();
        // The login already downloaded this bundle once.
        Assert.Equal(1, Requests("/v2/android/assetbundles/ritzy_ruby"));
        GameRoot.Tools.OpenDebugPanel();
        EngineLoop.RunSeconds(1f);
        View<DebugPanelStateView>().OnClearCacheClick();
        // With the cache cleared, the deep link must pass through MiniGameLoad, which downloads
        // the bundle a second time.
        View<DebugPanelStateView>().OnDlMovetoClick();

        Assert.True(EngineLoop.RunUntil(() => States == "MiniGameLoad", 5f), States);
        Assert.True(EngineLoop.RunUntil(() => States == "MiniGame", 10f), States);
        Assert.Equal(2, Requests("/v2/android/assetbundles/ritzy_ruby"));
        Assert.NotNull(View<MiniGameState>().SlotResources);
    }

    [Fact]
    public void ASlotWhoseDownloadFailedIsDownloadedWhenOpenedAgain()
    {
        LoginAsGuest();
        // With the cache empty and the server down, opening the slot has to download the bundle,
        // and that download fails.
        Caching.CleanCache();
        int port = Host.Port;
        StopServer();
        Click("ritzy_ruby");
        Assert.True(EngineLoop.RunUntil(() => States == "MiniGame > MessageBox", 10f), States);
        EngineLoop.RunSeconds(1f);
        Assert.Contains("_text: Ritzy Ruby can not be loaded. Please check your internet connection and try again.", Texts);
        Tap<MessageBoxStateView>(v => v.OnOk());

        Online(port);
        Click("ritzy_ruby");
        // Opened again with the server back, the slot downloads its bundle and reaches MiniGame.
        Assert.True(EngineLoop.RunUntil(() => States == "MiniGame", 10f), States);
        Assert.Equal(1, Requests("/v2/android/assetbundles/ritzy_ruby"));
    }

    [Fact]
    public void PauseAndResumeRefreshTheSession()
    {
        BootTo("Login");
        // A pause followed by a resume asks for the version again, making two requests in all.
        EngineLoop.Pause(true);
        EngineLoop.Pause(false);
        EngineLoop.RunSeconds(1f);

        Assert.Equal(2, Requests("/auth/get-version"));
    }

    [Fact]
    public void ARefusedRequestFailsWithTheServersStatusAndKeepsTheClientOnline()
    {
        // A separate client starts its session but never logs in.
        var client = ServerClient();
        Run(client.InitSession());

        var request = Run(client.GetPlayerInfo());
        // The server refuses with InvalidToken: the request fails, but not in transport, so the
        // client stays online.
        Assert.Equal((AsyncOperationStatusId.Failed, "InvalidToken", false), (request.Status, request.StatusText, request.IsTransportError));
        Assert.True(client.IsServerOnline);
    }

    [Fact]
    public void ATransportErrorTakesTheClientOffline()
    {
        var client = ServerClient();
        bool? reported = null;
        // The event is found by name on the client's runtime type and subscribed through
        // reflection.
        var statusChanged = client.GetType().GetEvent("ServerOnlineStatusChanged");
        statusChanged.AddEventHandler(client, new EventHandler<ServerStatusEventArgs>((s, e) => reported = e.IsOnline));
        Run(client.InitSession());
        // Starting the session reports the client as online.
        Assert.True(reported);
        StopServer();

        var request = Run(client.GetGameConfig());
        // With the server gone, the request fails in transport, so the client goes offline and
        // reports it.
        Assert.Equal((AsyncOperationStatusId.Failed, true), (request.Status, request.IsTransportError));
        Assert.False(client.IsServerOnline);
        Assert.False(reported);
    }
}
