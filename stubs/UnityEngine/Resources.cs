// Stands in for the Unity engine: Resources (read from the program's Resources folder), TextAsset, AssetBundle, WWW.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] mBytes;

        public TextAsset() : this("")
        {
        }

        public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text))
        {
        }

        internal TextAsset(byte[] bytes)
        {
            mBytes = bytes;
        }

        public byte[] bytes
        {
            get { return mBytes; }
        }

        /// <summary>The bytes as UTF-8, without a byte order mark.</summary>
        public string text
        {
            get { return new UTF8Encoding(false).GetString(mBytes).TrimStart('\uFEFF'); }
        }

        public override string ToString()
        {
            return text;
        }
    }

    public sealed class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    /// <summary>
    /// Assets are the files under the Resources folder (setting GAME_RESOURCES, default GAME_HOME/Resources):
    /// the id is the path without extension, matched without regard to case. Images and sounds are
    /// blank placeholders of that name (an image keeps the size its PNG header gives); other files are
    /// TextAssets. The same file gives the same object until it is unloaded.
    /// </summary>
    public static class Resources
    {
        private static readonly Dictionary<string, Object> sLoaded = new Dictionary<string, Object>();
        private static readonly string[] sImages = { ".png", ".jpg", ".jpeg", ".tga", ".psd", ".bmp", ".gif", ".tif", ".tiff", ".exr" };
        private static readonly string[] sSounds = { ".wav", ".mp3", ".ogg", ".aif", ".aiff" };

        internal static string Root
        {
            get { return Application.Setting("GAME_RESOURCES", Path.Combine(Application.Home, "Resources")); }
        }

        private static Type KindOf(string file)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            if (sImages.Contains(ext))
                return typeof(Texture2D);
            if (sSounds.Contains(ext))
                return typeof(AudioClip);
            if (ext == ".mat")
                return typeof(Material);
            if (ext == ".anim")
                return typeof(AnimationClip);
            return typeof(TextAsset);
        }

        private sealed class Listing
        {
            public DateTime changed;
            public string[] files, dirs;
        }

        private static readonly Dictionary<string, Listing> sListings = new Dictionary<string, Listing>();

        /// <summary>The files and subfolders of dir, sorted, read again when the folder changes.</summary>
        private static Listing List(string dir)
        {
            Listing l;
            DateTime changed = Directory.GetLastWriteTimeUtc(dir);
            if (!sListings.TryGetValue(dir, out l) || l.changed != changed)
            {
                l = new Listing();
                l.changed = changed;
                l.files = Directory.GetFiles(dir).Where(f => !f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)).OrderBy(f => f, StringComparer.Ordinal).ToArray();
                l.dirs = Directory.GetDirectories(dir);
                sListings[dir] = l;
            }
            return l;
        }

        /// <summary>The folder under the Resources folder at path (case ignored), or null.</summary>
        private static string Folder(string path)
        {
            string dir = Root;
            if (!Directory.Exists(dir))
                return null;
            foreach (string part in path.Split(new[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries))
            {
                dir = List(dir).dirs.FirstOrDefault(d => string.Equals(Path.GetFileName(d), part, StringComparison.OrdinalIgnoreCase));
                if (dir == null)
                    return null;
            }
            return dir;
        }

        private static Object Asset(string file, Type type)
        {
            Type kind = KindOf(file);
            if (!type.IsAssignableFrom(kind))
                return null;
            Object asset;
            if (sLoaded.TryGetValue(file, out asset) && asset)
                return asset;
            if (kind == typeof(TextAsset))
                asset = new TextAsset(File.ReadAllBytes(file));
            else if (kind == typeof(Texture2D))
            {
                int w, h;
                Texture2D.PngSize(File.ReadAllBytes(file), out w, out h);
                asset = new Texture2D(w, h);
            }
            else
                asset = (Object)Activator.CreateInstance(kind, true);
            asset.name = Path.GetFileNameWithoutExtension(file);
            sLoaded[file] = asset;
            return asset;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            int cut = Math.Max(path.LastIndexOf('/'), path.LastIndexOf('\\'));
            string dir = Folder(cut < 0 ? "" : path.Substring(0, cut));
            if (dir == null)
                return null;
            string name = path.Substring(cut + 1);
            foreach (string f in List(dir).files)
                if (string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase))
                {
                    Object asset = Asset(f, systemTypeInstance);
                    if (asset != null)
                        return asset;
                }
            return null;
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        /// <summary>
        /// The asset is loaded at once, before the request is returned, unlike Unity, which loads
        /// it over later frames.
        /// </summary>
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            ResourceRequest r = new ResourceRequest();
            r.asset = Load(path, type);
            return r;
        }

        /// <summary>Every asset of that type in the folder (not its subfolders), or the asset at path.</summary>
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            string dir = Folder(path);
            if (dir == null)
            {
                Object one = Load(path, systemTypeInstance);
                return one != null ? new[] { one } : new Object[0];
            }
            List<Object> all = new List<Object>();
            foreach (string f in List(dir).files)
            {
                Object asset = Asset(f, systemTypeInstance);
                if (asset != null)
                    all.Add(asset);
            }
            return all.ToArray();
        }

        public static Object[] LoadAll(string path)
        {
            return LoadAll(path, typeof(Object));
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (KeyValuePair<string, Object> e in sLoaded.ToArray())
                if (ReferenceEquals(e.Value, assetToUnload))
                    sLoaded.Remove(e.Key);
        }

        /// <summary>
        /// Nothing is released in this stub; Unity unloads assets that nothing references any more.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation();
        }

        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            List<Object> all = new List<Object>();
            foreach (GameObject go in PlayerLoop.Objects)
            {
                if (type.IsInstanceOfType(go))
                    all.Add(go);
                all.AddRange(go.GetComponents(type));
            }
            all.AddRange(sLoaded.Values.Where(a => a && type.IsInstanceOfType(a)));
            return all.ToArray();
        }
    }

    /// <summary>Unity's bundle format is not read here: a bundle holds no assets.</summary>
    public sealed class AssetBundle : Object
    {
        public Object Load(string name)
        {
            return null;
        }

        public Object Load(string name, Type type)
        {
            return null;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
        }
    }

    /// <summary>
    /// A download on a background task: file:// URLs are read from disk, http(s):// URLs are fetched
    /// from this machine only (a loopback host); any other host gets an error.
    /// </summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private static readonly HttpClient sClient = new HttpClient();
        private volatile bool mDone;
        private byte[] mBytes;
        private string mError;
        private Dictionary<string, string> mHeaders = new Dictionary<string, string>();

        public WWW(string url) : this(url, null, null)
        {
        }

        public WWW(string url, byte[] postData) : this(url, postData, null)
        {
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            Task.Run(() => Fetch(postData, headers));
        }

        private void Fetch(byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                Uri uri = new Uri(url);
                if (uri.IsFile)
                    mBytes = File.ReadAllBytes(uri.LocalPath);
                else if ((uri.Scheme == "http" || uri.Scheme == "https") && uri.IsLoopback)
                {
                    HttpRequestMessage request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, uri);
                    if (postData != null)
                        request.Content = new ByteArrayContent(postData);
                    if (headers != null)
                        foreach (KeyValuePair<string, string> h in headers)
                            if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
                                request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    using (HttpResponseMessage response = sClient.SendAsync(request).Result)
                    {
                        Dictionary<string, string> got = new Dictionary<string, string>();
                        got["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
                        foreach (var h in response.Headers.Concat(response.Content.Headers))
                            got[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                        mHeaders = got;
                        mBytes = response.Content.ReadAsByteArrayAsync().Result;
                        if (!response.IsSuccessStatusCode)
                            mError = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
                else
                    mError = "Cannot connect to destination host";
            }
            catch (Exception e)
            {
                mError = (e is AggregateException && e.InnerException != null ? e.InnerException : e).Message;
            }
            mDone = true;
        }

        public string url { get; private set; }

        public bool isDone
        {
            get { return mDone; }
        }

        /// <summary>
        /// Progress jumps from 0 to 1 here; Unity reports the fraction downloaded so far.
        /// </summary>
        public float progress
        {
            get { return mDone ? 1f : 0f; }
        }

        public override bool keepWaiting
        {
            get { return !mDone; }
        }

        public string error
        {
            get { return mDone ? mError : null; }
        }

        public byte[] bytes
        {
            get { return mDone && mBytes != null ? mBytes : new byte[0]; }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(bytes); }
        }

        public Dictionary<string, string> responseHeaders
        {
            get { return mDone ? mHeaders : new Dictionary<string, string>(); }
        }

        public Texture2D texture
        {
            get
            {
                Texture2D t = new Texture2D(2, 2);
                t.LoadImage(bytes);
                return t;
            }
        }

        public AssetBundle assetBundle
        {
            get { return null; }
        }

        public void LoadImageIntoTexture(Texture2D tex)
        {
            tex.LoadImage(bytes);
        }

        /// <summary>
        /// The background fetch runs on after Dispose in this stub; Unity's WWW aborts a download
        /// that is still in progress.
        /// </summary>
        public void Dispose()
        {
        }

        public static string EscapeURL(string s)
        {
            return WebUtility.UrlEncode(s);
        }
    }
}
