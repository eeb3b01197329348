namespace PrineFen.Foundation
{
	/// <summary>
	/// Specifies operation ids that can be performed with PDA execution stack.
	/// </summary>
	public enum PdaStackOperationId
	{
		/// <summary>
		/// Push state to the stack.
		/// </summary>
		Push,
		/// <summary>
		/// Sets (replaces) current state with another.
		/// </summary>
		Set,
		/// <summary>
		/// Pops last state from the stack.
		/// </summary>
		Pop,
		/// <summary>
		/// Pops all states from the stack.
		/// </summary>
		PopAll,
		/// <summary>
		/// Starts a state in place of the current one (a Set), with the fade transition.
		/// </summary>
		Start = Set,
	}
}
