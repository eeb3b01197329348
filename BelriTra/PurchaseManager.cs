/*
 * Connects the game's store catalogue to Unity IAP and runs each purchase through local receipt
 * validation and then server verification. `LoadStoreProducts` registers every catalogue item and
 * starts Unity IAP. `OnInitialized` or `OnInitializeFailed` then completes that load operation,
 * and on success fills in prices. `Purchase` holds one `PurchaseAsyncOperation` at a time and
 * shows a wait popup. When the store calls `ProcessPurchase`, the receipt is checked with
 * `CrossPlatformValidator` and handed to a coroutine that asks the server. Every ending path
 * reaches `FinishPurchaseOperation`, which clears the operation and closes the popup. `Initialize`
 * must run first, because the callbacks use the console and server references it stores.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;


namespace BelriTra
{
    public class PurchaseManager : UnityServiceManager, IPurchaseManager, IStoreListener
    {
        private const string _verificationResultSuccess = "Success";
        /// <summary>
        /// Server status text compared in `VerifyPurchase`; a match completes the active operation
        /// as a success but raises no `PurchaseSuccess` event.
        /// </summary>
        private const string _verificationResultDuplicateTransaction = "DuplicateTransaction";

        private IConsole _console;
        private IStoreController _storeController;
        private IStoreInfo _store;
        private IServerApi _serverApi;
        private IGameSharedUi _gameUi;
        /// <summary>
        /// Non-null only while a store load is in flight; the store callbacks complete it and set
        /// it back to null.
        /// </summary>
        private IAsyncOperationControllable _loadProductsOp;
        /// <summary>
        /// The one purchase in progress; null when idle or when the store delivers a purchase
        /// nobody started here.
        /// </summary>
        private PurchaseAsyncOperation _purchaseOp;
        private bool _initializationFailed;


        public PurchaseManager()
        {
        }

        public static string GetStoreName()
        {
            // Returns the Google Play store name on every platform, including iOS and the editor.
            return GooglePlay.Name;
        }


        #region IPurchaseManager members

        public event EventHandler<DataEventArgs<string>> PurchaseInitiated;
        public event EventHandler<PurchaseEventArgs> PurchaseSuccess;
        public event EventHandler<PurchaseEventArgs> PurchaseValidationFailed;
        public event EventHandler<PurchaseEventArgs> PurchaseFailed;
        public event EventHandler<PurchaseEventArgs> PurchaseSuccessWithLocalValidation;


        /// <summary>
        /// The store's controller once its products are loaded; null until then.
        /// </summary>
        internal IStoreController StoreController
        {
            get { return _storeController; }
        }

        public bool IsInitialized
        {
            get { return _storeController != null; }
        }

        public bool IsInitializationFailed
        {
            // True only after a reported failure, and only while no controller has been received
            // since.
            get { return _storeController == null && _initializationFailed; }
        }

        public bool IsBusy
        {
            get { return _loadProductsOp != null || _purchaseOp != null; }
        }


        public void Initialize(IConsole console, IStoreInfo store, IServerApi serverApi, IGameSharedUi sharedUi)
        {
            _console = console;
            _store = store;
            _serverApi = serverApi;
            _gameUi = sharedUi;
        }

        public IAsyncOperation Purchase(string productId)
        {
            if (string.IsNullOrEmpty(productId))
                throw new ArgumentException("Invalid product identifier");

            // A second purchase cannot start until the first reaches `FinishPurchaseOperation`.
            if (_purchaseOp != null)
                throw new InvalidOperationException();

            if (_serverApi.IsOfflineMode)
                throw new InvalidOperationException("Cannot initiate purchase while the application is in offline mode");


            if (_gameUi != null)
            {
                _gameUi.ShowWaitPopup();
            }

            // The operation is created with whatever controller is current, which is null if
            // products have not loaded yet.
            _purchaseOp = new PurchaseAsyncOperation(this, _storeController, productId);

            if (PurchaseInitiated != null)
                PurchaseInitiated(this, new DataEventArgs<string>(productId));

            return _purchaseOp;
        }

        public IAsyncOperation LoadStoreProducts()
        {
            // Loading starts only on Android, iOS or in the editor, and only when no load is
            // pending. A repeat call during a load returns the same operation; other platforms get
            // `UnityAsyncOperation.Dummy`.
            if (_loadProductsOp == null &&
                (Application.platform == RuntimePlatform.Android ||
                 Application.platform == RuntimePlatform.IPhonePlayer ||
                    Application.isEditor))
            {
                var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

                // Every catalogue item is registered as consumable, keyed by its `ProductId`.
                foreach (var item in _store)
                    builder.AddProduct(item.ProductId, ProductType.Consumable);

                _loadProductsOp = UnityAsyncOperation.GetControllable("LoadStoreProducts");
                UnityPurchasing.Initialize(this, builder);
            }

            return _loadProductsOp == null ? UnityAsyncOperation.Dummy : _loadProductsOp;
        }

        #endregion


        #region IStoreListener members

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            _storeController = controller;

            if (_loadProductsOp != null)
            {
                _loadProductsOp.Success();
                _loadProductsOp = null;
            }

            // Prices can be read only now, because `SetPrice` needs the controller assigned just
            // above.
            SetPrice();
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            _initializationFailed = true;

            _console.LogWarning(this, "Initialization failed: {0}", error);

            if (_loadProductsOp != null)
            {
                _loadProductsOp.Fail(error.ToString());
                _loadProductsOp = null;
            }
        }

        public PurchaseProcessingResult ProcessPurchase(UnityEngine.Purchasing.PurchaseEventArgs args)
        {
            var storeId = GetStoreName();
            var product = args.purchasedProduct;
            var productId = product.definition.storeSpecificId;
            var nativeReceipt = string.Empty;
            var sandbox = false;
            var error = string.Empty;

            try
            {
                _console.Log(this, "ProcessPurchase: product='{0}'", productId);

                // With no active operation, any delivered product is processed. If an operation is
                // active for a different product, this block is skipped and the code falls through
                // to `ValidationFailed`, which fails that operation with the default message and
                // returns `Complete`.
                if (_purchaseOp == null || _purchaseOp.ProductId.Equals(productId))
                {
                    if (ValidatePurchase(product.receipt, out nativeReceipt, out sandbox, out error))
                    {
                        _console.Log(this, "Client purchase validation succeeded: product='{0}', sandbox='{1}'", productId, sandbox);

                        if (_purchaseOp != null && _gameUi != null)
                        {
                            _gameUi.ShowWaitPopup();
                        }

                        if (PurchaseSuccessWithLocalValidation != null)
                            PurchaseSuccessWithLocalValidation(this, new PurchaseEventArgs(storeId, product, _store[productId], sandbox, _purchaseOp == null));

                        StartCoroutine(VerifyPurchase(storeId, nativeReceipt, sandbox, product));

                        // `Pending` keeps the transaction open in Unity IAP until `VerifyPurchase`
                        // calls `ConfirmPendingPurchase`.
                        return PurchaseProcessingResult.Pending;
                    }
                    else
                    {
                        if (_serverApi != null)
                        {
                            _console.LogWarning(this, "Client purchase validation failed: product='{0}', reason='{1}'", productId, error);
                            // The server is still told about the rejected receipt, but its reply
                            // is not awaited. The purchase is then failed locally below.
                            _serverApi.VerifyPurchase(storeId, productId, product.transactionID, nativeReceipt);
                        }
                    }
                }
            }
            catch (Exception ex) 
            { 
                _console.LogException(this, ex); 
            }

            // Reached after a local validation failure, a product mismatch or an exception.
            // `Complete` tells the store the transaction is finished.
            ValidationFailed(storeId, sandbox, product, error);
            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            var productId = product.definition.storeSpecificId;

            _console.LogWarning(this, "Purchase failed: product='{0}', reason='{1}'", productId, failureReason);

            // A failure for another product than the active one is only logged; the active
            // operation keeps running.
            if (_purchaseOp == null || _purchaseOp.ProductId.Equals(productId))
            {
                try
                {
                    if (_purchaseOp != null)
                        _purchaseOp.Fail(failureReason.ToString());

                    if (_gameUi != null)
                    {
                        _gameUi.CloseWaitPopup();
                    }

                    if (PurchaseFailed != null)
                        PurchaseFailed(this, new PurchaseEventArgs(GetStoreName(), product, failureReason));
                }
                catch (Exception ex) 
                { 
                    _console.LogException(this, ex); 
                }
                finally
                {
                    // Runs even if a listener throws, so the busy state is always cleared.
                    FinishPurchaseOperation();
                }
            }
        }

        #endregion


        /// <summary>
        /// Waits for the server's answer and settles the purchase. If no server API is set, it only
        /// clears the operation and never confirms the pending transaction.
        /// </summary>
        private IEnumerator VerifyPurchase(string storeId, string nativeReceipt, bool sandbox, Product product)
        {
            if (_serverApi != null)
            {
                var productId = product.definition.storeSpecificId;
                var update = _serverApi.VerifyPurchase(storeId, productId, product.transactionID, nativeReceipt);

                // Suspends the coroutine until the server request finishes.
                yield return update.WaitHandle;

                try
                {
                    if (update.IsCompletedSuccessfully)
                    {
                        _console.Log(this, "Purchase succeeded: product='{0}'", productId);

                        if (_purchaseOp != null)
                            _purchaseOp.Success();

                        if (_gameUi != null)
                        {
                            _gameUi.CloseWaitPopup();
                        }

                        if (PurchaseSuccess != null)
                            PurchaseSuccess(this, new PurchaseEventArgs(storeId, product, _store[productId], sandbox, _purchaseOp == null));

                        // Confirming closes the transaction that `ProcessPurchase` left `Pending`.
                        _storeController.ConfirmPendingPurchase(product);
                    }
                    else 
                    if (!update.IsTransportError)
                    {
                        // A duplicate is reported as success to the caller's operation without a
                        // `PurchaseSuccess` event. Either way the transaction is confirmed so the
                        // store stops delivering it.
                        if (update.StatusText == _verificationResultDuplicateTransaction)
                        {
                            _console.Log(this, "Duplicate receipt: product='{0}'", productId);

                            if (_purchaseOp != null)
                                _purchaseOp.Success();
                        }
                        else
                        {
                            _console.Log(this, "Server purchase validation failed: product='{0}', status='{1}'", productId, update.StatusText);
                            ValidationFailed(storeId, sandbox, product, update.StatusText);
                        }

                        _storeController.ConfirmPendingPurchase(product);
                    }
                    else
                    {
                        // On a transport error the purchase is not confirmed and stays pending
                        // with the store. The operation is still cleared in the finally block.
                        _console.Log(this, "Server verification HTTP error: product='{0}'", productId);
                    }
                }
                catch (Exception ex)
                {
                    _console.LogException(this, ex);
                }
                finally
                {
                    FinishPurchaseOperation();
                }
            }
            else
            {
                FinishPurchaseOperation();
            }
        }

        /// <summary>
        /// Shared failure path: it fails the active operation, closes the popup, raises
        /// `PurchaseValidationFailed` and always clears the operation. An empty error is replaced
        /// by a generic message.
        /// </summary>
        private void ValidationFailed(string storeId, bool sandbox, Product product, string error)
        {
            try
            {
                if (string.IsNullOrEmpty(error))
                    error = "Receipt validation failure";

                if (_purchaseOp != null)
                    _purchaseOp.Fail(error);

                if (_gameUi != null)
                {
                    _gameUi.CloseWaitPopup();
                }

                if (PurchaseValidationFailed != null)
                    PurchaseValidationFailed(this, new PurchaseEventArgs(storeId, product, error, sandbox));
            }
            catch (Exception ex) 
            { 
                _console.LogException(this, ex); 
            }
            finally
            {
                FinishPurchaseOperation();
            }
        }

        /// <summary>
        /// Every purchase ending calls this, so it is the single place `_purchaseOp` returns to
        /// null and `IsBusy` can drop.
        /// </summary>
        private void FinishPurchaseOperation()
        {
            _purchaseOp = null;

            if (_gameUi != null)
            {
                _gameUi.CloseWaitPopup();
            }
        }

        /// <summary>
        /// Returns true when the receipt parses, has a payload and passes signature checks.
        /// `nativeReceipt` is filled before the checks, so the raw payload is available to the
        /// server even when this returns false.
        /// </summary>
        private bool ValidatePurchase(string unityReceipt, out string nativeReceipt, out bool sandbox, out string error)
        {
            nativeReceipt = string.Empty;
            sandbox = false;

            try
            {
                // The Unity receipt is a JSON wrapper. Its `Payload` field holds the store's own
                // receipt, which is what the server receives.
                var unityReceiptData = JsonUtility.FromJson<UnityReceiptData>(unityReceipt);
                nativeReceipt = unityReceiptData.Payload;

                if (string.IsNullOrEmpty(nativeReceipt))
                {
                    error = "Purchase receipt is null or empty";
                }
                else
                {
                    // Validates the receipt against the `GooglePlayTangle` and `AppleTangle` data
                    // and the app's bundle identifier. An invalid receipt throws, which the catch
                    // below turns into `error`.
                    var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.bundleIdentifier);
                    var validationResult = validator.Validate(unityReceipt);

                    foreach (var productReceipt in validationResult)
                    {
                        // A product receipt with an empty transaction ID marks the whole purchase
                        // as sandbox. For example, two receipts where the second has "" give
                        // `sandbox` = true.
                        if (string.IsNullOrEmpty(productReceipt.transactionID))
                        {
                            sandbox = true;
                            break;
                        }
                    }

                    error = string.Empty;
                    return true;
                }
            }
            catch (Exception ex)
            {
                error = ex.Message;
                _console.LogException(ex);
            }

            return false;
        }

        /// <summary>
        /// Copies each product's localized numeric price and display string into the matching
        /// catalogue item; it needs `_storeController` to be set.
        /// </summary>
        private void SetPrice()
        {
            foreach (var item in _store)
            {
                var current = _storeController.products.WithID(item.ProductId);
                var info = current.metadata;

                item.Price = info.localizedPrice;
                item.PriceTag = info.localizedPriceString;
            }
        }

        #region Deserialization structures

        /// <summary>
        /// Field names match the receipt's JSON keys exactly, because `JsonUtility` maps keys to
        /// fields by name.
        /// </summary>
        [Serializable]
        private struct UnityReceiptData
        {
            // ReSharper disable InconsistentNaming

            public string Store;
            public string Payload;

            // ReSharper restore InconsistentNaming
        }

        [Serializable]
        private struct AmazonPayloadData
        {
            // ReSharper disable InconsistentNaming

            public string receiptId;
            public string userId;
            public bool isSandbox;

            // ReSharper restore InconsistentNaming
        }

        [Serializable]
        private struct VerificationResultData
        {
            // ReSharper disable InconsistentNaming

            public string result;

            // ReSharper restore InconsistentNaming
        }

        #endregion
    }
}
