using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace PrineFen.Foundation.Unity
{
    public static class UnityUtility
    {
        /// <summary>
        /// Adds a service behaviour of type T, on a child object of its own named after the type
        /// when ownObject is set, else on parent itself; a UnityServiceManager is then initialized.
        /// </summary>
        public static T CreateServiceManager<T>(this GameObject parent, bool ownObject = false) where T : Component
        {
            var go = ownObject ? parent.CreateChild(typeof(T).Name) : parent;
            var manager = go.AddComponent<T>();
            var serviceManager = manager as UnityServiceManager;
            if (serviceManager != null)
                serviceManager.Initialize();
            return manager;
        }

        /// <summary>
        /// Runs the routine as a coroutine of owner; the operation succeeds when the routine ends.
        /// </summary>
        public static IAsyncOperation CreateWaitObject(this MonoBehaviour owner, IEnumerator routine)
        {
            return new WaitOperation(owner, routine);
        }

        /// <summary>
        /// Turns UI input of the object and its children on or off through their graphic
        /// raycasters.
        /// </summary>
        public static void EnableUiInput(this GameObject go, bool enable)
        {
            foreach (var raycaster in go.GetComponentsInChildren<GraphicRaycaster>(true))
                raycaster.enabled = enable;
        }

        private class WaitOperation : UnityAsyncOperation
        {
            private readonly IEnumerator _routine;

            public WaitOperation(MonoBehaviour owner, IEnumerator routine)
                : base(string.Empty)
            {
                _routine = routine;
                Start(owner);
            }

            protected override IEnumerator Execute()
            {
                yield return _routine;
                Success();
            }
        }
    }
}
