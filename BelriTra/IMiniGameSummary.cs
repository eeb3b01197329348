/*
 * Describes one mini-game's identity, type, required player level and display data, with a
 * writable Enabled flag and asset info per quality tier.
 */
namespace BelriTra
{
    public interface IMiniGameSummary
    {
		int Id { get; }
		int SlotEngineVersionId { get; }
        string Name { get; }
        MiniGameTypeId Type { get; }
        int PlayerLevel { get; }

        string DisplayName { get; }
        string ConfigName { get; }
        bool Enabled { get; set; }

        IAssetBundleInfo GetAssetInfo(AssetQualityId quality);
    }

    public enum MiniGameTypeId
    {
        Default,
        Placeholder,
        BuzzBuzzBuzz,
        /// <summary>
        /// Slot is an alias of Default, so the two names compare equal.
        /// </summary>
        Slot = Default
    }
}
