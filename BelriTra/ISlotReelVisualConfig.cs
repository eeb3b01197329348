/*
 * Declares reel animation settings: acceleration, spin, stop, bounce, anticipation and nudge
 * timings as floats, plus a ReelCompositionModeId layout mode.
 */
namespace BelriTra
{
	public interface ISlotReelVisualConfig
	{
		ReelCompositionModeId CompositionMode { get; }

		float AccelerationTime { get; }

		float SpinTime { get; }
		
		float SpinSpeed { get; }

		float StopTime { get; }
		
		float StopBounceTime { get; }
		
		float StopBounceAmplitude { get; }
		
		float StopBounceSpeed { get; }

		float AnticipationSpinTime { get; }
		
		float AnticipationSpinSpeed { get; }

		float NudgeTime { get; }
	}
}
