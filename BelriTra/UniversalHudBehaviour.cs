/*
 * Groups the upper and lower HUDs behind one object and passes state changes, rollup stops and
 * enabling to both halves, upper first.
 */
using UnityEngine;

namespace BelriTra
{
    public class UniversalHudBehaviour : HudElementBehaviour, IUniversalHud
    {
        [SerializeField]
        private UpperHudBehaviour _upperHud;

        [SerializeField]
        private LowerHudBehaviour _lowerHud;

        public IUpperHud Upper
        {
            get { return _upperHud; }
        }

        public ILowerHud Lower
        {
            get { return _lowerHud; }
        }

        public override void SetState(HudStateId state)
        {
            _upperHud.SetState(state);
            _lowerHud.SetState(state);
        }

        public void StopRollups()
        {
            _upperHud.StopRollups();
            _lowerHud.StopRollups();
        }

        protected override void OnSetEnabled(bool enabled)
        {            
            // Each half applies the value through its own button snapshot logic.
            _upperHud.Enabled = enabled;
            _lowerHud.Enabled = enabled;
        }
    }
}
