/*
 * Contract for objects that can be paused; calling Pause() with no argument passes true.
 */
namespace BelriTra
{
    public interface IPausable
    {
        void Pause(bool pause = true);
    }
}
