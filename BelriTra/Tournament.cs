/*
 * Implements a tournament bound to one mini-game and one player, and serves as its own
 * leaderboard. Each FromJson or FromNode call reads a settings node and a tournament node, keeps
 * the data only when it belongs to this mini-game, rebuilds the entry list and raises Updated. The
 * active flag is compared before and after the load: becoming active raises Started, and becoming
 * inactive raises Finished with the player's rank taken from the entries present after that load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PrineFen.Foundation.Serialization;

namespace BelriTra
{
    internal class Tournament : ITournament, ILeaderboard
    {
        /// <summary>
        /// The mini-game id, name and player id stay fixed for the instance's lifetime; the rest
        /// starts disabled, inactive and empty until the first load.
        /// </summary>
        public Tournament(int miniGameId, string miniGameName, int playerId)
        {
            _miniGameId = miniGameId;
            _miniGameName = miniGameName;
            _playerId = playerId;
        }

        public event EventHandler Started;
        public event EventHandler<TournamentEventArgs> Finished;
        public event EventHandler Updated;

        public bool IsEnabled => _enabled;

        public bool IsActive => _active;

        /// <summary>
        /// Returns this same instance, so the leaderboard always shows the data from the latest
        /// load.
        /// </summary>
        public ILeaderboard Leaderboard => this;

        public int MiniGameId => _miniGameId;

        public string MiniGameName => _miniGameName;

        public long PrizePool => _prizePool;

        public long Reward => _reward;

        public TimeSpan TimeRemaining => _timeRemaining;

        public int Winners => _winners;

        public ILeaderboardItem this[int index] => _items[index];

        public int Count => _items.Count;

        public IEnumerator<ILeaderboardItem> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        public void FromJson(string jsonData)
        {
            // Parses the text into a node and hands it to FromNode, which returns without changes
            // if the result is null.
            var node = Json.DeserializeNode(jsonData);
            FromNode(node);
        }

        public void FromNode(IDataNode node)
        {
            // A null node leaves all state unchanged and raises no events.
            if (node == null)
            {
                return;
            }

            // Captured before any field changes, so the end of the method can detect a start or
            // finish.
            bool lastActive = _active;

            var tournamentNode = node["tournamentInfo"];
            var settingsNode = node["tournamentSettingsInfo"];
            // A missing settings node disables the tournament; otherwise GetBoolean is called with
            // true as the fallback for the enabled attribute.
            if (settingsNode != null)
            {
                _enabled = settingsNode.Attributes.GetBoolean("enabled", true);
            }
            else
            {
                _enabled = false;
            }

            if (_enabled && tournamentNode != null)
            {
                int miniGameId = tournamentNode.Attributes.GetInt32("miniGameId", 0);
                // Data for another mini-game resets this instance. For example, with _miniGameId
                // 5, a node carrying miniGameId 7 makes it inactive with zero prize and an empty
                // list, and a missing miniGameId reads as 0.
                if (miniGameId == _miniGameId)
                {
                    _active = tournamentNode.Attributes.GetBoolean("active");
                    _prizePool = tournamentNode.Attributes.GetInt64("prizePool");
					_reward = tournamentNode.Attributes.GetInt64("reward");
					// timeRemaining is read as seconds, so 3600 becomes a one-hour TimeSpan.
					_timeRemaining = TimeSpan.FromSeconds(tournamentNode.Attributes.GetInt64("timeRemaining"));
                    _winners = tournamentNode.Attributes.GetInt32("winners");

                    // If the leaderboard node is missing, the list stays empty.
                    ReadLeaderboard(tournamentNode["leaderboard"]);
                }
                else
                {
                    _active = false;
                    _prizePool = 0L;
					_reward = 0L;
					_timeRemaining = TimeSpan.Zero;
					_winners = 0;
                    _items.Clear();
                }
            }
            else
            {
                // Disabled or missing tournament data clears the entries, the active flag and the
                // reward, but keeps the prize pool, time remaining and winners from the last load.
                _items.Clear();
                _active = false;
				_reward = 0L;
			}

            // Updated fires on every non-null load, before Started or Finished, even when nothing
            // changed.
            Updated?.Invoke(this, EventArgs.Empty);

            if (lastActive != _active)
            {
                // Going from active to inactive is a finish. The rank is searched in the entries
                // as they stand after this load and stays -1 if the player is absent, which
                // happens whenever the list was just cleared. If the player appears more than
                // once, the last match wins. Reward is the value just read, or 0 after a reset.
                if (lastActive)
                {
                    int rank = -1;
                    for (int i = 0; i < _items.Count; i++)
                    {
                        if (_items[i].UserId == _playerId)
                        {
                            rank = _items[i].Rank;
                        }
                    }
                    Finished?.Invoke(this, new TournamentEventArgs { Rank = rank, Reward = _reward });
                }
                else
                {
                    // Going from inactive to active raises Started with no extra data.
                    Started?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        private void ReadLeaderboard(IDataNode node)
        {
            // The list is cleared first, so each load replaces the previous leaderboard instead of
            // adding to it.
            _items.Clear();
            if (node == null)
            {
                return;
            }

            // Capacity is set to the child count up front, so the list does not grow repeatedly
            // while entries are added.
            _items.Capacity = node.ChildNodesCount;
            for (int i = 0; i < node.ChildNodesCount; i++)
            {
                // Entries keep node order, and Rank comes from the data rather than from the
                // entry's position.
                var attributes = node[i].Attributes;

                var item = new LeaderboardItem();
                item.UserId = attributes.GetInt32("userId");
                item.Name = attributes.GetString("name");
                item.FacebookId = attributes.GetString("facebookId");
                item.Rank = attributes.GetInt32("rank");
                item.TournamentPoints = attributes.GetInt32("points");
                item.Reward = attributes.GetInt32("reward");
                item.IsBot = attributes.GetBoolean("isBot");
                _items.Add(item);
            }
        }

        private readonly int _miniGameId;
        private readonly string _miniGameName;
        private readonly int _playerId;
        /// <summary>
        /// Holds the LeaderboardItem entries built by ReadLeaderboard; the indexer, Count and the
        /// enumerators read this list directly.
        /// </summary>
        private List<ILeaderboardItem> _items = new List<ILeaderboardItem>();

        private bool _enabled;
        private bool _active;
        private long _prizePool;
        private long _reward;
        private TimeSpan _timeRemaining;
        private int _winners;
    }
}
