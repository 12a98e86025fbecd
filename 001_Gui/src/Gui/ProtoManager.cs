/*
 * Loads widget prototypes by id from text assets under PrototypesDir and parses them with
 * WidgetProto.Parse. Each successful result is kept in a dictionary, so later requests for the
 * same id return the same object. A missing asset or a failed parse yields null and is not cached,
 * so the next request tries again. PrototypesDir has to be set before the first lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

namespace Gui
{
    public sealed class ProtoManager
    {
        private ProtoManager()
        {
            _prototypesCache = new Dictionary<string, WidgetProto>();
        }

        public string PrototypesDir
        {
            get;
            set;
        }

        public static ProtoManager Singleton
        {
            get
            {
                return _singleton;
            }
        }

        /// <summary>
        /// A cache hit returns at once. Otherwise the asset is read inside a using block, so its
        /// handle is disposed before parsing.
        /// </summary>
        public WidgetProto GetProto(string id)
        {
            WidgetProto prototype = _Cache_Get(id);
            if (prototype != null)
                return prototype;

            // Extract prototype from the project resources
            string xml = null;
            using (var textResource = Resource.Get<TextAsset>(_GetProtoPath(id)))
            {
                if (textResource != null) xml = textResource.Value().text;
            }

            if (xml == null)
            {
                Log.e("Widget prototype \"{0}\" not found.", id);
                return null;
            }

            prototype = WidgetProto.Parse(xml);
            // A null parse is rejected by _Cache_Put with an error, so the caller gets null and
            // the id stays uncached.
            _Cache_Put(id, prototype);
            return prototype;
        }

        private void _Cache_Put(string id, WidgetProto prototype)
        {
            if (prototype == null)
            {
                Log.e("Failed to cache prototype: passed prototype is null.");
                return;
            }

            // A duplicate id is refused with an error rather than overwritten.
            if (_prototypesCache.ContainsKey(id))
            {
                Log.e("Failed to cache prototype: prototype \"{0}\" already cached.", id);
                return;
            }

            _prototypesCache.Add(id, prototype);
        }

        private WidgetProto _Cache_Get(string id)
        {
            WidgetProto prototype = null;
            _prototypesCache.TryGetValue(id, out prototype);
            return prototype;
        }

        /// <summary>
        /// Trims spaces and both kinds of slash from the ends of the folder before joining:
        /// Gui/Proto/ and button give Gui/Proto/button.
        /// </summary>
        private string _GetProtoPath(string id)
        {
            return PrototypesDir.Trim(new char[] { ' ', '/', '\\' }) + '/' + id;
        }

        private static ProtoManager _singleton = new ProtoManager();
        private Dictionary<string, WidgetProto> _prototypesCache;
    }
}
