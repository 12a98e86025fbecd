#if UNITY_2017_1_OR_NEWER
using UnityEngine.UI;
#else
using UnityEngine;
#endif
using Common;
using GameUtils;

namespace Logic
{
    public class ConcertPlace : AbstractData
    {
        [PropertyBinder]
        public int id;

        [PropertyBinder]
        public string name;

        [PropertyBinder]
        public string resId;

        public ConcertPlace()
        {
        }

        public override int getId()
        {
            return id;
        }

    }
}
