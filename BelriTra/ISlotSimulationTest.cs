/*
 * Declares a disposable simulation runner whose Run takes a spin count and bet (default 1) or full
 * settings.
 */
using System;

namespace BelriTra
{
	public interface ISlotSimulationTest : IDisposable
	{
		event EventHandler<SlotSimulationEventArgs> SpinCompleted;

		ISlotSimulationResults Run(int spinCount, int bet = 1);

		ISlotSimulationResults Run(SimulationSettings settings);

		ISlotGame Game { get; }
	}
}
