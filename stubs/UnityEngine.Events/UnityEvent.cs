// Stand-in for the UnityEngine.Events engine API (host not rebuilt): UnityAction and UnityEvent — listeners
// added at run time, called in order by Invoke.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public abstract class UnityEventBase { }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] List<UnityAction> _calls;

        public void AddListener(UnityAction call) { (_calls ?? (_calls = new List<UnityAction>())).Add(call); }
        public void RemoveListener(UnityAction call) { _calls?.Remove(call); }
        public void RemoveAllListeners() { _calls?.Clear(); }
        public void Invoke()
        {
            if (_calls == null) return;
            foreach (var c in _calls.ToArray()) c?.Invoke();
        }
    }
}
