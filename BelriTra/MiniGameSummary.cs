namespace BelriTra
{
    /// <summary>
    /// One mini-game entry as read by MiniGameCollection; its bundle is looked up by
    /// AssetBundleName at the requested quality.
    /// </summary>
    internal class MiniGameSummary : IMiniGameSummary
    {
        private readonly IAssetManager _assets;

        public MiniGameSummary(IAssetManager assets)
        {
            _assets = assets;
        }

        public int Id { get; set; }
        public int SlotEngineVersionId { get; set; }
        public string Name { get; set; }
        public MiniGameTypeId Type { get; set; }
        public int PlayerLevel { get; set; }
        public string DisplayName { get; set; }
        public string ConfigName { get; set; }
        public string AssetBundleName { get; set; }
        public bool Enabled { get; set; }

        public IAssetBundleInfo GetAssetInfo(AssetQualityId quality)
        {
            return _assets.GetAssetInfo(AssetBundleName, quality);
        }
    }
}
