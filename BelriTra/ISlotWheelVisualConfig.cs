/*
 * Declares bonus wheel animation timing: acceleration, spin time and speed, and stop time.
 */
namespace BelriTra
{
	public interface ISlotWheelVisualConfig
	{
		float AccelerationTime { get; }

		float SpinTime { get; }
		
		float SpinSpeed { get; }

		float StopTime { get; }
	}
}
