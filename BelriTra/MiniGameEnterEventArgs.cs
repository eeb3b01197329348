using System;

namespace BelriTra
{
	/// <summary>
	/// The mini-game entered and how long it took to load, in seconds (0 when the entry starts).
	/// </summary>
	public class MiniGameEnterEventArgs : EventArgs
	{
		public MiniGameEnterEventArgs(string miniGameId, float loadTime)
		{
			MiniGameId = miniGameId;
			LoadTime = loadTime;
		}

		public string MiniGameId { get; private set; }

		public float LoadTime { get; private set; }
	}
}
