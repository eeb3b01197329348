/*
 * Carries the result of one store purchase: the success constructor records the store item and
 * restore flag, while the two failure constructors record an error text and failure reason.
 * IsSuccess is derived only from Error being empty, and ToString builds a one-line log summary.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.Purchasing;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;

namespace BelriTra
{
	public class PurchaseEventArgs : EventArgs
	{
		public PurchaseEventArgs (string storeName, Product product, IStoreItem item, bool sandbox, bool restored)
		{
			StoreName = storeName;
			ProductInfo = product;
			StoreItem = item;
			IsSandbox = sandbox;
            IsRestored = restored;
		}

		/// <summary>
		/// If error is null or empty, IsSuccess is true even though FailReason is set to Unknown.
		/// </summary>
		public PurchaseEventArgs (string storeName, Product product, string error, bool sandbox)
		{
			StoreName = storeName;
			ProductInfo = product;
			Error = error;
			FailReason = PurchaseFailureReason.Unknown;
			IsSandbox = sandbox;
		}

        public PurchaseEventArgs(string storeName, Product product, PurchaseFailureReason errorId)
        {
            StoreName = storeName;
            ProductInfo = product;
            FailReason = errorId;
            // The enum name becomes the error text, so this failure is never reported as a
            // success.
            Error = errorId.ToString();
        }

		public bool IsSuccess {
			get { return string.IsNullOrEmpty (Error); }
		}

		public string StoreName { get; private set; }

		public IStoreItem StoreItem { get; private set; }

		public Product ProductInfo { get; private set;	}

		public long TotalCredits { 
            get {
                // Zero for failures, whose constructors never set a store item.
                return StoreItem != null ? StoreItem.TotalCredits : 0; 
            }
        }

		public string Error { get; private set; }

		public bool IsSandbox { get; private set; }
        
        public bool IsRestored { get; private set; }

		public PurchaseFailureReason FailReason { get; private set; }

		/// <summary>
		/// ProductInfo must be non-null, as its definition and metadata are read unchecked.
		/// Example: store "S" in sandbox with id "gold", price "$1" and transaction "T" gives
		/// store=S.sandbox, product=gold ($1), transaction=T.
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder(128);

			sb.Append("store=");
			if (string.IsNullOrEmpty (StoreName))
				sb.Append ("Unknown");
			else
				sb.Append (StoreName);

			if (IsSandbox)
				sb.Append (".sandbox");

			sb.Append (", product=");
			if (string.IsNullOrEmpty (ProductInfo.definition.storeSpecificId))
				sb.Append ("?");
			else
				sb.Append (ProductInfo.definition.storeSpecificId);

			if (!string.IsNullOrEmpty (ProductInfo.metadata.localizedPriceString)) { 
				sb.Append (" (");
				sb.Append (ProductInfo.metadata.localizedPriceString);
				sb.Append (")");
			}
				
			if (IsSuccess) {
				sb.Append (", transaction=");
				if (!string.IsNullOrEmpty (ProductInfo.transactionID))
					sb.Append (ProductInfo.transactionID);
			} else {
				if (string.IsNullOrEmpty (Error))
					sb.Append (", error=Unknown");
				else {
					sb.Append (", error=");
					sb.Append (Error);
				}
			}
			return sb.ToString();
		}
	}
}
