/*
 * Buys one store product. If the owning PurchaseManager's store is not ready, it first waits for
 * the products to load, then starts the purchase and keeps the operation running until its status
 * leaves Running. Nothing in this coroutine sets success after InitiatePurchase, so the outcome
 * must be set by code outside this coroutine.
 */
using UnityEngine.Purchasing;
using System.Collections;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;

namespace BelriTra
{
    public class PurchaseAsyncOperation : UnityAsyncOperation
    {
        private PurchaseManager _owner;
        private IStoreController _store;
        private string _productId;
        public PurchaseAsyncOperation(PurchaseManager owner, IStoreController store, string productId)
            : base("Purchase")
        {
            _owner = owner;
            _store = store;
            _productId = productId;
            Start(owner);
        }

		public string ProductId
		{
			get { return _productId; }
		}

		protected override IEnumerator Execute()
        {
            if (!_owner.IsInitialized)
            {
                yield return _owner.LoadStoreProducts().WaitHandle;
                // The constructor's store may predate initialization, so the controller is fetched
                // again after loading.
                _store = _owner.StoreController;
            }

            if (_owner.IsInitialized)
            {
                Product purchasingProduct = _store.products.WithID(_productId);
                if (purchasingProduct != null && purchasingProduct.availableToPurchase)
                {
                    _store.InitiatePurchase(purchasingProduct);
                }
                else
                {
                    // A missing id and a product flagged unavailable both end here without
                    // starting a purchase.
                    Fail("Product is not available");
					yield break;
                }

                while (Status == AsyncOperationStatusId.Running)
                {
                    yield return null;
                }
            }
            else
            {
                Fail("Store failed to initialize");
            }
        }
    }
}
