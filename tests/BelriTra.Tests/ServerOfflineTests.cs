using System;
using System.IO;
using BelriTra;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;
using TinyIoC;
using UnityEngine;
using Xunit;

/// <summary>The offline game-server client (008) on the engine stand-in's frame loop.</summary>
[Collection("Engine")]
public class ServerOfflineTests : IDisposable
{
    private readonly string _dataDir = Path.Combine(Path.GetTempPath(), "belritra-srv-" + Guid.NewGuid().ToString("N"));

    public ServerOfflineTests()
    {
        Environment.SetEnvironmentVariable("BELRITRA_DATA_DIR", _dataDir);
        EngineLoop.Reset();
    }

    public void Dispose()
    {
        EngineLoop.Quit();
        EngineLoop.Reset();
        Directory.Delete(_dataDir, true);
    }

    [Fact]
    public void OfflineServerAnswersTheGameConfigFromResourcesAndFailsALogin()
    {
        new GameObject("App").AddComponent<UnityAppRoot>();
        EngineLoop.RunFrame();
        var gameInfo = GameCommonRoot.CreateGameInfo(TinyIoCContainer.Current.Resolve<IUserSettings>(), true);
        var serverApi = ServerApiRoot.InitializeServerApi(new GameObject("Services.Game"));
        serverApi.Initialize(gameInfo.Settings, "device", "device2", "vendor", "ad", "store");

        var config = serverApi.GetGameConfig();
        var login = serverApi.Login();
        Assert.True(EngineLoop.RunUntil(() => config.IsCompleted && login.IsCompleted, 1));

        Assert.Equal(AsyncOperationStatusId.Success, config.Status);
        Assert.Equal(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources/AppConfigs/GameConfig.json")), config.Result);
        Assert.Equal((AsyncOperationStatusId.Failed, "Offline mode", false, null), (login.Status, login.StatusText, login.IsTransportError, login.Result));
    }
}
