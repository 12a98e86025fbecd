/*
 * Takes a census of loaded Unity objects, skips editor types, and groups the rest by type name
 * plus object name while counting duplicates. GetObjectsList rebuilds vTable from scratch.
 * StoreResourceList copies its entries into vFreezedTable as a snapshot, holding the same lock on
 * vTable. DumpNewResources returns an empty string.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

namespace DBG
{
    internal class UnityObjectsTracer
    {
        static Dictionary<string, ObjectInfo> vTable = new Dictionary<string, ObjectInfo>();
        static Dictionary<string, ObjectInfo> vFreezedTable = new Dictionary<string, ObjectInfo>();

        static void GetObjectsList()
        {
            lock (vTable)
            {
                vTable.Clear();
                UnityEngine.Object[] OAll = Resources.FindObjectsOfTypeAll(typeof(UnityEngine.Object));

                foreach (UnityEngine.Object o in OAll)
                {
                    if (o.GetType().ToString().Contains("UnityEditor."))
                    {
                        continue;
                    }
                    // For example, two Texture2D objects named grass share the key
                    // UnityEngine.Texture2D:grass, so the second one only raises nCount to 2.
                    String sKey = o.GetType().ToString() + ":" + o.name;
                    if (vTable.ContainsKey(sKey))
                    {
                        vTable[sKey].nCount++;
                    }
                    else
                    {
                        vTable.Add(sKey, new ObjectInfo(o));
                    }
                }
            }
        }

        [Conditional("DBG_STUFF")]
        public static void StoreResourceList()
        {
            lock (vTable)
            {
                vFreezedTable.Clear();
                foreach (KeyValuePair<String, ObjectInfo> kvp in vTable) {
                    // The snapshot shares ObjectInfo references. Each rebuild clears vTable and
                    // creates fresh entries, so a later rebuild leaves the frozen counts
                    // unchanged.
                    vFreezedTable.Add(kvp.Key, kvp.Value);
                }
            }
        }

        public static string DumpNewResources()
        {
            StringBuilder sb = new StringBuilder();

            return sb.ToString();
        }

        class ObjectInfo {
            public Type type;
            public string name;
            public int nCount;
            public ObjectInfo(UnityEngine.Object obj) {
                this.nCount = 1;
                this.type = obj.GetType();
                this.name = obj.name;
                Texture2D tx = obj as Texture2D;
                if (tx != null) {
                    // The key uses the plain object name, so textures of different sizes share one
                    // entry, and the size of the first texture seen is kept, e.g. grass256x128.
                    this.name += tx.width.ToString() + "x" + tx.height.ToString();
                }
            }
            public override string ToString()
            {
                return type.ToString() + ":" + name + "[" + nCount.ToString() + "]"; 
            }
        }

    }
}
