/*
 * Event data carrying a popup command id whose setter is public.
 */
using System;

namespace PrineFen.Foundation
{
    public class PopupEventArgs : EventArgs
    {
        public PopupCommandId Command { get; set; }
    }
}
