/*
 * Keeps the store catalog as a list of items plus a sale flag and a bonus percentage, rebuilt in
 * full from a JSON config by FromJson or FromNode. Lookups by product id scan the list in order.
 * Items made by Add get an id from their position, which the config may override.
 */
using System.Collections;
using System.Collections.Generic;

using PrineFen.Foundation.Serialization;

namespace BelriTra
{
    /// <summary>
    /// Store catalog loaded from the store config; items keep the config's order.
    /// </summary>
    internal class StoreInfo : IStoreInfo
    {
        private readonly List<IStoreItem> _items = new List<IStoreItem>();

        private bool  _isSale;
        private float _percentOfBonuses;

        public int NumberOfItems => _items.Count;

        /// <summary>
        /// Linear search returning the first item with that product id, or null; with duplicate ids
        /// the earlier one wins, and Contains and IsPostPurchaseProduct inherit that.
        /// </summary>
        public IStoreItem this[string productId] => _items.Find(item => item.ProductId == productId);

        public bool IsSale => _isSale;

        public float PercentOfBonuses => _percentOfBonuses;

        public IStoreItem Add(string productId, StoreItemTagId tag, int credits = 0)
        {
            // The default id is one-based by position, so the third item added gets 3; the item is
            // built with a reference to this catalog.
            StoreItem item = new StoreItem(this) { Id = _items.Count + 1, ProductId = productId, Tag = tag, BaseCredits = credits };
            _items.Add(item);
            return item;
        }

        public bool IsPostPurchaseProduct(string productName)
        {
            IStoreItem item = this[productName];
            return item != null && item.IsPostPurchase;
        }

        public bool Contains(string productId)
        {
            return this[productId] != null;
        }

        public void Clear()
        {
            _items.Clear();
            _isSale = false;
            _percentOfBonuses = 0f;
        }

        public void FromJson(string jsonData)
        {
            IDataNode root = Json.DeserializeNode(jsonData);
            FromNode(root);
        }

        /// <summary>
        /// Replaces the catalog; a null or non-object root leaves it empty.
        /// </summary>
        public void FromNode(IDataNode node)
        {
            Clear();
            if (node != null && node.IsClass)
            {
                _isSale           = node.Attributes.GetBoolean("isSale", false);
                _percentOfBonuses = node.Attributes.GetSingle("percentOfBonuses", 0f);

                IDataNode items = node["items"];
                // A missing items node leaves the catalog with only the top-level flags.
                for (int i = 0; items != null && i < items.ChildNodesCount; ++i)
                {
                    IDataNodeAttributes attributes = items[i].Attributes;
                    // Missing fields fall back to an empty product id, tag None and zero credits.
                    StoreItem item = (StoreItem)Add(attributes.GetString("productId", string.Empty),
                        (StoreItemTagId)attributes.GetEnum("tag", typeof(StoreItemTagId), StoreItemTagId.None), attributes.GetInt32("credits", 0));
                    // An explicit id in the config replaces the positional one and is taken as
                    // given, with no check against other items.
                    item.Id = attributes.GetInt32("id", item.Id);

                    IDataNode postPurchase = items[i]["postPurchase"];
                    // Only an object-valued postPurchase node attaches post-purchase info, read
                    // from its multipliers and weights attributes.
                    if (postPurchase != null && postPurchase.IsClass)
                    {
                        item.PostPurchaseInfo = new StorePostPurchaseInfo()
                        {
                            Product     = item,
                            Multipliers = postPurchase.Attributes.GetSingleArray("multipliers", 0f),
                            Weights     = postPurchase.Attributes.GetInt32Array("weights", 0)
                        };
                    }
                    // Post-purchase offers stay out of the store list unless the config says
                    // otherwise.
                    item.ShowInStore = attributes.GetBoolean("showInStore", !item.IsPostPurchase);
                }
            }
        }

        public IEnumerator<IStoreItem> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _items.GetEnumerator();
        }
    }
}
