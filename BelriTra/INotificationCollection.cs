namespace BelriTra
{
    /// <summary>
    /// The local notifications of the game config.
    /// </summary>
    public interface INotificationCollection : PrineFen.Foundation.IReadOnlyCollection<INotificationInfo>
    {
    }
}
