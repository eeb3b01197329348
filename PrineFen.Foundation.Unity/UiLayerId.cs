namespace PrineFen.Foundation.Unity
{
    /// <summary>
    /// Describes UI layer ids.
    /// </summary>
    public enum UiLayerId
    {
        /// <summary>
        /// UI layer 1. 
        /// </summary>
        Default,
        
        /// <summary>
        /// UI layer 2. Also known as positional frames.
        /// </summary>
        Frames,
        
        /// <summary>
        /// UI layer 3. Also known as HUD.
        /// </summary>
        Hud,

        /// <summary>
        /// UI layer 4. Also known as menu layer.
        /// </summary>
        Menu
    }
}
