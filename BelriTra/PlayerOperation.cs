/*
 * Copies every field of an operation, and of a purchase when there is one, into read-only
 * properties so the values outlive their source. The purchase class reuses the base constructor
 * for the shared part.
 */
using System;

namespace BelriTra
{
    /// <summary>
    /// Snapshot of a balance operation, kept after its PlayerEventArgs is gone.
    /// </summary>
    internal class PlayerOperation : IPlayerOperationInfo
    {
        /// <summary>
        /// Every property is set here and has a private setter, so a snapshot never changes after
        /// construction.
        /// </summary>
        public PlayerOperation(IPlayerOperationInfo src)
        {
            OperationId = src.OperationId;
            Comment = src.Comment;
            Timestamp = src.Timestamp;
            BalanceChange = src.BalanceChange;
            PlayerState = src.PlayerState;
        }

        public PlayerOperationId OperationId { get; private set; }
        public string Comment { get; private set; }
        public DateTime Timestamp { get; private set; }
        public long BalanceChange { get; private set; }
        public IPlayerState PlayerState { get; private set; }
    }

    /// <summary>
    /// Snapshot of a purchase with its store details.
    /// </summary>
    internal class PlayerPurchaseOperation : PlayerOperation, IPlayerPurchaseInfo
    {
        /// <summary>
        /// The base constructor runs first and fills the operation fields, then the store fields
        /// are taken from the same source.
        /// </summary>
        public PlayerPurchaseOperation(IPlayerPurchaseInfo src) : base(src)
        {
            Price = src.Price;
            ProductId = src.ProductId;
            CurrencyCode = src.CurrencyCode;
            TransactionId = src.TransactionId;
            StoreId = src.StoreId;
            IsSandbox = src.IsSandbox;
        }

        public decimal Price { get; private set; }
        public string ProductId { get; private set; }
        public string CurrencyCode { get; private set; }
        public string TransactionId { get; private set; }
        public string StoreId { get; private set; }
        public bool IsSandbox { get; private set; }
    }
}
