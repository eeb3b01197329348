/*
 * Common contract for HUD parts: root transform, HudStateId state switching, enabled and visible
 * flags.
 */
using UnityEngine;

namespace BelriTra
{
    public interface IHudElement
    {
        Transform RootTransform { get; }
        void SetState(HudStateId state);
        bool Enabled { get; set; }
        bool Visible { get; set; }
    }
}
