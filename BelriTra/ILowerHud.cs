/*
 * Defines the bottom slot HUD: pay-table, bet, auto-spin, spin and game-switch buttons, with
 * presses reported to the ILowerHudEventHandler held in EventListener, plus bet, win and
 * spins-left values and win rollups.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BelriTra
{
    public interface ILowerHudEventHandler
    {
        void OnPayTablePressed();
        /// <summary>
        /// A single callback serves both bet buttons, told apart by isUp.
        /// </summary>
        void OnBetUpDownPressed(bool isUp);
        void OnAutoSpinPressed(int spinCount);
        void OnAutoSpinStopPressed();
        void OnSpinPressed();
    }

	public interface ILowerHud : IHudElement
	{
        ILowerHudEventHandler EventListener { get; set; }

        Button PayTableButton { get; }
        Button BetDownButton { get; }
        Button BetUpButton { get; }
        Button AutoSpinButton { get; }
        Button AutoSpinStopButton { get; }
        Button SpinButton { get; }

        int BetAmount { get; set; }
        long WinAmount { get; set; }
		int SpinsLeft { get; set; }

        void SetWinAmount(long winAmount, float rollupTime = 0.0f, int intensityLevel = 0, bool isStartFromZero = false);
        void SetWinAmountWithDelay(long winAmount, float delayTime, bool isStartFromZero = false);
        void StopRollups();

        Button PrevGameButton { get; }
        Button NextGameButton { get; }
    }
}
