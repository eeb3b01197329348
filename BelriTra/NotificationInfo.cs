/*
 * Plain data record for one local notification: id, delay, payload, text and title.
 */
using System;

namespace BelriTra
{
    internal class NotificationInfo : INotificationInfo
    {
        public int      Id      { get; set; }
        public TimeSpan Delay   { get; set; }
        public string   Payload { get; set; }
        public string   Text    { get; set; }
        public string   Title   { get; set; }
    }
}
