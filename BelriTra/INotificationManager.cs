using PrineFen.Foundation;
using System;

namespace BelriTra
{
    /// <summary>
    /// Represents the notification management interface.
    /// </summary>
    public interface INotificationManager : IServiceManager, INamedContext
    {
        /// <summary>
        /// Occurs when notification sendings.
        /// </summary>
        event EventHandler<DataEventArgs<string>> NotificationReceived;

        /// <summary>
        /// Occurs when app start from push notification.
        /// </summary>
        event EventHandler<DataEventArgs<string>> AppStartFromPushNotification;

        /// <summary>
        /// Initializes the manager.
        /// </summary>
        /// <param name="fbAccount">Facebook account.</param>
        /// <param name="notifications">Notification collection.</param>
        void Initialize(IFacebookAccountData fbAccount, INotificationCollection notifications);
    }
}
