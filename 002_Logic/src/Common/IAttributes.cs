namespace Common
{
    /// <summary>
    /// An object whose settings are read and written as named text attributes (fonts, atlases,
    /// resources, animation data). Subclasses give each attribute an index (GetAttributeIndex,
    /// GetAttributeName, GetAttrubuteCount) and handle it in SetAttribute/GetAttribute by index;
    /// the by-name forms go through the index. Unknown names and indices are refused (false, -1, null).
    /// </summary>
    public abstract class IAttributes
    {
        public virtual bool SetAttribute(string theName, string theValue)
        {
            int index = GetAttributeIndex(theName);
            return index >= 0 && SetAttribute(index, theValue);
        }

        public virtual bool GetAttribute(string theName, ref string theValue)
        {
            int index = GetAttributeIndex(theName);
            return index >= 0 && GetAttribute(index, ref theValue);
        }

        public virtual bool SetAttribute(int theIndex, string theValue)
        {
            return false;
        }

        public virtual bool GetAttribute(int theIndex, ref string theValue)
        {
            return false;
        }

        public virtual int GetAttributeIndex(string theName)
        {
            return -1;
        }

        public virtual string GetAttributeName(int theIndex)
        {
            return null;
        }

        public virtual int GetAttrubuteCount()
        {
            return 0;
        }

        /// <summary>True when the attribute holds its default value (and need not be written).</summary>
        public virtual bool IsDefaultAttribute(int theIndex)
        {
            return false;
        }
    }
}
