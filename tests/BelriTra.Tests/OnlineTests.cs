using System;
using System.IO;
using System.Linq;
using System.Reflection;
using BelriTra;
using Facebook.Unity;
using GameServer;
using PrineFen.Foundation;
using PrineFen.Foundation.Serialization;
using PrineFen.Foundation.Unity;
using TinyIoC;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Online play: the game and its server client (008) against the stand-in game server hosted in-process.</summary>
[Collection("Engine")]
public class OnlineTests : IDisposable
{
    private static readonly string[] _settings = { "BELRITRA_SERVER_URL", "BELRITRA_INTERNET", "BELRITRA_DATA_DIR" };
    private readonly string[] _saved = _settings.Select(Environment.GetEnvironmentVariable).ToArray();
    private readonly string _dataDir = Path.Combine(Path.GetTempPath(), "belritra-online-" + Guid.NewGuid().ToString("N"));
    private GameServerHost _host;

    public OnlineTests()
    {
        Environment.SetEnvironmentVariable("BELRITRA_DATA_DIR", _dataDir);
        NewProcess();
        _host = StandInGameServer.Start(0, null, out int port);
        Environment.SetEnvironmentVariable("BELRITRA_SERVER_URL", "127.0.0.1:" + port);
        Environment.SetEnvironmentVariable("BELRITRA_INTERNET", "1");
    }

    public void Dispose()
    {
        EngineLoop.Quit();
        EngineLoop.Reset();
        FB.LogOut();
        StopServer();
        for (int i = 0; i < _settings.Length; i++) Environment.SetEnvironmentVariable(_settings[i], _saved[i]);
        Directory.Delete(_dataDir, true);
    }

    private static T View<T>() where T : class { return EngineLoop.FindComponents<T>(false).Last(); }

    private static string States { get { return string.Join(" > ", EngineLoop.FindComponents<IAppStateManager>(true).First().States.Select(s => s.Name)); } }

    /// <summary>The active texts as the start program's screen command shows them.</summary>
    private static string[] Texts { get { return EngineLoop.FindComponents<Text>(false).Select(t => t.gameObject.name + ": " + t.text).ToArray(); } }

    /// <summary>The engine as a new process finds it: no objects and no slot open.</summary>
    private static void NewProcess()
    {
        EngineLoop.Reset();
        typeof(MiniGameState).GetField("_activeMiniGameId", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, string.Empty);
    }

    private static IServerApi Server { get { return GameRoot.Tools.ServerApi; } }

    private void StopServer()
    {
        _host?.Dispose();
        _host = null;
    }

    private int Requests(string path) { return _host.Requests.Count(r => r == path); }

    /// <summary>Starts the game as the start program does and runs it until it shows the given state.</summary>
    private static void Boot(string state)
    {
        EngineLoop.CreatePlaceholder("GameRoot").AddComponent<GameRoot>();
        Assert.True(EngineLoop.RunUntil(() => States == state, 30f), States);
        EngineLoop.RunSeconds(1f);
    }

    private static void LoginAsGuest()
    {
        Boot("Login");
        View<LoginStateView>().OnContinue();
        Assert.True(EngineLoop.RunUntil(() => States.StartsWith("Lobby"), 30f), States);
        // A guest's id comes with the reply to the first player update.
        Assert.True(RunWithThreads(() => GameRoot.Info.Player.Id > 0, 10f));
    }

    /// <summary>Runs frames until cond holds, each taking some real time: a player update encrypts on the thread pool.</summary>
    private static bool RunWithThreads(Func<bool> cond, float maxSeconds)
    {
        return EngineLoop.RunUntil(() => { System.Threading.Thread.Sleep(5); return cond(); }, maxSeconds);
    }

    /// <summary>A request of the game's client run to its end.</summary>
    private static T Run<T>(T request) where T : IServerRequest
    {
        Assert.True(EngineLoop.RunUntil(() => request.IsCompleted, 10f));
        return request;
    }

