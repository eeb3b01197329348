/*
 * Checks the game's shipped config and mini-game list as the game reads them from JSON copied
 * under the test output's Resources folder. The config supplies XP and credits per level, XP
 * earned per credit bet, and bet lists keyed by payline count; a slot without its own bets borrows
 * one of these lists. Mini-games are found by name and locked by the player's level. A tournament
 * reply is parsed into a leaderboard, and Finished is raised with the player's rank once the round
 * is no longer active.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using BelriTra;
using PrineFen.Foundation;
using Xunit;

public class GameDataTests
{
    /// <summary>
    /// Paths resolve against the test output directory, so the Resources files must be copied there
    /// with the build.
    /// </summary>
    private static string Read(string path) => File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", path));

    private static IGameConfig ShippedConfig()
    {
        // A fresh config is filled from the shipped JSON on each call, so tests never share parsed
        // state.
        IGameConfig config = GameCommonRoot.CreateGameConfig();
        config.FromJson(Read("AppConfigs/GameConfig.json"));
        return config;
    }

    [Fact]
    public void GameConfigGivesLevelsXpPerBetAndBetsByPaylineCount()
    {
        IGameConfig config = ShippedConfig();

        // Each tuple checks several values in one assertion: levels 1 and 2 each read their own
        // row of the level table.
        Assert.Equal((1000, 50000, 2500, 1000), (config.GetXpForLevel(1), config.GetCreditsForLevel(1), config.GetXpForLevel(2), config.GetCreditsForLevel(2)));
        // Levels past the table keep its last row.
        Assert.Equal((20000, 10000), (config.GetXpForLevel(99), config.GetCreditsForLevel(99)));
        // Half an XP per credit bet, cut to a whole number.
        Assert.Equal(75, config.GetXpForBet(151));
        // The shipped config has no bet list for 9 paylines, so the lookup gives null rather than
        // the list of a nearby count.
        Assert.Null(config.GetBets(9));

        // A slot without its own bets takes the config's bets for its number of paylines.
        ISlotConfig slot = SlotEngineTests.LoadSlot(config, "wild_stars_and_7s");
        Assert.Equal(new long[] { 10, 20, 50, 100, 200, 500 }, slot.Bets);
        // Same instance, not an equal copy: the slot holds the config's own array.
        Assert.Same(config.GetBets(slot.NumberOfPaylines), slot.Bets);
    }

    [Fact]
    public void MiniGameListIsFoundByNameAndLockedByLevel()
    {
        // The EmptySettings proxy gives a settings store that keeps nothing, so the game info
        // starts from its defaults.
        IGameInfo info = GameCommonRoot.CreateGameInfo(DispatchProxy.Create<IUserSettings, EmptySettings>(), false);
        info.Config.FromJson(Read("AppConfigs/GameConfig.json"));
        info.MiniGames.FromJson(Read("AppConfigs/MiniGamesConfig.json"));

        Assert.Equal(new[] { "ritzy_ruby", "wild_stars_and_7s" }, info.MiniGames.Select(g => g.Name));
        IMiniGameSummary second = info.MiniGames.Get("wild_stars_and_7s");
        Assert.Equal((2, "Wild Stars and 7s", 2), (second.Id, second.DisplayName, second.PlayerLevel));
        // Each game's slot config is shipped under its name.
        Assert.All(info.MiniGames, g => Assert.Equal(g.Name, SlotEngineTests.LoadSlot(info.Config, g.ConfigName).Name));

        // ritzy_ruby is open at level 1, while wild_stars_and_7s, whose PlayerLevel is 2, stays
        // locked until the player reaches level 2.
        info.Player.SetLevel(1);
        Assert.Equal((true, false), (info.IsMiniGameEnabled(info.MiniGames.Get("ritzy_ruby")), info.IsMiniGameEnabled(second)));
        info.Player.SetLevel(2);
        Assert.True(info.IsMiniGameEnabled(second));
    }

    [Fact]
    public void TournamentReplyGivesLeaderboardAndThePlayersRankWhenItEnds()
    {
        ITournament tournament = GameCommonRoot.CreateTournament(1, "ritzy_ruby", 42);
        TournamentEventArgs finished = null;
        tournament.Finished += (s, e) => finished = e;
        // Builds the same reply with only the active flag and the player's reward varied; the
        // player is user 42, the id the tournament was created with, at rank 2.
        Func<bool, long, string> reply = (active, reward) => "{\"tournamentSettingsInfo\":{\"enabled\":true},\"tournamentInfo\":{\"miniGameId\":1,"
            + $"\"active\":{active.ToString().ToLowerInvariant()},\"reward\":{reward},\"prizePool\":100000,\"timeRemaining\":600,\"winners\":3,\"leaderboard\":["
            + "{\"userId\":7,\"name\":\"Ann\",\"rank\":1,\"points\":900,\"reward\":50000},"
            + "{\"userId\":42,\"name\":\"Me\",\"rank\":2,\"points\":700,\"reward\":30000},"
            + "{\"userId\":9,\"name\":\"Bob\",\"rank\":3,\"points\":500,\"reward\":20000,\"isBot\":true}]}}";

        tournament.FromJson(reply(true, 0));
        ILeaderboardItem me = tournament.Leaderboard[1];
        // timeRemaining is read in seconds, so 600 becomes ten minutes.
        Assert.Equal((true, 3, TimeSpan.FromMinutes(10)), (tournament.IsActive, tournament.Leaderboard.Count, tournament.TimeRemaining));
        Assert.Equal((42, "Me", 2, 700, 30000, false, true), (me.UserId, me.Name, me.Rank, me.TournamentPoints, me.Reward, me.IsBot, tournament.Leaderboard[2].IsBot));
        // An active round raises no Finished event.
        Assert.Null(finished);

        // The same round, now inactive, raises Finished with the player's leaderboard rank and the
        // reward from the reply.
        tournament.FromJson(reply(false, 30000));
        Assert.Equal((2, 30000L), (finished.Rank, finished.Reward));
    }

    /// <summary>
    /// An empty settings store: nothing is kept and every lookup misses.
    /// </summary>
    public class EmptySettings : DispatchProxy
    {
        /// <summary>
        /// Every IUserSettings method returns either void or bool, so calls such as GetValue and
        /// HasValue answer false and all the others return null.
        /// </summary>
        protected override object Invoke(MethodInfo method, object[] args) => method.ReturnType == typeof(bool) ? (object)false : null;
    }
}
