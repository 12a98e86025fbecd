/*
 * Indexes the resources found in a tree of storage folders by item name and by bundle, groups
 * atlas bundles by an HD flag and sound bundles separately, and filters bundle lists by name
 * before queuing them on an assets loader. LoadResourcesList fills the static tables once;
 * GetResourcesList and the _fill helpers read them afterwards. AcceptToQueue decides which bundles
 * reach the loader from the two config prefixes and the current platform name, and both
 * LoadBundles and GetLevelBundles apply it.
 */
using System.Collections.Generic;
using Storage;
using UnityEngine;
using System.Diagnostics;
using System.Linq;

public class BundleLoader : MonoBehaviour
{
    public const string STARTUP_SCENE_NAME = "Main";
    public enum ResourceType
    {
        ANY,
        TEXTURE,
        TEXT,
        AUDIO,
        ANIMATION,
        GAME_OBJECT
    }
    public enum LevelType
    {
        LevelTypeError = 0,
        LevelTypeStartup,
    }

    private static Common.Logger.Logger _log = Common.Logger.Logger.Get(typeof(BundleLoader));


    public class ResourceTypeAndBundle
    {
        public ResourceType rType;
        public string sBundlePath;
        public string sBundleName;
        public AssetBundle bundle;
    }

    public struct ResourceTypeAndName
    {
        public ResourceType rType;
        public string sName;
    }

    public class BundleInfo
    {
        public string mName;
        public string mPath;
        public string mInfo;

        public BundleInfo(string name, string path, string info)
        {
            mName = name;
            mPath = path;
            mInfo = info;
        }
    }

    /// <summary>
    /// While this is RES_ANY, GetPlatformInfoName returns an empty string, so AcceptToQueue then
    /// matches only the bare suffixes "," and ",n".
    /// </summary>
    private Gui.Resolution _resolution = Gui.Resolution.RES_ANY;

    private bool _loadHdBundles = false;

    public AssetsBundleLoader _assetsLoader;

    /// <summary>
    /// Checked in order; a name starting with the first prefix is decided there and never reaches
    /// the second.
    /// </summary>
    private static string[] _configBundles =
        {
            "atlases_sd",
            "atlases_hd"
        };

    public void ConfigQueue()
    {
        // This field, not the isHD argument, selects the atlas list in _fillAtlasBundles, so call
        // this before filling atlas bundles.
        _loadHdBundles = GuiScreenInfo.IsHd();
    }

    public string GetPlatformInfoName()
    {
        return (_resolution != Gui.Resolution.RES_ANY) ? Gui.Enums.ToString(_resolution) : string.Empty;
    }

    /// <summary>
    /// Names starting with no config prefix are accepted. For a prefix: the bare prefix is
    /// accepted, prefix plus "," plus platform name is accepted, prefix plus ",n" is accepted
    /// unless the platform name follows, and any other continuation is rejected. With platform name
    /// P: "atlases_sd,P" yes, "atlases_sd,nP" no, "atlases_sd,nQ" yes, "atlases_sd,Q" and
    /// "atlases_sdX" no.
    /// </summary>
    private bool AcceptToQueue(BundleInfo bundleInfo)
    {
        foreach (string configBundle in _configBundles)
        {
            if (bundleInfo.mName.Equals(configBundle))
            {
                return true;
            }
            if (bundleInfo.mName.StartsWith(configBundle))
            {
                if (bundleInfo.mName.Equals(configBundle + "," + GetPlatformInfoName()))
                {
                    return true;
                }
                if (bundleInfo.mName.StartsWith(configBundle + ",n"))
                {
                    if (bundleInfo.mName.Equals(configBundle + ",n" + GetPlatformInfoName()))
                    {
                        return false;
                    }
                    return true;
                }
                return false;
            }
        }
        return true;
    }

