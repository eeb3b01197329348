namespace BelriTra
{
	// implements random number generator functionality
	public interface ISlotRng
	{
		/// <summary>
		/// Gives a value from 0 up to but not including maxValue, the same range as
		/// System.Random.Next.
		/// </summary>
		int Next(int maxValue);

		int NextStop();
	}
}
