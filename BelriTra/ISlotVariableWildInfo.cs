/*
 * Declares a weighed variable-wild entry that carries an integer multiplier.
 */
namespace BelriTra
{
	public interface ISlotVariableWildInfo : ISlotWeighedItem
	{
		// interface properties
		int Multiplier { get; }
	}
}
