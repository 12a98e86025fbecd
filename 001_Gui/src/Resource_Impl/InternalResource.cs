/*
 * Reference-counted cache of assets loaded from Unity Resources folders, with one static
 * dictionary per T keyed by lower-cased id. Get returns a cached wrapper after AddRef, or loads
 * the asset and wraps it. When a release brings Counter to zero, the asset is unloaded and dropped
 * from the cache. GetAll loads every asset under a path, builds ids as path/name and reuses
 * wrappers already cached.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Resource_Impl
{
    public sealed class InternalResource<T> : Resource<T> where T : Object
    {
        // Private section

        private InternalResource(string id, T value) : base (id, value)
        {
        }


        private static readonly Dictionary<string, object> _cache = new Dictionary<string, object> ();


        // ---------- Service ----------

        private static bool _TryLoadAsset(string id, out T asset)
        {
            asset = Resources.Load (id, typeof (T)) as T;
            return null != asset;
        }


        private static bool _TryLoadAssets(string path, out T[] assets)
        {
            // Casts each loaded Object to T so the result can be wrapped.
            assets = System.Array.ConvertAll<Object, T> (Resources.LoadAll (path, typeof (T)), delegate(Object obj) 
            {
                return (T) obj;
            });
            return null != assets && 0 < assets.Length;
        }


        private static void _UnloadAsset(Object asset)
        {
            // Resources.UnloadAsset does not accept GameObjects or Components, so those are only
            // dropped from the cache.
            if (asset is GameObject || asset is Component) return;
            Resources.UnloadAsset (asset);
        }


        private static bool _IsValidId(string id)
        {
            return false == string.IsNullOrEmpty (id);
        }
        private static bool _IsValidValue(T value)
        {
            return null != value;
        }


        private static InternalResource<T> _Create(string id, T asset)
        {
            if (false == _IsValidId(id)) return null;
            if (false == _IsValidValue (asset)) return null;

            InternalResource<T> resource = new InternalResource<T> (id, asset);

            string name = id.ToLowerInvariant ();
            // Dictionary.Add throws on an id already cached, so callers try _Find first.
            _cache.Add (name, resource);

            return resource;
        }


        private static void _Forget(InternalResource<T> resource)
        {
            if (null != resource)
            {
                _UnloadAsset (resource.Value ());

                string name = resource.Id ().ToLowerInvariant ();
                _cache.Remove (name);
            }
        }


        private static InternalResource<T> _Load(string id)
        {
            T asset = default (T);

            if (false == _TryLoadAsset (id, out asset))
                return null;

            return _Create (id, asset);
        }


        private static InternalResource<T> _Find(string id)
        {
            string name = id.ToLowerInvariant ();
            
            InternalResource<T> resource = null;
            object value = null;
            
            if (_cache.TryGetValue(name, out value))
            {
                if (null != value)
                    resource = value as InternalResource<T>;
            }

            if (null != resource)
            {
                resource.AddRef ();
            }

            return resource;
        }


        // ---------- Service ----------

        protected override void _HandleAddRef()
        {
        }
        protected override void _HandleRelease()
        {
            // Counter comes from the base Resource<T>; zero means no holders remain.
            if (0 == Counter)
            {
                _Forget(this);
            }
        }


        // ---------- Public Part ----------

        public static Resource<T> Get(string id)
        {
            // A cache hit comes back already AddRef'd; only a miss triggers a load from Resources.
            return _Find (id) ?? _Load (id);
        }


        public static Resource<T>[] GetAll(string path)
        {
            T[] assets = null;
            if (false == _TryLoadAssets (path, out assets))
                return null;

            Resource<T>[] resources = new Resource<T>[assets.Length];
            for (int i = 0; i < assets.Length; ++i)
            {
                T asset = assets[i];
                // Folder "characters/" and asset "hero" give "characters/hero"; a null asset gets
                // an empty id, which _Create rejects, leaving that slot null.
                string id = null != asset ? path.TrimEnd ("/\\".ToCharArray ()) + "/" + asset.name : string.Empty;
                // Wrappers already cached are AddRef'd by _Find, while new ones come from _Create
                // without an AddRef.
                resources[i] = _Find (id) ?? _Create (id, asset);
            }

            return resources;
        }


        public static bool Exist(string id)
        {
            bool result = false;
            
            // Checks existence through a Get and an immediate Release, so an uncached asset is
            // loaded for the check.
            Resource<T> resource = Get (id);

            if (null != resource)
            {
                resource.Release ();
                result = true;
            }
            
            return result;
        }
    }
}
