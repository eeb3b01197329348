/*
 * Identifiers for IGameSlotResources.GetAnimation, numbered upward from ReelAnticipation at zero.
 */
namespace BelriTra
{
    public enum SlotAnimationId
    {
        ReelAnticipation = 0,
        ReelFrame,
        WinAnimation_01,
        WinAnimation_02,
        WinAnimation_03,
        Spin,
        BonusSpin,
        BonusWheel
    }
}
