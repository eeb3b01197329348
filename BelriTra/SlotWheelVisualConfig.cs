/*
 * Holds the bonus wheel animation timings; each property starts at its Default constant and is
 * overwritten by ReadWheelParams.
 */
namespace BelriTra
{
    internal class SlotWheelVisualConfig : ISlotWheelVisualConfig
    {
        /// <summary>
        /// Evaluates to 0.25.
        /// </summary>
        public const float DefaultSpinSpeed = 1f / 4f;
        public const float DefaultSpinTime = 2.5f;
        public const float DefaultAccelerationTime = 1.5f;
        public const float DefaultStopTime = 15f;

        public float AccelerationTime { get; set; } = DefaultAccelerationTime;
        public float SpinSpeed { get; set; } = DefaultSpinSpeed;
        public float SpinTime { get; set; } = DefaultSpinTime;
        public float StopTime { get; set; } = DefaultStopTime;
    }
}
