/*
 * Declares how asset bundle descriptors are looked up by name and quality tier, along with the
 * quality enum and an internal credits and weight pair.
 */
namespace BelriTra
{
    public interface IAssetManager : IJsonSerializable
    {
        IAssetBundleInfo[] GetSharedAssets(AssetQualityId quality);

        IAssetBundleInfo GetAssetInfo(string assetName);
        IAssetBundleInfo GetAssetInfo(string assetName, AssetQualityId quality);
    }

    public interface IAssetBundleInfo
    {
        string Name { get; }
        string Hash { get; }
        uint Crc { get; }
    }

    public enum AssetQualityId
    {
        Default,
        High,
        Low,
        Medium,
        Extra,
        /// <summary>
        /// Max is an alias with the same underlying value as Extra, not a separate tier.
        /// </summary>
        Max = Extra
    }

    internal struct BonusCreditsData
    {
        public int Credits;
        public int Weight;
    }
}
