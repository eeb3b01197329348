/*
 * Defines the player model: read-only state (balance, piggy balance, level, XP, spin count),
 * identity fields layered on top of it, and a mutable IPlayerInfo whose operations are tagged with
 * a PlayerOperationId. IPlayerInfo exposes a Changed event whose PlayerEventArgs carry the
 * operation, balance change, timestamp, a state reference and, for purchases, store details.
 * GetOperationSnapshot turns those args into a separate operation record and uses the purchase
 * variant only for purchases.
 */
using System;
using PrineFen.Foundation;

namespace BelriTra
{
    public class PlayerEventArgs : EventArgs, IPlayerPurchaseInfo
    {
        /// <summary>
        /// Timestamp is the UTC time at construction; because the constructor and setters are
        /// internal, only this assembly creates and fills these args.
        /// </summary>
        internal PlayerEventArgs()
        {
            Timestamp = DateTime.UtcNow;
        }

        public IPlayerOperationInfo GetOperationSnapshot()
        {
            // Purchase gets a PlayerPurchaseOperation; every other id, Unknown included, gets a
            // PlayerOperation, both built from these args.
            return OperationId == PlayerOperationId.Purchase ? new PlayerPurchaseOperation(this) : new PlayerOperation(this);
        }

        /// <summary>
        /// IsSilentMode is not part of IPlayerPurchaseInfo, so it can only be read on this args
        /// class.
        /// </summary>
        public bool IsSilentMode { get; internal set; }
        public decimal Price { get; internal set; }
        public string ProductId { get; internal set; }
        public string CurrencyCode { get; internal set; }
        public string TransactionId { get; internal set; }
        public string StoreId { get; internal set; }
        public bool IsSandbox { get; internal set; }

        public PlayerOperationId OperationId { get; internal set; }
        public string Comment { get; internal set; }
        public DateTime Timestamp { get; internal set; }
        public long BalanceChange { get; internal set; }
        public IPlayerState PlayerState { get; internal set; }
    }

    public interface IPlayerInfo : IReadOnlyPlayerInfo, IPlayerState
    {
        event EventHandler<PlayerEventArgs> Changed;
        event EventHandler BalanceChanged;
        event EventHandler LevelChanged;
        event EventHandler XpChanged;
        event EventHandler SpinsCountChanged;
        event EventHandler PiggyBankFull;

        void Spin(long bet, string comment = null);

        void Purchase(string productId, long credits, decimal price, string currency, string transactionId, string storeId, bool isSandboxStore, bool silent = false);

        /// <summary>
        /// AddBalance, AddXp, SetBalance and SetXp default the operation tag to Unknown, so callers
        /// must pass op for the change to be classified.
        /// </summary>
        void AddBalance(long balance, PlayerOperationId op = PlayerOperationId.Unknown, string comment = null);

        void AddXp(int xp, PlayerOperationId op = PlayerOperationId.Unknown, string comment = null);

        void SetBalance(long balance, PlayerOperationId op = PlayerOperationId.Unknown, string comment = null);

        /// <summary>
        /// Unlike the other setters, op defaults to LevelUp here, and xp defaults to 0.
        /// </summary>
        void SetLevel(int level, int xp = 0, PlayerOperationId op = PlayerOperationId.LevelUp);

        void SetXp(int xp, PlayerOperationId op = PlayerOperationId.Unknown);

        /// <summary>
        /// The spin count is an unsigned 64-bit value, the same type as IPlayerState.SpinsCount.
        /// </summary>
        void SetSpinsCount(ulong spinCount, PlayerOperationId op = PlayerOperationId.Unknown);

        void ResetToDefaults();
    }

    /// <summary>
    /// Adds id, Facebook id and token on top of the state; IPlayerInfo inherits IPlayerState both
    /// directly and through this interface.
    /// </summary>
    public interface IReadOnlyPlayerInfo : IPlayerState
    {
        int Id { get; }
        string FacebookId { get; }
        string Token { get; }
    }

    public interface IPlayerState
    {
        long Balance { get; }
        long PiggyBalance { get; }

        int Level { get; }
        int Xp { get; }
        ulong SpinsCount { get; }
    }

    public interface IPlayerOperationInfo
    {
        PlayerOperationId OperationId { get; }
        string Comment { get; }
        DateTime Timestamp { get; }
        long BalanceChange { get; }
        IPlayerState PlayerState { get; }
    }

    public interface IPlayerPurchaseInfo : IPlayerOperationInfo
    {
        decimal Price { get; }
        string ProductId { get; }
        string CurrencyCode { get; }
        string TransactionId { get; }
        string StoreId { get; }
        bool IsSandbox { get; }
    }

    /// <summary>
    /// The names after Denom are aliases that share an earlier member's value, for example Payout
    /// equals Win, so a switch cannot list both names as separate cases.
    /// </summary>
    public enum PlayerOperationId
    {
        Unknown,
        Reset,
        Bonus,
        DailyBonus,
        HourlyBonus,
        LevelUp,
        Spin,
        Win,
        TournamentReward,
        Purchase,
        Denom,
        PromotionalRewards = Bonus,
        GameSpin = Spin,
        Payout = Win,
        LevelUpAward = LevelUp,
        TournamentPayout = TournamentReward
    }

    /// <summary>
    /// Internal pair of an XP amount and a credit amount.
    /// </summary>
    internal struct UserLevelInfo
    {
        public int Xp;
        public int Credits;
    }
}
