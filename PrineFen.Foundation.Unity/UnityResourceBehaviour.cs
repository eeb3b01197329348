/*
 * A pooled resource component. The resource manager sets its id and type, calls Reset with itself
 * before handing it out, and Dispose hands it back through ReleaseResource. ResetToDefaults
 * restores the layer captured in Awake.
 */
using UnityEngine;

namespace PrineFen.Foundation.Unity
{
	public class UnityResourceBehaviour : UnityGameViewBehaviour, IUnityResource
	{
		private IUnityResourceManager _resourceManager;
		[SerializeField, ReadOnlyField]
		private int _resourceId;
		[SerializeField, ReadOnlyField] 
		private int _resourceTypeId;
		[SerializeField, ReadOnlyField] 
		private int _defaultLayer;

		protected int DefaultLayer { get { return _defaultLayer; } }

		public int Id { get { return _resourceId; } internal set { _resourceId = value; } }

		public int TypeId { get { return _resourceTypeId; } internal set { _resourceTypeId = value; } }

		public virtual string TypeName{get { return "Resource"; }}

		public virtual bool IsReusable { get { return true; } }

		public virtual void ResetToDefaults()
		{
			gameObject.layer = _defaultLayer;
		}

		internal void Reset(IUnityResourceManager resourceManager)
		{
			// Reset runs on every hand-out, re-arming Dispose for this use.
			_resourceManager = resourceManager;
			ResetDisposed();
		}

		protected override void Dispose(bool disposing)
		{
			if (_resourceManager != null)
			{
				// The manager reference is dropped after release; the next Reset supplies it
				// again.
				_resourceManager.ReleaseResource(this);
				_resourceManager = null;
			}
		}

		protected virtual void Awake()
		{
			// Captured before ResetToDefaults, so the first call keeps the object's original
			// layer.
			_defaultLayer = gameObject.layer;
			ResetToDefaults();
		}
	}
}
