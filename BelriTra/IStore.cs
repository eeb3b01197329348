/*
 * Models the in-app store: a catalogue of items keyed by product id and loaded from JSON, with
 * sale and bonus-percentage values and post-purchase offers. Each item splits its credits into
 * base and bonus and carries a display tag, a price and a price tag.
 */
using PrineFen.Foundation.Serialization;

namespace BelriTra
{
    public interface IStoreInfo : IJsonSerializable, System.Collections.Generic.IEnumerable<IStoreItem>
    {
        int NumberOfItems { get; }
        IStoreItem this[string productId] { get; }
        bool IsSale { get; }
        float PercentOfBonuses { get; }
        /// <summary>
        /// When credits is not given it defaults to 0.
        /// </summary>
        IStoreItem Add(string productId, StoreItemTagId tag, int credits = 0);
        bool IsPostPurchaseProduct(string productName);
        bool Contains(string productId);
        void Clear();
    }

    public interface IStoreItem
    {
        int Id { get; }
        string ProductId { get; }
        int BaseCredits { get; }
        int BonusCredits { get; }
        int TotalCredits { get; }
        StoreItemTagId Tag { get; }
        bool ShowInStore { get; }
        bool IsPostPurchase { get; }

        /// <summary>
        /// Price and PriceTag are the only writable members of a store item.
        /// </summary>
        decimal Price { get; set; }
        string PriceTag { get; set; }
        IStorePostPurchaseInfo PostPurchaseInfo { get; }
    }

    public enum StoreItemTagId
    {
        None,
        Popular,
        BestValue,
        Special
    }

    public interface IStorePostPurchaseInfo
    {
        IStoreItem Product { get; }
        float[] Multipliers { get; }
        int[] Weights { get; }
    }
}
