/*
 * Checks the game-server client when no server is hosted: it answers the game config from the
 * shipped resource file and refuses a login as offline, both within one second of engine frames.
 */
using System;
using System.IO;
using PrineFen.Foundation;
using UnityEngine;
using Xunit;
using static GameProcess;

/// <summary>The offline game-server client (008) on the engine stand-in's frame loop.</summary>
[Collection("Engine")]
public class ServerOfflineTests : IDisposable
{
    public ServerOfflineTests() { Start(); }

    public void Dispose() { End(); }

    [Fact]
    public void OfflineServerAnswersTheGameConfigFromResourcesAndFailsALogin()
    {
        var serverApi = ServerClient();

        var config = serverApi.GetGameConfig();
        var login = serverApi.Login();
        Assert.True(EngineLoop.RunUntil(() => config.IsCompleted && login.IsCompleted, 1));

        Assert.Equal(AsyncOperationStatusId.Success, config.Status);
        // The reply is the resource file's text unchanged.
        Assert.Equal(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources/AppConfigs/GameConfig.json")), config.Result);
        // The login fails with Offline mode, with no transport error and no result.
        Assert.Equal((AsyncOperationStatusId.Failed, "Offline mode", false, null), (login.Status, login.StatusText, login.IsTransportError, login.Result));
    }
}