    /// <summary>The game's server client alone, on an app root, as GameRoot makes it.</summary>
    private static IServerApi Client()
    {
        new GameObject("App").AddComponent<UnityAppRoot>();
        EngineLoop.RunFrame();
        var serverApi = ServerApiRoot.InitializeServerApi(new GameObject("Services.Game"));
        serverApi.Initialize(GameCommonRoot.CreateGameInfo(TinyIoCContainer.Current.Resolve<IUserSettings>(), true).Settings, "device", "device2", "vendor", "ad", "store");
        return serverApi;
    }

    [Fact]
    public void SessionStartsOnTheServerAndLoadingTakesItsAssetListAndLobbyBundle()
    {
        Boot("Login");

        Assert.True(Server.IsServerOnline);
        Assert.False(Server.IsOfflineMode);
        Assert.Equal(1, Requests("/auth/get-version"));
        Assert.Equal(1, Requests("/v2/android/assets.json"));
        Assert.Equal(1, Requests("/v2/android/assetbundles/lobby_main"));
    }

    [Fact]
    public void WithTheServerDownTheGameFallsBackToOfflinePlay()
    {
        StopServer();
        Boot("Lobby");

        Assert.True(Server.IsOfflineMode);
        Assert.False(Server.IsServerOnline);
        Assert.True(GameRoot.Tools.OpenMiniGame("ritzy_ruby", null));
        Assert.True(EngineLoop.RunUntil(() => States == "MiniGame", 10f), States);
    }

    [Fact]
    public void GuestLoginGetsAPlayerIdAndTheServersConfigs()
    {
        LoginAsGuest();

        Assert.True(GameRoot.Tools.IsLoggedIn);
        var afterLogin = _host.Requests.SkipWhile(r => r != "/auth/login").ToArray();
        Assert.Contains("/game/get-game-config", afterLogin);
        Assert.Contains("/game/get-mini-games-config", afterLogin);
        Assert.Contains("/game/get-store-config", afterLogin);
    }

    [Fact]
    public void PlayersStateSyncsToTheServerAsItChanges()
    {
        LoginAsGuest();
        GameRoot.Info.Player.AddBalance(1234, PlayerOperationId.PromotionalRewards);
        Assert.True(RunWithThreads(() => Requests("/user/update-user-state") == 2, 10f));

        var reply = Run(Server.GetPlayerInfo());
        Assert.Equal(GameRoot.Info.Player.Balance, Json.DeserializeNode(reply.Result).Attributes.GetInt64("balance", 0));
    }

    /// <summary>A guest's synced state, then after a restart a Facebook login that the server links to that player.</summary>
    [Fact]
    public void FacebookLoginLinksTheDevicesPlayerAndTheHudShowsItsProfile()
    {
        LoginAsGuest();
        GameRoot.Info.Player.AddBalance(1234, PlayerOperationId.PromotionalRewards);
        Assert.True(RunWithThreads(() => Requests("/user/update-user-state") == 2, 10f));
        long balance = GameRoot.Info.Player.Balance;
        EngineLoop.Quit();
        NewProcess();

        Boot("Login");
        View<LoginStateView>().OnLoginFacebook();
        Assert.True(EngineLoop.RunUntil(() => States.StartsWith("Lobby"), 30f), States);
        Assert.Equal(FB.LocalUserId, GameRoot.Info.Player.FacebookId);
        Assert.Contains("_creditBalance: " + balance.ToString("#,0").Replace(",", " "), Texts);
    }

