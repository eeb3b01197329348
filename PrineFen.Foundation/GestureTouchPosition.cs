/*
 * Holds a touch's current and previous coordinates; being a struct, Reset on a copy leaves the
 * original unchanged.
 */
namespace PrineFen.Foundation
{
    public struct GestureTouchPosition
    {
        public float X;
        public float Y;
        public float LastX;
        public float LastY;

        public void Reset()
        {
            X = 0;
            Y = 0;
            LastX = 0;
            LastY = 0;
        }
    }
}
