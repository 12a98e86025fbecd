/*
 * Loads a queue of named asset bundles one after another on coroutines and reports when each one
 * has finished, either loaded or failed. AddToFirstQueue registers a RemoteResource in _bundles
 * and appends its info to _queue. StartLoading then runs two coroutines side by side: one drains
 * the queue in order, and one polls _bundles every 0.1 s until nothing is pending, then sets
 * _all_completed and calls the callback. Status, progress and resource lookups read _bundles by
 * name, so they can be called before, during and after loading.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using JsonMapper = LitJson.JsonMapper;

public class AssetsBundleLoader : MonoBehaviour
{
    public const int BATTLE_MUSIC_COUNT = 3;

    /// <summary>
    /// STATUS_UNKNOWN_RESOURCE is returned both for a name that was never added and for a null
    /// entry.
    /// </summary>
    public enum RESOURCE_STATUS
    {
        STATUS_LOADED = 0       // Ресурс успешно загружен
        , STATUS_FAILED         // Ошибка при загрузке ресурса
        , STATUS_LOADING        // Ресурс загружается
        , STATUS_INQUEUE        // Ресурс есть в очереди на загрузку
        , STATUS_UNKNOWN_RESOURCE
    };


    // В скорости есть смысл если несколько ресурсов заворачиваются в бандл, а
    // потом многократно ресурсы дергаются из бандла, не загружая бандл
    private Dictionary<string, Common.RemoteResource> _bundles;
    /// <summary>
    /// Consumed from the front by _startQueueLoading, so it ends up empty while _bundles keeps
    /// every resource.
    /// </summary>
    private List<BundleLoader.BundleInfo> _queue;

    /// <summary>
    /// Set only by _waitAll, once a full pass finds no pending bundle.
    /// </summary>
    private bool                    _all_completed;

    // --

    public AssetsBundleLoader()
    {
        _bundles = new Dictionary<string, Common.RemoteResource>();
        _queue = new List<BundleLoader.BundleInfo>();
    }

    private static Common.Logger.Logger _log = Common.Logger.Logger.Get(typeof(AssetsBundleLoader));

    // --

    public bool IsLoadingCompleted()
    {
        return _all_completed;
    }

    /// <summary>
    /// Call this before StartLoading. _waitAll enumerates _bundles across yields, and adding to the
    /// dictionary during that enumeration makes it throw. Dictionary.Add also throws on a name that
    /// was already added. Returns this so calls can be chained.
    /// </summary>
    public AssetsBundleLoader AddToFirstQueue(BundleLoader.BundleInfo bundleInfo)
    {
        var bundle = new Common.RemoteResource(bundleInfo.mName, bundleInfo.mPath);

        _bundles.Add(bundleInfo.mName, bundle);
        _queue.Add(bundleInfo);

        return this;
    }

    /// <summary>
    /// StartCoroutine runs each coroutine up to its first yield at once. With nothing queued,
    /// _waitAll finishes immediately and the callback runs inside this call.
    /// </summary>
    public void StartLoading (Action callback)
    {
        StartCoroutine(_startQueueLoading(_queue));
        StartCoroutine(_waitAll(callback));
    }

    //--------------------------------------------------------------

    private IEnumerator _startQueueLoading (List<BundleLoader.BundleInfo> loadQueue)
    {
        while ( loadQueue.Count > 0 )
        {
            if ( _bundles.ContainsKey(loadQueue[0].mName) )
            {
                var resource = _bundles[loadQueue[0].mName];
                if ( resource != null )
                {
                    // A finished LoadResource always leaves the resource loaded or failed, so this
                    // loop normally makes one pass.
                    while (!resource.IsLoaded() && !resource.IsFailed())
                    {
                        yield return StartCoroutine(resource.LoadResource());
                    }

                    // This runs for failed bundles too. The head is removed only after the
                    // one-frame wait below, so it stays in the queue until then.
                    _onBundleLoaded(loadQueue[0].mName);
                }
            }

            yield return null;

            loadQueue.RemoveAt(0);
        }

        // all bundles were loaded!
    }

    //--------------------------------------------------------------

    private IEnumerator _waitAll (Action callback)
    {
        bool all_completed = false;
        _all_completed = false;

        while (!_all_completed)
        {
            all_completed = true;

            foreach (KeyValuePair<string, Common.RemoteResource> entry in _bundles)
            {
                var resource = entry.Value;

                if (!resource.IsLoaded() && !resource.IsFailed())
                {
                    all_completed = false;
                    // Each pending bundle adds a 0.1 s wait inside the pass. A pass over 2 pending
                    // bundles takes about 0.2 s, plus the 0.1 s wait after the pass.
                    yield return new WaitForSeconds(0.1f);
                }
            }

            // Assigns and tests in one step, so the field becomes true only when the whole pass
            // found nothing pending.
            if( _all_completed = all_completed )
                break;

            yield return new WaitForSeconds(0.1f);
        }

        if (callback != null)
        {
            callback();
        }
    }

    //--------------------------------------------------------------

    public static bool isNotLoadFromBundle (string resName)
    {
        return false;
    }

    //--------------------------------------------------------------

    private AssetsBundleLoader.RESOURCE_STATUS _checkResourceStatus( string _res_name )
    {
        // isNotLoadFromBundle returns false for every name, so the lookup always falls through to
        // _bundles.
        if ( isNotLoadFromBundle(_res_name) )
        {
            return RESOURCE_STATUS.STATUS_LOADED;
        }

        if ( _bundles.ContainsKey(_res_name) == false)
        {
            return RESOURCE_STATUS.STATUS_UNKNOWN_RESOURCE;
        }

        var res = _bundles[_res_name];

        if (res == null)
            return RESOURCE_STATUS.STATUS_UNKNOWN_RESOURCE;

        // Failed is checked before loaded and loading. A resource that has not started yet falls
        // through to STATUS_INQUEUE.
        if (res.IsFailed())
        {
            return RESOURCE_STATUS.STATUS_FAILED;
        }

        if (res.IsLoaded())
        {
            return RESOURCE_STATUS.STATUS_LOADED;
        }

        if (res.IsLoading())
        {
            return RESOURCE_STATUS.STATUS_LOADING;
        }

        return RESOURCE_STATUS.STATUS_INQUEUE;
    }

    /// <summary>
    /// Unknown names and null entries give 0 instead of throwing.
    /// </summary>
    public float GetBundleLoadProgress( string res_name )
    {
        if (_bundles.ContainsKey(res_name) == false)
            return 0;

        var res = _bundles[res_name];

        if (res == null)
            return 0;

        return res.GetProgress();
    }

    public bool isLoaded(string res_name)
    {
        return _checkResourceStatus(res_name) == RESOURCE_STATUS.STATUS_LOADED ? true : false;
    }

    /// <summary>
    /// Returns the resource only when it is loaded. Failed, loading, queued and unknown names give
    /// null.
    /// </summary>
    public Common.RemoteResource GetResource(string resourceName)
    {
        if (_checkResourceStatus(resourceName) == RESOURCE_STATUS.STATUS_LOADED)
        {
            return _bundles[resourceName];
        }

        return null;
    }

    private void OnApplicationQuit()
    {
        // Stops both loading coroutines, so the completion callback does not run during shutdown.
        StopAllCoroutines();
    }

    private void _onBundleLoaded(string sBundleName)
    {
        // The name is lowercased first. A bundle such as "UI_Fonts" contains "font", so the GUI is
        // told to invalidate all text.
        sBundleName = sBundleName.ToLower();
        if (sBundleName.Contains("font"))
        {
            Gui.GuiSystem.InvalidateAllText();
        }
    }
}
