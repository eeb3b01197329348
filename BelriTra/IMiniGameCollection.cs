/*
 * Read-only list of mini-game summaries that can be looked up by string id, cleared, and reloaded
 * from JSON.
 */
using PrineFen.Foundation;

namespace BelriTra
{
    public interface IMiniGameCollection : IReadOnlyList<IMiniGameSummary>, IJsonSerializable
    {
        bool MiniGamesUnlocked { get; set; }

        IMiniGameSummary Get(string miniGameId);

        bool Contains(string miniGameId);

        void Clear();
    }
}
