/*
 * Declares combinable rollup animations, so CoinFountain | Fireworks gives 3 and Default (0) means
 * no flag set.
 */
using System;

namespace BelriTra
{
	[Flags]
	public enum WinRollupAnimationId
	{
		Default = 0,
		CoinFountain = 1,
		Fireworks = 2
	}
}
