/*
 * Maps an alias to a resource name read from XML. The element's own name attribute is the default,
 * and child elements can give locale- and HD-specific names. Name uses the entry for the current
 * short locale and HD text mode, then the entry with no locale for that mode, then the default.
 * Read must be called with the reader on the element, and subclasses can supply their own
 * specialization type through CreateLocaleReader.
 */
using System;
using System.Collections.Generic;
using System.Xml;


namespace Gui
{
    public class ResourceAliasInfo : Common.IAttributes
    {
        #region Public Interface
            public string Alias
            {
                get;
                set;
            }

            public string Name
            {
                get
                {
                    var spec = CurrentSpecialization;
                    if (spec != null)
                        return spec.sName;
                    return sDefaultName;
                }
            }

            /// <summary>
            /// Handles alias and name only; any other attribute returns false.
            /// </summary>
            public override bool SetAttribute(string theName, string theValue)
            {
                if (theName == "alias")
                {
                    Alias = theValue;
                    return true;
                }
                else if (theName == "name")
                {
                    sDefaultName = theValue;
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Valid only when both the alias and the resolved name are non-empty, so the result
            /// can change with the locale or the HD mode.
            /// </summary>
            public bool IsValid
            {
                get
                {
                    return !String.IsNullOrEmpty(Alias) && !String.IsNullOrEmpty(Name);
                }
            }
            /// <summary>
            /// The loop ends on the first node at or above the element's depth, so the reader is
            /// left on the element's end tag.
            /// </summary>
            public void Read(XmlTextReader theReader)
            {
                Common.XmlAttributes.ReadAttributes(theReader, this);
                if (!theReader.IsEmptyElement)
                {
                    // Every deeper element is read as a specialization; a later entry with the same
                    // locale and hd key replaces an earlier one.
                    int petrifiedDepth = theReader.Depth;
                    while (theReader.Read() && theReader.Depth > petrifiedDepth)
                    {
                        if (theReader.NodeType != XmlNodeType.Element)
                            continue;
                        Specialization spec = CreateLocaleReader();
                        Common.XmlAttributes.ReadAttributes(theReader, spec);
                        vLocaleSpecificNames[spec.key] = spec;
                    }
                }
            }

            protected virtual Specialization CreateLocaleReader()
            {
                return new Specialization();
            }

            /// <summary>
            /// Example: locale fr in HD text mode tries (fr, true), then (empty, true). An element
            /// without a locale_name attribute has an empty locale and serves as that fallback. An
            /// empty current locale skips the first lookup.
            /// </summary>
            protected Specialization CurrentSpecialization
            {
                get
                {
                    Specialization spec = null;
                    if (!String.IsNullOrEmpty(GameCore.getLocaleShort()) && !vLocaleSpecificNames.TryGetValue(new SpecializationKey(GameCore.getLocaleShort(), GuiScreenInfo.IsHdText()), out spec))
                        spec = null;
                    if (spec == null && !vLocaleSpecificNames.TryGetValue(new SpecializationKey(string.Empty, GuiScreenInfo.IsHdText()), out spec))
                        spec = null;
                    return spec;
                }
            }
        #endregion

        #region Specialization
            protected struct SpecializationKey
            {
                public SpecializationKey(string locale, bool hd)
                {
                    sLocale = locale;
                    bHD = hd;
                }
                /// <summary>
                /// The hash is the locale's hash plus 1 for HD. Equality uses the struct's default
                /// field-by-field comparison.
                /// </summary>
                public override int GetHashCode()
                {
                    return sLocale.GetHashCode() + (bHD ? 1 : 0);
                }
                public string sLocale;
                public bool bHD;
            }

		    /// <summary>
		    /// Key fields start as an empty locale and SD, so omitted attributes produce a
		    /// locale-neutral SD entry.
		    /// </summary>
		    protected class Specialization : Common.IAttributes
		    {
			    public SpecializationKey key = new SpecializationKey(string.Empty, false);
                public string sName = string.Empty;

			    public override bool SetAttribute(string theName, string theValue)
			    {
				    if(theName == "locale_name")
				    {
					    key.sLocale = theValue;
					    return true;
				    }
				    else if (theName == "hd")
				    {
                        // Any non-zero integer means HD. Text that is not an integer keeps the
                        // previous value but is still accepted.
                        int x;
                        if (int.TryParse(theValue, out x))
                            key.bHD = x != 0;
					    return true;
				    }
				    else if(theName == "name")
				    {
					    sName = theValue;
					    return true;
				    }
				    return false;
			    }
		    };
        #endregion

        #region Data Storage
    	    private string sDefaultName = string.Empty;

    	    protected Dictionary<SpecializationKey, Specialization> vLocaleSpecificNames = new Dictionary<SpecializationKey, Specialization>();
        #endregion
    }
}
