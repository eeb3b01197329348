namespace PrineFen.Foundation
{
	/// <summary>
	/// Specifies popup commands.
	/// </summary>
	public enum PopupCommandId
	{
		/// <summary>
		/// Popup should not execute any command (silent close).
		/// </summary>
		None,
		/// <summary>
		/// Cancel operation.
		/// </summary>
		Cancel,
		/// <summary>
		/// Perform necessary work and close popup.
		/// </summary>
		Ok,
		/// <summary>
		/// Retry previously failed operation.
		/// </summary>
		Retry,
	}
}
