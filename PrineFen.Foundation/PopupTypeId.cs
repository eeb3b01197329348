namespace PrineFen.Foundation
{
	/// <summary>
	/// Specifies popup types.
	/// </summary>
	public enum PopupTypeId
	{
		/// <summary>
		/// Custom popup.
		/// </summary>
		Dialog,
		/// <summary>
		/// Popup with cancelation functionality.
		/// </summary>
		WaitBox,
		/// <summary>
		/// Popup that displays message text.
		/// </summary>
		MessageBox,
		/// <summary>
		/// Popup with confirmation functionality.
		/// </summary>
		ConfirmationBox,
		/// <summary>
		/// Notification that will be hidden after timeout.
		/// </summary>
		Notification,
		Wait = WaitBox,
		Message = MessageBox,
		Confirmation = ConfirmationBox,
		Question = ConfirmationBox, // a question box is the confirmation box
	}
}
