/*
 * Defines the top slot HUD: lobby, gear, piggy bank, loyalty, gift and buy buttons reported to the
 * IUpperHudEventHandler in EventListener, the player's level and XP, and the credit and piggy
 * balances, which SyncContent can refresh from an IReadOnlyPlayerInfo.
 */
using UnityEngine.UI;

namespace BelriTra
{
    public interface IUpperHudEventHandler
    {
        void OnLobbyPressed();
        void OnLoyaltyProgramPressed();
        void OnGiftPressed();
        void OnPiggyBankPressed();
        void OnBuyPressed();
        void OnGearPressed();
    }

	public interface IUpperHud : IHudElement
	{
        IUpperHudEventHandler EventListener { get; set; }

        Button LobbyButton { get; }
        Button GearButton { get; }
        /// <summary>
        /// Gear menu visibility is a separate flag from the element's own Visible property.
        /// </summary>
        bool GearMenuVisible { get; set; }
        Button PiggyBankButton { get; }
        Button LoyaltyProgramButton { get; }
        Button GiftButton { get; }
		Button BuyButton { get; }

        Image AppLogo { get; }

        int UserLevel { get; set; }
        float UserXp { get; set; }

        /// <summary>
        /// Balances are long, matching WinAmount in ILowerHud.
        /// </summary>
        long CreditsBalance { get; set; }
        long PiggyBalance { get; set; }

        void SyncContent(IReadOnlyPlayerInfo player);

        object SetUserXp(float xp);
        /// <summary>
        /// Unlike SetWinAmount, intensityLevel defaults to -1 here rather than 0.
        /// </summary>
        void SetBalance(long balance, float rollupTime = 0.0f, int intensityLevel = -1, bool isStartFromZero = false);
        void StopRollups();

        void PiggyFull();
    }
}
