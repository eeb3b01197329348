using PrineFen.Foundation;
using System;

namespace BelriTra
{
    /// <summary>
    /// Represents the interface of InAppPurchase service manager.
    /// </summary>
    public interface IPurchaseManager
    {
        /// <summary>
        /// Occurs when user select buy in store.
        /// </summary>
        event EventHandler<DataEventArgs<string>> PurchaseInitiated;

        /// <summary>
        /// Occurs when the purchase was successful.
        /// </summary>
        event EventHandler<PurchaseEventArgs> PurchaseSuccess;

        /// <summary>
        /// Occurs when purchase validation was failed.
        /// </summary>
        event EventHandler<PurchaseEventArgs> PurchaseValidationFailed;

        /// <summary>
        /// Occurs when the purchase fails.
        /// </summary>
        event EventHandler<PurchaseEventArgs> PurchaseFailed;

        /// <summary>
        /// Occurs when deffered purchase approved. Silent animation and FlyCoins.
        /// </summary>
        event EventHandler<PurchaseEventArgs> PurchaseSuccessWithLocalValidation;

        /// <summary>
        /// Gets a value indicating whether the store is initialized.
        /// </summary>
        bool IsInitialized { get; }

        /// <summary>
        /// Gets a value indicating whether the store initialization has failed.
        /// </summary>
        bool IsInitializationFailed { get; }

        /// <summary>
        /// Gets a value indicating whether there is an active purchase request being processed.
        /// </summary>
        bool IsBusy { get; }

        /// <summary>
        /// Initializes the manager.
        /// </summary>
        /// <param name="console">Console instance.</param>
        /// <param name="store">Store store info.</param>
        /// <param name="serverApi">Server API.</param>
        /// <param name="sharedUi">Shared UI isntance.</param>
        void Initialize(IConsole console, IStoreInfo store, IServerApi serverApi, IGameSharedUi sharedUi);

        /// <summary>
        /// Purchases the product.
        /// </summary>
        /// <param name="productId">Purchased product.</param>
        /// <returns>Iterator.</returns>
        IAsyncOperation Purchase(string productId);

        /// <summary>
        /// Loads the store products like logo, name, etc.
        /// </summary>
        /// <returns>Iterator.</returns>
        IAsyncOperation LoadStoreProducts();
    }
}
