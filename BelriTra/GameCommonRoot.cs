/*
 * Static factory that hands out the game config, game info and per-mini-game tournament objects
 * behind their interfaces.
 */
namespace BelriTra
{
    public static class GameCommonRoot
    {
        public const int Version = 11;
        public const int ResourceVersion = 2;

        public static IGameConfig CreateGameConfig()
        {
            return new GameConfig();
        }

        public static IGameInfo CreateGameInfo(PrineFen.Foundation.IUserSettings settings, bool debugMode)
        {
            return new GameInfo(settings, debugMode);
        }

        /// <summary>
        /// Each call builds a new Tournament bound to one mini-game and player; it holds no
        /// tournament data until FromJson or FromNode is called.
        /// </summary>
        public static ITournament CreateTournament(int miniGameId, string miniGameName, int playerId)
        {
            return new Tournament(miniGameId, miniGameName, playerId);
        }
    }
}
