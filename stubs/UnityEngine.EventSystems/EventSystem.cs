// Stand-in for the UnityEngine.EventSystems engine API (host not rebuilt): UIBehaviour, the base of UI
// components, and EventSystem (EventSystem.current is a placeholder object made when none exists).
using System;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour
    {
        static EventSystem s_current;
        [SerializeField] int m_DragThreshold = 10;

        public int pixelDragThreshold { get { return m_DragThreshold; } set { m_DragThreshold = value; } }

        /// <summary>The first live event system; a placeholder kept across scenes when there is none.</summary>
        public static EventSystem current
        {
            get
            {
                if (s_current != null && s_current.isActiveAndEnabled) return s_current;
                foreach (var go in Engine.Objects)
                    if (go.activeInHierarchy)
                        foreach (var c in go._components)
                            if (c is EventSystem es && !es._destroyed && es.enabled) return s_current = es;
                var g = Engine.Placeholder("EventSystem", false);
                Object.DontDestroyOnLoad(g);
                return s_current = g.AddComponent<EventSystem>();
            }
        }

        internal static void ResetState() { s_current = null; }
    }
}
