/*
 * Holds a named description (alias and type name) with an ordered list of items, and exposes the
 * two names through the IAttributes index scheme, handing unknown indices to the base class.
 * GetFileName and FindByFileName pick an item from the list.
 */
using System;
using System.Collections.Generic;
using Common;

namespace Gui
{
    public class Description : IAttributes
    {
        protected string _alias = string.Empty;
		protected string _typeName = string.Empty;
		
		protected List<DescriptionItem> _items = new List<DescriptionItem>();

        /// <summary>
        /// Position in this array is the attribute index that GetAttributeIndex returns and
        /// GetAttributeName reads back.
        /// </summary>
        private static readonly string[] sAttrNames = new string[] {
            "alias",
			"type",
        };
		
        public string Alias
        {
            get { return _alias; }
        }
		
		public string TypeName
		{
			get { return _typeName; }
		}
		
		/// <summary>
		/// Returns the live list, so changes by callers affect later lookups.
		/// </summary>
		public List<DescriptionItem> Items
		{
			get { return _items; }
		}
		
		public DescriptionItem this[int theIndex]
		{
			get { return _items[theIndex]; }
		}
		
		public override int GetAttributeIndex(string theName)
        {
            for (int i = 0; i < sAttrNames.Length; ++i)
            {
                if (sAttrNames[i] == theName)
                {
                    return i;
                }
            }
            return base.GetAttributeIndex(theName);
        }

        public override string GetAttributeName(int theIndex)
        {
            if (theIndex >= 0 && theIndex < sAttrNames.Length)
            {
                return sAttrNames[theIndex];
            }
            return base.GetAttributeName(theIndex);
        }

        /// <summary>
        /// Counts only this class's two names, without adding any count from the base.
        /// </summary>
        public override int GetAttrubuteCount()
        {
            return sAttrNames.Length;
        }

        public override bool SetAttribute(int theIndex, string theValue)
        {
            // The index is cast to DescriptionAttributes; the begin case sets the alias and the
            // type case sets the type name, and any other value goes to the base.
            DescriptionAttributes attrib = (DescriptionAttributes)theIndex;
            switch (attrib)
            {
                case DescriptionAttributes.begin:
                    _alias = theValue;
                    return true;
                case DescriptionAttributes.type:
                    _typeName = theValue;
                    return true;
            }
            return base.SetAttribute(theIndex, theValue);
        }

        public override bool GetAttribute(int theIndex, ref string theValue)
        {
            DescriptionAttributes attrib = (DescriptionAttributes)theIndex;
            switch (attrib)
            {
                case DescriptionAttributes.begin:
                    theValue = _alias;
                    return true;
                case DescriptionAttributes.type:
                    theValue = _typeName;
                    return true;
            }
            return base.GetAttribute(theIndex, ref theValue);
        }

        public override bool IsDefaultAttribute(int theIndex)
        {
            DescriptionAttributes attrib = (DescriptionAttributes)theIndex;
            switch (attrib)
            {
                case DescriptionAttributes.begin:
                    return string.IsNullOrEmpty(_alias);
                case DescriptionAttributes.type:
                    return string.IsNullOrEmpty(_typeName);
            }
            return base.IsDefaultAttribute(theIndex);
        }
		
		public void AddItem(DescriptionItem theItem)
		{
			_items.Add(theItem);
		}
		
		/// <summary>
		/// Searches in list order, so the first fitting item wins, not the closest one. Example:
		/// items [common 720, pc 1080] and a pc request at 900 skip 720 (900 is not at most 720)
		/// and return the 1080 file.
		/// </summary>
		public string GetFileName(PlatformId platform, Resolution resolution)
		{
			DescriptionItem descItem = _items.Find(item=>
				(platform == item.Platform || item.Platform == PlatformId.common) 
			 && resolution <= item.Resolution);
			
			if (descItem != null)
			{
				return descItem.FileName;
			}
			
			 // Reached only when no item of this platform or common is at or above the requested
			 // resolution; it takes the first lower one in list order.
			 descItem = _items.Find(item=>
				(platform == item.Platform || item.Platform == PlatformId.common) 
			 && resolution > item.Resolution);
			
			if (descItem != null)
			{
				return descItem.FileName;
			}
			// Returns an empty string rather than null when no item fits the platform.
			return string.Empty;
		}

        public DescriptionItem FindByFileName(string theFileName)
        {
            // Compares names ignoring case under the invariant culture. Returns the first match,
            // or null when none matches.
            return _items.Find(anItem => anItem.FileName.Equals(theFileName, StringComparison.InvariantCultureIgnoreCase));
        }
    }
}
