namespace BelriTra
{
    /// <summary>
    /// Multiplier game offered after buying Product; GameSlotsRoot.CreateGame draws a multiplier
    /// index by Weights.
    /// </summary>
    internal class StorePostPurchaseInfo : IStorePostPurchaseInfo
    {
        public IStoreItem Product { get; set; }
        public float[] Multipliers { get; set; }
        public int[] Weights { get; set; }
    }
}
