/*
 * Plays the offline ritzy_ruby slot through the lower and upper HUD methods and the slot's debug
 * console. The tests check balance, spin count, HUD texts, reel-stop log lines and the views'
 * objects. Slot() logs in, opens the slot, optionally lowers the bet and fixes the reel stops of
 * the next spins. Settle() waits until the slot is idle, so assertions read a finished round. By
 * the assertions, the slot opens at its top bet of 2500; one press down gives 1000 and five
 * presses give 50.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using BelriTra;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static GameProcess;

/// <summary>
/// The offline slot in the running game, played through the views' public On... methods as the typed input
/// taps them; fixed reel stops are given through the slot's debug console (ritzy_ruby: 0 0 0 three sevens,
/// 1 3 5 no win, 8 8 8 free spins, 6 6 x ruby respin, 12 12 12 bonus wheel).
/// </summary>
[Collection("Engine")]
public class SlotPlayTests : IDisposable
{
    public SlotPlayTests() { Start(); }

    public void Dispose() { End(); }

    /// <summary>Boots as the start program does, continues past login and opens ritzy_ruby through its cabinet in the lobby.</summary>
    private static MiniGameState Slot(int betDownPresses = 0, string stops = null)
    {
        Login();
        Click("ritzy_ruby");
        // Each press lowers the bet one step from the top bet the slot opens at. Stops typed into
        // the console apply to the spins that follow.
        for (int i = 0; i < betDownPresses; i++) Hud.OnBetDownPressed();
        if (stops != null) View<DebugConsoleBehaviour>().OnStopsEntered(stops);
        return View<MiniGameState>();
    }

    /// <summary>
    /// The HUD is looked up on every use, so after another slot opens it returns that slot's HUD
    /// rather than a stale one.
    /// </summary>
    private static LowerHudBehaviour Hud { get { return View<LowerHudBehaviour>(); } }

    /// <summary>Runs until the slot waits for the next spin: no round or rollup pending, in the bet or information phase.</summary>
    private static void Settle(MiniGameState slot, float maxSeconds = 120f)
    {
        // The half second lets a just-pressed spin leave the bet phase first; without it RunUntil
        // could return at once while the reels had not yet started.
        EngineLoop.RunSeconds(0.5f);
        Assert.True(EngineLoop.RunUntil(() => (InPhase<BetPhase>() || InPhase<InformationPhase>()) && !slot.IsNextRound && !slot.IsWinRollupPlaying, maxSeconds));
    }

    [Fact]
    public void ACabinetOpensTheOfflineSlotWhileAGameAboveThePlayersLevelShowsTheLevelMessage()
    {
        Login();
        Click("wild_stars_and_7s");
        Assert.Contains("_text: Wild Stars and 7s cannot be opened because player level is too low (current: 1, required: 2).", Texts);

        View<MessageBoxStateView>().OnOk();
        Click("ritzy_ruby");
        Assert.Equal("MiniGame", States);
        Assert.True(InPhase<BetPhase>());
        Assert.Contains("_betAmount: 2 500", Texts);
    }

    [Fact]
    public void BetButtonsStepThroughTheSlotsBetsInTheHudAndStopAtTheEnds()
    {
        var slot = Slot();
        var hud = Hud;
        // Up is disabled at the top bet. The loop walks the configured bets from the highest down,
        // skipping the current one, and the HUD shows each with spaces grouping the thousands.
        Assert.False(hud.BetUpButton.interactable);
        foreach (long bet in slot.SlotConfig.Bets.Reverse().Skip(1))
        {
            hud.OnBetDownPressed();
            Assert.Contains("_betAmount: " + bet.ToString("#,0").Replace(",", " "), Texts);
        }
        Assert.False(hud.BetDownButton.interactable);
        Assert.True(hud.BetUpButton.interactable);

        hud.OnBetUpPressed();
        // One step up from the lowest bet is 100.
        Assert.Contains("_betAmount: 100", Texts);
    }

    [Fact]
    public void SpinTakesTheBetStopsTheReelsOnTheEnginesOutcomeAndGrowsXp()
    {
        var slot = Slot(betDownPresses: 1);
        long before = Player.Balance;

        Hud.OnSpinPressed();
        var results = slot.SlotSpinResults;
        // The 1000 bet is taken as soon as spin is pressed, before any reel stops.
        Assert.Equal(before - 1000, Player.Balance);

        Assert.True(EngineLoop.RunUntil(() => Log.Count(l => l.Contains("SlotView.StopReel")) == 3, 30f));
        var stops = Log.Where(l => l.Contains("SlotView.StopReel")).Select(l => int.Parse(Regex.Match(l, @"at stop (\d+)").Groups[1].Value));
        // Each of the three "SlotView.StopReel ... at stop N" log lines, in reel order, must give
        // the stop the engine chose as the initial outcome.
        Assert.Equal(results.Outcome.ReelStopsInitial, stops);
        EngineLoop.RunSeconds(3f);
        Assert.Contains("_xp: 50%", Texts);
    }

    [Fact]
    public void AWinOfTheEngineIsAddedToTheBalanceAndShownInTheHud()
    {
        // Stops 0,0,0 are three sevens; on the 1000 bet the engine pays 7000.
        var slot = Slot(betDownPresses: 1, stops: "0,0,0");
        long before = Player.Balance;

        Hud.OnSpinPressed();
        var results = slot.SlotSpinResults;
        Settle(slot);

        Assert.Equal(7000, results.TotalWin);
        Assert.Equal(before - 1000 + 7000, Player.Balance);
        Assert.Contains("_winAmount: 7 000", Texts);
    }

    [Fact]
    public void UnderACultureGroupingThousandsWithDotsTheHudReadsItsBetWinAndBalanceBack()
    {
        var culture = CultureInfo.CurrentCulture;
        // de-DE groups thousands with dots, so the win shows as "7.000". The upper HUD must still
        // read its balance back to the same number as the player's.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            var slot = Slot(stops: "0,0,0");
            Assert.False(Hud.BetUpButton.interactable);
            Hud.OnBetDownPressed();
            // With a 1500 balance and a 1000 bet, the win of 7000 leaves 1500 − 1000 + 7000 =
            // 7500.
            Player.SetBalance(1500);

            Hud.OnSpinPressed();
            Settle(slot);

            Assert.Equal(1500 - 1000 + 7000, Player.Balance);
            Assert.Contains("_winAmount: 7.000", Texts);
            Assert.Equal(Player.Balance, View<UpperHudBehaviour>().CreditsBalance);
        }
        finally
        {
            // Restores the culture so later tests format numbers as before.
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void ASecondSpinPressWhileTheReelsSpinStopsThemAllAtOnce()
    {
        Slot(stops: "1,3,5");
        Hud.OnSpinPressed();
        EngineLoop.RunSeconds(0.3f);

        // A second press 0.3 seconds in, while the reels still spin, stops them all together.
        Hud.OnSpinPressed();

        Assert.True(EngineLoop.RunUntil(InPhase<BetPhase>, 1f));
        Assert.Contains(Log, l => l.Contains("SlotView.StopAllReels"));
        // Within one second the slot is back in its bet phase; only the all-reels stop is logged,
        // never a per-reel stop.
        Assert.DoesNotContain(Log, l => l.Contains("SlotView.StopReel"));
    }

    [Fact]
    public void AWinPaidWhileTheWinMeterStillMovesEndsShownInTheMeter()
    {
        var slot = Slot(betDownPresses: 5, stops: "0,0,0");
        Hud.OnSpinPressed();
        Settle(slot);

        // The meter still waits to reset the last win when the slam-stopped spin pays 300 and starts a respin.
        View<DebugConsoleBehaviour>().OnStopsEntered("6,6,6");
        Hud.OnSpinPressed();
        EngineLoop.RunSeconds(0.3f);
        View<DebugConsoleBehaviour>().OnStopsEntered("6,6,5");
        Hud.OnSpinPressed();
        // Three spins in all: the sevens, the paying 6,6,6 and the respin.
        Assert.True(EngineLoop.RunUntil(() => Player.SpinsCount == 3, 30f));
        Assert.Equal(300, Hud.WinAmount);
    }

    [Fact]
    public void AutoSpinPlaysTheCountShownInTheHudAndStopEndsIt()
    {
        var slot = Slot(betDownPresses: 5, stops: "1,3,5");

        Hud.OnAutoSpinPressed(3);
        // Right after the first of three auto spins starts, the counter shows the two still to
        // come.
        Assert.Contains("_autoSpinCount: 2", Texts);
        Settle(slot);
        Assert.Equal(3UL, Player.SpinsCount);

        Hud.OnAutoSpinPressed(10);
        EngineLoop.RunSeconds(0.5f);
        // Stop is pressed half a second into a run of ten, so only the spin already running
        // finishes: 3 + 1 = 4.
        Hud.OnAutoSpinStopPressed();
        Settle(slot);
        Assert.Equal(4UL, Player.SpinsCount);
        Assert.False(slot.IsAutoSpinMode);
    }

    [Fact]
    public void ReachingALevelPushesLevelUpWhichCreditsItsRewardAndOkClosesIt()
    {
        Slot(stops: "1,3,5");
        long before = Player.Balance;

        // A no-win spin at the top bet of 2500 gives a new player enough XP to reach level 2,
        // which pushes LevelUp over the slot.
        Hud.OnSpinPressed();
        Assert.True(EngineLoop.RunUntil(() => States == "MiniGame > LevelUp", 30f));
        EngineLoop.RunSeconds(1f);
        Assert.Equal(2, Player.Level);
        // The balance has lost the 2500 bet and gained the configured credits for level 2.
        Assert.Equal(before - 2500 + GameRoot.Info.Config.GetCreditsForLevel(2), Player.Balance);

        View<LevelUpStateView>().OnButtonOkClick();
        EngineLoop.RunSeconds(2f);
        Assert.Equal("MiniGame", States);
    }

    [Fact]
    public void PlayNowOnTheLevelUpOpensTheUnlockedSlotInPlaceOfTheOpenOne()
    {
        Slot(stops: "1,3,5");
        Hud.OnSpinPressed();
        Assert.True(EngineLoop.RunUntil(() => States == "MiniGame > LevelUp", 30f));
        EngineLoop.RunSeconds(1f);

        // The button is clicked by its object name; Play Now opens the slot that level 2 unlocks.
        Click("_buttonPlayNow");
        // The stack is still a single MiniGame; only the active mini game id has changed.
        Assert.Equal(("MiniGame", "wild_stars_and_7s"), (States, MiniGameState.ActiveMiniGameId));

        // The new slot's own view takes the input: one HUD, a spin charged its bet, the lobby button leaves.
        Assert.Single(EngineLoop.FindComponents<LowerHudBehaviour>(false));
        long before = Player.Balance;
        Hud.OnSpinPressed();
        Assert.Equal(before - Hud.BetAmount, Player.Balance);
        Tap<UpperHudBehaviour>(v => v.OnLobbyPressed());
        Tap<MessageBoxStateView>(v => v.OnOk());
        Assert.StartsWith("Lobby", States);
    }

    [Fact]
    public void FreeSpinsPlayWithoutABetAndPayTheirWins()
    {
        // Stops 8,8,8 at the bet of 50 start free spins.
        var slot = Slot(betDownPresses: 5, stops: "8,8,8");
        long before = Player.Balance;

        Hud.OnSpinPressed();
        // The console stops stay in force, so all ten free spins land three sevens, each paying
        // 350 at the 50 bet.
        View<DebugConsoleBehaviour>().OnStopsEntered("0,0,0");
        Settle(slot, 300f);

        Assert.Equal(11UL, Player.SpinsCount);
        Assert.Equal(SlotSpinModeId.FreeSpin, slot.SlotSpinResults.SpinMode);
        // Only the triggering spin is charged: before − 50 + 10 × 350.
        Assert.Equal(before - 50 + 10 * 350, Player.Balance);
    }

    [Fact]
    public void RespinsPlayWithoutABetAndPayTheirWins()
    {
        // Stops 6,6,1 at the bet of 50 start a respin without paying.
        var slot = Slot(betDownPresses: 5, stops: "6,6,1");
        long before = Player.Balance;

        // A paying respin chains another one; the second lands a blank and ends the chain.
        Hud.OnSpinPressed();
        View<DebugConsoleBehaviour>().OnStopsEntered("6,6,6");
        Assert.True(EngineLoop.RunUntil(() => Player.SpinsCount == 2, 30f));
        View<DebugConsoleBehaviour>().OnStopsEntered("6,6,5");
        Settle(slot);

        Assert.Equal(3UL, Player.SpinsCount);
        Assert.Equal(SlotSpinModeId.Respin, slot.SlotSpinResults.SpinMode);
        // Only the triggering spin is charged, and the one paying respin adds 300.
        Assert.Equal(before - 50 + 300, Player.Balance);
    }

    [Fact]
    public void TheBonusWheelSpinsToTheEnginesStopAndCreditsTheWinItShows()
    {
        var slot = Slot(betDownPresses: 5, stops: "12,12,12");
        long before = Player.Balance;

        Hud.OnSpinPressed();
        var results = slot.SlotSpinResults;
        // Waits for the wheel substate, so the settle below covers the wheel's spin and its
        // rollup.
        Assert.True(EngineLoop.RunUntil(InPhase<BonusWheelSubstate>, 30f));
        Settle(slot);

        // The wheel's shown multiplier and total must be the engine's payout and total win, and
        // the balance gains that same total.
        Assert.Contains("_multiplier: " + results.BonusWheelResult.Payout, Texts);
        Assert.Contains("_totalWin: " + results.TotalWin, Texts);
        Assert.Equal(before - 50 + results.TotalWin, Player.Balance);
    }

    [Fact]
    public void PayTableOpensOverTheSlotAndClosingReturnsToIt()
    {
        Slot();
        Hud.OnPayTablePressed();
        EngineLoop.RunSeconds(2f);
        Assert.Equal("MiniGame > PayTable", States);
        // The pay rules text starts with the three-sevens line.
        Assert.Contains(Texts, t => t.StartsWith("_payrules: Seven Seven Seven: 35\n"));

        View<PayTableStateView>().OnClose();
        EngineLoop.RunSeconds(2f);
        Assert.Equal("MiniGame", States);
    }

    [Fact]
    public void TheLobbyButtonAsksFirstAndOnlyYesLeavesTheSlot()
    {
        Slot();
        View<UpperHudBehaviour>().OnLobbyPressed();
        EngineLoop.RunSeconds(2f);
        Assert.Contains("_text: Do you want to leave this slot and return to the lobby?", Texts);
        View<MessageBoxStateView>().OnCancel();
        EngineLoop.RunSeconds(2f);
        Assert.Equal("MiniGame", States);

        View<UpperHudBehaviour>().OnLobbyPressed();
        EngineLoop.RunSeconds(2f);
        View<MessageBoxStateView>().OnOk();
        EngineLoop.RunSeconds(3f);
        Assert.StartsWith("Lobby", States);
    }

    [Fact]
    public void ABalanceBelowTheBetOpensTheStoreWithoutSpinning()
    {
        Slot();
        // 1000 is below the slot's opening bet of 2500.
        Player.SetBalance(1000);

        Hud.OnSpinPressed();
        EngineLoop.RunSeconds(2f);

        // The spin press opens the store over the slot instead of spinning: nothing is charged, no
        // spin is counted and the slot stays in its bet phase.
        Assert.StartsWith("MiniGame > Store", States);
        Assert.Equal(1000, Player.Balance);
        Assert.Equal(0UL, Player.SpinsCount);
        Assert.True(InPhase<BetPhase>());
    }

    [Fact]
    public void PaylinesShownWithoutLoopingBlinkTheirWinOnce()
    {
        var slot = Slot(betDownPresses: 1, stops: "0,0,0");
        Hud.OnSpinPressed();
        Settle(slot);
        var win = slot.SlotSpinResults.Wins[0];
        // Finds the first winning symbol on reel 0 by its object name, its stop index followed by
        // " Seven". The symbol counts as lit when its image colour is white.
        var symbol = slot.SlotResources.GetReel(0).transform.Find("reelAxis/" + win.WinSymbols[0].Index + " Seven").GetComponent<Image>();
        Func<bool> lit = () => symbol.color.Equals(Color.white);

        // The next spin ends the looping lines without a win; then each is shown once.
        View<DebugConsoleBehaviour>().OnStopsEntered("1,3,5");
        Hud.OnSpinPressed();
        Settle(slot);
        // Shown without looping, the payline still lights its symbols once.
        slot.SlotView.ShowPaylines(new[] { win }, false);
        Assert.True(EngineLoop.RunUntil(lit, 3f));

        EngineLoop.RunSeconds(3f);
        // A single payline shown with looping off must also light the symbol within three seconds.
        slot.SlotView.ShowSinglePayline(win, true, false);
        Assert.True(EngineLoop.RunUntil(lit, 3f));
    }

    [Fact]
    public void StoppingASoundOfTheSlotViewLeftBehindIsNoError()
    {
        var view = Slot().SlotView;
        // Leaving disposes the slot view; its object goes with the slot's scene.
        Tap<UpperHudBehaviour>(v => v.OnLobbyPressed());
        Tap<MessageBoxStateView>(v => v.OnOk());

        // The slot view kept from before leaving is called after its slot was left; the test
        // passes when this call throws nothing.
        view.StopReelSpinBonusSound();
    }

    [Fact]
    public void LeavingASlotLoadedFromItsBundleTakesItsBonusWheelAlong()
    {
        // Online the slot is loaded from its asset bundle, and its BonusWheel object exists only
        // while the slot is open.
        Online();
        Boot();
        Tap<LoginStateView>(v => v.OnContinue());
        Assert.True(EngineLoop.RunUntil(() => States.StartsWith("Lobby") && GameRoot.Tools.IsInitialized, 30f), States);
        Click("ritzy_ruby");
        Assert.True(EngineLoop.RunUntil(() => States == "MiniGame", 10f), States);
        Assert.Contains(EngineLoop.FindComponents<Transform>(true), t => t.name == "BonusWheel");

        Tap<UpperHudBehaviour>(v => v.OnLobbyPressed());
        Tap<MessageBoxStateView>(v => v.OnOk());
        Assert.StartsWith("Lobby", States);
        Assert.DoesNotContain(EngineLoop.FindComponents<Transform>(true), t => t.name == "BonusWheel");
    }

    [Fact]
    public void AVariableWildOffTheFirstReelResolvesToAMultiplierOfItsOwnReel()
    {
        Slot();
        // No shipped slot has a variable wild: ritzy_ruby's wild on its second reel is made one, of 5x or 2x (its payout).
        var json = JsonNode.Parse(Resources.Load<TextAsset>("MiniGameConfigs/ritzy_ruby").text);
        // Tags stop 10 of the second reel as a variable wild.
        json["reels"][1]["stops"][10]["tag"] = "VariableWild";
        json["reels"][1]["variableMultipliers"] = JsonNode.Parse(@"[ { ""multiplier"": 5 }, { ""multiplier"": 2 } ]");
        // A fresh config is built from the game's config and filled from the changed JSON, so the
        // shipped slot's config is left alone.
        var config = GameSlotsRoot.CreateConfig(GameRoot.Info.Config);
        config.FromJson(json.ToJsonString());
        var resources = GameSlotViewRoot.CreateSlotResources(Resources.Load<GameObject>("MiniGameResources/ritzy_ruby"), GameRoot.Tools.MiniGameSharedResources, "ritzy_ruby");
        var view = GameSlotViewRoot.CreateSlotView(config, resources);

        // The wild of the second reel, first in the list, resolves to 2x, the second multiplier of its reel.
        view.PlayVariableWildAnimations(new[] { config.Reels[1].First(s => s.Tag == SymbolTagId.VariableWild) }, false);
        // The variable-wild object's second child, the 2x multiplier, is the one made active.
        Assert.True(resources.GetReel(1).transform.Find("reelAxis/10 Wild/VariableWild").GetChild(1).gameObject.activeSelf);
    }
}
