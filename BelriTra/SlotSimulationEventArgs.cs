/*
 * Declares event data for a simulation spin: a trial index and spin results, settable only within
 * the assembly.
 */
using System;

namespace BelriTra
{
	public class SlotSimulationEventArgs : EventArgs
	{
		public int TrialIndex { get; internal set; }

		public ISlotSpinResults SpinResults { get; internal set; }
	}
}
