/*
 * Stops the reels of a spin one by one, picking a stop animation for each reel from the spin
 * results, then plays nudge and variable-wild animations and passes control to SwitchNext. The
 * first activation starts the StopReels coroutine and keeps a handle to it. If the player presses
 * spin to stop all reels, the SpinPhase base calls OnStopAllReels, which halts that coroutine.
 * This keeps the reel-by-reel stop and the stop-all path from both driving the reels and both
 * calling SwitchNext.
 */
using System;
using System.Collections;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;
using UnityEngine;

namespace BelriTra
{
    public sealed class AnticipationPhase : SpinPhase
    {
        #region Private Fields
        /// <summary>
        /// Handle to the running StopReels coroutine, used by OnStopAllReels to halt it; null
        /// before the first activation and after it was stopped.
        /// </summary>
        private IEnumerator _stopReelsRoutine;
        #endregion

        #region Constructors
        public AnticipationPhase()
        {

        }
        #endregion

        #region SpinPhase Implementation
        protected override void OnStopAllReels()
        {
            base.OnStopAllReels();

            if (_stopReelsRoutine != null)
            {
                StopCoroutine(_stopReelsRoutine);
                _stopReelsRoutine = null;
            }
        }
        #endregion

        #region UnityAppSubstate Implementation
        protected override void OnActivate(bool firstActivate)
        {
            base.OnActivate(firstActivate);

            // Only the first activation starts the reel sequence, so a later reactivation does not
            // stop the reels a second time.
            if (firstActivate)
            {
                _stopReelsRoutine = StopReels();
                StartCoroutine(_stopReelsRoutine);
            }
        }

        protected override void OnDeactivate()
        {
            base.OnDeactivate();
        }
        #endregion

        #region Private Methods
        private IEnumerator StopReels()
        {
            // Reset for each reel, so a reel without tease symbols logs no list.
            string symbolInfo = string.Empty;
            var slotReels = SlotConfig.Reels;
            // countScatter counts the reels so far that hold an anticipation symbol. batteryActive
            // latches once a reel without one follows two or more that had one, and stays set for
            // the remaining reels.
            var countScatter = 0;
            var batteryActive = false;

            for (var i = 0; i < slotReels.Length; i++)
            {
                var stopAnimationId = ReelStopAnimationId.None;
                symbolInfo = string.Empty;

                var teaseSymbols = SlotSpinResults.GetTeaseSymbols(i, out bool hasBonusSymbol);

                // The anticipation path runs on every reel of a five-reel slot and only on the
                // last reel of a three-reel slot, so with 3 reels, reels 0 and 1 take the plain
                // tease branch below.
                if ((slotReels.Length == 3 && i == slotReels.Length - 1) || slotReels.Length == 5)
                {
                    var anticipationSymbols = SlotSpinResults.GetAnticipationSymbols();

                    if (anticipationSymbols != null)
                    {
                        var slotSymbol = Array.Find(anticipationSymbols, s => s.ReelIndex == i);
                        if (slotSymbol != null)
                        {
                            countScatter++;                            
                        }
                        else if (countScatter >= 2)
                        {
                            batteryActive = true;
                        }
                    }

                    // After more than two scatter reels, after the latch is set, or on the last
                    // reel, a late stop is chosen only for the last reel with tease symbols; every
                    // other reel gets NoTease. Example with 5 reels and anticipation symbols on
                    // reels 0, 1 and 2: at reel 2 countScatter becomes 3, so reels 2 and 3 get
                    // NoTease and reel 4 gets a late stop if it has tease symbols.
                    if (anticipationSymbols != null && (countScatter > 2 || batteryActive || i == slotReels.Length - 1))
                    {
                        if (teaseSymbols != null && i == slotReels.Length - 1)
                        {
                            if (hasBonusSymbol)
                                stopAnimationId = ReelStopAnimationId.StopBonusSymbolLate;
                            else
                                stopAnimationId = ReelStopAnimationId.StopSymbolLate;
                        }
                        else
                        {
                            stopAnimationId = ReelStopAnimationId.NoTease;
                        }
                    }
                    else if (SlotSpinResults.IsBonusWin && i == slotReels.Length - 1)
                    {
                        stopAnimationId = ReelStopAnimationId.StopBonusLateSlow;
                    }
                    else if (teaseSymbols != null)
                    {
                        // A teased reel on the anticipation path uses the Normal variants, while
                        // reels outside that path use plain Stop or StopBonus.
                        var teaseSlotSymbol = Array.Find(teaseSymbols, s => s.ReelIndex == i);
                        if (teaseSlotSymbol != null)
                        {
                            if (teaseSlotSymbol.IsBonus)
                                stopAnimationId = ReelStopAnimationId.StopBonusNormal;
                            else
                                stopAnimationId = ReelStopAnimationId.StopNormal;
                        }
                    }
                }
                else if (teaseSymbols != null)
                {
                    var teaseSlotSymbol = Array.Find(teaseSymbols, s => s.ReelIndex == i);
                    if (teaseSlotSymbol != null)
                    {
                        if (teaseSlotSymbol.IsBonus)
                            stopAnimationId = ReelStopAnimationId.StopBonus;
                        else
                            stopAnimationId = ReelStopAnimationId.Stop;
                    }
                }


                // Builds a comma-separated list of the tease symbol names for the log line, e.g.
                // ", tease symbols: [A, B]".
                if (teaseSymbols != null)
                {
                    symbolInfo = ", tease symbols: [";

                    for (var k = 0; k < teaseSymbols.Length; k++)
                    {
                        if (k > 0)
                        {
                            symbolInfo += ", ";
                        }

                        symbolInfo += teaseSymbols[k].Name;
                    }

                    symbolInfo += "]";
                }


                AppTools.Console.Log(this, "SlotView.StopReel #{0} at stop {1} ({2}){3}", i, SlotSpinResults.Outcome.ReelStopsInitial[i], stopAnimationId, symbolInfo);
                // Each reel stops at its initial stop, and the loop waits for that animation
                // before playing tease animations and moving to the next index, so reels stop in
                // index order.
                var asyncReelAnimation = SlotView.StopReel(i, SlotSpinResults.Outcome.ReelStopsInitial[i], stopAnimationId);
                yield return asyncReelAnimation.WaitHandle;

                SlotView.PlayTeaseAnimations(teaseSymbols);
            }

            // The nudge animations get the final ReelStops, while the reels were stopped at
            // ReelStopsInitial, so they run only after every reel has stopped.
            if (SlotSpinResults.IsNudgeTriggered)
            {
                AppTools.Console.Log(this, "SlotView.PlayNudgeAnimations");
                var asyncNudge = SlotView.PlayNudgeAnimations(SlotSpinResults.Outcome.ReelStops);
                yield return asyncNudge.WaitHandle;
            }

            if (SlotSpinResults.IsVariableWildTriggered)
            {
                AppTools.Console.Log(this, "SlotView.PlayVariableWildAnimations");
                var asyncAnimation = SlotView.PlayVariableWildAnimations(SlotSpinResults.VariableWilds, true);
                yield return asyncAnimation.WaitHandle;
            }

            // SwitchNext chooses between the bonus wheel, celebration, the next auto round or the
            // bet phase.
            yield return StartCoroutine(SwitchNext());
        }   
        #endregion
    }
}
