/*
 * Holds the debug flag and the selected backend server, with an event for listeners when ServerId
 * changes.
 */
using System;

namespace BelriTra
{
    public interface IGameSettings
    {
        event EventHandler ServerIdChanged;

        bool IsDebugMode { get; }
        ServerId ServerId { get; set; }
    }

    public enum ServerId
    {
        Production,
        Preproduction,
        Staging,
        Development
    }
}
