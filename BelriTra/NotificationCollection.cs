/*
 * Read-only view over an array of notification records set by its owner, as GameConfig does after
 * parsing. A null array is treated as an empty collection by every member.
 */
using System.Collections;
using System.Collections.Generic;

namespace BelriTra
{
    internal class NotificationCollection : INotificationCollection
    {
        private INotificationInfo[] _notifications;

        public void SetData(INotificationInfo[] notifications)
        {
            // Stores the caller's array reference, so later changes to that array show through the
            // collection.
            _notifications = notifications;
        }

        public void Clear()
        {
            _notifications = null;
        }

        public int Count
        {
            get { return _notifications != null ? _notifications.Length : 0; }
        }

        public bool IsEmpty
        {
            get { return _notifications != null ? _notifications.Length == 0 : true; }
        }

        public bool Contains(INotificationInfo item)
        {
            if (_notifications != null)
            {
                foreach (var notification in _notifications)
                {
                    // Compares with the == operator, not by Id.
                    if (notification == item)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public INotificationInfo[] ToArray()
        {
            if (_notifications != null)
            {
                // Returns a shallow copy, so callers cannot replace entries in the stored array.
                return _notifications.Clone() as INotificationInfo[];
            }
            return new INotificationInfo[0];
        }

        public IEnumerator<INotificationInfo> GetEnumerator()
        {
            if (_notifications != null)
            {
                foreach (var notification in _notifications)
                {
                    yield return notification;
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            if (_notifications != null)
            {
                foreach (var notification in _notifications)
                {
                    yield return notification;
                }
            }
        }
    }
}
