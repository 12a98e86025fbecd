/*
 * Builds a tree of storage items from XML and looks up folders in it. Deserialize fills a folder
 * from a node and recurses into nested elements. Items keep document order, with attributes first
 * and then child elements. Lookups go through GetFolderMustPresent, which never returns null, so
 * callers can chain folder names without checks.
 */
using System.Collections.Generic;
using System.Xml;

namespace Storage
{
    /// <summary>
    /// A named folder of a storage tree. From XML, an element with attributes or child elements
    /// becomes a folder, its attributes and text-only child elements become items.
    /// </summary>
    public class CStorageFolder : CStorageItem
    {
        public CStorageFolder()
        {
        }

        public CStorageFolder(string name)
        {
            Name = name;
        }

        public List<CStorageItem> Items { get { return _items; } }

        public void AddItem(CStorageItem item)
        {
            _items.Add(item);
        }

        /// <summary>
        /// The child folder of that name, added empty when there is none.
        /// </summary>
        public CStorageFolder GetFolderMustPresent(string name)
        {
            // This is a linear scan, so with two folders of one name the first wins. A plain item
            // with a matching name is skipped.
            foreach (CStorageItem item in _items)
            {
                if (item is CStorageFolder && item.Name == name)
                {
                    return (CStorageFolder)item;
                }
            }
            // A missing folder is logged as an error and then an empty one is appended, so a later
            // call with that name finds it without logging.
            Log.e("Storage folder \"{0}\" has no folder \"{1}\"", Name, name);
            CStorageFolder folder = new CStorageFolder(name);
            AddItem(folder);
            return folder;
        }

        /// <summary>
        /// Returns false only for a null node. Calling it twice on one folder appends the items
        /// again rather than replacing them.
        /// </summary>
        public bool Deserialize(XmlNode node)
        {
            if (node == null)
            {
                return false;
            }
            // A name given to the constructor is kept, and only an unnamed folder takes the
            // element's name.
            if (Name == null)
            {
                Name = node.Name;
            }
            if (node.Attributes != null)
            {
                foreach (XmlAttribute attr in node.Attributes)
                {
                    AddItem(new CStorageItem(attr.Name, attr.Value));
                }
            }
            foreach (XmlNode child in node.ChildNodes)
            {
                // Text, comment and whitespace children of the folder's own element are skipped.
                if (child.NodeType != XmlNodeType.Element)
                {
                    continue;
                }
                // For example, <a>5</a> becomes item a with text 5, while <a x="1"/> or
                // <a><b/></a> becomes a folder a.
                bool leaf = child.Attributes.Count == 0;
                foreach (XmlNode sub in child.ChildNodes)
                {
                    leaf &= sub.NodeType != XmlNodeType.Element;
                }
                if (leaf)
                {
                    AddItem(new CStorageItem(child.Name, child.InnerText));
                }
                else
                {
                    CStorageFolder folder = new CStorageFolder(child.Name);
                    // The nested result is not checked, and since child is never null here it is
                    // always true.
                    folder.Deserialize(child);
                    AddItem(folder);
                }
            }
            return true;
        }

        private List<CStorageItem> _items = new List<CStorageItem>();
    }
}
