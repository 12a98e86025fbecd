/*
 * Downloads one asset bundle by path, tracks its loading, loaded and failed flags and its
 * progress, and registers the bundle's assets in per-type BundledResource registries. LoadResource
 * is a coroutine driven by the caller. AssetsBundleLoader polls the flags and progress it sets
 * through the getters. The asset list comes from BundleLoader.GetResourcesList for this resource's
 * name, so that name must match the key the list uses.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

namespace Common
{
    public class RemoteResource
    {
        /// <summary>
        /// Stays below 1 while downloading, and is set to 1 when the load ends, whether it
        /// succeeded or failed.
        /// </summary>
        private float _progress;

        private bool    _is_loading;
        private bool    _is_loaded;
        private bool    _is_failed;

        private string _name = string.Empty;
        private string _path = string.Empty;

        //--------------------------------------------------------------------------------------

        public RemoteResource(string name, string path)
        {
            _name = name;
            _path = path;
        }

        //--------------------------------------------------------------------------------------

        private static Common.Logger.Logger _log = Common.Logger.Logger.Get(typeof(RemoteResource));

        //--------------------------------------------------------------------------------------

        public bool IsLoading()
        {
            return _is_loading;
        }

        public bool IsLoaded()
        {
            return _is_loaded;
        }

        public bool IsFailed()
        {
            return _is_failed;
        }

        public float GetProgress()
        {
            return _progress;
        }

        //--------------------------------------------------------------------------------------

        private void _reset()
        {
            _is_loading     = false;
            _is_loaded      = false;
            _is_failed      = false;

            _progress       = 0.0f;
        }

        //--------------------------------------------------------------------------------------

        public IEnumerator LoadResource()
        {
            _reset();

            _is_loading = true;

            var downloader = Platform.getDownloader(_path);
            while (!downloader.isDone)
            {
                // Only values below 1 are copied, so 1 is reported only at the end, after the
                // assets have been registered.
                if (downloader.progress < 1.0f)
                {
                    _progress = downloader.progress;
                }
                yield return null;
            }

            var assetBundle = downloader.assetBundle;
            // The downloader is disposed once its assetBundle has been read; the bundle object is
            // still used after that.
            downloader.Dispose();
            downloader = null;

            // A null bundle marks the load as failed; progress still becomes 1 below.
            if (assetBundle != null)
            {
                _is_loaded = true;
                _is_loading = false;

                 _LoadBundleResources(_name, assetBundle);
                // Unload(false) frees the bundle itself but keeps the assets already loaded from
                // it, so the registered objects stay usable.
                assetBundle.Unload(false);
            }
            else
            {
                _is_failed = true;
                _is_loading = false;
            }
            _progress = 1.0f;
        }

        /// <summary>
        /// Loads every asset listed for the bundle by name with the requested type, and registers
        /// it under that name in the matching BundledResource&lt;T&gt; registry. Any other resource
        /// type is loaded untyped and registered as Object.
        /// </summary>
        private static void _LoadBundleResources(string assetBundleName, AssetBundle assetBundle)
        {
            var list = global::BundleLoader.GetResourcesList(assetBundleName);

            foreach (var resource in list)
            {
                var assetName = resource.sName;
                switch (resource.rType)
                {
                    case global::BundleLoader.ResourceType.ANIMATION:
                        Resource_Impl.BundledResource<AnimationClip>.RegisterAsset(resource.sName, (AnimationClip)assetBundle.Load(assetName, typeof(AnimationClip)));

                        break;
                    case global::BundleLoader.ResourceType.AUDIO:
                        Resource_Impl.BundledResource<AudioClip>.RegisterAsset(resource.sName, (AudioClip)assetBundle.Load(assetName, typeof(AudioClip)));
                        break;

                    case global::BundleLoader.ResourceType.GAME_OBJECT:
                        Resource_Impl.BundledResource<GameObject>.RegisterAsset(resource.sName, (GameObject) assetBundle.Load(assetName, typeof(GameObject)));
                        break;

                    case global::BundleLoader.ResourceType.TEXT:
                        Resource_Impl.BundledResource<TextAsset>.RegisterAsset(resource.sName, (TextAsset)assetBundle.Load(assetName, typeof(TextAsset)));

                        break;
                    case global::BundleLoader.ResourceType.TEXTURE:
                        Resource_Impl.BundledResource<Texture>.RegisterAsset(resource.sName, (Texture) assetBundle.Load(assetName, typeof(Texture)));
                        break;

                    default:
                        Resource_Impl.BundledResource<Object>.RegisterAsset(resource.sName, assetBundle.Load(assetName));
                        break;
                }
            }
        }
    }
}
