/*
 * Holds one entry of a layout description file: a target platform, a resolution and a file name,
 * exposed through the index-based attribute interface of Common.IAttributes. Names map to indices
 * 0 to 3 through sAttrNames, in the same order as the Attributes enum, and any name or index
 * outside that range falls through to the base class. SetAttribute converts text with
 * Enums.ToPlatform and Enums.ToResolution, and GetAttribute converts it back with Enums.ToString.
 * Compare orders entries by platform and then by resolution, ignoring the file name.
 */
namespace Gui
{
    // new parser for config files (<path to layout file>.def) : DescriptionItem.cs
    public class DescriptionItem : Common.IAttributes
    {
        // from IAttributes
        protected static readonly string[] sAttrNames = { "platform", "socialnetwork", "resolution", "file" };

        /// <summary>
        /// ANY and an empty file name are the defaults that IsDefaultAttribute checks for.
        /// </summary>
        protected PlatformId _platform       = PlatformId.ANY;
        protected Resolution _resolution     = Resolution.ANY;
        protected string     _fileName       = string.Empty;

        public string     FileName  { get { return _fileName; } }
        public PlatformId Platform  { get { return _platform; } }
        public Resolution Resolution{ get { return _resolution; } }

        public enum Attributes
        {
            /// <summary>
            /// begin and end bound the valid range, and end is the count used by GetAttrubuteCount
            /// and GetAttributeName.
            /// </summary>
            begin       = 0,
            platform    = 0,
            socialnetwork= 1,
            resolution  = 2,
            file        = 3,
            end         = 4
        };

        public override int GetAttributeIndex(string theName)
        {
            for(int i = 0; i < sAttrNames.Length; ++i)
            {
                if (sAttrNames[i] == theName)
                    return i;
            }

            return base.GetAttributeIndex(theName);
        }

        public override string GetAttributeName(int theIndex)
        {
            // Only indices 0 to 3 have local names; any other index is resolved by the base class.
            if (theIndex >= 0 && theIndex < (int)Attributes.end)
                return sAttrNames[theIndex];

            return base.GetAttributeName(theIndex);
        }

        public override int GetAttrubuteCount()
        {
            return (int)Attributes.end;
        }

        public override bool SetAttribute(int theIndex, string theValue)
        {
            // socialnetwork has a name and index 1 but no case here, so this switch and the
            // following ones hand it to the base class.
            switch ((Attributes)theIndex)
            {
                case Attributes.file:        
                    _fileName = theValue;
                    return true;
                case Attributes.platform:
                    _platform = Enums.ToPlatform(theValue);
                    return true;
                case Attributes.resolution:
                    _resolution = Enums.ToResolution(theValue);
                    return true;
            }
            return base.SetAttribute(theIndex, theValue);
        }

        public override bool GetAttribute(int theIndex, ref string theValue)
        {
            switch ((Attributes)theIndex)
            {
                case Attributes.file:
                    theValue = _fileName;
                    return true;
                case Attributes.platform:
                    theValue = Enums.ToString(_platform);
                    return true;
                case Attributes.resolution:
                    theValue = Enums.ToString(_resolution);
                    return true;
            }
            return base.GetAttribute(theIndex, ref theValue);
        }

        public override bool IsDefaultAttribute(int theIndex)
        {
            switch ((Attributes)theIndex)
            {
                case Attributes.file:
                    // A null file name also counts as default.
                    return string.IsNullOrEmpty(_fileName);
                case Attributes.platform:
                    return _platform == PlatformId.ANY;
                case Attributes.resolution:
                    return _resolution == Resolution.ANY;
            }
            return base.IsDefaultAttribute(theIndex);
        }

        /// <summary>
        /// Null sorts before any item, and two nulls are equal. Items with the same platform and
        /// resolution return 0 even if their file names differ. With equal platforms, a first item
        /// whose resolution value is lower returns -1.
        /// </summary>
        public static int Compare(DescriptionItem theFirst, DescriptionItem theSecond) {
            if (null == theFirst) {
                return ((null == theSecond) ? 0 : (-1));
            }
            if (null == theSecond) {
                return 1;
            }
            if (theFirst._platform == theSecond._platform && 
                theFirst._resolution == theSecond._resolution) {
                return 0;
            }
            if (theFirst._platform < theSecond._platform ||
                theFirst._platform == theSecond._platform && theFirst._resolution < theSecond._resolution) {
                return (-1);
            }
            else {
                return 1;   
            }
        }
    }
}
