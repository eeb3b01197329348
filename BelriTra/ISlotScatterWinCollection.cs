/*
 * Names the payrule collection that holds a slot's scatter wins.
 */
namespace BelriTra
{
	public interface ISlotScatterWinCollection : ISlotPayruleCollection<ISlotScatterWin>
	{
	}
}
