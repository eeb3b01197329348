using PrineFen.Foundation;
using PrineFen.Foundation.Unity;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using UnityEngine.UI;

namespace BelriTra
{
    /// <summary>
    /// Represents the store state of the application.
    /// </summary>
    [SuppressMessage("ReSharper", "RedundantNameQualifier")]
    public sealed class StoreState : RalteroStateDialog
    {
        /// <summary>
        /// Balance label.
        /// </summary>
        private Text _balance;

        /// <summary>
        /// True if state is hourly bonus collect dialog; otherwise false.
        /// </summary>
        private bool _isHourlyBonusCollectDialog;

        /// <summary>
        /// Pointer to a scene behavior script. Can be null.
        /// </summary>
        private StoreStateView _sceneBehaviour;

        /// <summary>
        /// Store states counter.
        /// </summary>
        private static int _statesCount;

        /// <summary>
        /// Coin Collect Bonus Animation.
        /// </summary>
        private Coroutine _opAnimation;

        /// <summary>
        /// Closing state. Wait for animation.
        /// </summary>
        private bool _isClosingState;

        /// <summary>
        /// Initializes a new instance of the <see cref="StoreState" /> class.
        /// </summary>
        public StoreState()
        {
        }

        /// <summary>
        /// Gets a value indicating whether this store state is active.
        /// </summary>
        /// <value>
        /// <c>true</c> if this store state is active; otherwise, <c>false</c>.
        /// </value>
        public static bool IsStateActive
        {
            get
            {
                // Counts every store instance between push and pop, so this stays true while any
                // one of them is on the stack, including a nested one.
                return _statesCount > 0;
            }
        }

        /// <summary>
        /// Called when the state is pushed to the active states stack.
        /// </summary>
        /// <param name="args">State arguments.</param>
        protected override void OnPush(StateArgs args)
        {
            base.OnPush(args);
            // The increment here is matched by the decrement in OnPop; a state that is pushed but
            // never popped leaves this count above zero.
            ++_statesCount;

            // Plain StateArgs or null leaves the flag false, so the store opens in purchase mode
            // and closing it tracks StoreClose.
            if (args is StoreStateArgs)
            {
                var storeArgs = args as StoreStateArgs;
                _isHourlyBonusCollectDialog = storeArgs.IsOpenHourlyBonusCollectDialog;
            }
        }

        /// <summary>
        /// Called when this state removed from the top of states stack.
        /// </summary>
        protected override void OnPop()
        {
            // StoreClose is tracked only for the purchase store; the hourly bonus dialog closes
            // without it.
            if (!_isHourlyBonusCollectDialog)
            {
                GameRoot.Tools.TrackEvent(GameEventId.StoreClose, System.EventArgs.Empty);
            }

            // Decremented before base.OnPop so that IsStateActive already reads false for code
            // that runs during the base pop.
            --_statesCount;

            base.OnPop();
        }

        /// <summary>
        /// Called when a new level is loaded.
        /// </summary>
        protected override void OnLevelLoaded()
        {
            base.OnLevelLoaded();
            // The view can be missing; every use of _sceneBehaviour further down checks it for
            // null first.
            _sceneBehaviour = ContentManager.GetComponent<StoreStateView>();
            if (_sceneBehaviour != null)
            {
                _sceneBehaviour.Closed += OnClosed;
                _balance = _sceneBehaviour.Balance;

                IGameTools tools = GameRoot.Tools;
                if (tools.UpperHud != null)
                {
                    Transform hudBalance = tools.UpperHud.BuyButton.transform.parent;
                    // Moves the store balance label onto the HUD balance position, so the two
                    // labels line up while the store covers the HUD.
                    _balance.transform.parent.position = hudBalance.position;
                }
            }

            // Product loading waits on a coroutine, so the store panel fills in some frames after
            // the level has loaded.
            StartCoroutine(ShowStore());
        }

