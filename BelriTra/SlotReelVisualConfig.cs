/*
 * Holds the reel animation timings and speeds. Each property starts at its matching constant, so a
 * new instance already carries the defaults, and ReadReelsParams overwrites them from the root
 * JSON attributes.
 */
namespace BelriTra
{
    internal class SlotReelVisualConfig : ISlotReelVisualConfig
    {
        public const float DefaultSpinSpeed = 1.2f;
        public const float DefaultSpinTime = 0.72f;
        public const float DefaultAccelerationTime = 0.18f;
        public const float DefaultStopTime = 0.18f;
        public const float DefaultStopBounceTime = 0.3f;
        public const float DefaultStopBounceSpeed = 120f;
        public const float DefaultStopBounceAmplitude = 7f;
        public const float DefaultAnticipationSpinTime = 3.5f;
        public const float DefaultAnticipationSpinSpeed = 0.6f;
        public const float DefaultNudgeTime = 0.15f;

        /// <summary>
        /// Has no initializer, so it starts at the enum's zero value until ReadReelsParams sets it
        /// from reelCompositionMode.
        /// </summary>
        public ReelCompositionModeId CompositionMode { get; set; }
        public float AccelerationTime { get; set; } = DefaultAccelerationTime;
        public float AnticipationSpinSpeed { get; set; } = DefaultAnticipationSpinSpeed;
        public float AnticipationSpinTime { get; set; } = DefaultAnticipationSpinTime;
        public float NudgeTime { get; set; } = DefaultNudgeTime;
        public float SpinSpeed { get; set; } = DefaultSpinSpeed;
        public float SpinTime { get; set; } = DefaultSpinTime;
        public float StopBounceAmplitude { get; set; } = DefaultStopBounceAmplitude;
        public float StopBounceSpeed { get; set; } = DefaultStopBounceSpeed;
        public float StopBounceTime { get; set; } = DefaultStopBounceTime;
        public float StopTime { get; set; } = DefaultStopTime;
    }
}
