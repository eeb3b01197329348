/*
 * Declares a read-only list of payrules of one type that is also a pay calculator, with a
 * parameterless Add and Clear.
 */
using PrineFen.Foundation;

namespace BelriTra
{
	// defines GetWins() 
	public interface ISlotPayruleCollection<T> : IReadOnlyList<T>, ISlotPayCalculator where T : ISlotPayrule
	{
		// interface methods
		T Add();

		void Clear();
	}
}
