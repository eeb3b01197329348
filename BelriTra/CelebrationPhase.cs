/*
 * Win display phase: on first activation, a multiline win shows all paylines before the phase
 * moves on; any other result goes straight to InformationPhase. Pressing spin during a win rollup
 * stops it and jumps to InformationPhase; otherwise it starts the next round.
 */
using System.Collections;
using PrineFen.Foundation;
using UnityEngine;

namespace BelriTra
{
  public sealed class CelebrationPhase : GamePhase
  {
    #region GamePhase
    public override void OnSpinPressed()
    {
      base.OnSpinPressed();

      if (Game.IsWinRollupPlaying)
      {
        // Пропускаем рисунок выигрыша.
        Game.StopWinAnimations(false);
        StateManager.SetState<InformationPhase>();
      }
      else
        Game.NextRound();
    }

    protected override void OnActivate(bool firstActivate)
    {
      base.OnActivate(firstActivate);

      if (firstActivate)
      {
        if (SlotSpinResults.IsMultilineWin)
          StartCoroutine(ShowAllPaylines());
        else
          StateManager.SetState<InformationPhase>();
      }
    }
    #endregion

    #region Coroutine
    IEnumerator ShowAllPaylines()
    {
      AppTools.Console.Log(this, "SlotView.ShowAllPaylines");
      // Waits until the payline display reports completion through its WaitHandle.
      yield return SlotView.ShowAllPaylines(SlotSpinResults.Wins).WaitHandle;

      if (Game.IsWinRollupPlaying)
      {
        StateManager.SetState<InformationPhase>();
      }
      else if (false == Game.IsNextRound)
      {
        StateManager.SetState<InformationPhase>();
      }
      else
      {
        // When another round follows and no rollup is playing, the phase waits the auto-spin
        // timeout and then starts that round.
        yield return new WaitForSeconds(SlotConfig.AutoSpinTimeout);
        Game.NextRound();
      }
    }
    #endregion
  }
}
