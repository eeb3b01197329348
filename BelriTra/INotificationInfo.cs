/*
 * Describes one local notification: its id, the delay before it fires, its title and text, and a
 * payload.
 */
using System;

namespace BelriTra
{
    public interface INotificationInfo
    {
        int Id { get; }
        TimeSpan Delay { get; }
        string Title { get; }
        string Text { get; }
        string Payload { get; }
    }
}
