using System;
using System.Linq;
using BelriTra;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static GameProcess;

/// <summary>The start as the start program runs it: a new player reaches the lobby through the guest button.</summary>
[Collection("Engine")]
public class StartTests : IDisposable
{
    public StartTests() { Start(); }

    public void Dispose() { End(); }

    [Fact]
    public void NewPlayerReachesLobbyWithConfiguredGamesLockAndBalance()
    {
        Login();

        // The daily bonus of a new player is ready, so it is offered on top of the lobby.
        Assert.Equal("Lobby > DailyBonus", States);
        Button[] buttons = EngineLoop.FindComponents<Button>(false);
        Button[] cabinets = new[] { "ritzy_ruby", "wild_stars_and_7s" }.Select(n => buttons.Single(b => b.name == n)).ToArray();
        Assert.Equal(new[] { true, false }, cabinets.Select(b => b.interactable));
        Text level = cabinets[1].transform.FindChild("lock").GetComponent<LockView>().Level;
        Assert.True(level.gameObject.activeInHierarchy);
        Assert.Equal("2", level.text);
        Assert.Equal(50000, Player.Balance);
        Assert.Equal(50000, GameRoot.Tools.UpperHud.CreditsBalance);

        // A second root, as the boot scene loaded again brings, is refused; its end leaves the game running.
        GameObject second = EngineLoop.CreatePlaceholder("GameRoot");
        second.AddComponent<GameRoot>();
        UnityEngine.Object.Destroy(second);
        EngineLoop.RunSeconds(1f);
        Assert.Equal(50000, GameRoot.Info.Player.Balance);
    }

    /// <summary>Lobby resources without a cabinet for the games, nor the placeholder one: the lobby opens whole without them.</summary>
    [Fact]
    public void ALobbyWhoseResourcesHaveNoCabinetForItsGamesOpensWithoutThemAndPaysItsHourlyBonus()
    {
        Boot();
        GameRoot.Tools.InitLobbyResources(Resources.Load<GameObject>("LobbyResourcesWithoutCabinets"));
        Tap<LoginStateView>(v => v.OnContinue());
        Assert.Equal("Lobby > DailyBonus", States);
        Assert.DoesNotContain(EngineLoop.FindComponents<Button>(false), b => b.name == "ritzy_ruby");
        Tap<DailyBonusStateView>(v => v.OnCollect());
        long balance = Player.Balance;
        Tap<HourlyBonusBehaviour>(v => v.OnCollectPressed());
        Assert.True(Player.Balance > balance);
    }
}
