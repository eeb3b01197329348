/*
 * Carries the item id and quantity of a Tapjoy reward raised through RewardRequested.
 */
using System;

namespace BelriTra
{
	public class TapjoyRewardEventArgs : EventArgs
	{
		public TapjoyRewardEventArgs(string itemId, int quantity)
		{
			ItemId = itemId;
			Quantity = quantity;
		}

		public string ItemId
		{
			get;
			private set;
		}

		public int Quantity
		{
			get;
			private set;
		}
	}
}
