/*
 * Declares a game type whose only member, Spin, takes no arguments and returns an int.
 */
namespace BelriTra
{
	public interface ISlotPostPurchaseGame
	{
		int Spin();
	}
}
