namespace BelriTra
{
    /// <summary>
    /// States passed to IHudElement.SetState to switch the HUD's look between normal play and spin
    /// modes.
    /// </summary>
    public enum HudStateId
    {
        Default = 0,
        Spin,
        FreeSpin,
        Respin,
        FreeRespin,
        ShowingResult,
        HudStyle1,
        Hidden,
        Idle = Default,
        // The reels spin: only spin (slam stop) and auto-spin stop stay pressable.
        SpinStart = Spin,
        Roll = Spin,
    }
}
