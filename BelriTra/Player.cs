/*
 * Keeps the local player's balance, piggy bank, level, XP and spin count. Each public operation
 * works out every new value first and passes them all to Apply together. Apply compares them with
 * the old fields, stores them, then raises the events. Spin and AddXp both use the private AddXp
 * loop to turn XP into level-ups. FromNode fills the same fields from server data with no
 * operation, so it raises only the per-value events.
 */
using System;

using PrineFen.Foundation.Serialization;

namespace BelriTra
{
    /// <summary>
    /// Local player state. Xp counts inside the current level; reaching GetXpForLevel(Level) moves
    /// to the next level. Every operation raises one Changed with a state snapshot; state read
    /// from the server raises only the value events, so it is not sent back as history.
    /// </summary>
    internal class Player : IPlayerInfo
    {
        /// <summary>
        /// Supplies XP per bet and per level, the level-1 credits and the piggy bank settings;
        /// Apply reads it on every call.
        /// </summary>
        private readonly IGameConfig _config;

        private int     _id;
        private string  _facebookId;
        private string  _token;

        private long    _balance;
        private long    _piggyBalance;
        private int     _level;
        private int     _xp;
        private ulong   _spinsCount;

        public Player(IGameConfig config)
        {
            _config = config;
            // Must run after _config is set, because Apply reads _config.PiggyBank. No handler can
            // be attached yet, so the Reset event reaches no one.
            ResetToDefaults();
        }

        public event EventHandler<PlayerEventArgs> Changed;
        public event EventHandler BalanceChanged;
        public event EventHandler LevelChanged;
        public event EventHandler XpChanged;
        public event EventHandler SpinsCountChanged;
        public event EventHandler PiggyBankFull;

        public int Id => _id;
        public string FacebookId => _facebookId;
        public string Token => _token;

        public long Balance => _balance;
        public long PiggyBalance => _piggyBalance;
        public int Level => _level;
        public int Xp => _xp;
        public ulong SpinsCount => _spinsCount;

        public void Spin(long bet, string comment = null)
        {
            // Works on copies so that Apply can still compare the new values against the current
            // fields.
            int level = _level, xp = _xp;
            AddXp(ref level, ref xp, _config.GetXpForBet(bet));

            long piggy = _piggyBalance;
            IPiggyBankConfig piggyBank = _config.PiggyBank;
            if (piggyBank.Enabled)
            {
                // The piggy bank grows up to MaxBalance but is never cut back. With max 1000 and
                // piggy 950, a gain of 100 gives 1000. A piggy already at 1200 stays at 1200.
                piggy = Math.Min(piggy + piggyBank.GetCreditsForBet(bet), Math.Max(piggy, piggyBank.MaxBalance));
            }
            // The bet is taken here, and the XP, piggy and spin count changes go into the same
            // Apply, so one Changed event covers the whole spin.
            Apply(Operation(PlayerOperationId.Spin, comment), _balance - bet, piggy, level, xp, _spinsCount + 1);
        }

        public void Purchase(string productId, long credits, decimal price, string currency, string transactionId, string storeId, bool isSandboxStore, bool silent = false)
        {
            PlayerEventArgs e = Operation(PlayerOperationId.Purchase, productId);
            e.ProductId     = productId;
            e.Price         = price;
            e.CurrencyCode  = currency;
            e.TransactionId = transactionId;
            e.StoreId       = storeId;
            e.IsSandbox     = isSandboxStore;
            e.IsSilentMode  = silent;
            // Breaking the piggy bank moves its credits to the balance and starts it again at its default.
            bool piggyBreak = productId == _config.PiggyBank.ProductId;
            // With credits 5000, piggy 3000 and default 100, a break adds 8000 to the balance and
            // resets the piggy to 100.
            Apply(e, _balance + credits + (piggyBreak ? _piggyBalance : 0), piggyBreak ? _config.PiggyBank.DefaultBalance : _piggyBalance, _level, _xp, _spinsCount);
        }

        public void AddBalance(long balance, PlayerOperationId op = PlayerOperationId.Unknown, string comment = null)
        {
            Apply(Operation(op, comment), _balance + balance, _piggyBalance, _level, _xp, _spinsCount);
        }

        public void AddXp(int xp, PlayerOperationId op = PlayerOperationId.Unknown, string comment = null)
        {
            int level = _level, newXp = _xp;
            AddXp(ref level, ref newXp, xp);
            Apply(Operation(op, comment), _balance, _piggyBalance, level, newXp, _spinsCount);
        }

        public void SetBalance(long balance, PlayerOperationId op = PlayerOperationId.Unknown, string comment = null)
        {
            Apply(Operation(op, comment), balance, _piggyBalance, _level, _xp, _spinsCount);
        }

