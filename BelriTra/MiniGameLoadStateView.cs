namespace BelriTra
{
    /// <summary>
    /// Slot loading screen view: shows how far the slot's download has come, as the splash screen does.
    /// </summary>
    public sealed class MiniGameLoadStateView : LoadingStateView
    {
    }
}
