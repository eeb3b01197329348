using System;
using UnityEngine;

namespace PrineFen.Foundation.Unity
{
    public static class UnityExtensions
    {
        /// <summary>
        /// Creates a child object of parent at its origin and then adds the components, so their
        /// Awake already sees the parent.
        /// </summary>
        public static GameObject CreateChild(this GameObject parent, string name, params Type[] components)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            foreach (var component in components)
                go.AddComponent(component);
            return go;
        }
    }
}
