using System;
using System.Collections.Generic;
using BelriTra;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;
using TinyIoC;
using UnityEngine;
using Xunit;
using static GameProcess;

/// <summary>The app framework (003) on the engine stand-in; each test has a data folder of its own.</summary>
[Collection("Engine")]
public class FrameworkTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance for each test, so Start runs before every test and Dispose, with
    /// End, after it.
    /// </summary>
    public FrameworkTests() { Start(); }

    public void Dispose() { End(); }

    /// <summary>The app quits and starts again: only what was saved in the data folder is left.</summary>
    private static void RestartApp() { Restart(); AppRoot(); }

    /// <summary>
    /// Resolves from whichever container is current, which is why the tests call it again after
    /// RestartApp instead of keeping earlier references.
    /// </summary>
    private static T Get<T>() where T : class { return TinyIoCContainer.Current.Resolve<T>(); }

    [Fact]
    public void RootBootsWithItsServicesRegisteredAndAStateManagerThatPushes()
    {
        var root = AppRoot();

        // The cast to Component fails for any service that is not a component, and
        // GetComponentInParent must then find this same root, so every service has to sit on the
        // root object or below it.
        var services = new[] { typeof(IConsole), typeof(IUserSettings), typeof(IFileSystem), typeof(IInputManager), typeof(ILocalizationManager), typeof(IUnityAudioManager), typeof(IUnityResourceManager), typeof(IUnitySceneManager), typeof(IThreadManager), typeof(IAppStateManager) };
        foreach (var service in services)
            Assert.Same(root.GetComponent<UnityAppRoot>(), ((Component)TinyIoCContainer.Current.Resolve(service)).GetComponentInParent<UnityAppRoot>());
        // Each pair is one instance registered under two interfaces.
        Assert.Same(Get<ILocalizationManager>(), Get<ITextProvider>());
        Assert.Same(Get<IUnityAudioManager>(), Get<IAudioManager>());
        // GetText must give the key back unchanged here.
        Assert.Equal("MsgNoTable", Get<ITextProvider>().GetText("MsgNoTable"));

        var states = Get<IAppStateManager>();
        var handle = states.PushState<EmptyState>();
        EngineLoop.RunFrames(2);
        // The push handle stays incomplete while its state is on the stack; in the throwing test a
        // failed push completes it instead.
        Assert.True(states.ActiveState is EmptyState && states.ActiveState.IsActive && !handle.IsCompleted);

        ((Behaviour)states).enabled = false;
        Assert.False(states.ActiveState.IsActive);
        ((Behaviour)states).enabled = true;
        Assert.True(states.ActiveState.IsActive);

        var duplicate = new GameObject("App2");
        duplicate.AddComponent<UnityAppRoot>(); // its Awake throws: only one root
        UnityEngine.Object.Destroy(duplicate);
        EngineLoop.RunFrame();
        // The cast to Behaviour picks the engine's implicit bool, which is false for a destroyed
        // object, so this checks that the manager survived the duplicate root's Awake and Destroy
        // and is still the registered one.
        Assert.True(UnityAppRoot.IsCreated && (Behaviour)states && Get<IAppStateManager>() == states);
    }

    [Fact]
    public void StateManagerSetAfterPopAllReplacesTheStack()
    {
        AppRoot();
        var states = Get<IAppStateManager>();
        states.PushState<EmptyState>();
        states.PushState<OtherState>();
        EngineLoop.RunFrames(2);

        // Both calls come before any frame runs; the stack must still end with just the new
        // EmptyState, a count of 1.
        states.PopAll();
        states.SetState<EmptyState>();
        EngineLoop.RunFrames(2);
        Assert.True(states.States.Count == 1 && states.ActiveState is EmptyState && states.ActiveState.IsActive);
    }

    [Fact]
    public void StateManagerGoesOnAfterAStatesPushOrPopThrows()
    {
        (ThrowingState.ThrowOnPush, ThrowingState.Pops) = (true, 0);
        // The statics were reset just above because they outlive a single test.
        AppRoot();
        var states = Get<IAppStateManager>();
        states.PushState<EmptyState>();
        EngineLoop.RunFrames(2);

        var failed = states.PushState<ThrowingState>();
        EngineLoop.RunFrames(2);
        // The throwing push completes its handle, and the EmptyState under it stays the active
        // state.
        Assert.True(failed.IsCompleted && states.ActiveState is EmptyState && states.ActiveState.IsActive);

        ThrowingState.ThrowOnPush = false;
        states.PushState<ThrowingState>();
        EngineLoop.RunFrames(2);
        states.PopAll();
        EngineLoop.RunFrames(2);
        // Only one pop happens: ++Pops makes 1, 1 < 20, so OnPop throws, yet the manager still
        // empties the stack to 0.
        Assert.Equal((1, 0), (ThrowingState.Pops, states.States.Count));
    }

    [Fact]
    public void UserSettingsWrittenBeforeARestartReadBackAfterIt()
    {
        AppRoot();
        Get<IUserSettings>().SetValue("Name", "Ann");
        // 12345678901 is above int.MaxValue (2147483647), so the value only survives if it is
        // stored as a long.
        Get<IUserSettings>().SetValue("Coins", 12345678901L);
        // 0.25 is exact as a float, so the exact comparison below is sound.
        Get<IUserSettings>().SetValue("Volume", 0.25f);

        RestartApp();
        var settings = Get<IUserSettings>();
        string name; long coins; float volume; int wrongType;
        var found = (settings.GetValue("Name", out name), settings.GetValue("Coins", out coins), settings.GetValue("Volume", out volume));
        Assert.Equal((true, true, true, "Ann", 12345678901L, 0.25f), (found.Item1, found.Item2, found.Item3, name, coins, volume));
        // Both must be false: a string value read into an int gives false, and so does a name that
        // was never set.
        Assert.False(settings.GetValue("Name", out wrongType) || settings.HasValue("Missing"));
    }

    [Fact]
    public void AudioSoundAndMusicSwitchesPersist()
    {
        AppRoot();
        var audio = Get<IUnityAudioManager>();
        int changes = 0;
        audio.SoundSettingsChanged += (s, e) => changes++;
        audio.SoundOn = false;
        audio.MusicOn = false;
        audio.SoundOn = false;
        // Three assignments but one event in total: setting a value that is already in place must
        // not raise it.
        Assert.Equal((false, false, 1), (audio.SoundOn, audio.MusicOn, changes));

        RestartApp();
        audio = Get<IUnityAudioManager>();
        Assert.Equal((false, false), (audio.SoundOn, audio.MusicOn));
        audio.MusicOn = true;

        RestartApp();
        // Each switch is saved on its own: the MusicOn change made after the first restart is kept
        // and SoundOn stays off.
        Assert.Equal((false, true), (Get<IUnityAudioManager>().SoundOn, Get<IUnityAudioManager>().MusicOn));
    }

    [Fact]
    public void AsyncQueueRunsAnItemsChildrenAfterItsOperation()
    {
        var order = new List<string>();
        var first = UnityAsyncOperation.GetControllable("first");
        var queue = NewQueue("load");
        var a = queue.CreateItem("a", () => { order.Add("a"); return first; });
        a.CreateItem("a.child", () => { order.Add("a.child"); return UnityAsyncOperation.Dummy; });
        queue.CreateItem("b", () => { order.Add("b"); return null; });

        Assert.NotNull(queue.WaitHandle);
        EngineLoop.RunFrames(3);
        // Item a's operation is still pending, so its child has not run, while b, whose factory
        // returned null, ran anyway.
        Assert.Equal(new[] { "a", "b" }, order);
        Assert.False(queue.IsCompleted);

        first.Success();
        // Once the operation of a succeeds, its child runs and the queue completes.
        Assert.True(EngineLoop.RunUntil(() => queue.IsCompleted, 1));
        Assert.Equal(new[] { "a", "b", "a.child" }, order);
        Assert.True(queue.IsCompletedSuccessfully && queue.Progress == 1f && queue.FailedItem == null);
    }

    [Fact]
    public void AsyncQueueFailsWithTheFailingItemUnlessItsErrorIsIgnored()
    {
        var queue = NewQueue("load");
        var broken = UnityAsyncOperation.GetControllable("broken");
        var ignored = UnityAsyncOperation.GetControllable("ignored");
        var item = queue.CreateItem("config", () => broken);
        object failedOp = null;
        item.OperationFailed += (s, e) => failedOp = s;
        // This item fails too, but with its error ignored it must not become the queue's
        // FailedItem.
        queue.CreateItem("ads", () => ignored).IgnoreOperationError = true;

        Assert.NotNull(queue.WaitHandle);
        ignored.Fail("no ads");
        broken.Fail("no network");
        Assert.True(EngineLoop.RunUntil(() => queue.IsCompleted, 1));

        Assert.Equal(AsyncOperationStatusId.Failed, queue.Status);
        Assert.Same(item, queue.FailedItem);
        // The OperationFailed sender is the failing operation itself, not the item.
        Assert.Same(broken, failedOp);
        Assert.Equal("no network", queue.FailedItem.Operation.StatusText);
    }

    [Fact]
    public void ResourceManagerPoolsReleasedResourcesAndReusesThem()
    {
        var root = AppRoot();
        var resources = Get<IUnityResourceManager>();
        int made = 0;
        resources.ResourceFactory = new Factory(() => { made++; return new GameObject("Coin"); });

        var coin = resources.GetResource<UnityResourceBehaviour>(7);
        // Disposing returns the object to the pool, deactivated.
        coin.Dispose();
        Assert.False(coin.gameObject.activeInHierarchy);

        var reused = resources.GetResource(7);
        // The pooled coin was already handed out, so this second request makes a new object: made
        // becomes 2 and the new one gets Id 2.
        var second = resources.GetResource(7); // asked for again before the first is placed
        reused.ParentTransform = root.transform;
        Assert.Same(coin, reused);
        Assert.Equal((2, 1, 2, 7), (made, coin.Id, second.Id, second.TypeId));
    }

    [Fact]
    public void DailyBonusGivesTableCreditsAndOpensAgainAtTheNextUtcMidnight()
    {
        AppRoot();
        var info = GameCommonRoot.CreateGameInfo(Get<IUserSettings>(), false);
        // A table with one entry of weight 1 leaves 2500 as the only result a collect can give.
        info.Config.FromJson("{\"dailyBonusTable\":[{\"credits\":2500,\"weight\":1}]}");
        var daily = info.DailyBonus;
        long raised = 0;
        daily.Collected += (s, e) => raised = e.BonusCredits;

        Assert.Equal(2500L, daily.Collect());
        Assert.Equal(2500L, raised);
        var now = DateTime.UtcNow;
        // TimeToWait must equal the time left until the next UTC midnight, within 2 seconds: at
        // 18:00 UTC that is 6 hours.
        Assert.InRange((now.Date.AddDays(1) - now - daily.TimeToWait).Duration().TotalSeconds, 0, 2);
        Assert.False(daily.IsAvailable);
    }

    [Fact]
    public void HourlyBonusCollectedTooSoonAfterARestartGivesNothingAndRaisesNoEvent()
    {
        AppRoot();
        var hourly = GameCommonRoot.CreateGameInfo(Get<IUserSettings>(), false).HourlyBonus;
        Assert.True(hourly.IsAvailable);
        hourly.Collect();

        RestartApp();
        hourly = GameCommonRoot.CreateGameInfo(Get<IUserSettings>(), false).HourlyBonus;
        bool raised = false;
        hourly.Collected += (s, e) => raised = true;
        // The time of the collect was saved before the restart, so close to the full hour is still
        // left to wait.
        Assert.InRange(hourly.TimeToWait.TotalMinutes, 59.9, 60);
        Assert.Equal((0L, false, false), (hourly.Collect(), raised, hourly.IsAvailable));
    }

    private static IAsyncQueue NewQueue(string name)
    {
        var host = new GameObject("Host").AddComponent<Host>();
        // The queue type is looked up by name in the assembly that holds UnityAppRoot and built
        // through Activator with a name and a host component.
        var type = typeof(UnityAppRoot).Assembly.GetType("PrineFen.Foundation.Unity.UnityAsyncQueue");
        return (IAsyncQueue)Activator.CreateInstance(type, name, host);
    }

    /// <summary>
    /// An empty MonoBehaviour, so each queue gets a live component on a new object of its own.
    /// </summary>
    private class Host : MonoBehaviour { }

    public class EmptyState : UnityAppViewController
    {
        protected override string GetLevelName() { return null; }
    }

    /// <summary>
    /// A separate type, so the stack holds two different states.
    /// </summary>
    public class OtherState : EmptyState { }

    /// <summary>Throws in Push while ThrowOnPush, and in each of its first pops.</summary>
    public class ThrowingState : EmptyState
    {
        public static bool ThrowOnPush = true;
        public static int Pops;
        protected override void OnPush(StateArgs args) { if (ThrowOnPush) throw new InvalidOperationException("push"); }
        /// <summary>
        /// With Pops reset to 0, each of the first 19 pops throws; the 20th is the first that
        /// returns.
        /// </summary>
        protected override void OnPop() { if (++Pops < 20) throw new InvalidOperationException("pop"); }
    }

    private class Factory : IUnityResourceFactory
    {
        private readonly Func<GameObject> _create;
        public Factory(Func<GameObject> create) { _create = create; }
        /// <summary>
        /// The type id is ignored, so every request makes whatever the given function creates.
        /// </summary>
        public GameObject CreateResource(int resourceTypeId) { return _create(); }
    }
}
