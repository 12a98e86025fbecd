/*
 * Describes one prototype set: a resource name, an AbstractData-derived type, an optional
 * Dictionary<int, type> to fill, and optional hooks that create items per XML node name and
 * receive each parsed item. loadPrototype parses the XML, from text or by resource name, and adds
 * each child node as a new item keyed by its id; overridePrototype parses a matching section of an
 * override document and adds or replaces items by id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

using Common;

namespace Logic
{
    public class ProtoDataLoader
    {
        public string resourceName;
        public Type type;
        /// <summary>
        /// Either null or a Dictionary&lt;int, type&gt;; the constructor leaves it null when the
        /// check fails.
        /// </summary>
        public object protoContainer;
        public createProtoDataFunc createHandler;
        public addItemDataFunc addDataHandler;


        public ProtoDataLoader()
        {
        }

        public ProtoDataLoader(string resourceName, Type type, object protoContainer)
            : this(resourceName, type, protoContainer, null)
        {
        }

        public ProtoDataLoader(string resourceName, Type type, object protoContainer, createProtoDataFunc createHandler)
            : this(resourceName, type, protoContainer, createHandler, null)
        {
        }

        /// <summary>
        /// On a failed check the constructor logs and returns early, so the container and both
        /// handlers stay null while resourceName and type are kept; a Dictionary&lt;string, T&gt;
        /// or a List&lt;T&gt;, for example, is rejected.
        /// </summary>
        public ProtoDataLoader(string resourceName, Type type, object protoContainer, createProtoDataFunc createHandler, addItemDataFunc addDataHandler)
        {
            this.resourceName = resourceName;
            this.type = type;

            if (!typeof(AbstractData).IsAssignableFrom(this.type))
            {
                Log.e("Proto type must be implemented from AbstractData");
                return;
            }

            if (protoContainer != null)
            {
                Type collType = protoContainer.GetType();
                if (collType.IsGenericType)
                {
                    Type genericTypeDef = collType.GetGenericTypeDefinition();
                    if (genericTypeDef != typeof(Dictionary<,>))
                    {
                        Log.e("Container must be a Dictionary<,>");
                        return;
                    }

                    Type[] genericTypes = collType.GetGenericArguments();
                    // The value type must match exactly, so a dictionary of a base class of type
                    // is rejected too.
                    if (genericTypes.Length != 2 || genericTypes[0] != typeof(int) || genericTypes[1] != this.type)
                    {
                        Log.e("Container must be a Dictionary<Int32, {0}> but has {1}", this.type, collType);
                        return;
                    }
                }
                else
                {
                    Log.e("Container must be a Generic type");
                    return;
                }
            }

            this.protoContainer = protoContainer;
            this.createHandler = createHandler;
            this.addDataHandler = addDataHandler;
        }

        /// <summary>
        /// In LoadPrototypesTask this overload runs on a background worker thread.
        /// </summary>
        public void loadPrototype(string data)
        {
            if (data == null)
            {
                Log.e("Prototypes data is empty");
                return;
            }

            // The node returned here is the root whose children are read as prototypes.
            XmlNode hcData = ResourceLoader.LoadFromXML(data);
            _loadProtoXml(hcData);
        }

        /// <summary>
        /// Fetches the XML through GameData by resourceName instead of taking text.
        /// </summary>
        public void loadPrototype()
        {
            XmlNode hcData = GameData.loadProtoXmlData(resourceName);
            _loadProtoXml(hcData);
        }

        private void _loadProtoXml(XmlNode hcData)
        {
            // A null node is ignored without logging.
            if (hcData == null)
                return;
            _parsePrototypes(hcData, false);
        }

        public void overridePrototype(XmlNode overrides)
        {
            if (protoContainer == null)
            {
                Log.e("Prototypes container is empty");
                return;
            }

            // Only the child element named after resourceName is applied, so one override document
            // can carry sections for several loaders.
            if (overrides != null)
            {
                XmlNode overrideData = XmlHelper.getElement(overrides, resourceName);
                if (overrideData != null)
                    _updatePrototypes(overrideData, false);
            }
        }


        private void _parsePrototypes(XmlNode root, bool showUnknownFieldWarning)
        {
            if (root == null || !root.HasChildNodes)
                return;

            // A null container still lets items be parsed and passed to addDataHandler; they are
            // just not stored.
            IDictionary protoContainerDic = (IDictionary)protoContainer;
            foreach (XmlNode xmlProtoData in root.ChildNodes)
            {
                // Comment nodes are skipped; every other child, whatever its name, is treated as
                // one prototype.
                if (xmlProtoData is XmlComment)
                    continue;

                AbstractData protoData = null;
                if (createHandler != null)
                    protoData = createHandler(xmlProtoData.Name);
                else
                    protoData = (AbstractData)Activator.CreateInstance(type);

                if (protoData == null)
                {
                    Log.e("Error creating prototype: type = {0}, nodeName = {1}", type, xmlProtoData.Name);
                    continue;
                }

                // showUnknownFieldWarning is false from both callers here.
                bool parseResult = protoData.parse(xmlProtoData, false, true, showUnknownFieldWarning);
                if (!parseResult)
                {
                    Log.e("Can not parse prototype data: {0}", type);
                    continue;
                }
                
                if (protoContainerDic != null)
                {
                    // The first item with a given id wins; later duplicates are logged, not
                    // stored, and not passed to addDataHandler.
                    if (protoContainerDic.Contains(protoData.getId()))
                    {
                        Log.e("Dublicates proto id {0}, type = {1}", protoData.getId(), type);
                        continue;
                    }

                    protoContainerDic.Add(protoData.getId(), protoData);
                }

                if (addDataHandler != null)
                    addDataHandler(protoData);
            }
        }

        private void _updatePrototypes(XmlNode root, bool showUnknownFieldWarning)
        {
            if (root == null || !root.HasChildNodes)
                return;

            IDictionary protoContainerDic = protoContainer as IDictionary;
            foreach (XmlNode xmlProtoData in root.ChildNodes)
            {
                AbstractData protoData = null;
                if (createHandler != null)
                    protoData = createHandler(xmlProtoData.Name);
                else
                    protoData = (AbstractData)Activator.CreateInstance(type);

                if (protoData == null)
                {
                    Log.e("Error creating prototype: type = {0}, nodeName = {1}", type, xmlProtoData.Name);
                    continue;
                }
                
                bool parseResult = protoData.parse(xmlProtoData, false, true, showUnknownFieldWarning);
                if (!parseResult)
                {
                    Log.e("Can not parse prototype data: {0}", type);
                    continue;
                }

                // Unlike initial parsing, an existing id is replaced by the override's item, and
                // addDataHandler is not called here.
                if (!protoContainerDic.Contains(protoData.getId()))
                {
                    protoContainerDic.Add(protoData.getId(), protoData);
                }
                else
                    protoContainerDic[protoData.getId()] = protoData;
            }
        }
    }
}
