using System;

namespace BelriTra
{
	/// <summary>
	/// Reel stops entered in the debug console; null means the spins are random again.
	/// </summary>
	public class DebugConsoleEventArgs : EventArgs
	{
		public DebugConsoleEventArgs(int[] stopIndexes)
		{
			StopIndexes = stopIndexes;
		}

		public int[] StopIndexes { get; private set; }
	}
}
