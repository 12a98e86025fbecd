/*
 * Wraps a Font that is read from XML and then has its texture loaded, together with a tags string
 * exposed as an extra attribute. Load reads the font, takes the resource id from the font tag and
 * then loads the texture, and whether the resource counts as loaded is taken from the font's
 * validity. The tags attribute sits at index 3, above the base class's attributes, for a count of
 * 4.
 */
using System.Xml;
using Graphics;

namespace Gui
{
    public class FontResource : ResourceBase
    {
        public Font mFont = new Font();
        public string mTags = string.Empty;
 
        /// <summary>
        /// Local attribute names; entry i here is attribute index i + 3.
        /// </summary>
        protected string[]  mAttrNames = {"tags"};

        public FontResource()
        {
            if (this is FontResource)
                Reset();
        }

        /// <summary>
        /// Chains to the default constructor so that Reset runs before the path is set.
        /// </summary>
        public FontResource(string sPath) : this()
        {
            this.Path = sPath;
        }

        public Font Font
        {
            get { return mFont; }
            set { mFont = value; }
        }

        // new parser for config files (<path to layout file>.def)
        public string Tags
        {
            get { return mTags; }
            set { mTags = value; }
        }

        // override from ResourceBase
        public override void Reset()
        {
            base.Reset();
            mFont.Reset();
            // Reset leaves the tags null, not empty.
            mTags = null;
        }

        public bool Load(XmlTextReader theReader)
        {
            // A font that is already loaded is not read again and reports success.
            if (IsLoaded())
                return true;

            if (!mFont.ReadFont(theReader))
                return false;

            // The resource id comes from the tag read with the font, so it is set only after
            // ReadFont succeeds.
            mId = mFont.Tag;

            // The result is the outcome of the texture load.
            return mFont.LoadTexture();
        }

        public override bool Unload()
        {
            mFont.Reset();
            return true;
        }

        public override bool IsLoaded()
        {
            return mFont.IsValid;
        }

        // from IAttributes
        public override int GetAttributeIndex(string theName)
        {
            for (int i = 0; i < mAttrNames.Length; ++i)
            {
                if (mAttrNames[i] == theName)
                    return (i + 3);
            }
            return base.GetAttributeIndex(theName);
        }

        public override string GetAttributeName(int theIndex)
        {
            // Only index 3 is local; other indices go to the base class.
            if (theIndex >= 3 && theIndex < 4)
                return mAttrNames[theIndex - 3];

            return base.GetAttributeName(theIndex);
        }

        public override int GetAttrubuteCount()
        {
            return 4;
        }

        public override bool SetAttribute(int theIndex, string theValue)
        {
            // Tags are stored and read through the FontResourceAttribute.begin case; other indices
            // are forwarded to the base class.
            switch ((FontResourceAttribute)theIndex)
            {
                case FontResourceAttribute.begin:
                    mTags = theValue;
                    return true;
            }
            return base.SetAttribute(theIndex, theValue);
        }

        public override bool GetAttribute(int theIndex, ref string theValue)
        {
            switch ((FontResourceAttribute)theIndex)
            {
                case FontResourceAttribute.begin:
                    theValue = mTags;
                    return true;
            }
            return base.GetAttribute(theIndex, ref theValue);
        }

        public override bool IsDefaultAttribute(int theIndex)
        {
            switch ((FontResourceAttribute)theIndex)
            {
                case FontResourceAttribute.begin:
                    return mTags == string.Empty;
            }
            return base.IsDefaultAttribute(theIndex);
        }
    }
}
