/*
 * Keeps a table of asset bundle records, keyed by bundle name and filled from the "assetbundles"
 * list of a JSON document. The same table answers name lookups and lobby-asset queries. Low
 * quality is expressed by the "_lq" suffix on bundle names. Each load first clears the table, so
 * it holds only the most recent document.
 */
using System;
using System.Collections.Generic;

using PrineFen.Foundation.Serialization;

namespace BelriTra
{
    internal class AssetManager : IAssetManager, IJsonSerializable
    {
        /// <summary>
        /// Scans every record whose key starts with "lobby_". For Low quality it keeps only names
        /// ending in "_lq"; for any other quality it keeps only names without that suffix. So
        /// "lobby_bg_lq" is returned for Low and "lobby_bg" for the rest.
        /// </summary>
        public IAssetBundleInfo[] GetSharedAssets(AssetQualityId quality)
        {
            List<IAssetBundleInfo> assets = new List<IAssetBundleInfo>();
            if (quality == AssetQualityId.Low)
            {
                foreach (var pair in _assets)
                {
                    if (pair.Key.StartsWith("lobby_") && pair.Key.EndsWith("_lq"))
                    {
                        assets.Add(pair.Value);
                    }
                }
            }
            else
            {
                foreach (var pair in _assets)
                {
                    if (pair.Key.StartsWith("lobby_") && !pair.Key.EndsWith("_lq"))
                    {
                        assets.Add(pair.Value);
                    }
                }
            }
            return assets.ToArray();
        }

        /// <summary>
        /// A name that is not in the table still gets a record back. That record carries only the
        /// name, with a null Hash and a Crc of 0, so callers never receive null.
        /// </summary>
        public IAssetBundleInfo GetAssetInfo(string assetName)
        {
            IAssetBundleInfo asset;
            if (_assets.TryGetValue(assetName, out asset))
            {
                return asset;
            }
            return new AssetBundleInfo() { Name = assetName };
        }

        /// <summary>
        /// Example: "slot_a" asked for at Low quality is looked up as "slot_a_lq"; at any other
        /// quality it stays "slot_a".
        /// </summary>
        public IAssetBundleInfo GetAssetInfo(string assetName, AssetQualityId quality)
        {
            return GetAssetInfo(assetName + GetQualityPostfix(quality));
        }

        public void FromJson(string jsonData)
        {
            IDataNode root = Json.DeserializeNode(jsonData);
            FromNode(root);
        }

        public void FromNode(IDataNode node)
        {
            // The table is cleared before the null check, so a null node leaves the manager empty.
            _assets.Clear();
            if (node != null)
            {
                LoadAssets(node["assetbundles"]);
            }
        }

        private void LoadAssets(IDataNode node)
        {
            if (node != null)
            {
                foreach (IDataNode child in node)
                {
                    AssetBundleInfo assetInfo = new AssetBundleInfo()
                    {
                        Name = child.Attributes.GetString("assetBundle", string.Empty),
                        Hash = child.Attributes.GetString("hash", null),
                        Crc = child.Attributes.GetUInt32("crc", 0)
                    };

                    // Entries without a bundle name are skipped. When a name repeats, the first
                    // entry wins, because Dictionary.Add would throw on a duplicate key.
                    if (!string.IsNullOrEmpty(assetInfo.Name) && !_assets.ContainsKey(assetInfo.Name))
                    {
                        _assets.Add(assetInfo.Name, assetInfo);
                    }
                }
            }
        }

        private string GetQualityPostfix(AssetQualityId quality)
        {
            if (quality == AssetQualityId.Low)
            {
                return "_lq";
            }
            return string.Empty;
        }

        private Dictionary<string, IAssetBundleInfo> _assets = new Dictionary<string, IAssetBundleInfo>();
    }
}
