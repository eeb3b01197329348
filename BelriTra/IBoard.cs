/// <summary>
/// Represents an interface to with the access to the board UI
/// </summary>
interface IBoard
{
	/// <summary>
	/// Sets the text.
	/// </summary>
	/// <param name="str">Current game UI in return.</param>
	void SetText(string str);

	/// <summary>
	/// Gets the text.
	/// </summary>
	/// <returns>The text.</returns>
	string GetText();
}
