using System.Collections;
using PrineFen.Foundation.Unity;
using TapjoyUnity;

namespace BelriTra
{
	/// <summary>
	/// Requests the content of a Tapjoy placement; succeeds when the content is ready and fails
	/// when the request fails.
	/// </summary>
	public class TapjoyLoadAdAsyncOperation : UnityAsyncOperation
	{
		private readonly TJPlacement _placement;
		private string _error;

		public TapjoyLoadAdAsyncOperation(TapjoyManager owner, TJPlacement placement)
			: base("TapjoyLoadAd")
		{
			_placement = placement;
			Start(owner);
		}

		protected override IEnumerator Execute()
		{
			// Subscribed before the request, because a failure may be reported during the call.
			TJPlacement.OnRequestFailure += OnRequestFailure;
			_placement.RequestContent();
			while (_error == null && !_placement.IsContentReady())
			{
				yield return null;
			}
			TJPlacement.OnRequestFailure -= OnRequestFailure;

			if (_error == null)
			{
				Success();
			}
			else
			{
				Fail(_error);
			}
		}

		private void OnRequestFailure(TJPlacement placement, string error)
		{
			if (placement == _placement)
			{
				_error = error ?? string.Empty;
			}
		}
	}
}
