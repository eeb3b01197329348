/*
 * Runs one slot mini-game session as an app state. It loads the slot's resources and config,
 * builds the slot game and its view, and then moves each spin round through substates such as
 * InitialPhase, ReelSpinPhase, BetPhase and CelebrationPhase. NextRound picks a respin, a free
 * spin, a paid spin or the store. Spin asks the slot game for an outcome and charges the player,
 * and SpinEnded credits the win, starts the rollup coroutines and shows the bonus messages.
 * Counters for auto spins, free spins and the accumulated win live in shared fields. Queued popups
 * such as level-up and piggy bank are shown one at a time before the next round resumes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace BelriTra
{
    ///<summary>Provides game logic for Mini-Game.</summary>
    public sealed class MiniGameState : RalteroStateWithUpperHud,
                                        ILowerHudEventHandler,
                                        IMiniGame,
                                        IMiniGameData,
                                        INamedContext
    {
        /// <summary>
        /// Gets active mini-game id (static, holds tha latest id)
        /// </summary>
        public static string ActiveMiniGameId
        {
            // Static and shared by every instance, because GetFlags allows several instances.
            // OnPush overwrites it with the newest game's name, and OnPop clears it only when it
            // still holds the popped state's name.
            get { return _activeMiniGameId; }
        }

        /// <summary>Gets whether auto spin mode is active.</summary>
        public bool IsAutoSpinMode
        {
            // Any positive count of remaining auto spins means auto mode; there is no separate
            // flag.
            get { return (_autoSpinCounter > 0); }
        }
        ///<summary>Gets or sets autospin counter.</summary>
        public int AutoSpinCounter
        {
            // Remaining auto spins. NextRound decrements it before each auto spin.
            get { return _autoSpinCounter; }
            set
            {
                // The HUD's spins-left display is written only when the value changes, so HUD and
                // field stay in step through this setter.
                if (_autoSpinCounter != value)
                {
                    Hud.Lower.SpinsLeft = value;
                    _autoSpinCounter = value;
                }
            }
        }

        /// <summary>Gets whether it is free spin mode or not.</summary>
        public bool IsFreeSpinMode
        {
            // Set in SpinEnded from the free-spin counter after each spin, not when the free spins
            // are awarded.
            get { return _freeSpinsMode; }
        }

        /// <summary>Gets whether a respin is triggered or not.</summary>
        public bool IsRespinMode
        {
            // Depends only on the latest spin results, so it is false before the first spin and
            // after OnPop clears the results.
            get { return (_spinResults != null && _spinResults.IsRespinTriggered); }
        }

        /// <summary>Gets whether win rool ups are playing.</summary>
        public bool IsWinRollupPlaying
        {
            get { return _winRollupPlaying; }
        }

        /// <summary>Gets whether next round will be triggered.</summary>
        public bool IsNextRound
        {
            // True when NextRound would start another spin without a player press: auto spins
            // remain, free spins are running, or the last result triggered a respin.
            get { return (IsAutoSpinMode || IsFreeSpinMode || IsRespinMode); }
        }

        /// <summary>Gets the indexes of the reels locked for respin.</summary>
        public int[] RespinReelIndexes
        {
            // Filled by Spin from the previous results just before a respin, and handed to the
            // slot game as the locked reels.
            get { return _respinReels; }
        }
        /// <summary>Gets active HUD.</summary>
        public IUniversalHud Hud
        {
            // Looked up on the content object each time it is read, not cached.
            get { return ContentManager.GetComponent<MiniGameStateView>().Hud; }
        }
        /// <summary>Gets whether the bigwin animation is playing.</summary>
        public bool IsBigWinAnimationPlaying
        {
            // Written only by EnableBigWinAnimation, and only when the view exists.
            get { return _bigwinAnimationPlaying; }
        }

        /// <summary>Shows queued popups (like level up etc.).</summary>
        public void ShowQueuedPopups()
        {
            // Queued state types are taken first in, first out, one per call. Every queued type,
            // PiggyBankState included, is pushed with LevelUpStateArgs carrying this state and the
            // current level.
            if (_idleStates.Count > 0)
            {
                var type = _idleStates[0];
                _idleStates.RemoveAt(0);
                var player = GameRoot.Info.Player;
                StateManager.PushState(type, new LevelUpStateArgs(this, player.Level));
            }
        }

        /// <summary>
        /// Starts next spin round (if requested).
        /// </summary>
        public void NextRound()
        {
            // Pending popups take priority over spinning. The flag makes ExecuteQueuedStates call
            // NextRound again once this state is reactivated and the queue is empty.
            if (_idleStates.Count > 0)
            {
                _nextRoundOnActivate = true;
                ShowQueuedPopups();
            }
            else
            {
                // The bet is read from the HUD now and passed into Spin, so later HUD changes
                // don't affect this round. The balance is read before the spin, so the low-balance
                // check below uses the pre-spin value.
                var hud = Hud;
                int bet = hud.Lower.BetAmount;
                var info = GameRoot.Info;
                var player = info.Player;
                long balance = player.Balance;
                var gameConfig = info.Config;
                // Order of priority: a pending respin, then remaining free spins, then a paid spin
                // if affordable, otherwise the store. Respins and free spins run without a balance
                // check.
                if (_spinResults != null && _spinResults.IsRespinTriggered)
                {
                    AppTools.Console.Log(this, "Respin #{1}: bet={0}", bet, player.SpinsCount);
                    if (Spin(SlotSpinModeId.Respin, bet))
                    {
                        SubstateManager.SetState<ReelSpinPhase>();
                    }
                }
                else if (_freeSpinCounter > 0)
                {
                    // The text is set before the decrement. With 10 awarded spins, the first call
                    // sees counter 10 and shows "1 of 10" (10 - 10 + 1), then leaves 9. The last
                    // call sees 1, shows "10 of 10" and leaves 0.
                    SetFreeSpinsText(_freeSpinCounterMax - _freeSpinCounter + 1, _freeSpinCounterMax);
                    _freeSpinCounter--;
                    AppTools.Console.Log(this, "Free Spin #{2} ({1}): bet={0}", bet, _freeSpinCounter, player.SpinsCount);
                    if (Spin(SlotSpinModeId.FreeSpin, bet))
                    {
                        SubstateManager.SetState<ReelSpinPhase>();
                    }
                }
                else if (balance >= bet)
                {
                    // The level is captured before Spin so a level gained from this spin's XP can
                    // be detected afterwards.
                    int lvl = player.Level;
                    HideFreeSpinsText();
                    if (_autoSpinCounter > 0)
                    {
                        AutoSpinCounter--;
                        AppTools.Console.Log(this, "Auto Spin #{2} ({1}): bet={0}", bet, _autoSpinCounter, player.SpinsCount);
                        // Marks the spin that used up the auto-spin count, so SpinEnded can report
                        // AutoSpinDone once that spin finishes.
                        if (AutoSpinCounter == 0)
                        {
                            _isLastAutoSpin = true;
                        }
                    }
                    else
                    {
                        AppTools.Console.Log(this, "Spin #{1}: bet={0}", bet, player.SpinsCount);
                    }

                    if (Spin(SlotSpinModeId.Basic, bet))
                    {
                        // On a level-up the XP bar is shown full and LevelUpState is queued; it
                        // appears through ShowQueuedPopups before the next round.
                        if (lvl != player.Level)
                        {
                            GameRoot.Tools.TrackEvent(GameEventId.PlayerLevelUp, new DataEventArgs<int>(player.Level));
                            hud.Upper.UserXp = 1;
                            QueueState<LevelUpState>();
                        }
                        else
                        {
                            // The float cast keeps the fraction from being truncated by integer
                            // division. For example, 300 XP against 1200 needed gives a bar at
                            // 0.25.
                            hud.Upper.UserXp = (float)player.Xp / gameConfig.GetXpForLevel(player.Level);
                        }

                        SubstateManager.SetState<ReelSpinPhase>();
                    }

                    // Uses the balance from before the spin. With bet 100 and balance 450, 450 is
                    // below 500, so the event fires even though this spin was affordable.
                    if (balance < (5 * bet))
                    {
                        GameRoot.Tools.TrackEvent(GameEventId.PlayerLowBalance, new DataEventArgs<int>(bet));
                    }
                }
                else
                {
                    AppTools.Console.LogWarning(this, "Player doesn't have enough credits: balance={0}, bet={1}", balance, bet);
                    GameRoot.Tools.TrackEvent(GameEventId.PlayerOutOfTokens, EventArgs.Empty);
                    // The round falls back to the betting substate and the store is pushed on top,
                    // so no spin runs.
                    SubstateManager.SetState<BetPhase>();
                    StateManager.PushState<StoreState>();
                }

                // Runs after every branch, including respins, free spins and the out-of-credits
                // case. _piggySpinCount keeps the same spin count from queuing a second piggy bank
                // when NextRound runs again without a new spin. With NumberOfSpins 10, it fires at
                // counts 10, 20, 30 and so on.
                if (gameConfig.PiggyBank.Enabled
                    && gameConfig.PiggyBank.NumberOfSpins > 0
                    && player.SpinsCount != _piggySpinCount
                    && player.SpinsCount % gameConfig.PiggyBank.NumberOfSpins == 0)
                {
                    _piggySpinCount = player.SpinsCount;
                    QueueState<PiggyBankState>();
                }
            }
        }

        /// <summary>
        /// This substate is called by Spin State after spin has ended.
        /// </summary>
        public IEnumerator SpinEnded()
        {
            // Runs as a coroutine after the reels stop. Requires _spinResults, so it may only
            // start after a successful Spin.
            var info = GameRoot.Info;
            var player = info.Player;
            // The free-spin mode from before this spin is kept in freeSpinMode so the code can
            // tell when the final free spin has just ended. freeSpinsPrev holds the free spins
            // this spin awarded.
            bool freeSpinMode = _freeSpinsMode;
            int freeSpinsPrev = _spinResults.FreeSpins;

            if (_isLastAutoSpin)
            {
                _isLastAutoSpin = false;
                GameRoot.Tools.TrackEvent(GameEventId.AutoSpinDone, EventArgs.Empty);
            }

            // The tournament score is fed this single spin's win, not the accumulated amount.
            if (_slotTournament != null && _slotTournament.IsEnabled && _view != null)
            {
                var tournamentController = _view.TournamentRoot.gameObject.GetComponent<ITournamentController>();
                if (tournamentController != null)
                {
                    tournamentController.UpdateTournament(_spinResults.TotalWin);
                }
            }

            // free spins are not ended
            _freeSpinsMode = (_freeSpinCounter > 0);
            // Every spin mode credits its own win here. Only basic spins were charged a bet in
            // Spin.
            player.AddBalance(_spinResults.TotalWin, PlayerOperationId.Spin, _slotGame.Name);

            // While free spins continue, including the basic spin that first awards them, only the
            // per-spin rollup plays and no big-win check runs.
            if (_freeSpinsMode)
            {
                if (_spinResults.IsWin)
                {
                    _rollupOp = StartCoroutine(PlayWinRollups());
                }
            }
            else
            {
                // The free-spin sequence has just ended. The summary uses _winAmount, which Spin
                // accumulated over the sequence, and the total rollup then moves the upper
                // balance.
                if (freeSpinMode)
                {
                    if (_winAmount > 0)
                    {
                        string message;
                        if (_slotConfig.TryGetText(SlotTextId.FreeSpinsCompleted, out message))
                        {
                            // A configured text is used as a format string with the accumulated
                            // win as {0}. The built-in English text is used only when the config
                            // has none.
                            message = string.Format(message, _winAmount);
                        }
                        else
                        {
                            message = string.Format("CONGRATULATIONS! YOU WON {0}!", _winAmount);
                        }

                        SlotView.SetMessageText(message);
                    }
                    else
                    {
                        string message;
                        if (!_slotConfig.TryGetText(SlotTextId.FreeSpinsNoWin, out message))
                        {
                            message = "BONUS COMPLETE!";
                        }

                        SlotView.SetMessageText(message);
                    }

                    HideFreeSpinsText();
                    _rollupOp = StartCoroutine(PlayTotalWinRollups());
                    CheckBigWin();
                }
                else
                {
                    // Null lock indexes on a respin result mean the respin chain has finished, so
                    // the accumulated respin win is summarised.
                    if (_spinResults.RespinReelIndexes == null && _spinResults.SpinMode == SlotSpinModeId.Respin)
                    {
                        if (_winAmount > 0)
                        {
                            string message;
                            if (_slotConfig.TryGetText(SlotTextId.RespinCompleted, out message))
                            {
                                message = string.Format(message, _winAmount);
                            }
                            else
                            {
                                message = string.Format("CONGRATULATIONS! YOU WON {0}!", _winAmount);
                            }

                            SlotView.SetMessageText(message);
                        }
                        else
                        {
                            string message;
                            if (!_slotConfig.TryGetText(SlotTextId.RespinNoWin, out message))
                            {
                                message = "RESPIN COMPLETE";
                            }

                            SlotView.SetMessageText(message);
                        }
                        
                        // silence out the reel fast-spin
                        SlotView.StopReelSpinBonusSound();
                        
                        _rollupOp = StartCoroutine(PlayTotalWinRollups());
                    }
                    else if (_spinResults.IsWin)
                    {
                        _rollupOp = StartCoroutine(PlayWinRollups());
                        CheckBigWin();
                    }
                }
            }

            // Any spin that awarded free spins shows a message and waits for the trigger sound.
            // The text is "extra spins" when awarded during free spins, otherwise "triggered".
            if (freeSpinsPrev > 0)
            {
                if (freeSpinMode)
                {
                    string message;
                    if (!_slotConfig.TryGetText(SlotTextId.FreeSpinsRetriggered, out message))
                    {
                        message = "{0} EXTRA SPINS";
                    }

                    SlotView.SetMessageText(string.Format(message, freeSpinsPrev));
                }
                else
                {
                    string message;
                    if (!_slotConfig.TryGetText(SlotTextId.FreeSpinsTriggered, out message))
                    {
                        message = "{0} FREE SPINS TRIGGERED";
                    }

                    SlotView.SetMessageText(string.Format(message, freeSpinsPrev));
                }

                var sound = SlotView.PlaySound(SlotSoundId.FreeSpinsTriggered);

                yield return sound.WaitHandle;
            }

            // A respin that starts from a non-respin spin gets its own announcement. It reuses the
            // free-spins-triggered sound and waits for it to finish.
            if (_spinResults.RespinReelIndexes != null && _spinResults.SpinMode != SlotSpinModeId.Respin)
            {
                string message;
                if (!_slotConfig.TryGetText(SlotTextId.RespinTriggered, out message))
                {
                    message = "RESPIN TRIGGERED!";
                }

                SlotView.SetMessageText(message);

                var sound = SlotView.PlaySound(SlotSoundId.FreeSpinsTriggered);

                yield return sound.WaitHandle;
            }

            yield break;
        }

        /// <summary>
        /// Stops all win roll ups.
        /// </summary>
        /// <param name="stopSlotAnimations">whether to stop win animations on slot or not</param>
        public void StopWinAnimations(bool stopSlotAnimations)
        {
            // HUD rollups and the rollup coroutine are both stopped, so the coroutine can't clear
            // _winRollupPlaying or touch the HUD later.
            Hud.StopRollups();

            if (_rollupOp != null)
            {
                StopCoroutine(_rollupOp);
                _rollupOp = null;
            }

            _winRollupPlaying = false;

            // True stops every slot animation; false stops only the win animations.
            if (stopSlotAnimations)
            {
                AppTools.Console.Log(this, "Stop all");
                _slotView.StopAllAnimations();
            }
            else
            {
                AppTools.Console.Log(this, "Stop win rollups");
                _slotView.StopWinAnimations();
            }

            // Also restores the HUD state through EnableBigWinAnimation.
            EnableBigWinAnimation(false);
        }

        /// <summary>Switches into bonus wheel state.</summary>
        public void GoToBonusWheel()
        {
            // Needs at least one bonus trigger. The multiplier is trigger payout divided by wheel
            // payout, in integers: 550 / 100 gives 5. The first trigger sets the default, and the
            // last line-win trigger in the list overrides it.
            int multiplier = _spinResults.BonusTriggers[0].Payout / _spinResults.BonusWheelResult.Payout;
            foreach (var info in _spinResults.BonusTriggers)
            {
                if (info.IsLineWin)
                {
                    multiplier = info.Payout / _spinResults.BonusWheelResult.Payout;
                }
            }
            SubstateManager.SetState<BonusWheelSubstate>(new BonusWheelSubstateArgs(SlotConfig.BonusWheel, SlotConfig.BonusWheelParams, _spinResults.BonusWheelResult, _spinResults.LineBet, multiplier, SlotResources));
        }

        /// <summary>Leaves the bonus wheel and finishes the spin.</summary>
        public void CloseBonusWheel()
        {
            // SpinEnded is started before the substate switch so the bonus spin's win is credited
            // and its rollups begin while celebrating.
            StartCoroutine(SpinEnded());
            SubstateManager.SetState<CelebrationPhase>();
        }


        /// <summary>
        /// Forwards the HUD's paytable button to ShowPaytable.
        /// </summary>
        public void OnPayTablePressed()
        {
            ShowPaytable();
        }


        /// <summary>
        /// Bet level wants increment or decrement
        /// </summary> 
        public void OnBetUpDownPressed(bool isUp)
        {
        }

        /// <summary>
        /// Auto spin pressed. Spin counter is here.
        /// </summary>
        /// <param name="spinCount">Selected spin count.</param>
        public void OnAutoSpinPressed(int spinCount)
        {
            // During free spins the press is only logged. Otherwise it is passed to the active
            // substate, which must implement ILowerHudEventHandler or the direct cast throws.
            AppTools.Console.Log(this, "AutoSpin pressed (" + spinCount + ")");
            if (!IsFreeSpinMode)
            {
                ((ILowerHudEventHandler)this.SubstateManager.ActiveState).OnAutoSpinPressed(spinCount);
            }
        }
        /// <summary>
        /// Auto spin stop pressed.
        /// </summary>
        public void OnAutoSpinStopPressed()
        {
            AppTools.Console.Log(this, "AutoSpinStop pressed");
            // Stopping clears the remaining auto spins at once. The active substate is still told,
            // unless free spins are running.
            if (IsAutoSpinMode)
            {
                AutoSpinCounter = 0;
            }
            if (!IsFreeSpinMode)
            {
                ((ILowerHudEventHandler)this.SubstateManager.ActiveState).OnAutoSpinStopPressed();
            }
        }

        /// <summary>
        /// Spin button pressed
        /// </summary>
        public void OnSpinPressed()
        {
            AppTools.Console.Log(this, "Spin pressed");
            // The click sound plays only when this slot's resources provide one.
            if (null != SlotResources.GetSound(SlotSoundId.SpinButtonPressed))
                this.SlotView.PlaySound(SlotSoundId.SpinButtonPressed);
            // A manual spin press cancels any running auto spins. Unlike the auto-spin handlers,
            // this one uses a safe cast and skips substates that don't handle HUD events.
            if (IsAutoSpinMode)
            {
                AutoSpinCounter = 0;
            }
            if (!IsFreeSpinMode)
            {
                ILowerHudEventHandler handler = this.SubstateManager.ActiveState as ILowerHudEventHandler;
                if (handler != null)
                {
                    handler.OnSpinPressed();
                }
            }
        }

        /// <summary>
        /// Shows PayTable state.
        /// </summary>
        public void ShowPaytable()
        {
            // The slot view stays paused until OnActivate runs again after the paytable state is
            // popped.
            _slotView.Pause(true);
            StateManager.PushState<PayTableState>(new PayTableStateArgs(_slotConfig, _slotResources));
        }

        public override UnityAppStateFlags GetFlags()
        {
            // EnableMultipleInstances is why the static active id is guarded in OnPop.
            return UnityAppStateFlags.PushingHud | UnityAppStateFlags.EnableMultipleInstances;
        }

        /// <inheritdoc />
        protected override void OnPush(StateArgs args)
        {
            base.OnPush(args);

            // Accepts only MiniGameStateArgs. Any other type throws before the asset cache is
            // locked. The load source is chosen in order: a load operation, then a resource
            // request pair, then resources that are already built. LoadContent reads whichever one
            // was stored.
            if (args is MiniGameStateArgs)
            {
                var miniGameArgs = args as MiniGameStateArgs;
                if (miniGameArgs.LoadOp != null)
                {
                    _loadOp = miniGameArgs.LoadOp;
                }
                else if (miniGameArgs.ResourcesRequest != null)
                {
                    _resourcesRequest = miniGameArgs.ResourcesRequest;
                    _configRequest = miniGameArgs.ConfigRequest;
                }
                else
                {
                    _slotResources = miniGameArgs.SlotResources;
                }

                // The config object from the arguments is filled in place by LoadContent when
                // content comes from a load operation or resource requests.
                _slotConfig = miniGameArgs.SlotConfig;
                _slotInfo = miniGameArgs.MiniGame;

                _slotTournament = miniGameArgs.Tournament;

                _loadTime = miniGameArgs.LoadTime;
                
                _activeMiniGameId = _slotInfo.Name;
            }
            else
            {
                throw new ArgumentException("Invalid argument provided for the mini-game");
            }

            // Keeps this game's cached assets locked while the state lives. OnPop unlocks them by
            // the same name.
            GameRoot.Tools.AssetCacheManager.LockMiniGame(_activeMiniGameId, true);
        }

        /// <inheritdoc />
        protected override void OnPop()
        {
            // Unlocks by the name stored in OnPush, not by the static id, which another instance
            // may have replaced.
            GameRoot.Tools.AssetCacheManager.LockMiniGame(_slotInfo.Name, false);

            // cleanup the static id string only if it was bound to this state
            if (_activeMiniGameId == _slotInfo.Name)
            {
                _activeMiniGameId = string.Empty;
            }

            // The view and resources are disposed and cleared. The other references are only
            // nulled.
            if (_slotView != null)
            {
                _slotView.Dispose();
                _slotView = null;
            }

            if (_slotResources != null)
            {
                _slotResources.Dispose();
                _slotResources = null;
            }

            _spinResults = null;
            _slotGame = null;
            _slotConfig = null;
            base.OnPop();
        }

        /// <inheritdoc />
        protected override IEnumerator LoadContent()
        {
            // The base content loads first, because InitUi looks up HUD components in it.
            yield return base.LoadContent();

            if (_loadOp != null)
            {
                yield return _loadOp.WaitHandle;

                // On success, resources come from the asset bundle, and the config and an optional
                // tournament are parsed from the loaded data. On failure only the status text is
                // logged, and the null resources trigger the message box below.
                if (_loadOp.IsCompletedSuccessfully)
                {
                    _slotResources = GameSlotViewRoot.CreateSlotResources(_loadOp.AssetBundle, GameRoot.Tools.MiniGameSharedResources);
                    
                    // When mini-game is reloaded, its name is loaded from prefab
                    _slotConfig.FromJson(_slotResources.Config);
                    if (!string.IsNullOrEmpty(_loadOp.TournamentInfo))
                    {
                        _slotTournament.FromJson(_loadOp.TournamentInfo);
                    }
                }
                else
                {
                    Debug.LogError(_loadOp.StatusText);
                }

                // The operation is dropped once consumed, so it is only waited on during this
                // load.
                _loadOp = null;
            }
            else if (_resourcesRequest != null && _configRequest != null)
            {
                // Both requests are awaited, and resources are built only when both assets
                // arrived. Otherwise _slotResources stays null.
                yield return _resourcesRequest;
                yield return _configRequest;

                if (_resourcesRequest.asset != null && _configRequest.asset != null)
                {
                    _slotResources = GameSlotViewRoot.CreateSlotResources(_resourcesRequest.asset as GameObject, GameRoot.Tools.MiniGameSharedResources, _slotInfo.Name);
                    _slotConfig.FromJson((_configRequest.asset as TextAsset).text);
                }
            }

            // Every path that leaves resources missing ends here: a message box whose close
            // returns the player to the lobby.
            if (_slotResources == null)
            {
                AppTools.MessageBox(string.Format(GameConstants.MsgMiniGameLoadFailed, _slotInfo.DisplayName), null, PopupMessageTypeId.Ok).
                    PopupClosed += (object sender, PopupEventArgs args) => { StateManager.SetState<LobbyState>(new LobbyStateArgs(false)); };
            }
            else
            {
                // The slot game has to exist before InitUi, which reads its last outcome to place
                // the reels.
                _slotGame = GameSlotsRoot.CreateGame(_slotConfig, _slotInfo);
                InitUi();
            }
        }

        /// <inheritdoc />
        protected override void OnActivate(bool firstActivate)
        {
            base.OnActivate(firstActivate);

            // The first activation records the enter event with the load time and starts the
            // initial phase. Later activations, after a pushed state such as the paytable or a
            // popup is gone, unpause the view and resume queued work.
            if (firstActivate)
            {
                GameRoot.Tools.TrackEvent(GameEventId.MiniGameEnter, new MiniGameEnterEventArgs(_slotGame.Name, _loadTime));
                SubstateManager.SetState<InitialPhase>();
            }
            else
            {
                _slotView.Pause(false);
                ExecuteQueuedStates();
            }

            // Syncs the upper HUD balance without a rollup animation, since balance can change
            // while other states are on top.
            var upperHud = ContentManager.GetComponentRecursive<UpperHudBehaviour>(false);
            if (upperHud != null && GameRoot.Info.Player.Balance != upperHud.CreditsBalance)
            {
                // only set the balance if it differs from the one currently on the HUD.
                // this will skip resetting the balance when transitioning from PaytableState.
                upperHud.SetBalance(GameRoot.Info.Player.Balance, 0, -1, false);
            }
        }

        /// <inheritdoc />
        protected override void OnDeactivate()
        {
            base.OnDeactivate();
        }

        public ISlotGame SlotGame
        {
            get { return _slotGame; }
        }

        public ISlotConfig SlotConfig
        {
            get { return _slotConfig; }
        }

        public IGameSlotView SlotView
        {
            get { return _slotView; }
        }

        public IGameSlotResources SlotResources
        {
            get { return _slotResources; }
        }

        public ISlotSpinResults SlotSpinResults
        {
            get { return _spinResults; }
        }
        public ITournament SlotTournament
        {
            get { return _slotTournament; }
        }

        /// <summary>
        /// Stop indexes chosen in the debug console are kept and used by every later spin in place
        /// of scripted outcomes.
        /// </summary>
        private void OnDebugStateChanged(object sender, DebugConsoleEventArgs e)
        {
            _stopIndexes = e.StopIndexes;
        }

        private void InitUi()
        {
            // The lower HUD gets this slot's config and resources and routes its button events to
            // this state.
            LowerHudBehaviour lower = ContentManager.GetComponentRecursive<LowerHudBehaviour>(false);
            if (lower != null)
            {
                lower.Initialize(_slotConfig, _slotResources);
                lower.EventListener = this;
            }

            DebugConsoleBehaviour debugConsole = ContentManager.GetComponentRecursive<DebugConsoleBehaviour>(false);
            if (debugConsole != null)
            {
                debugConsole.Initialize(_slotConfig);
                debugConsole.DebugStateChanged += OnDebugStateChanged;
            }

            // Without the state view, no slot view is created, and later SlotView calls have
            // nothing to act on.
            _view = ContentManager.GetComponent<MiniGameStateView>();
            if (_view != null)
            {
                _slotView = GameSlotViewRoot.CreateSlotView(_slotConfig, _slotResources);
                _slotView.ParentTransform = _view.SlotRoot;
                // The reels start at the last stored outcome, and only transient symbol overrides
                // are restored.
                _slotView.SetReelPositions(_slotGame.LastOutcome.ReelStops);
                _slotView.SetSymbolOverrides(_slotGame.LastOutcome.SymbolOverrides.GetOverrides(SymbolTagId.Transient));

                // The tournament panel is set up only when a tournament was passed in, is enabled,
                // and the view has a root for it. This state subscribes to Finished to show the
                // reward.
                if (_slotTournament != null && _view.TournamentRoot != null && _slotTournament.IsEnabled)
                {
                    _slotView.SetEnableTournament(true);
                    var go = _view.TournamentRoot.gameObject;
                    go.SetActive(true);
                    var tournamentController = go.GetComponent<ITournamentController>();
                    _slotTournament.Finished += OnTournamentFinished;
                    tournamentController.Initialize(_slotTournament, GameRoot.Tools.ServerApi, GameRoot.Tools.FacebookApi, GameRoot.Info.Player.Id);
                }
            }
        }

        private void OnTournamentFinished(object sender, TournamentEventArgs e)
        {
            // A popup appears only for a positive reward.
            if (e.Reward > 0)
            {
                StateManager.PushState<TournamentWinRewardState>(new TournamentWinRewardStateArgs(e.Rank, e.Reward, _slotInfo.Name));
            }
        }

        private bool Spin(SlotSpinModeId spinMode, long bet)
        {
            try
            {
                var player = GameRoot.Info.Player;
                // This is While Spin is turnig, you can not change bet. We store bet for current spin.
                // HUD is free to change bet. Bet is only decreasing the balance when spin ends.
                // bet is parameter

                int[] stopIndexes = null;
                // Debug-console stops take priority. Otherwise the config may supply a scripted
                // outcome for the current spin count.
                if (_stopIndexes != null)
                {
                    stopIndexes = _stopIndexes;
                }
                else
                {
                    stopIndexes = _slotConfig.GetScriptedOutcome(player.SpinsCount);
                }

                if (spinMode == SlotSpinModeId.Respin)
                {
                    // restore the respin lock positions BEFORE spinning, so that the user
                    // can press buttons again.
                    _respinReels = _spinResults.RespinReelIndexes;
                }
                // A new spin cancels the rollup-playing flag before results are computed.
                _winRollupPlaying = false;
                _spinResults = _slotGame.Spin(new SpinParams { Bet = bet, StopIndexes = stopIndexes, RespinReelsLocked = _respinReels }, spinMode);
                AppTools.Console.Log(this, "Spin results: {0}", _spinResults, player.SpinsCount);
                foreach (var win in _spinResults.WinsSorted)
                {
                    AppTools.Console.Log(this, "{0}: {1}", win.Payrule.Type, win);
                }

                // Free spins and respins are played at no cost. Only a basic spin charges the bet,
                // and only then is the upper HUD balance updated at once.
                if (spinMode == SlotSpinModeId.FreeSpin)
                {
                    player.Spin(0, _slotGame.Name);
                }
                else if (spinMode == SlotSpinModeId.Respin)
                {
                    player.Spin(0, _slotGame.Name);
                }
                else
                {
                    player.Spin(bet, _slotGame.Name);
                    Hud.Upper.CreditsBalance = player.Balance;
                }

                // Basic spins reset the free-spin counters and the win total to this spin's
                // values. Respins reset the counters but add to the win. Free spins add any
                // retriggered spins to both the remaining and the total counts: with 5 left of 10,
                // a retrigger of 3 gives 8 left of 13.
                if (spinMode == SlotSpinModeId.Basic)
                {
                    _freeSpinCounter = _spinResults.FreeSpins;
                    _freeSpinCounterMax = _freeSpinCounter;
                    _winAmount = _spinResults.TotalWin;
                }
                else if (spinMode == SlotSpinModeId.Respin)
                {
                    _freeSpinCounter = _spinResults.FreeSpins;
                    _freeSpinCounterMax = _freeSpinCounter;
                    _winAmount += _spinResults.TotalWin;
                }
                else
                {
                    int extra = _spinResults.FreeSpins;
                    _freeSpinCounter += extra;
                    _freeSpinCounterMax += extra;
                    _winAmount += _spinResults.TotalWin;
                }

                return true;
            }
            catch (Exception ex)
            {
                // Any failure during the spin is reported and shown in a message box. The false
                // return stops callers from entering ReelSpinPhase.
                GameRoot.Tools.ProcessException(ex, null);
                AppTools.MessageBox(GameConstants.MsgMiniGameException, "Error", PopupMessageTypeId.Ok);
            }

            return false;
        }

        private void SetFreeSpinsText(int spins, int maxSpins, bool playSound = false)
        {
            // Only the reel count decides the format: when it isn't 5, the word between the
            // numbers gets a rich-text color tag.
            if (_slotConfig.NumberOfReels != 5)
            {
                SlotView.SetMessageTextEx(string.Format("{0} <color=cyan>OF</color> {1}", spins, maxSpins));
            }
            else
            {
                SlotView.SetMessageTextEx(string.Format("{0} of {1}", spins, maxSpins));
            }
            
            if (playSound)
            {
                // The optional sound is played through the audio manager on this state's game
                // object.
                AppTools.AudioManager.PlaySound(gameObject, true);
            }
        }

        private void HideFreeSpinsText()
        {
            // Clears only the Ex message line that SetFreeSpinsText writes.
            SlotView.SetMessageTextEx(string.Empty);
        }

        private void QueueState<T>() where T : RalteroState
        {
            // Duplicates are allowed; each queued entry is shown once, in order.
            _idleStates.Add(typeof(T));
        }

        private void ExecuteQueuedStates()
        {
            // Only one popup is shown per activation. The deferred NextRound runs only on an
            // activation that finds the queue empty.
            if (_idleStates.Count > 0)
            {
                ShowQueuedPopups();
                return;
            }

            if (_nextRoundOnActivate)
            {
                _nextRoundOnActivate = false;
                this.NextRound();
            }
        }

        private IEnumerator PlayWinRollups()
        {
            _winRollupPlaying = true;
            // The rollup time and level come from the latest spin's results.
            ISlotWinRollupInfo rollupInfo = _spinResults.RollupInfo;

            int freeSpinsCount = _spinResults.FreeSpins;
            bool freeSpinsTriggered = (freeSpinsCount > 0);
            // Rollups count up from zero only on a plain spin. During free spins and respins they
            // continue from the accumulated win. During free spins the upper balance is left alone
            // until the total rollup.
            bool startFromZero = !_freeSpinsMode && !_spinResults.IsRespinTriggered;

            if (_freeSpinsMode)
            {
                //no need to set balance
            }
            else
            {
                Hud.Upper.SetBalance(GameRoot.Info.Player.Balance, rollupInfo.Time, -1, false);
            }

            Hud.Lower.SetWinAmount(_winAmount, rollupInfo.Time, rollupInfo.Level, startFromZero);

            SlotView.PlayWinAnimations(rollupInfo.Level, rollupInfo.Time, freeSpinsTriggered);

            // Each awarded spin bumps the "of" total once, after a wait of FreeSpinTriggerTimeout
            // divided by the spin count. A basic spin awarding 3 gives "1 of 1", "1 of 2", "1 of
            // 3". When a free spin retriggers 3 with 8 of 13 left, it shows "5 of 11", "5 of 12",
            // "5 of 13".
            if (freeSpinsTriggered)
            {
                float animationTimeout = _slotConfig.FreeSpinTriggerTimeout / freeSpinsCount;

                int spinsCount = (_freeSpinCounterMax - _freeSpinCounter);
                if (spinsCount <= 0)
                {
                    // A zero count would read as the sequence being complete, so at least 1 is
                    // shown.
                    spinsCount = 1; // zero is "Spin Complete"
                }

                int maxSpins = (_freeSpinCounterMax - freeSpinsCount) + 1;
                for (int spins = 0; spins < freeSpinsCount; ++spins)
                {
                    SetFreeSpinsText(spinsCount, maxSpins, true);
                    yield return new WaitForSeconds(animationTimeout);
                    maxSpins++;
                }

                SlotView.SetMessageText(string.Empty);
            }
            else
            {
                yield return new WaitForSeconds(rollupInfo.Time);
            }

            // Reaching the end also ends any big-win display and clears the playing flag, unless
            // StopWinAnimations stopped the coroutine first.
            EnableBigWinAnimation(false);

            _winRollupPlaying = false;
        }

        private IEnumerator PlayTotalWinRollups()
        {
            _winRollupPlaying = true;
            // The HUD win rollup plays only if the final spin won. It always shows the accumulated
            // _winAmount, then waits the rollup time plus the auto-spin timeout.
            if (_spinResults.IsWin)
            {
                ISlotWinRollupInfo rollupInfo = _spinResults.RollupInfo;
                Hud.Lower.SetWinAmount(_winAmount, rollupInfo.Time, rollupInfo.Level, false);
                SlotView.PlayWinAnimations(rollupInfo.Level, rollupInfo.Time, (_spinResults.FreeSpins > 0));
                yield return new WaitForSeconds(rollupInfo.Time + _slotConfig.AutoSpinTimeout);
            }

            // The balance rollup length is chosen from the total win as a multiple of the last
            // spin's bet, in integers: 2500 won at a bet of 100 gives level 25.
            ISlotWinRollupInfo balanceRollupInfo = _slotConfig.GetWinRollupInfo((int)(_winAmount / _spinResults.Bet));
            Hud.Upper.SetBalance(GameRoot.Info.Player.Balance, balanceRollupInfo.Time, -1, false);
            yield return new WaitForSeconds(balanceRollupInfo.Time);

            EnableBigWinAnimation(false);
            _winRollupPlaying = false;
        }

        private void CheckBigWin()
        {
            // Compares this spin's win, not the accumulated one, with the current HUD bet, in
            // integers. At bet 100, a win of 5100 gives 51 and fires, while 5099 gives 50 and
            // doesn't.
            int bet = Hud.Lower.BetAmount;
            if ((_spinResults.TotalWin / bet) > 50)
            {
                GameRoot.Tools.TrackEvent(GameEventId.PlayerBigWin, new DataEventArgs<long>(_spinResults.TotalWin));
                EnableBigWinAnimation(true);
            }
        }

        private void EnableBigWinAnimation(bool enable)
        {
            // Without a view, neither the animation, the flag nor the HUD state changes.
            if (_view != null)
            {
                _view.BigWinAnimation.SetActive(enable);
                _bigwinAnimationPlaying = enable;
                if (enable)
                {
                    Hud.SetState(HudStateId.HudStyle1);
                }
                else
                {
                    Hud.SetState(HudStateId.Hidden);
                }
            }
        }

        private static string _activeMiniGameId = string.Empty;

        /// <summary>
        /// The win shown in summaries. Reset by basic spins and increased by free spins and respins
        /// in Spin.
        /// </summary>
        private long _winAmount;

        private int _autoSpinCounter;

        /// <summary>
        /// Free spins left to play. NextRound decrements it before each free spin.
        /// </summary>
        private int _freeSpinCounter;

        /// <summary>
        /// Total free spins awarded in the current sequence, retriggers included. Used for the "x
        /// of y" text.
        /// </summary>
        private int _freeSpinCounterMax;

        private bool _winRollupPlaying;

        private bool _freeSpinsMode;

        /// <summary>
        /// The running rollup coroutine, kept so StopWinAnimations can stop it.
        /// </summary>
        private Coroutine _rollupOp;

        private int[] _respinReels;

        /// <summary>
        /// The spin count at which the piggy bank was last queued.
        /// </summary>
        private ulong _piggySpinCount;

        // If true, Big Win Animation is being playd
        private bool _bigwinAnimationPlaying;

        // Auto Spin: Helps to know that this is the last auto spin
        private bool _isLastAutoSpin;

        private ISlotConfig _slotConfig;

        private IMiniGameSummary _slotInfo;

        private ISlotGame _slotGame;
        private ITournament _slotTournament;
        private ISlotSpinResults _spinResults;
        private IGameSlotResources _slotResources;
        private IGameSlotView _slotView;
        /// <summary>
        /// Popup state types waiting to be shown, first in, first out.
        /// </summary>
        private List<Type> _idleStates = new List<Type>();

        /// <summary>
        /// Set only through the debug console, and never cleared here once set.
        /// </summary>
        private int[] _stopIndexes;

        /// <summary>
        /// Set when NextRound is deferred for popups, and consumed by ExecuteQueuedStates.
        /// </summary>
        private bool _nextRoundOnActivate;

        private int _activeMiniGameIndex = 0;

        // load time
        private float _loadTime;

        private MiniGameStateView _view;
        /// <summary>
        /// At most one load source is used. LoadContent clears the load operation after use but
        /// keeps the requests.
        /// </summary>
        private MiniGameLoadOperation _loadOp;
        private ResourceRequest _resourcesRequest;
        private ResourceRequest _configRequest;
    }
}
