/*
 * Drives the player model through spins, balance changes, purchases and the piggy bank. Each game
 * info is built with an in-memory settings store and, where given, an inline config. Changed
 * events carry a snapshot of each operation, which Record collects to check what was logged and
 * the balance after it. Initialize and Update apply server state directly without raising Changed.
 * The shipped store config supplies the items, tags and post-purchase game used by the purchase
 * tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BelriTra;
using PrineFen.Foundation;
using Xunit;

public class PlayerTests
{
    /// <summary>
    /// Without JSON the config keeps its defaults, and each call builds a separate game with empty
    /// settings.
    /// </summary>
    private static IGameInfo NewGame(string configJson = null)
    {
        IGameInfo info = GameCommonRoot.CreateGameInfo(new Settings(), false);
        if (configJson != null)
        {
            info.Config.FromJson(configJson);
        }
        return info;
    }

    /// <summary>
    /// Must be subscribed before the actions it records; each Changed event appends a snapshot of
    /// its operation, in order.
    /// </summary>
    private static List<IPlayerOperationInfo> Record(IPlayerInfo player)
    {
        var ops = new List<IPlayerOperationInfo>();
        player.Changed += (s, e) => ops.Add(e.GetOperationSnapshot());
        return ops;
    }

    [Fact]
    public void SpinTakesBetAddsXpAndLevelsUpWhenLevelXpIsReached()
    {
        // xpPerBet 0.5 turns a 100 bet into 50 XP, and level 1 needs 100 XP.
        IPlayerInfo player = NewGame("{\"xpPerBet\":0.5,\"playerLevels\":[{\"xp\":100},{\"xp\":300}]}").Player;
        player.SetBalance(1000);
        int levelUps = 0;
        player.LevelChanged += (s, e) => levelUps++;

        // First spin: the balance falls from 1000 to 900, XP reaches 50, and the player stays at
        // level 1.
        player.Spin(100);
        Assert.Equal((900L, 1, 50, 0), (player.Balance, player.Level, player.Xp, levelUps));
        // The second spin reaches 100 XP, so the player moves to level 2 with XP back at 0 and one
        // LevelChanged event.
        player.Spin(100);
        Assert.Equal((800L, 2, 0, 1, 2ul), (player.Balance, player.Level, player.Xp, levelUps, player.SpinsCount));
    }

    [Fact]
    public void AddBalanceRecordsOperationWithBalanceAfterIt()
    {
        IPlayerInfo player = NewGame().Player;
        player.SetBalance(1000);
        var ops = Record(player);

        // The operation id and comment go into the snapshot; the second call uses the defaults.
        player.AddBalance(500, PlayerOperationId.Bonus, "gift");
        player.AddBalance(-200);

        // Each snapshot holds the balance after its change: 1000 + 500 = 1500, then 1500 - 200 =
        // 1300.
        Assert.Equal((PlayerOperationId.Bonus, "gift", 500L, 1500L), (ops[0].OperationId, ops[0].Comment, ops[0].BalanceChange, ops[0].PlayerState.Balance));
        Assert.Equal(1300L, ops[1].PlayerState.Balance);
    }

    [Fact]
    public void PurchaseAddsItemCreditsAndIsRecordedAsPurchase()
    {
        IGameInfo info = NewGame();
        info.Store.FromJson(File.ReadAllText(StoreConfigPath));
        IStoreItem item = info.Store["belritra.credits.medium"];
        var ops = Record(info.Player);
        long balance = info.Player.Balance;

        info.Player.Purchase(item.ProductId, item.TotalCredits, 4.99m, "USD", "tx1", "GooglePlay", false);

        // A purchase raises exactly one Changed event, and its snapshot is the purchase form
        // carrying product, transaction and price.
        var purchase = Assert.IsAssignableFrom<IPlayerPurchaseInfo>(Assert.Single(ops));
        Assert.Equal((PlayerOperationId.Purchase, "belritra.credits.medium", "tx1", 4.99m), (purchase.OperationId, purchase.ProductId, purchase.TransactionId, purchase.Price));
        Assert.Equal(balance + item.TotalCredits, info.Player.Balance);
    }

    [Fact]
    public void PiggyBankFillsByBetAndReportsFullOnceAtMaximum()
    {
        // creditsPerBet 0.5 with a 1000 cap means each 1000 bet adds 500.
        IPlayerInfo player = NewGame("{\"piggyBank\":{\"enabled\":true,\"productId\":\"piggy\",\"maxCredits\":1000,\"defaultCredits\":0,\"creditsPerBet\":0.5}}").Player;
        player.ResetToDefaults();
        player.SetBalance(10000);
        int full = 0;
        player.PiggyBankFull += (s, e) => full++;

        player.Spin(1000);
        Assert.Equal((500L, 0), (player.PiggyBalance, full));
        player.Spin(1000);
        // The second spin reaches the 1000 cap, the third adds nothing more, and PiggyBankFull has
        // fired only once.
        player.Spin(1000);
        Assert.Equal((1000L, 1), (player.PiggyBalance, full));
    }

    /// <summary>The purchase as a paid piggy break credits it, with the store item's credits (none).</summary>
    [Fact]
    public void APaidPiggyBreakMovesItsCreditsToTheBalanceAndStartsItAgainAtItsDefault()
    {
        IGameInfo info = NewGame("{\"piggyBank\":{\"enabled\":true,\"productId\":\"belritra.piggybank\",\"maxCredits\":1000,\"defaultCredits\":100,\"creditsPerBet\":0.5}}");
        info.Store.FromJson(File.ReadAllText(StoreConfigPath));
        IStoreItem item = info.Store["belritra.piggybank"];
        info.Player.ResetToDefaults();
        info.Player.SetBalance(1000);
        // A 200 bet leaves the balance at 800 and adds 100 to the piggy's default 100, making 200.
        info.Player.Spin(200);

        info.Player.Purchase(item.ProductId, item.TotalCredits, 4.99m, "USD", "tx1", "GooglePlay", false);
        // The purchase moves those 200 credits across, 800 + 200 = 1000, and the piggy starts
        // again at its default of 100.
        Assert.Equal((1000L, 100L), (info.Player.Balance, info.Player.PiggyBalance));
    }

    [Fact]
    public void InitializeSetsPlayerAndUpdateAppliesLaterStateWithoutRecordingIt()
    {
        IGameInfo info = NewGame();
        var ops = Record(info.Player);

        // Initialize takes the whole player record from the server JSON.
        info.Initialize("{\"id\":42,\"token\":\"tk\",\"facebookId\":\"fb1\",\"balance\":1000,\"piggyBalance\":70,\"level\":3,\"xp\":10,\"spinsCount\":7}");
        IPlayerInfo p = info.Player;
        Assert.Equal((42, "tk", "fb1", 1000L, 70L, 3, 10, 7ul), (p.Id, p.Token, p.FacebookId, p.Balance, p.PiggyBalance, p.Level, p.Xp, p.SpinsCount));

        // Update applies only the fields it is given, with the second argument added to the
        // balance: 2000 + 150 = 2150, and the id stays 42.
        info.Update("{\"balance\":2000,\"level\":4,\"xp\":0}", 150);
        Assert.Equal((42, 2150L, 4, 0), (p.Id, p.Balance, p.Level, p.Xp));
        // Neither call is logged as an operation.
        Assert.Empty(ops);
    }

    [Fact]
    public void ShippedStoreConfigParsesItemsTotalsTagsAndPostPurchase()
    {
        IStoreInfo store = NewGame().Store;
        store.FromJson(File.ReadAllText(StoreConfigPath));

        IStoreItem medium = store["belritra.credits.medium"];
        // Six items; the medium item has 60000 base credits and 72000 in total, 12000 more.
        Assert.Equal((6, StoreItemTagId.Popular, 60000, 72000, true), (store.NumberOfItems, medium.Tag, medium.BaseCredits, medium.TotalCredits, medium.ShowInStore));

        IStoreItem bonus = store["belritra.credits.bonus"];
        IStorePostPurchaseInfo post = bonus.PostPurchaseInfo;
        // The bonus item is hidden from the store and is a post-purchase product; its
        // post-purchase info points back to the same item.
        Assert.True(store.IsPostPurchaseProduct(bonus.ProductId) && !bonus.ShowInStore && post.Product == bonus);
        Assert.Equal(new float[] { 1f, 1.5f, 2f, 3f, 5f }, post.Multipliers);
        // A game built from the post-purchase info spins to an index within its weights.
        Assert.InRange(GameSlotsRoot.CreateGame(post).Spin(), 0, post.Weights.Length - 1);
    }

    private static string StoreConfigPath => Path.Combine(AppContext.BaseDirectory, "Resources", "AppConfigs", "StoreConfig.json");

    /// <summary>
    /// Keeps values in a dictionary for the test's lifetime, so Flush has nothing to write.
    /// </summary>
    private class Settings : IUserSettings
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        public void SetValue(string valueName, string value) { _values[valueName] = value; }
        public void SetValue(string valueName, float value) { _values[valueName] = value; }
        public void SetValue(string valueName, int value) { _values[valueName] = value; }
        public void SetValue(string valueName, long value) { _values[valueName] = value; }
        public void SetValue(string valueName, bool value) { _values[valueName] = value; }
        public bool GetValue(string valueName, out string value) { return Get(valueName, out value); }
        public bool GetValue(string valueName, out float value) { return Get(valueName, out value); }
        public bool GetValue(string valueName, out int value) { return Get(valueName, out value); }
        public bool GetValue(string valueName, out long value) { return Get(valueName, out value); }
        public bool GetValue(string valueName, out bool value) { return Get(valueName, out value); }
        public bool HasValue(string valueName) { return _values.ContainsKey(valueName); }
        public void RemoveValue(string valueName) { _values.Remove(valueName); }
        public void Flush() { }
        public void Clear() { _values.Clear(); }

        private bool Get<T>(string name, out T value)
        {
            object stored;
            // A value is found only if it is stored under the name with exactly the type asked
            // for: SetValue("a", 5) stores an int, so reading "a" as a long misses and gives 0.
            bool found = _values.TryGetValue(name, out stored) && stored is T;
            value = found ? (T)stored : default(T);
            return found;
        }
    }
}
