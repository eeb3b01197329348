namespace PrineFen.Foundation
{
	/// <summary>
	/// Represents a tap gesture recognizer, which recognizes down/up events in the pattern desired.
	/// </summary>
	public interface ITapGestureRecognizer : IGestureRecognizer
	{
		/// <summary>
		/// Specifies the number of touches required for recognition to begin. 
		/// Setting the number of touches in a multi-tap gesture does not begin recognition of the gesture until the last required tap is received.
		/// </summary>
		int NumberOfTouchesRequired { get; }
		/// <summary>
		/// Specifies the maximum offset allowed for a touch to move before getting cancelled.
		/// </summary>
		float MaximumTouchOffset { get; set; }
		/// <summary>
		/// Specifies the maximum time a touch can move before getting cancelled.
		/// </summary>
		float MaximumTouchDuration { get; set; }
	}
}
