/*
 * Builds the list of mini games from the "miniGames" array of a JSON document. Each entry becomes
 * a summary object that shares the asset manager passed to the constructor. Missing display,
 * config and asset bundle names fall back to the game name. Disabled entries are dropped unless
 * they are placeholders. The list is stored as one array that lookups, counting and enumeration
 * all read, and a null array is treated as empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using PrineFen.Foundation;
using PrineFen.Foundation.Serialization;

namespace BelriTra
{
    internal class MiniGameCollection : IMiniGameCollection, IJsonSerializable
    {
        private readonly IAssetManager _assets;
        private IMiniGameSummary[] _miniGames;

        /// <summary>
        /// Plain flag. Loading and clearing the list do not change it.
        /// </summary>
        public bool MiniGamesUnlocked { get; set; }

        public MiniGameCollection(IAssetManager assets)
        {
            _assets = assets;
        }

        /// <summary>
        /// Matches on Name, not Id, and returns the first match or null. A null or empty id returns
        /// null without searching.
        /// </summary>
        public IMiniGameSummary Get(string miniGameId)
        {
            if (_miniGames != null && !(string.IsNullOrEmpty(miniGameId)))
            {
                return Array.Find<IMiniGameSummary>(_miniGames, (IMiniGameSummary game) => { return game.Name == miniGameId; });
            }
            return null;
        }

        public bool Contains(string miniGameId)
        {
            if (_miniGames != null && !string.IsNullOrEmpty(miniGameId))
            {
                return Array.Exists<IMiniGameSummary>(_miniGames, (IMiniGameSummary game) => { return game.Name == miniGameId; });
            }
            return false;
        }

        public void Clear()
        {
            _miniGames = null;
        }

        public void FromJson(string jsonData)
        {
            IDataNode root = Json.DeserializeNode(jsonData);
            if (root != null)
            {
                // Only the "miniGames" child of the root is loaded. A null root leaves the current
                // list unchanged.
                FromNode(root["miniGames"]);
            }
        }

        public void FromNode(IDataNode node)
        {
            // A null node leaves the previous list in place. Any non-null node, even an empty one,
            // replaces the list completely.
            if (node != null)
            {
                List<IMiniGameSummary> miniGames = new List<IMiniGameSummary>(node.ChildNodesCount);
                for (int i = 0; i < node.ChildNodesCount; ++i)
                {
                    MiniGameSummary item = new MiniGameSummary(_assets);
                    IDataNodeAttributes attributes = node[i].Attributes;

                    item.Id                  = attributes.GetInt32("id", 0);
                    item.SlotEngineVersionId = attributes.GetInt32("slotVersion", 0);
                    // A missing "enabled" attribute counts as enabled.
                    item.Enabled             = attributes.GetBoolean("enabled", true);
                    item.Name                = attributes.GetString("name", string.Empty);
                    item.DisplayName         = attributes.GetString("displayName", null);
                    item.Type                = (MiniGameTypeId)attributes.GetEnum("type", typeof(MiniGameTypeId), MiniGameTypeId.Default);
                    item.PlayerLevel         = attributes.GetInt32("playerLevel", 0);
                    item.ConfigName          = attributes.GetString("configName", null);
                    item.AssetBundleName     = attributes.GetString("assetBundleName", null);

                    // Each fallback copies Name, so an entry with only a name gets that name as
                    // its display, config and bundle name.
                    if (string.IsNullOrEmpty(item.DisplayName))
                    {
                        item.DisplayName = item.Name;
                    }
                    if (string.IsNullOrEmpty(item.ConfigName))
                    {
                        item.ConfigName = item.Name;
                    }
                    if (string.IsNullOrEmpty(item.AssetBundleName))
                    {
                        item.AssetBundleName = item.Name;
                    }
                    // Disabled placeholders are kept, so a collection can show a slot for a game
                    // that is not playable.
                    if (item.Enabled || item.Type == MiniGameTypeId.Placeholder)
                    {
                        miniGames.Add(item);
                    }
                }
                _miniGames = miniGames.ToArray();
            }
        }

        public IMiniGameSummary this[int index]
        {
            get { return _miniGames[index]; }
        }

        public int Count
        {
            get { return _miniGames != null ? _miniGames.Length : 0; }
        }

        public bool IsEmpty
        {
            get { return _miniGames != null ? _miniGames.Length == 0 : true; }
        }

        /// <summary>
        /// Compares with the == operator rather than by Name, so an equal-looking summary from
        /// another load does not match.
        /// </summary>
        public bool Contains(IMiniGameSummary item)
        {
            if (_miniGames != null)
            {
                foreach (IMiniGameSummary miniGame in _miniGames)
                {
                    if (miniGame == item)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public IMiniGameSummary[] ToArray()
        {
            if (_miniGames != null)
            {
                // Returns a shallow copy: callers can reorder or replace entries without affecting
                // the collection, but the summaries themselves are shared.
                return _miniGames.Clone() as IMiniGameSummary[];
            }
            return new IMiniGameSummary[0];
        }

        /// <summary>
        /// Enumeration reads the array present when it starts. A null array yields nothing.
        /// </summary>
        public IEnumerator<IMiniGameSummary> GetEnumerator()
        {
            if (_miniGames != null)
            {
                foreach (IMiniGameSummary miniGame in _miniGames)
                {
                    yield return miniGame;
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            if (_miniGames != null)
            {
                foreach (IMiniGameSummary miniGame in _miniGames)
                {
                    yield return miniGame;
                }
            }
        }
    }
}