        public void SetLevel(int level, int xp = 0, PlayerOperationId op = PlayerOperationId.LevelUp)
        {
            Apply(Operation(op, null), _balance, _piggyBalance, level, xp, _spinsCount);
        }

        public void SetXp(int xp, PlayerOperationId op = PlayerOperationId.Unknown)
        {
            Apply(Operation(op, null), _balance, _piggyBalance, _level, xp, _spinsCount);
        }

        public void SetSpinsCount(ulong spinCount, PlayerOperationId op = PlayerOperationId.Unknown)
        {
            Apply(Operation(op, null), _balance, _piggyBalance, _level, _xp, spinCount);
        }

        /// <summary>
        /// A new player: level 1 with the level-1 credits as balance and the default piggy bank.
        /// </summary>
        public void ResetToDefaults()
        {
            // XP and the spin count start at zero.
            Apply(Operation(PlayerOperationId.Reset, null), _config.GetCreditsForLevel(1), _config.PiggyBank.DefaultBalance, 1, 0, 0ul);
        }

        /// <summary>
        /// Applies server player data; fields it lacks keep their values, and addBalance is the
        /// local change the server has not seen yet.
        /// </summary>
        internal void FromNode(IDataNode node, long addBalance)
        {
            // A null or non-class node changes nothing and raises no events.
            if (node != null && node.IsClass)
            {
                IDataNodeAttributes attributes = node.Attributes;
                _id         = attributes.GetInt32("id", _id);
                _token      = attributes.GetString("token", _token);
                _facebookId = attributes.GetString("facebookId", _facebookId);
                // Each attribute falls back to its current field. For example, a server balance of
                // 1000 with addBalance 50 gives 1050.
                Apply(null, attributes.GetInt64("balance", _balance) + addBalance, attributes.GetInt64("piggyBalance", _piggyBalance),
                    attributes.GetInt32("level", _level), attributes.GetInt32("xp", _xp), attributes.GetUInt64("spinsCount", _spinsCount));
            }
        }

        private void AddXp(ref int level, ref int xp, int add)
        {
            // A level needing no XP (no level table) never levels up.
            xp += add;
            int levelXp;
            // Worked example: level 1 needs 100 and level 2 needs 200. Adding 300 to 50 XP gives
            // 350, then 250 at level 2, then 50 at level 3.
            while ((levelXp = _config.GetXpForLevel(level)) > 0 && xp >= levelXp)
            {
                xp -= levelXp;
                ++level;
            }
        }

        private static PlayerEventArgs Operation(PlayerOperationId op, string comment)
        {
            return new PlayerEventArgs() { OperationId = op, Comment = comment };
        }

        /// <summary>
        /// Sets the state, raises the events of the values that changed, then Changed with e
        /// unless e is null.
        /// </summary>
        private void Apply(PlayerEventArgs e, long balance, long piggyBalance, int level, int xp, ulong spinsCount)
        {
            // The flags must be taken before the fields are overwritten, because afterwards old
            // and new values can no longer be compared.
            bool balanceChanged = balance != _balance, levelChanged = level != _level, xpChanged = xp != _xp, spinsChanged = spinsCount != _spinsCount;
            // Fires only when the piggy balance changes and reaches the maximum. Setting the same
            // full balance again does not fire it a second time.
            bool piggyFull = piggyBalance != _piggyBalance && piggyBalance >= _config.PiggyBank.MaxBalance;
            long balanceChange = balance - _balance;

            // All fields are stored before any event is raised, so every handler reads the
            // complete new state.
            _balance = balance;
            _piggyBalance = piggyBalance;
            _level = level;
            _xp = xp;
            _spinsCount = spinsCount;

            if (balanceChanged) BalanceChanged?.Invoke(this, EventArgs.Empty);
            if (levelChanged) LevelChanged?.Invoke(this, EventArgs.Empty);
            if (xpChanged) XpChanged?.Invoke(this, EventArgs.Empty);
            if (spinsChanged) SpinsCountChanged?.Invoke(this, EventArgs.Empty);
            if (piggyFull) PiggyBankFull?.Invoke(this, EventArgs.Empty);
            if (e != null)
            {
                e.BalanceChange = balanceChange;
                // The snapshot holds the values of this operation, so later changes to the player
                // do not alter what Changed handlers received.
                e.PlayerState = new State() { Balance = balance, PiggyBalance = piggyBalance, Level = level, Xp = xp, SpinsCount = spinsCount };
                Changed?.Invoke(this, e);
            }
        }

        /// <summary>
        /// Player state frozen at one operation.
        /// </summary>
        private class State : IPlayerState
        {
            public long Balance { get; set; }
            public long PiggyBalance { get; set; }
            public int Level { get; set; }
            public int Xp { get; set; }
            public ulong SpinsCount { get; set; }
        }
    }
}
