/*
 * Pools resource objects by type id. GetResource reuses the first child of that type's holder, or
 * asks the factory for a new object and gives it a fresh id, its type and a name. Every holder
 * sits under an inactive "Pool" object, so pooled objects stay inactive in the hierarchy until a
 * caller reparents them. ReleaseResource moves reusable resources back under their type's holder
 * and destroys the rest.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PrineFen.Foundation.Unity
{
	internal class UnityResourceManager : UnityServiceManager, IUnityResourceManager
	{
		private readonly Dictionary<int, Transform> _unusedResources = new Dictionary<int, Transform>();
		[SerializeField, ReadOnlyField]
		private Transform _resourcePoolRoot;
		private IUnityResourceFactory _resourceFactory;
		/// <summary>
		/// Pre-incremented, so ids start at 1; a resource with id 0 was not created here and is
		/// destroyed on release instead of pooled.
		/// </summary>
		private int _resourceIdCounter;

		public IUnityResourceFactory ResourceFactory { get { return _resourceFactory; }set { _resourceFactory = value; } }

		public IUnityResource GetResource(int resourceTypeId)
		{
			UnityResourceBehaviour resourceComponent;
			Transform resourceTransform;
			if (GetResourceInternal(resourceTypeId, out resourceTransform))
			{
				// The reused object leaves its type's holder, so it is not handed out twice, but stays
				// under the inactive pool until the caller reparents it.
				resourceTransform.SetParent(_resourcePoolRoot, false);
				resourceComponent = resourceTransform.GetComponent<UnityResourceBehaviour>();
				resourceComponent.Reset(this);
			}
			else
			{
				// With no factory set, a pool miss throws.
				if (_resourceFactory != null)
				{
					var resourceGo = _resourceFactory.CreateResource(resourceTypeId);
					resourceComponent = resourceGo.GetComponent<UnityResourceBehaviour>();
					if (resourceComponent == null)
						resourceComponent = resourceGo.AddComponent<UnityResourceBehaviour>();
					resourceComponent.Reset(this);
					resourceComponent.Id = GetNextResourceId();
					resourceComponent.TypeId = resourceTypeId;
					// For example, the first resource created with the default TypeName is named
					// "Resource1".
					resourceComponent.name = resourceComponent.TypeName + resourceComponent.Id;
				}
				else
					throw new System.InvalidOperationException("Cannot create resource of type " + resourceTypeId);
			}
			// Runs for both reused and new resources.
			resourceComponent.ResetToDefaults();
			return resourceComponent;
		}

		public T GetResource<T>(int resourceTypeId) where T : IUnityResource
		{
			// The cast throws if the resource is not a T.
			return (T)GetResource(resourceTypeId);
		}

		public void ReleaseResource(IUnityResource resource)
		{
			if (resource != null)
				ReleaseResourceInternal(resource);
		}

		public void ClearResourcePool()
		{
			// Destroys every pooled object with the old root, then makes an empty root and forgets
			// the old type holders.
			Destroy(_resourcePoolRoot.gameObject);
			InitializeResourcePool();
			_unusedResources.Clear();
		}

		public override string Name
		{
			get { return "ResourceManager"; }
		}

		private void Awake()
		{
			InitializeResourcePool();
		}

		private bool GetResourceInternal(int resourceTypeId, out Transform resourceTransform)
		{
			// A holder that exists but has no children counts as a miss, so a new resource is
			// created.
			if (_unusedResources.TryGetValue(resourceTypeId, out resourceTransform) && resourceTransform.childCount > 0)
			{
				resourceTransform = resourceTransform.GetChild(0);
				return true;
			}
			return false;
		}

		private void ReleaseResourceInternal(IUnityResource resource)
		{
			var resourceTypeId = resource.TypeId;
			// check if resource is reusable and is returned to the pool
			if (resource.IsReusable && resource.Id > 0)
			{
				Transform unusedResources;
				// put resource into storage
				if (!_unusedResources.TryGetValue(resourceTypeId, out unusedResources))
				{
					// One holder per type, named TypeName plus TypeId, for example "Resource3".
					unusedResources = new GameObject(resource.TypeName + resource.TypeId).transform;
					unusedResources.SetParent(_resourcePoolRoot, false);
					_unusedResources.Add(resourceTypeId, unusedResources);
				}
				// Parking the resource under the holder makes it the next candidate for
				// GetResourceInternal.
				resource.ParentTransform = unusedResources;
			}
			else
			{
				// destroy resource
				Destroy(resource.RootTransform.gameObject);
			}
		}

		private void InitializeResourcePool()
		{
			_resourcePoolRoot = new GameObject("Pool").transform;
			_resourcePoolRoot.SetParent(transform, false);
			// An inactive root keeps every pooled object inactive in the hierarchy.
			_resourcePoolRoot.gameObject.SetActive(false);
		}

		private int GetNextResourceId()
		{
			return ++_resourceIdCounter;
		}
	}
}
