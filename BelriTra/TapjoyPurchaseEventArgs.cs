/*
 * Carries the product id of a Tapjoy purchase request raised through PurchaseRequested.
 */
using System;

namespace BelriTra
{
	public class TapjoyPurchaseEventArgs : EventArgs
	{
		public TapjoyPurchaseEventArgs(string productId)
		{
			ProductId = productId;
		}

		public string ProductId
		{
			get;
			private set;
		}
	}
}
