/*
 * Names event artwork slots; LobbyResources prefixes each enum name with "event_", e.g.
 * "event_StoreIcon", to find the asset.
 */
namespace BelriTra
{
    public enum EventGraphicsId
    {
        Background_Effect = 0,
        Background_TopLeft,
        Background_TopRight,
        Background_BottomLeft,
        Background_BottomRight,
        EmpireStickersBg,
        MayanPyramidBg,
        EmpireStickers,
        MayanPyramid,
        CasinoSlotMachine,
        StoreIcon,
        StoreIconBg
    }
}
