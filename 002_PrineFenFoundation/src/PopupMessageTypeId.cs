namespace PrineFen.Foundation
{
	/// <summary>
	/// Specifies the popup message type. 
	/// </summary>
	public enum PopupMessageTypeId
	{
		/// <summary>
		/// Allows to just display content.
		/// </summary>
		Default = 0,
		/// <summary>
		/// Informational message.
		/// </summary>
		Info = 1,
		/// <summary>
		/// Warning message.
		/// </summary>
		Warning = 2,
		/// <summary>
		/// Error message.
		/// </summary>
		Error = 3
	}
}
