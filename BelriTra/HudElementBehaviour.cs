using PrineFen.Foundation.Unity;
using UnityEngine;

namespace BelriTra
{
    /// <summary>
    /// Base of the HUD bars. Enabled reaches OnSetEnabled only when it changes, so a bar that is
    /// already disabled keeps the button states it saved; Visible shows or hides the bar's object.
    /// </summary>
    public abstract class HudElementBehaviour : UnityMonoBehaviour, IHudElement
    {
        private bool _enabled = true;

        public Transform RootTransform
        {
            get { return transform; }
        }

        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled != value)
                {
                    _enabled = value;
                    OnSetEnabled(value);
                }
            }
        }

        public bool Visible
        {
            get { return gameObject.activeSelf; }
            set { gameObject.SetActive(value); }
        }

        public virtual void SetState(HudStateId state)
        {
        }

        protected virtual void OnSetEnabled(bool enabled)
        {
        }
    }
}