    public void LoadBundles()
    {
        var levelBundles = new List<BundleInfo>();
        foreach (var bundleInfo in levelBundles)
        {
            if (AcceptToQueue(bundleInfo))
            {
                _assetsLoader.AddToFirstQueue(bundleInfo);
            }
        }
        _assetsLoader.StartLoading(null);
    }


    public List<BundleInfo> GetLevelBundles(string levelName)
    {
        List<BundleInfo> list = new List<BundleInfo>();
        if (levelName.Equals(STARTUP_SCENE_NAME))
        {
        }
        // RemoveAll drops each rejected bundle and keeps the rest in their original order.
        list.RemoveAll((BundleInfo bundleInfo) =>
        {
            return (!AcceptToQueue(bundleInfo));
        });
        return list;
    }

    /// <summary>
    /// Appends one BundleInfo tagged "LF_Textures" per atlas entry; a null list, or atlas data not
    /// yet built by LoadResourcesList, leaves bundles unchanged.
    /// </summary>
    private void _fillAtlasBundles(List<BundleInfo> bundles, bool isHD)
    {
        if (bundles == null)
        {
            return;
        }

        if (atlasBundles != null)
        {
            List<ResourceTypeAndBundle> lAtlasBundles = null;
            if (atlasBundles.TryGetValue(_loadHdBundles, out lAtlasBundles))
            {
                if (lAtlasBundles != null)
                {
                    foreach (ResourceTypeAndBundle atlas in lAtlasBundles)
                    {
                        bundles.Add(new BundleInfo(atlas.sBundleName, atlas.sBundlePath, "LF_Textures"));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same as the atlas helper, for the sound list, tagging entries "LF_Sounds".
    /// </summary>
    private void _fillSoundsBundles(List<BundleInfo> bundles)
    {
        if (bundles == null)
        {
            return;
        }

        if (soundBundles != null)
        {
            foreach (ResourceTypeAndBundle atlas in soundBundles)
            {
                bundles.Add(new BundleInfo(atlas.sBundleName, atlas.sBundlePath, "LF_Sounds"));
            }
        }
    }

    /// <summary>
    /// Item name to its bundle entry; a later item with the same name replaces the earlier one.
    /// </summary>
    static Dictionary<string, ResourceTypeAndBundle> vResourcesByName = new Dictionary<string, ResourceTypeAndBundle>();
    static Dictionary<string, List<ResourceTypeAndName>> vResourcesByBundle = new Dictionary<string, List<ResourceTypeAndName>>();
    /// <summary>
    /// Created lazily with both keys: false holds non-HD atlas bundles, true holds HD ones.
    /// </summary>
    static Dictionary<bool, List<ResourceTypeAndBundle>> atlasBundles = null;
    static List<ResourceTypeAndBundle> soundBundles = null;

    public static string bundlesContentRootName = "BundlesContent";
    private static bool bInitialized = false;
    public static void LoadResourcesList()
    {
        if (bInitialized)
        {
            return;
        }
        // The flag is set before the walk, so every later call returns at once.
        bInitialized = true;

        var loadTimer = new Stopwatch();
        loadTimer.Start();
        CStorageFolder root = null;
        _ReadBundlesContent(root, string.Empty);
    }

    /// <summary>
    /// Returns a copy, so callers cannot alter the index; an unknown bundle gives an empty array.
    /// </summary>
    public static ResourceTypeAndName[] GetResourcesList(string bundleName)
    {
        List<ResourceTypeAndName> lResouces = null;
        if (vResourcesByBundle.TryGetValue(bundleName, out lResouces))
        {
            return lResouces.ToArray();
        }
        return new ResourceTypeAndName[] { };
    }
    /// <summary>
    /// Depth-first walk: each file is registered under the name of the folder that directly holds
    /// it, with path being the backslash-joined subfolder chain below the root (empty at the root).
    /// Example: file f in root/a/b gets bundle "b" and path "a\b".
    /// </summary>
    private static void _ReadBundlesContent(CStorageFolder root, string path)
    {
        if (root == null)
            return;

        string sBundleName = root.Name;
        // Substring tests on the folder name; "atlas" wins over "sound" when both appear, and
        // "_hd" only matters for atlases.
        bool bIsAtlas = sBundleName.Contains("atlas");
        bool bIsHD = sBundleName.Contains("_hd");
        bool bIsSounds = sBundleName.Contains("sound");
        foreach (CStorageItem itm in root.Items)
        {
            if (itm is CStorageFolder)
            {
                var sNewPath = itm.Name;
                if (!string.IsNullOrEmpty(path))
                {
                    sNewPath = path + "\\" + sNewPath;
                }
                _ReadBundlesContent(itm as CStorageFolder, sNewPath);
            }
            else
            {
                List<ResourceTypeAndName> vAssets = null;
                if (!vResourcesByBundle.TryGetValue(sBundleName, out vAssets))
                {
                    vAssets = new List<ResourceTypeAndName>();
                    vResourcesByBundle[sBundleName] = vAssets;
                }
                var rtb = _AddBundledResource(vAssets, path, sBundleName, itm);
                if (rtb != null)
                {
                    List<ResourceTypeAndBundle> lBundles = null;
                    if (bIsAtlas)
                    {
                        if (atlasBundles == null)
                        {
                            atlasBundles = new Dictionary<bool, List<ResourceTypeAndBundle>>();
                            atlasBundles.Add(false, new List<ResourceTypeAndBundle>());
                            atlasBundles.Add(true, new List<ResourceTypeAndBundle>());
                        }
                        atlasBundles.TryGetValue(bIsHD, out lBundles);
                    }
                    else if (bIsSounds)
                    {
                        if (soundBundles == null)
                        {
                            soundBundles = new List<ResourceTypeAndBundle>();
                        }
                        lBundles = soundBundles;
                    }
                    if (lBundles != null)
                    {
                        // Keeps one entry per bundle path in each list, so the first resource seen
                        // from a path represents it.
                        if (lBundles.FindIndex((ResourceTypeAndBundle other) => { return other.sBundlePath == rtb.sBundlePath; }) < 0)
                        {
                            lBundles.Add(rtb);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Maps the stored type-name string to a ResourceType, ANY for other types, records the item in
    /// both indexes and returns its bundle entry.
    /// </summary>
    private static ResourceTypeAndBundle _AddBundledResource(List<ResourceTypeAndName> vAssets, string path, string sBundleName, CStorageItem item)
    {
        string itemName = item.Name;
        string sTypeName = item.asString();
        ResourceType type = ResourceType.ANY;
        switch (sTypeName)
        {
            case "UnityEngine.Texture2D":
                type = ResourceType.TEXTURE;
                break;
            case "UnityEngine.TextAsset":
                type = ResourceType.TEXT;
                break;
            case "UnityEngine.AudioClip":
                type = ResourceType.AUDIO;
                break;
            case "UnityEngine.AnimationClip":
                type = ResourceType.ANIMATION;
                break;
            case "UnityEngine.GameObject":
                type = ResourceType.GAME_OBJECT;
                break;
            default:
                break;
        }
        ResourceTypeAndBundle rtb = new ResourceTypeAndBundle();
        rtb.rType = type;
        rtb.sBundlePath = path;
        rtb.sBundleName = sBundleName;
        vResourcesByName[itemName] = rtb;
        ResourceTypeAndName rTypeName = new ResourceTypeAndName();
        rTypeName.rType = type;
        rTypeName.sName = itemName;
        vAssets.Add(rTypeName);
        return rtb;
    }

    /// <summary>
    /// Only the exact, case-sensitive startup scene name gives LevelTypeStartup; every other name
    /// gives LevelTypeError.
    /// </summary>
    public LevelType GetLevelType(string levelName)
    {
        if (levelName.Equals(STARTUP_SCENE_NAME))
        {
            return LevelType.LevelTypeStartup;
        }
        return LevelType.LevelTypeError;
    }
}
