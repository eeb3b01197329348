/*
 * Declares an item with two weights, plus GetWeight whose index defaults to 0.
 */
namespace BelriTra
{
	public interface ISlotWeighedItem
	{
		int Weight { get; }

		int Weight2 { get; }

		int GetWeight(int index = 0);
	}
}
