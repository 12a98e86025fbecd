#if UNITY_2017_1_OR_NEWER
using UnityEngine.UI;
#else
using UnityEngine;
#endif
using Common;
using GameUtils;

namespace Logic
{
    public class CollectionItemPrototype : AbstractData
    {
        [PropertyBinder]
        public int id;

        [PropertyBinder]
        public int collectionId;

        [PropertyBinder]
        public int position;

        [PropertyBinder]
        public bool rare;

        [PropertyBinder]
        public string image;

        public CollectionItemPrototype()
        {
        }

        public override int getId()
        {
            return id;
        }

        public static string getCollectionTagName(int id)
        {
            return id > 0 ? string.Format("TBL_COLLECTION_ITEM_{0:D6}_NAME", id) : string.Empty ;
        }

        public static string getCollectionTagDesc(int id)
        {
            return id > 0 ? string.Format("TBL_COLLECTION_ITEM_{0:D6}_DESCRIPTION", id) : string.Empty ;
        }

        public string name
        {
            get
            {
                return getCollectionTagName(this.id);
            }
        }

        public string desc
        {
            get
            {
                return getCollectionTagDesc(this.id);
            }
        }

    }
}
