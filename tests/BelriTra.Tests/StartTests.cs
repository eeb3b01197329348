using System;
using System.IO;
using System.Linq;
using BelriTra;
using PrineFen.Foundation;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The start as the start program runs it: a new player reaches the lobby through the guest button.</summary>
[Collection("Engine")]
public class StartTests : IDisposable
{
    private readonly string _dataDir = Path.Combine(Path.GetTempPath(), "belritra-start-" + Guid.NewGuid().ToString("N"));

    public StartTests()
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
    public void NewPlayerReachesLobbyWithConfiguredGamesLockAndBalance()
    {
        EngineLoop.CreatePlaceholder("GameRoot").AddComponent<GameRoot>();
        EngineLoop.RunSeconds(10f);
        EngineLoop.FindComponents<LoginStateView>(false).Last().OnContinue();
        EngineLoop.RunSeconds(3f);

        // The daily bonus of a new player is ready, so it is offered on top of the lobby.
        Assert.Equal(new[] { "Lobby", "DailyBonus" }, EngineLoop.FindComponents<IAppStateManager>(true).First().States.Select(s => s.Name));
        Button[] buttons = EngineLoop.FindComponents<Button>(false);
        Button[] cabinets = new[] { "ritzy_ruby", "wild_stars_and_7s" }.Select(n => buttons.Single(b => b.name == n)).ToArray();
        Assert.Equal(new[] { true, false }, cabinets.Select(b => b.interactable));
        Text level = cabinets[1].transform.FindChild("lock").GetComponent<LockView>().Level;
        Assert.True(level.gameObject.activeInHierarchy);
        Assert.Equal("2", level.text);
        Assert.Equal(50000, GameRoot.Info.Player.Balance);
        Assert.Equal(50000, GameRoot.Tools.UpperHud.CreditsBalance);
    }
}