        protected override void OnActivate(bool firstActivate)
        {
            base.OnActivate(firstActivate);

            // A close that was deferred while the state was inactive, or one requested by
            // ShowMessage, is carried out here when the state becomes active again.
            if (_isClosingState)
            {
                OnClosed(this, System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// LateUpdate is called at the end of Update.
        /// </summary>
        private void LateUpdate()
        {
            if (GameRoot.Tools.UpperHud != null)
            {
                // Copies the HUD balance every frame with zero rollup time, so the store label
                // never lags behind the HUD value.
                SetBalance(GameRoot.Tools.UpperHud.CreditsBalance);
            }
        }

        /// <summary>
        /// Called when hourly bonus collect button is pressed by user.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments.</param>
        private void OnHourlyBonusCollected(object sender, System.EventArgs e)
        {
            try
            {
                // If Collect throws, the tracking and the animation are skipped and the exception
                // goes to ProcessException.
                GameRoot.Info.HourlyBonus.Collect();
                GameRoot.Tools.TrackEvent(GameEventId.HourlyBonusCollected, System.EventArgs.Empty);
                StartCoroutine(OnCollectBonus());
            }
            catch (System.Exception ex)
            {
                GameRoot.Tools.ProcessException(ex);
            }
        }

        /// <summary>
        /// Called when offer buy product in the store.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments.</param>
        private void OnBuyProductPressed(object sender, System.EventArgs e)
        {
            // The product id comes from StoreStateView.OnBuyPressed, which always raises this
            // event with DataEventArgs<string>.
            GameRoot.Tools.Purchase((e as DataEventArgs<string>).Value, false);
        }

        /// <summary>
        /// Called when user press exit button.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments.</param>
        private void OnExit(object sender, PopupEventArgs e)
        {
            GameRoot.Tools.CloseWaitPopup();
            // The wait popup is closed before the pop so that it does not stay above the scene
            // underneath.
            StateManager.PopState();
        }

        /// <summary>
        /// Coroutine to start the store after initializing.
        /// </summary>
        /// <returns>Enumerable object.</returns>
        private IEnumerator ShowStore()
        {
            IGameTools tools = GameRoot.Tools;
            // Products are only loaded on Android, iOS or in the editor, and only while the server
            // is online; any other case shows the not-available message.
            if (tools.ServerApi.IsServerOnline &&
                (Application.platform == RuntimePlatform.Android ||
                 Application.platform == RuntimePlatform.IPhonePlayer ||
                 Application.isEditor))
            {
                IPurchaseManager pm = tools.PurchaseManager;
                // Time is counted in seconds from Time.deltaTime, so the wait lasts about 20
                // seconds no matter the frame rate.
                float time = 0;
                if (!pm.IsInitialized)
                {
                    tools.ShowWaitPopup();
                    pm.LoadStoreProducts();
                }

                // Polls once a frame until the purchase manager is ready or 20 seconds have
                // passed, whichever comes first.
                while (!pm.IsInitialized && time < 20)
                {
                    time += Time.deltaTime;
                    yield return null;
                }

                // Closed on both paths, even when the popup was never shown because the manager
                // was already initialized.
                tools.CloseWaitPopup();

                if (!pm.IsInitialized)
                {
                    // After a timeout the purchase store is marked for closing; the hourly bonus
                    // dialog stays open.
                    ShowMessage();
                }
                else if (_sceneBehaviour != null)
                {
                    _sceneBehaviour.Initialize(GameRoot.Info.Store);
                    _sceneBehaviour.BuyProductPressed += OnBuyProductPressed;
                }
            }
            else
            {
                ShowMessage();
            }

            if (_sceneBehaviour != null)
            {
                // The bonus collect button is wired up on every path, so the hourly bonus keeps
                // working when products fail to load.
                _sceneBehaviour.HourlyBonus.CollectPressed += OnHourlyBonusCollected;
            }
        }

        /// <summary>
        /// Sets the displayed value of user balance.
        /// </summary>
        /// <param name="value">User balance.</param>
        /// <param name="time">Animation time.</param>
        /// <param name="intensityLevel">Intensity level.</param>
        private void SetBalance(long value, float time = 0, int intensityLevel = -1)
        {
            if (_balance != null)
            {
                RollupAnimationBehaviour rollupAnimation = _balance.GetComponentInChildren<RollupAnimationBehaviour>();
                rollupAnimation.RollupTime = time;
                rollupAnimation.IntensityLevel = intensityLevel;
                // Group separators become spaces, for example 1234567 shows as "1 234 567" when
                // the culture uses ",".
                _balance.text = string.Format("{0:n0}", value).Replace(",", " ");
            }
        }

        /// <summary>
        /// Show Store message box.
        /// </summary>
        private void ShowMessage()
        {
            // Only the purchase store closes itself after this message; the bonus dialog stays
            // open so the bonus can still be collected.
            if (!_isHourlyBonusCollectDialog)
            {
                _isClosingState = true;
            }

            AppTools.MessageBox(GameConstants.MsgStoreNotAvailable);
        }

        /// <summary>
        /// Collect bonus and start animation.
        /// </summary>
        /// <returns>Enumerable object.</returns>
        private IEnumerator OnCollectBonus()
        {
            // Reads the view again at this point rather than using the cached field.
            var sceneBehaviour = ContentManager.GetComponent<StoreStateView>();
            if (sceneBehaviour != null)
            {
                _opAnimation = StartCoroutine(sceneBehaviour.CollectBonus());
                // While _opAnimation is set, OnClosed defers the pop instead of closing right
                // away.
                yield return _opAnimation;
                _opAnimation = null;
            }
            else
            {
                // With no view there is nothing to animate, so the state pops immediately.
                StateManager.PopState();
            }
        }

        /// <summary>
        /// Called when close is pressed.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event argument.</param>
        private void OnClosed(object sender, System.EventArgs e)
        {
            if (_opAnimation == null)
            {
                StateManager.PopState();
            }
            else
            {
                // The pop is not done here; it waits until OnActivate, when the state becomes
                // active again.
                _isClosingState = true;
            }
        }
    }
}
