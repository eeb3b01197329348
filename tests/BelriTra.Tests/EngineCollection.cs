using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BelriTra;
using Facebook.Unity;
using GameServer;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;
using TapjoyUnity;
using TinyIoC;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

[CollectionDefinition("Engine", DisableParallelization = true)] public class EngineCollection {}

/// <summary>
/// The game as one run of the start program, for the engine tests: each test starts a new process on a data
/// folder of its own, boots and taps as the start program does, and ends it.
/// </summary>
public static class GameProcess
{
    private static readonly string[] _vars = { "BELRITRA_DATA_DIR", "BELRITRA_SERVER_URL", "BELRITRA_INTERNET" };
    private static string[] _saved;
    private static string _dataDir;

    /// <summary>What the game logged since its process started.</summary>
    public static readonly List<string> Log = new List<string>();

    /// <summary>A new process on a fresh data folder, offline unless the test says otherwise.</summary>
    public static void Start()
    {
        _saved = _vars.Select(Environment.GetEnvironmentVariable).ToArray();
        _dataDir = Path.Combine(Path.GetTempPath(), "belritra-test-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("BELRITRA_DATA_DIR", _dataDir);
        Environment.SetEnvironmentVariable("BELRITRA_SERVER_URL", null);
        Environment.SetEnvironmentVariable("BELRITRA_INTERNET", null);
        Restart();
    }

    /// <summary>
    /// The game quits and starts again as a new process: only the data folder is left; no lobby, store, piggy bank
    /// or slot open, and the device's and SDKs' stand-ins with empty records.
    /// </summary>
    public static void Restart()
    {
        EngineLoop.Quit();
        EngineLoop.Reset();
        typeof(MiniGameState).GetField("_activeMiniGameId", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, string.Empty);
        foreach (Type state in new[] { typeof(LobbyState), typeof(StoreState), typeof(PiggyBankState) })
            state.GetField("_statesCount", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
        typeof(LobbyState).GetField("_isActivated", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        Tapjoy.ResetStandIn();
        Kochava.ResetRecords();
        Analytics.ResetRecords();
        StandInAndroid.Reset();
        StandInStore.Reset();
        UniClipboard.SetText(string.Empty);
        FB.LogOut();
        Log.Clear();
        Application.logMessageReceived += (text, stack, type) => Log.Add(text);
    }

    /// <summary>The process ends: the game quits, its server stops, the data folder goes.</summary>
    public static void End()
    {
        EngineLoop.Quit();
        EngineLoop.Reset();
        StopServer();
        for (int i = 0; i < _vars.Length; i++) Environment.SetEnvironmentVariable(_vars[i], _saved[i]);
        Directory.Delete(_dataDir, true);
    }

    /// <summary>The stand-in game server hosted in-process while a test is online.</summary>
    public static GameServerHost Host { get; private set; }

    /// <summary>
    /// Hosts the stand-in game server (on the given port, else a free one; refusing clients below the lowest version)
    /// and points the game at it, with the internet reachable.
    /// </summary>
    public static void Online(int port = 0, int lowestClientVersion = 0)
    {
        Host = StandInGameServer.Start(port, null, out port, lowestClientVersion: lowestClientVersion);
        Environment.SetEnvironmentVariable("BELRITRA_SERVER_URL", "127.0.0.1:" + port);
        Environment.SetEnvironmentVariable("BELRITRA_INTERNET", "1");
    }

    public static void StopServer()
    {
        Host?.Dispose();
        Host = null;
    }

    /// <summary>The start program's boot without its frames: the root object with GameRoot and the ad SDK connected.</summary>
    public static void Launch()
    {
        EngineLoop.CreatePlaceholder("GameRoot").AddComponent<GameRoot>();
        Tapjoy.Connect();
    }

    /// <summary>Boots as the start program does: it stops at the login screen.</summary>
    public static void Boot()
    {
        Launch();
        EngineLoop.RunSeconds(10f);
    }

    /// <summary>Boots and continues past login as a guest.</summary>
    public static void Login()
    {
        Boot();
        Tap<LoginStateView>(v => v.OnContinue());
    }

    /// <summary>The app framework's root alone, after its first frame.</summary>
    public static GameObject AppRoot()
    {
        var go = new GameObject("App");
        go.AddComponent<UnityAppRoot>();
        EngineLoop.RunFrame();
        return go;
    }

    /// <summary>The game's server client alone, on an app root, as GameRoot makes it.</summary>
    public static IServerApi ServerClient()
    {
        AppRoot();
        var serverApi = ServerApiRoot.InitializeServerApi(new GameObject("Services.Game"));
        serverApi.Initialize(GameCommonRoot.CreateGameInfo(TinyIoCContainer.Current.Resolve<IUserSettings>(), true).Settings, "device", "device2", "vendor", "ad", "store");
        return serverApi;
    }

    public static T View<T>() where T : class { return EngineLoop.FindComponents<T>(false).Last(); }

    public static bool InPhase<T>() where T : class { return EngineLoop.FindComponents<T>(false).Any(); }

    /// <summary>A tap as the start program's tap command gives it, then the game seconds it lets pass.</summary>
    public static void Tap<T>(Action<T> tap) where T : class
    {
        tap(View<T>());
        EngineLoop.RunSeconds(3f);
    }

    /// <summary>A button wired in code, as the start program's click command presses it.</summary>
    public static void Click(string objectName)
    {
        EngineLoop.FindComponents<Button>(false).Last(b => b.gameObject.name == objectName).onClick.Invoke();
        EngineLoop.RunSeconds(3f);
    }

    /// <summary>A native message to the behaviours of an object, as the start program's send command delivers it.</summary>
    public static void Send(string objectName, string method, string arg)
    {
        foreach (var behaviour in EngineLoop.FindComponents<MonoBehaviour>(true).Where(b => b.gameObject.name == objectName))
            behaviour.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)?.Invoke(behaviour, new object[] { arg });
    }

    public static IAppStateManager StateManager { get { return EngineLoop.FindComponents<IAppStateManager>(true).First(); } }

    public static string States { get { return string.Join(" > ", StateManager.States.Select(s => s.Name)); } }

    /// <summary>The active texts as the start program's screen command shows them.</summary>
    public static string[] Texts { get { return EngineLoop.FindComponents<Text>(false).Select(t => t.gameObject.name + ": " + t.text).ToArray(); } }

    public static IPlayerInfo Player { get { return GameRoot.Info.Player; } }
}
