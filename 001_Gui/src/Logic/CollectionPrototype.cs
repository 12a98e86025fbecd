#if UNITY_2017_1_OR_NEWER
using UnityEngine.UI;
#else
using UnityEngine;
#endif
using Common;
using GameUtils;
using System.Collections.Generic;
using System.Xml;

namespace Logic
{
    public class CollectionPrototype : AbstractData
    {
        [PropertyBinder]
        public int id;

        [PropertyBinder]
        public bool unique;

        [PropertyBinder]
        public int maxCount;

        [PropertyBinder]
        public int elementPrice;

        [PropertyBinder]
        public int reqLevel;

        [PropertyBinder]
        public int reqClassId;

        [PropertyBinder]
        public int reqCollId;

        [PropertyBinder]
        public int reqCollCount;

        [PropertyBinder]
        public int reqMoney;

        [PropertyBinder]
        public int reqStars;

        [PropertyBinder]
        public string image;

        [PropertyBinder]
        public bool jokerAvailable;


        public Dictionary<int, CollectionItemPrototype> elements = new Dictionary<int, CollectionItemPrototype>();

        public HintData bonus;
        public HintData maxBonus;

        private CollectionItemPrototype _rare;


        public CollectionPrototype()
        {
        }

        public CollectionItemPrototype rareElement
        {
            get
            {
                return this._rare;
            }
        }

        public int size
        {
            get
            {
                return this.elements.Count;
            }
        }

        public override int getId()
        {
            return id;
        }

        public static string getCollectionTagName(int id)
        {
            return id > 0 ? string.Format("TBL_COLLECTION_{0:D6}_NAME", id) : string.Empty ;
        }

        public string name
        {
            get
            {
                return getCollectionTagName(this.id);
            }
        }

        protected override bool _parseNode(System.Xml.XmlNode node)
        {
            if (node.Name == "bonus")
            {
                if (this.bonus == null)
                    this.bonus = new HintData();

                if (node.Attributes != null && node.Attributes.Count != 0)
                {
                    foreach (XmlAttribute attr in node.Attributes)
                    {
                        int val = 0;
                        XmlHelper.tryGetAsInt32(attr, ref val);
                        this.bonus.setHint(attr.Name, val);
                    }
                }
            }
            else
                if (node.Name == "maxBonus")
                {
                    if (this.maxBonus == null)
                        this.maxBonus = new HintData();

                    if (node.Attributes != null && node.Attributes.Count != 0)
                    {
                        foreach (XmlAttribute attr in node.Attributes)
                        {
                            int val = 0;
                            XmlHelper.tryGetAsInt32(attr, ref val);
                            this.maxBonus.setHint(attr.Name, val);
                        }
                    }
                    return true;
                }
                else
                    if (node.Name == "el")
                    {
                        CollectionItemPrototype data = new CollectionItemPrototype();
                        data.parse(node, false);
                        if (data.rare)
                        {
                            this._rare = data;
                        }
                        else
                        {
                            this.elements.Add(data.position, data);
                        }
                        return true;
                    }
                    else
                        if (node.Name == "hintDef")
                        {
                            if (this.bonus == null)
                                this.bonus = new HintData();

                            string hintId = string.Empty;
                            string val = string.Empty;
                            XmlHelper.tryGetAsString(node, "name", ref hintId);
                            XmlHelper.tryGetAsString(node, "value", ref val);
                            this.bonus.setHint(hintId, val);
                            return true;
                        }
                        else
                            if (node.Name == "hintMax")
                            {
                                if (this.maxBonus == null)
                                    this.maxBonus = new HintData();

                                string hintId = string.Empty;
                                string val = string.Empty;
                                XmlHelper.tryGetAsString(node, "name", ref hintId);
                                XmlHelper.tryGetAsString(node, "value", ref val);
                                this.maxBonus.setHint(hintId, val);
                                return true;
                            }
            return false;
        }

        public CollectionItemPrototype findElement(int elementId)
        {
            foreach (KeyValuePair<int, CollectionItemPrototype> el in this.elements)
            {
                if (el.Value.id == elementId)
                    return el.Value;
            }
            return null;
        }

        public CollectionItemPrototype getElementByPos(int position)
        {
            CollectionItemPrototype el = null;
            this.elements.TryGetValue(position, out el);
            return el;
        }

        public CollectionData collectionData()
        {
            return GameData.getCollectionData(this.id);
        }
    }
}
