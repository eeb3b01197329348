/*
 * Declares rollup sounds, with Default as zero and Rollup_01 through Rollup_05 as 1 to 5.
 */
namespace BelriTra
{
	public enum WinRollupSoundId
	{
		Default = 0,
		Rollup_01,
		Rollup_02,
		Rollup_03,
		Rollup_04,
		Rollup_05
	}
}
