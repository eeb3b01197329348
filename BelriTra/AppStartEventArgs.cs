using System;

namespace BelriTra
{
	/// <summary>
	/// Device and advertising ids sent with the AppStart event.
	/// </summary>
	public class AppStartEventArgs : EventArgs
	{
		public AppStartEventArgs(string deviceId, string advertisingId, bool advertisingTrackingEnabled)
		{
			DeviceId = deviceId;
			AdvertisingId = advertisingId;
			AdvertisingTrackingEnabled = advertisingTrackingEnabled;
		}

		public string DeviceId { get; private set; }

		public string AdvertisingId { get; private set; }

		public bool AdvertisingTrackingEnabled { get; private set; }
	}
}
