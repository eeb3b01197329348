/*
 * Supplies lobby visuals as fresh GameObject clones, with null when nothing matches; IDisposable
 * lets implementations release what they loaded. Getters also accept an optional onComplete
 * callback.
 */
using PrineFen.Foundation;

using System;

using UnityEngine;

namespace BelriTra
{
    public interface ILobbyResources : IDisposable
    {
        void AddAssetBundle(AssetBundle assets);
        GameObject GetEventGraphics(EventGraphicsId position, Action onComplete=null);
        GameObject GetSlotCabinet(string slotName, Action onComplete=null);
        GameObject GetSlotLogo(string slotName, Action onComplete=null);
        GameObject GetSlotPreview(string slotName, Action onComplete=null);

        GameObject GetLock();
    }
}
