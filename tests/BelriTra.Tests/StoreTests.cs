/*
 * Covers the daily and hourly bonuses, the store, the post-purchase game and the piggy bank,
 * offline and online. In the online tests Online() is called before login, so the game server
 * hosted in-process answers. Lobby() logs in and collects the daily bonus, and Push() pushes a
 * state with its arguments. The tests check the state stack, balances, texts, the purchases
 * StandInStore records as initiated or confirmed, and the request paths in Host.Requests.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using BelriTra;
using PrineFen.Foundation;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using static GameProcess;

/// <summary>
/// Store, hourly and daily bonus, piggy bank and post-purchase game in the running game, tapped as the start
/// program's typed input taps them; online against the stand-in game server hosted in-process.
/// </summary>
[Collection("Engine")]
public class StoreTests : IDisposable
{
    public StoreTests() { Start(); }

    public void Dispose() { End(); }

    /// <summary>Continues past login and collects the daily bonus the lobby offers.</summary>
    private static void Lobby()
    {
        Login();
        Tap<DailyBonusStateView>(v => v.OnCollect());
        Assert.Equal("Lobby", States);
    }

    private static void Push<T>(StateArgs args = null) where T : class, IAppState
    {
        // The state is pushed over the current stack; three seconds let its view load before the
        // first tap.
        StateManager.PushState<T>(args);
        EngineLoop.RunSeconds(3f);
    }

    [Fact]
    public void TheLobbyOffersTheDailyBonusPaysItTimesTheStreakAndNotAgainUntilItOpens()
    {
        Boot();
        // The server's word for a streak of two days: today is day three.
        GameRoot.Info.UpdateBonuses("{\"dailyBonus\":{\"timeLeft\":0,\"multiplier\":2}}");
        Tap<LoginStateView>(v => v.OnContinue());
        Assert.Equal("Lobby > DailyBonus", States);
        // The multiplier from the server shows here as 7,500, the amount the collect below pays.
        Assert.Contains("_creditsAmount: 7,500", Texts);
        long balance = Player.Balance;

        Tap<DailyBonusStateView>(v => v.OnCollect());
        Assert.Equal(("Lobby", balance + 7500), (States, Player.Balance));
        // The HUD's credit balance groups thousands with spaces, whatever the culture.
        Assert.Contains("_creditBalance: " + (balance + 7500).ToString("#,0", CultureInfo.InvariantCulture).Replace(",", " "), Texts);
        // A second collect on the same day returns 0.
        Assert.Equal(0L, GameRoot.Info.DailyBonus.Collect());

        Restart();
        Login();
        // After a restart and login the stack is only Lobby, with no DailyBonus on top, so the
        // collected bonus was remembered.
        Assert.Equal("Lobby", States);
    }

    [Fact]
    public void TheLobbysHourlyBonusPaysOnceThenShowsTheTimeLeft()
    {
        Lobby();
        long balance = Player.Balance;
        Assert.Contains("_timeLeft: 00:00:00", Texts);

        Tap<HourlyBonusBehaviour>(v => v.OnCollectPressed());
        long paid = Player.Balance - balance;
        // The hourly bonus pays one of three amounts: 200, 500 or 1000.
        Assert.Contains(paid, new long[] { 200, 500, 1000 });
        // After collecting, the timer counts down from an hour.
        Assert.Contains(Texts, t => t.StartsWith("_timeLeft: 00:59:"));

        Tap<HourlyBonusBehaviour>(v => v.OnCollectPressed());
        // A second tap while the timer runs pays nothing.
        Assert.Equal(balance + paid, Player.Balance);
    }

    [Fact]
    public void TheStoreAsHourlyBonusDialogStaysOpenOfflineAndItsCollectPaysAndCloses()
    {
        Lobby();
        // Offline, opening the store as the hourly-bonus dialog shows a message box over it. OK
        // leaves the store open, and the hourly collect then pays and closes it.
        Push<StoreState>(new StoreStateArgs { IsOpenHourlyBonusCollectDialog = true });
        Assert.Equal("Lobby > Store > MessageBox", States);
        Tap<MessageBoxStateView>(v => v.OnOk());
        Assert.Equal("Lobby > Store", States);
        long balance = Player.Balance;

        Tap<HourlyBonusBehaviour>(v => v.OnCollectPressed());
        Assert.Equal("Lobby", States);
        Assert.True(Player.Balance > balance);
    }

    [Fact]
    public void OfflineTheHudsBuyOpensTheStoreWhichSaysItIsNotAvailableAndCloses()
    {
        Lobby();
        Tap<UpperHudBehaviour>(v => v.OnBuyPressed());
        Assert.Equal("Lobby > Store > MessageBox", States);
        Assert.Contains("_text: " + GameConstants.MsgStoreNotAvailable, Texts);
        Tap<MessageBoxStateView>(v => v.OnOk());
        // Offline, OK on the not-available message closes the store too.
        Assert.Equal("Lobby", States);
    }

    [Fact]
    public void OnlineTheStoreListsItsItemsAndAnUnpaidPurchaseAddsNothing()
    {
        Online();
        Lobby();
        long balance = Player.Balance;
        Tap<UpperHudBehaviour>(v => v.OnBuyPressed());
        Assert.Equal("Lobby > Store", States);
        string[] texts = Texts;
        Assert.Equal(4, texts.Count(t => t == "_price: $0.99"));
        Assert.Contains("_totalCredits: 480 000", texts);
        Assert.Subset(new HashSet<string>(texts), new HashSet<string> { "_baseCredits: 60 000", "_totalCredits: 72 000", "_bonusPercent: 20%", "_tag: Popular" });

        // Buying the item at index 2 starts the medium-credits purchase. It is not paid, so it
        // fails with PurchasingUnavailable, and both the stack and the balance stay as they were.
        Tap<StoreStateView>(v => v.OnBuyPressed(2));
        Assert.Equal("belritra.credits.medium", StandInStore.InitiatedPurchases.Single());
        Assert.Contains("Purchase failed: product='belritra.credits.medium', reason='PurchasingUnavailable'", Log.Last(l => l.Contains("Purchase failed")));
        Assert.Equal(("Lobby > Store", balance), (States, Player.Balance));

        Tap<StoreStateView>(v => v.OnClosePressed());
        Assert.Equal("Lobby", States);

        // An event's store icon and its background, from a lobby bundle: each goes under its own parent.
        GameRoot.Tools.LobbyResources.AddAssetBundle((AssetBundle)typeof(AssetBundle).GetMethod("FromBytes", BindingFlags.NonPublic | BindingFlags.Static)
            .Invoke(null, new object[] { Encoding.UTF8.GetBytes("{\"event_StoreIcon\":0,\"event_StoreIconBg\":0}") }));
        Tap<UpperHudBehaviour>(v => v.OnBuyPressed());
        // When the store opens again, the icon is placed under _eventUi and its background under
        // _eventUiBg.
        Assert.Equal(new[] { "_eventUi", "_eventUiBg" }, new[] { "event_StoreIcon", "event_StoreIconBg" }
            .Select(n => EngineLoop.FindComponents<Transform>(false).Single(t => t.name == n).parent.name));
        Tap<StoreStateView>(v => v.OnClosePressed());

        // The store deep link, as the platform sends it to the root object, once the server has given the player an id.
        Assert.True(EngineLoop.RunUntil(() => GameRoot.Tools.IsInitialized, 60f));
        Send("GameRoot", "onDeeplink", "x?action=moveto?location=store");
        EngineLoop.RunSeconds(3f);
        Assert.Equal("Lobby > Store", States);
    }

    [Fact]
    public void OnlineABuyLinkBeforeTheStoreWasOpenedLoadsItsProductsAndEndsUnpaidAndTheNextBuyWorks()
    {
        Online();
        Lobby();
        Assert.True(EngineLoop.RunUntil(() => GameRoot.Tools.IsInitialized, 60f));
        Send("GameRoot", "onDeeplink", "x?action=buyproduct?productid=belritra.credits.bonus");
        EngineLoop.RunSeconds(3f);
        // The first buy link loads the store's products itself and then fails unpaid, leaving only
        // the lobby.
        Assert.Contains(Log, l => l.EndsWith("Purchase failed: product='belritra.credits.bonus', reason='PurchasingUnavailable'"));
        Assert.Equal("Lobby", States);

        Send("GameRoot", "onDeeplink", "x?action=buyproduct?productid=belritra.credits.small");
        EngineLoop.RunSeconds(3f);
        // The second buy link also starts its purchase; both are recorded in the order the links
        // were sent.
        Assert.Equal(new[] { "belritra.credits.bonus", "belritra.credits.small" }, StandInStore.InitiatedPurchases);
    }

    [Fact]
    public void APaidPurchaseWhoseReceiptIsRefusedAddsNothingAndTheGameSaysSo()
    {
        Online();
        Lobby();
        long balance = Player.Balance;
        Tap<UpperHudBehaviour>(v => v.OnBuyPressed());

        // The next purchase is paid, but its receipt is refused, so a message box shows the
        // invalid-receipt text and the balance does not change.
        StandInStore.PayNextPurchaseForTest();
        Tap<StoreStateView>(v => v.OnBuyPressed(1));
        Assert.Equal(("Lobby > Store > MessageBox", balance), (States, Player.Balance));
        Assert.Contains("_text: " + GameConstants.MsgStoreInvalidReceipt, Texts);
        // The refused receipt still goes to the server, which refuses it too; nothing waits for its answer.
        Assert.Contains("/user/verify-purchase", Host.Requests);
        // No purchase is confirmed to the store.
        Assert.Empty(StandInStore.ConfirmedPurchases);
    }

    [Fact]
    public void ThePostPurchaseGamePaysTheBoughtCreditsTimesTheMultiplierItPicksOnce()
    {
        Lobby();
        IStoreItem item = GameRoot.Info.Store["belritra.credits.bonus"];
        Push<PostPurchaseState>(new PostPurchaseStateArgs(item.PostPurchaseInfo, item));
        Assert.Equal("Lobby > PostPurchase", States);
        long balance = Player.Balance;

        Tap<PostPurchaseStateView>(v => v.OnSpin());
        // Substring(14) removes the 14 characters of "_multiplier: x", leaving the number, which
        // is parsed with the invariant culture.
        float multiplier = float.Parse(Texts.Single(t => t.StartsWith("_multiplier: x")).Substring(14), CultureInfo.InvariantCulture);
        Assert.Contains(multiplier, item.PostPurchaseInfo.Multipliers);
        // The bought item's 120000 credits are already counted, so the game pays only the extra
        // part: at x1.5, 120000 × 0.5 = 60000. The cast truncates any fraction.
        long bonus = (long)(120000 * (multiplier - 1f));
        Assert.Equal(balance + bonus, Player.Balance);

        Tap<PostPurchaseStateView>(v => v.OnSpin());
        Tap<PostPurchaseStateView>(v => v.OnClose());
        // The second spin pays nothing more, and closing returns to the lobby.
        Assert.Equal(("Lobby", balance + bonus), (States, Player.Balance));
    }

    [Fact]
    public void SpinsFillThePiggyBankEveryHundredthOpensItAndOfflineItCannotBeBroken()
    {
        Lobby();
        Assert.True(GameRoot.Tools.OpenMiniGame("ritzy_ruby", null));
        EngineLoop.RunSeconds(3f);
        long piggy = Player.PiggyBalance;
        // With the spin count at 99, the next spin is the hundredth, which opens the piggy bank.
        Player.SetSpinsCount(99);

        Tap<LowerHudBehaviour>(v => v.OnBetDownPressed());
        View<LowerHudBehaviour>().OnSpinPressed();
        Assert.True(EngineLoop.RunUntil(() => States == "MiniGame > PiggyBank", 60f), States);
        EngineLoop.RunSeconds(1f);
        // That spin at the lowered bet adds 200 to the piggy bank, shown as 45,200 with its price.
        Assert.Equal(piggy + 200, Player.PiggyBalance);
        Assert.Subset(new HashSet<string>(Texts), new HashSet<string> { "_balance: 45,200", "_price: $4.99" });

        // Offline the piggy bank cannot be broken, and a message says so.
        Tap<PiggyBankStateView>(v => v.OnBreak());
        Assert.Contains("_text: " + GameConstants.MsgPiggyBankNotAvailable, Texts);
    }

    [Fact]
    public void OnlineTheHudsPiggyOpensThePiggyBankWhoseUnpaidBreakLeavesItFull()
    {
        Online();
        Lobby();
        long balance = Player.Balance, piggy = Player.PiggyBalance;
        Tap<UpperHudBehaviour>(v => v.OnPiggyPressed());
        Assert.Equal("Lobby > PiggyBank", States);

        Tap<PiggyBankStateView>(v => v.OnBreak());
        // Online the break starts the piggy-bank purchase; unpaid, it leaves the stack, the
        // balance and the piggy balance unchanged.
        Assert.Equal("belritra.piggybank", StandInStore.InitiatedPurchases.Single());
        Assert.Equal(("Lobby > PiggyBank", balance, piggy), (States, Player.Balance, Player.PiggyBalance));
    }
}
