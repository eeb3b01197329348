/*
 * Carries the new online state when the server's status changes.
 */
using System;

namespace BelriTra
{
    public class ServerStatusEventArgs : EventArgs
    {
        public bool IsOnline { get; set; }
    }
}
