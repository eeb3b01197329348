namespace BelriTra
{
    /// <summary>
    /// Available user login methods.
    /// </summary>
    public enum UserLoginType
    {
        /// <summary>
        /// Facebook.
        /// </summary>
        Facebook,
        
        /// <summary>
        /// Guest user.
        /// </summary>
        Guest
    }
}
