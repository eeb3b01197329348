/*
 * Settles the result of a spin. On first activation it switches the HUD to the Spin state unless
 * free spins or a big-win animation are running. It then starts two independent coroutines. One
 * waits for win rollups to end and then either auto-starts the next round after a timeout or shows
 * queued popups. The other shows winning paylines and then returns to BetPhase unless auto-spin is
 * on.
 */
using System.Collections;
using PrineFen.Foundation;
using UnityEngine;

namespace BelriTra
{
  public sealed class InformationPhase : StartPhase
  {
    #region GamePhase
    public override void OnSpinPressed()
    {
      base.OnSpinPressed();

      if (Game.IsWinRollupPlaying)
      {
        // Пропускаем рисунок выигрыша.
        Game.StopWinAnimations(false);
      }
      else
        Game.NextRound();
    }

    protected override void OnActivate(bool firstActivate)
    {
      base.OnActivate(firstActivate);

      if (firstActivate)
      {
        // При условии, что в данный момент не фриспины и не биг вин анимация, переключаем на регулярный хэдир.
        if (!Game.IsFreeSpinMode && !Game.IsBigWinAnimationPlaying)
          Game.Hud.SetState(HudStateId.Spin);
        StartCoroutine(WaitForWinRollups());
        StartCoroutine(ShowPaylines());
      }
    }
    #endregion

    #region Coroutine
    /// <summary>
    /// Подсчет выигрышей.
    /// </summary>
    IEnumerator WaitForWinRollups()
    {
      // Polls once per frame until no rollup is playing.
      while (Game.IsWinRollupPlaying)
        yield return new WaitForEndOfFrame();
      if (Game.IsNextRound)
      {
        yield return new WaitForSeconds(SlotConfig.AutoSpinTimeout);
        Game.NextRound();
      }
      else
        Game.ShowQueuedPopups();
    }

    IEnumerator ShowPaylines()
    {
      if (SlotSpinResults.IsMultilineWin)
      {
        AppTools.Console.Log(this, "SlotView.ShowPaylines");
        // Multiline wins show every winning line in the sorted order. A single win shows only the
        // first entry, and the second argument follows the slot's multiline setting.
        yield return SlotView.ShowPaylines(SlotSpinResults.WinsSorted, true).WaitHandle;
      }
      else if (SlotSpinResults.IsWin && SlotSpinResults.Wins.Length > 0)
      {
        if (SlotConfig.IsMultiline)
        {
          AppTools.Console.Log(this, "SlotView.ShowSinglePayline");
          yield return SlotView.ShowSinglePayline(SlotSpinResults.Wins[0], true, true).WaitHandle;
        }
        else
        {
          AppTools.Console.Log(this, "SlotView.ShowSinglePayline");
          yield return SlotView.ShowSinglePayline(SlotSpinResults.Wins[0], false, true).WaitHandle;
        }
      }

      // In auto-spin mode the phase stays here, and WaitForWinRollups starts the next round
      // instead.
      if (!Game.IsAutoSpinMode)
      {
        StateManager.SetState<BetPhase>();
      }
    }
    #endregion
  }
}
