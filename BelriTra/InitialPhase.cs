/*
 * On first activation, logs the last outcome and switches straight to BetPhase.
 */
using BelriTra;
using PrineFen.Foundation;
using UnityEngine;

namespace BelriTra
{
  public sealed class InitialPhase : GamePhase
  {
    protected override void OnActivate(bool firstActivate)
    {
      base.OnActivate(firstActivate);

      if (firstActivate)
      {
        AppTools.Console.Log(this, "Initial slot position: {0}", SlotGame.LastOutcome);
        StateManager.SetState<BetPhase>();
      }
    }
  }
}
