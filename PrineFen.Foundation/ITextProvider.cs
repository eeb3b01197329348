namespace PrineFen.Foundation
{
	/// <summary>
	/// Interface that defines text provider.
	/// </summary>
	public interface ITextProvider
	{
		/// <summary>
		/// Gets the text by id.
		/// </summary>
		string GetText(string textId);

		/// <summary>
		/// Gets text by id in 'string format' format.
		/// </summary>
		string GetFormattedText(string formattedTextId, params object[] args);
	}
}
