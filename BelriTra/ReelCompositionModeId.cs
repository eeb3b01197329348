/*
 * Declares reel layout modes, with Default as zero so an unset value means Default.
 */
namespace BelriTra
{
	public enum ReelCompositionModeId
	{
		Default = 0,
		Wide,
		ThreeReelsView
	}
}
