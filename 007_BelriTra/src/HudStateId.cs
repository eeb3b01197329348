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
    }
}
