/*
 * Exposes a behaviour's transform and active state through IUnityGameView. Unprefixed properties
 * work in parent-local space, the World ones in world space, and Enabled maps to the object's own
 * active flag.
 */
using UnityEngine;

namespace PrineFen.Foundation.Unity
{
	public abstract class UnityGameViewBehaviour : UnityDisposableBehaviour, IUnityGameView
	{
		public Transform RootTransform { get { return transform; } }

		/// <summary>
		/// Passing false keeps local values on reparent, so the world pose follows the new parent.
		/// </summary>
		public Transform ParentTransform { get { return transform.parent; } set { transform.SetParent(value, false); } }

		public Vector3 Position { get { return transform.localPosition; } set { transform.localPosition = value; } }

		public Vector3 WorldPosition { get { return transform.position; } set { transform.position = value; } }

		public Quaternion Rotation { get { return transform.localRotation; } set { transform.localRotation = value; } }

		public Quaternion WorldRotation { get { return transform.rotation; } set { transform.rotation = value; } }

		public Vector3 Scale { get { return transform.localScale; } set { transform.localScale = value; } }

		public bool Enabled{get { return gameObject.activeSelf; } set { gameObject.SetActive(value); }}
	}
}
