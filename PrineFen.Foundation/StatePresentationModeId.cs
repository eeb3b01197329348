namespace PrineFen.Foundation
{
	/// <summary>
	/// Specifies how to display the state.
	/// </summary>
	public enum StatePresentationModeId
	{
		/// <summary>
		/// Display state exclusive  on the whole screen.
		/// </summary>
		Exclusive,
		/// <summary>
		/// Display state as modal popup.
		/// </summary>
		ModalPopup,
		/// <summary>
		/// Display state as popover.
		/// </summary>
		Popover,
		// Full-screen states make their level scene active and hide the states below.
		Default = Exclusive,
		Normal = Exclusive,
		Full = Exclusive,
		ShowExclusive = Exclusive,
		// Popups and dialogs leave the active scene alone.
		Popup = ModalPopup,
		Dialog = ModalPopup,
	}
}
