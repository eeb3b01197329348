/*
 * Plain data record for one asset bundle: its name, hash and CRC.
 */
namespace BelriTra
{
    internal class AssetBundleInfo : IAssetBundleInfo
    {
        public string Name { get; set; }
        public string Hash { get; set; }
        public uint Crc { get; set; }
    }
}
