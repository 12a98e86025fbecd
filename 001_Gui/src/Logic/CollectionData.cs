#if UNITY_2017_1_OR_NEWER
using UnityEngine.UI;
#else
using UnityEngine;
#endif
using Common;
using GameUtils;
using System;
using System.Collections.Generic;

namespace Logic
{
    public class CollectionData : AbstractData
    {
        public const int MAX_TOTAL_COLLECTED = 10;

        [PropertyBinder]
        public int id;

        [PropertyBinder]
        public int ttl;

        [PropertyBinder]
        public int cost;

        public HintData bonus;
        public HintData next;

        public Dictionary<int /* position */, int /* count */> collection = new Dictionary<int, int>();

        public CollectionData()
        {
        }

        public override int getId()
        {
            return id;
        }

        public int protoId
        {
            get
            {
                return this.id;
            }
        }

        protected override bool _parseData(object obj, bool ignoreTargetInlines, bool warningUnknown)
        {
            this.next = null;
            return base._parseData(obj, ignoreTargetInlines, warningUnknown);
        }

        protected override bool _parseElement(string fieldName, object fieldValue)
        {
            if (fieldName == "hint" && fieldValue != null)
            {
                if (this.bonus == null)
                    this.bonus = new HintData();

                this.bonus.parseHints(fieldValue as Dictionary<string, object>);
            }
            if (fieldName == "hintNext" && fieldValue != null)
            {
                if (this.next == null)
                    this.next = new HintData();

                this.next.parseHints(fieldValue as Dictionary<string, object>);
            }
            return base._parseElement(fieldName, fieldValue);
        }

        public bool isReady()
        {
            return (this.differentItemCollected == this.collection.Count);
        }

        public int getItemCount(int pos)
        {
            int cnt = 0;
            this.collection.TryGetValue(pos, out cnt);
            return cnt;
        }

        public void updateCount(int pos, int diff)
        {
            int cnt = 0;
            if(!this.collection.TryGetValue(pos, out cnt))
            {
                this.collection.Add(pos, diff);
            }
            else
            {
                this.collection[pos] = cnt + diff;
            }
        }

        public int differentItemCollected
        {
            get
            {
                int diCnt = 0;
                foreach(KeyValuePair<int, int> kv in this.collection)
                {
                    if(kv.Value > 0)
                    {
                        ++diCnt;
                    }
                }
                return diCnt;
            }
        }

        public CollectionPrototype prototype
        {
            get
            {
                return this.id > 0 ? GameData.getCollection(this.id) : null;
            }
        }

        public int totalCollected
        {
            get
            { 
                return this.ttl; 
            }
            set
            {
                this.ttl = value; 
            }
        }
    }
}
