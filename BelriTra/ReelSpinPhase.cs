/*
 * Starts the reels for a spin. It chooses the HUD state from the spin mode, and only normal spins
 * reset the win meter after a delay. It applies grey-background symbol overrides, clears the
 * message and spins the reels, passing the respin reel indexes for respins. While the phase is
 * active, Update counts time and moves to AnticipationPhase once spin plus acceleration time has
 * passed.
 */
using PrineFen.Foundation;
using UnityEngine;

namespace BelriTra
{
  public sealed class ReelSpinPhase : SpinPhase
  {   
    float _timer;
    #region SpinPhase
    protected override void OnStopAllReels()
    {
      base.OnStopAllReels();

      // Adding frame times to float.MinValue leaves it far below any threshold, so after the reels
      // stop, Update no longer switches to AnticipationPhase.
      _timer = float.MinValue;
    }

    protected override void OnActivate(bool firstActivate)
    {
      base.OnActivate(firstActivate);

      if (firstActivate)
      {
        if (SlotSpinResults.SpinMode == SlotSpinModeId.Respin)
          Game.Hud.SetState(HudStateId.Respin);
        else if (SlotSpinResults.SpinMode == SlotSpinModeId.FreeSpinRespin)
          Game.Hud.SetState(HudStateId.FreeRespin);
        else
        {
          Game.Hud.SetState(HudStateId.Roll);
          Game.Hud.Lower.SetWinAmountWithDelay(0, SlotConfig.WinMeterResetTimeout, false);
        }
        
        AppTools.Console.Log(this, "SlotView.Spin: mode={0}", SlotSpinResults.SpinMode);
        SlotView.SetSymbolOverrides(SlotSpinResults.Outcome.SymbolOverrides.GetOverrides(SymbolTagId.ReelsSpinGreyBackground));
        SlotView.SetMessageText(string.Empty);

        if(SlotSpinResults.SpinMode==SlotSpinModeId.Respin)
          SlotView.Spin(SlotSpinModeId.Respin, Game.RespinReelIndexes);
        else
          SlotView.Spin(SlotSpinResults.SpinMode);
      }
    }

    protected override void OnDeactivate()
    {
      base.OnDeactivate();
    }
    #endregion

    #region Unity
    void Update()
    {
      if (IsActive)
      {
        // Accumulates time only while this phase is active. For example, a spin time of 2 and an
        // acceleration time of 0.5 switch the phase after more than 2.5 s.
        _timer += Time.deltaTime;

        if (_timer > SlotConfig.ReelParams.SpinTime + SlotConfig.ReelParams.AccelerationTime)
        {
          StateManager.SetState<AnticipationPhase>();
        }
      }
    }
    #endregion
  }
}