    [Fact]
    public void TournamentShowsTheLeaderboardUpdatesAfterAWinAndPaysAFinishedRound()
    {
        LoginAsGuest();
        Assert.True(GameRoot.Tools.OpenMiniGame("ritzy_ruby", null));
        Assert.True(EngineLoop.RunUntil(() => EngineLoop.FindComponents<BetPhase>(false).Any(), 10f), States);
        var tournament = View<MiniGameState>().SlotTournament;
        Assert.True(tournament.IsActive);
        Assert.Equal(3, tournament.Leaderboard.Count);

        View<DebugConsoleBehaviour>().OnStopsEntered("0,0,0");
        View<LowerHudBehaviour>().OnSpinPressed();
        Assert.True(EngineLoop.RunUntil(() => tournament.Leaderboard.Count == 4, 30f));
        EngineLoop.RunSeconds(1f);
        var me = Enumerable.Range(0, 4).Select(i => tournament.Leaderboard[i]).Single(e => e.UserId == GameRoot.Info.Player.Id);
        Assert.Equal((1, 17500), (me.Rank, me.TournamentPoints));
        Assert.Equal(new[] { "Rank: 1", "Score: 17 500" }, Texts.SkipWhile(t => t != "Rank: 1").Take(2));

        _host.EndTournament(1);
        Assert.True(EngineLoop.RunUntil(() => States.EndsWith("TournamentWinReward"), 30f), States);
        EngineLoop.RunSeconds(1f);
        long balance = GameRoot.Info.Player.Balance;
        View<TournamentWinRewardStateView>().OnCollect();
        EngineLoop.RunSeconds(5f);
        Assert.Equal(balance + tournament.Reward, GameRoot.Info.Player.Balance);
    }

    [Fact]
    public void AnErrorLoggedByTheGameIsReportedToTheServer()
    {
        Boot("Login");
        Debug.LogError("online test error");
        EngineLoop.RunSeconds(1f);

        var errors = new WWW("https://" + Environment.GetEnvironmentVariable("BELRITRA_SERVER_URL") + "/analytics/errors");
        Assert.True(EngineLoop.RunUntil(() => errors.isDone, 10f));
        Assert.Contains("online test error", errors.text);
    }

    /// <summary>Opened as the debug panel's deep link does, after its clear-cache button.</summary>
    [Fact]
    public void ASlotNotInTheCacheOpensThroughTheLoadStateDownloadingItsBundle()
    {
        LoginAsGuest();
        Assert.Equal(1, Requests("/v2/android/assetbundles/ritzy_ruby"));
        GameRoot.Tools.OpenDebugPanel();
        EngineLoop.RunSeconds(1f);
        View<DebugPanelStateView>().OnClearCacheClick();
        View<DebugPanelStateView>().OnDlMovetoClick();

        Assert.True(EngineLoop.RunUntil(() => States == "MiniGameLoad", 5f), States);
        Assert.True(EngineLoop.RunUntil(() => States == "MiniGame", 10f), States);
        Assert.Equal(2, Requests("/v2/android/assetbundles/ritzy_ruby"));
        Assert.NotNull(View<MiniGameState>().SlotResources);
    }

    [Fact]
    public void PauseAndResumeRefreshTheSession()
    {
        Boot("Login");
        EngineLoop.Pause(true);
        EngineLoop.Pause(false);
        EngineLoop.RunSeconds(1f);

        Assert.Equal(2, Requests("/auth/get-version"));
    }

    [Fact]
    public void ARefusedRequestFailsWithTheServersStatusAndKeepsTheClientOnline()
    {
        var client = Client();
        Run(client.InitSession());

        var request = Run(client.GetPlayerInfo());
        Assert.Equal((AsyncOperationStatusId.Failed, "InvalidToken", false), (request.Status, request.StatusText, request.IsTransportError));
        Assert.True(client.IsServerOnline);
    }

    [Fact]
    public void ATransportErrorTakesTheClientOffline()
    {
        var client = Client();
        bool? reported = null;
        var statusChanged = client.GetType().GetEvent("ServerOnlineStatusChanged");
        statusChanged.AddEventHandler(client, new EventHandler<ServerStatusEventArgs>((s, e) => reported = e.IsOnline));
        Run(client.InitSession());
        Assert.True(reported);
        StopServer();

        var request = Run(client.GetGameConfig());
        Assert.Equal((AsyncOperationStatusId.Failed, true), (request.Status, request.IsTransportError));
        Assert.False(client.IsServerOnline);
        Assert.False(reported);
    }
}
