namespace BelriTra
{
    /// <summary>
    /// Bonus credits follow the store's sale: PercentOfBonuses percent of the base credits while
    /// the sale is on, none otherwise.
    /// </summary>
    internal class StoreItem : IStoreItem
    {
        private readonly IStoreInfo _store;

        public StoreItem(IStoreInfo store)
        {
            _store = store;
            ShowInStore = true;
        }

        public int Id { get; set; }
        public string ProductId { get; set; }
        public int BaseCredits { get; set; }
        public StoreItemTagId Tag { get; set; }
        public bool ShowInStore { get; set; }
        public decimal Price { get; set; }
        public string PriceTag { get; set; }
        public IStorePostPurchaseInfo PostPurchaseInfo { get; set; }

        // Example: 10000 base credits at a 20 percent sale give 2000.
        public int BonusCredits => _store.IsSale ? (int)(BaseCredits * _store.PercentOfBonuses / 100f) : 0;

        public int TotalCredits => BaseCredits + BonusCredits;

        public bool IsPostPurchase => PostPurchaseInfo != null;
    }
}
