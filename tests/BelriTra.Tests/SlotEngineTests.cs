using System;
using System.IO;
using System.Linq;
using BelriTra;
using Xunit;

public class SlotEngineTests
{
    private const long Bet = 100;

    internal static ISlotConfig LoadSlot(IGameConfig gameConfig, string name)
    {
        ISlotConfig config = GameSlotsRoot.CreateConfig(gameConfig);
        config.FromJson(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "MiniGameConfigs", name + ".json")));
        return config;
    }

    private static ISlotConfig RitzyRuby() => LoadSlot(GameCommonRoot.CreateGameConfig(), "ritzy_ruby");

    private static ISlotSpinResults Spin(ISlotGame game, params int[] stops) => game.Spin(new SpinParams { Bet = Bet, StopIndexes = stops });

    private static long LinePay(ISlotConfig config, string rule) => config.Paytable.LineWins.First(r => r.Name == rule).Payout * (Bet / config.NumberOfPaylines);

    [Fact]
    public void SpinWithGivenStopsPaysTheLineWinsOfThePaytable()
    {
        ISlotConfig config = RitzyRuby();
        ISlotGame game = GameSlotsRoot.CreateGame(config);

        // Stop 1 on each reel: sevens on the top line (2), bars on the bottom line (3).
        ISlotSpinResults results = Spin(game, 1, 1, 1);
        Assert.Equal(new[] { ("Three Sevens", 2), ("Three Bars", 3) }, results.WinsSorted.Select(w => (w.Payrule.Name, w.Payline.Id)));
        Assert.Equal(LinePay(config, "Three Sevens") + LinePay(config, "Three Bars"), results.TotalWin);

        // A wild between two sevens stands in for a seven at its own multiplier.
        results = Spin(game, 0, 10, 0);
        Assert.Equal(("Three Sevens", 1), results.Wins.Select(w => (w.Payrule.Name, w.Payline.Id)).Single());
        Assert.Equal(LinePay(config, "Three Sevens") * config.Symbols["Wild"].Payout, results.TotalWin);
    }

    [Fact]
    public void BareSymbolRowsAreScoredAndDescribed()
    {
        ISlotConfig config = RitzyRuby();
        ISlotSymbol seven = config.Symbols["Seven"], bar = config.Symbols["Bar"];

        // A bare row has no spin context, so its win names the symbols that make it up.
        Assert.Equal("{Symbols:Seven|Seven|Seven,Payrule:Three Sevens, Payout:35}", config.Paytable.LineWins.GetLineWin(new[] { seven, seven, seven }).ToString());
        // A row that wins nothing gives the shared no-win, which has no payrule.
        Assert.Equal("{}", config.Paytable.LineWins.GetLineWin(new[] { seven, bar, seven }).ToString());
    }

    [Fact]
    public void EachBonusTriggerYieldsItsBonus()
    {
        ISlotConfig config = RitzyRuby();
        ISlotGame game = GameSlotsRoot.CreateGame(config);
        Func<string, ISlotBonusTrigger> trigger = name => config.Paytable.BonusTriggers.First(t => t.Name == name);

        // A bonus symbol in view on every reel, in any row, starts the free spins.
        ISlotSpinResults results = Spin(game, 7, 8, 9);
        Assert.True(results.IsBonusWin);
        Assert.Equal(trigger("Free Spins").BonusSize, results.FreeSpins);

        // Two rubies on the centre line lock reels 0 and 1; the respin keeps their stops.
        results = Spin(game, 6, 6, 0);
        Assert.Equal(new[] { 0, 1 }, results.RespinReelIndexes);
        ISlotSpinResults respin = game.Spin(new SpinParams { Bet = Bet, RespinReelsLocked = results.RespinReelIndexes }, SlotSpinModeId.Respin);
        Assert.Equal(new[] { 6, 6 }, respin.Outcome.ReelStops.Take(2));

        // Three wheels on a line spin the bonus wheel; the line pays the wheel stop's payout times the line bet.
        results = Spin(game, 12, 12, 12);
        Assert.Contains(results.BonusWheelResult, config.BonusWheel);
        Assert.Equal(trigger("Bonus Wheel").Payout * results.BonusWheelResult.Payout * Bet / config.NumberOfPaylines, results.TotalWin);
    }

    [Fact]
    public void PostPurchaseGamePicksOnlyAWeightedMultiplier()
    {
        var info = new PostPurchase();
        ISlotPostPurchaseGame game = GameSlotsRoot.CreateGame(info);

        Assert.All(Enumerable.Range(0, 100), _ => Assert.Equal(3f, info.Multipliers[game.Spin()]));
    }

    [Fact]
    public void SimulationReportsCreditsRtpAndPayruleStatisticsThatAgree()
    {
        ISlotSimulationTest simulation = GameSlotsRoot.CreateSimulationTest(GameSlotsRoot.CreateGame(RitzyRuby()));
        int spins = 0;
        long paid = 0;
        simulation.SpinCompleted += (s, e) => { spins++; paid += e.SpinResults.TotalWin; };

        ISlotSimulationResults results = simulation.Run(new SimulationSettings { NumberOfTrials = 3000, Bet = Bet, PayruleStatistics = true });

        // Free spins and respins cost nothing, so only the 3000 paid spins count as credits in.
        Assert.Equal((spins, paid, 3000 * Bet), (results.TotalSpins, results.TotalCreditsOut, results.TotalCreditsIn));
        Assert.Equal((float)((double)results.TotalCreditsOut / results.TotalCreditsIn), results.TotalReturnToPlayer);
        Assert.Equal(results.TotalCreditsOut, results.Payrules.Sum(p => p.CreditsWon));
        Assert.Contains(results.Payrules, p => p.Payrule.Name == "Three Cherries" && p.HitCount > 0);
    }

    private class PostPurchase : IStorePostPurchaseInfo
    {
        public IStoreItem Product => null;
        public float[] Multipliers => new[] { 1f, 2f, 3f, 5f };
        public int[] Weights => new[] { 0, 0, 7, 0 };
    }
}
