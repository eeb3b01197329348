/*
 * Declares how a win rollup is shown: its time, level, animation flags and sound.
 */
namespace BelriTra
{
	public interface ISlotWinRollupInfo
	{
		float Time { get; }

		int Level { get; }

		WinRollupAnimationId Animation { get; }

		WinRollupSoundId Sound { get; }
	}
}
