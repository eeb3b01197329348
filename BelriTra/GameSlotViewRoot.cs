using UnityEngine;

namespace BelriTra
{
    /// <summary>
    /// Static entry point that builds resource holders and the two view kinds; each view gets a
    /// fresh GameObject that is not yet placed under any parent.
    /// </summary>
    public static class GameSlotViewRoot
    {
        /// <summary>
        /// Loads instance of game slot resources from asset bundle.
        /// Game assetbundle needs to have "Data" prefab, and Settings asset.
        /// </summary>
        /// <param name="assetBundle">Game assetbundle.</param>
        /// <param name="sharedResources">Shared resources, if any. Can be null.</param>
        /// <returns>Slot resources object for slot instance creation.</returns>
        public static IGameSlotResources CreateSlotResources(AssetBundle assetBundle, GameObject sharedResources)
        {
            // Online path: assets are read from the bundle, so the bundle must stay loaded while
            // these resources are in use.
            return new GameSlotResources(assetBundle, sharedResources);
        }

        /// <summary>
        /// Loads instance of game slot resources from asset data.
        /// </summary>
        /// <param name="data">Game asset data.</param>
        /// <param name="sharedResources">Shared resources, if any. Can be null.</param>
        /// <param name="slotName">Name of the slot.</param>
        /// <returns>Slot resources object for slot instance creation.</returns>
        public static IGameSlotResources CreateSlotResources(GameObject data, GameObject sharedResources, string slotName)
        {
            // Offline path: assets come from an already loaded data object, and slotName
            // identifies the slot since there is no bundle to take it from.
            return new GameSlotResourcesOffline(data, sharedResources, slotName);
        }

        /// <summary>
        /// Creates an instance of a slot machine.
        /// </summary>
        /// <remarks>
        /// Returned slot view is still not visible, it has to be placed inside unity scene for it to become visible.
        /// </remarks>
        /// <param name="config">Configuration of the slot machine.</param>
        /// <param name="resources">Assets needed to create a slot instance. Must not be disposed before the slot.</param>
        /// <returns>An instance of a slot machine.</returns>
        public static IGameSlotView CreateSlotView(ISlotConfig config, IGameSlotResources resources)
        {
            // The object is created at the scene root; the caller must parent it before it becomes
            // visible.
            var go = new GameObject("SlotView");
            var slot = go.AddComponent<GameSlotView>();

            // Initialize runs only after AddComponent, so the component's own Awake has already
            // run before config and resources arrive.
            slot.Initialize(config, resources);

            return slot;
        }

        /// <summary>
        /// Creates an instance of a bonus game (bonus wheel) view.
        /// </summary>
        /// <remarks>
        /// Returned view is still not visible, it has to be placed inside unity scene for it to become visible.
        /// </remarks>
        /// <param name="config">Configuration of the bonus game (bonus wheel).</param>
        /// <param name="visualConfig">Paytable of the bonus game (wheel).</param>
        /// <param name="resources">Assets needed to create a view instance. Must not be disposed before the slot.</param>
        public static IGameBonusWheelView CreateBonusWheelView(ISlotBonusWheel config, ISlotWheelVisualConfig visualConfig, IGameSlotResources resources)
        {
            var go = new GameObject("BonusWheelView");
            var wheel = go.AddComponent<GameBonusWheelView>();

            // Same order as for the slot view: attach the component first, then initialize it.
            wheel.Initialize(config, visualConfig, resources);

            return wheel;
        }
    }
}
