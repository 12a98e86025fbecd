/*
 * Registry of assets handed in by callers and wrapped as Resource<T>, kept in a static dictionary
 * keyed by lower-cased id, with a separate dictionary for each T. RegisterAsset adds an asset once
 * and ignores empty ids, null assets and ids already present. Get returns the wrapper after
 * AddRef, or null if the id is unknown, and GetAll finds ids that start with a path followed by
 * digits. The add-ref and release hooks are empty, so entries stay registered.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Resource_Impl;

namespace Resource_Impl
{
    public sealed class BundledResource<T> : Resource<T> where T : Object
    {
        // Private section

        private BundledResource (string id, T value) : base (id, value)
        {
        }


        private static readonly Dictionary<string, object> _cache = new Dictionary<string, object> ();

        // ---------- Utilities ----------

        private static bool _IsValidId(string id)
        {
            return false == string.IsNullOrEmpty (id);
        }
        private static bool _IsValidValue(T value)
        {
            return null != value;
        }


        // ---------- Service ----------

        protected override void _HandleAddRef()
        {
        }
        protected override void _HandleRelease()
        {
        }


        // Public section

        public static void RegisterAsset(string id, T asset)
        {
            if (false == _IsValidId (id)) return;
            if (false == _IsValidValue(asset)) return;

            // Lower-casing makes every lookup case-insensitive, while the wrapper keeps the id as
            // given.
            string name = id.ToLowerInvariant();

            if (_cache.ContainsKey(name)) return;

            BundledResource<T> resource = new BundledResource<T>(id, asset);
            _cache.Add(name, (object) resource);
        }


        public static Resource<T> Get(string id)
        {
            string name = id.ToLowerInvariant();
            
            Resource<T> resource = null;
            object value = null;
            
            if (_cache.TryGetValue(name, out value))
            {
                if (null != value)
                    resource = value as Resource<T>;
            }

            if (null != resource)
            {
                resource.AddRef();
            }

            return resource;
        }


        public static Resource<T>[] GetAll(string path)
        {
            // Returns null rather than an empty array when nothing is registered or nothing
            // matches.
            if (_cache.Count < 1) return null;
            if (string.IsNullOrEmpty(path)) return null;

            List<BundledResource<T>> found = new List<BundledResource<T>> (128);
            
            // The path must be followed by at least one digit: "ui/icon" matches "ui/icon12" but
            // not "ui/icona". Unlike Get, the entries found here are not AddRef'd.
            Regex rgx = new Regex ("^" + path.Replace ("\\", "\\\\").ToLowerInvariant () + "\\d+");
            foreach (string key in _cache.Keys)
            {
                if (rgx.IsMatch (key))
                {
                    found.Add (_cache[key] as BundledResource<T>);
                }
            }

            if (0 < found.Count)
                return found.ToArray ();

            return null;
        }


        public static bool Exist(string id)
        {
            string name = id.ToLowerInvariant ();
            return _cache.ContainsKey(name);
        }
    }
}
