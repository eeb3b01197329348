/*
 * Carries a deep link string to event handlers; it is set once, in the constructor.
 */
using System;

namespace BelriTra
{
	public class TapjoyDeepLinkEventArgs : EventArgs
	{
		public TapjoyDeepLinkEventArgs(string deepLink)
		{
			DeepLink = deepLink;
		}

		public string DeepLink
		{
			get;
			private set;
		}
	}
}
