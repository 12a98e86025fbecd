/*
 * Base for named GUI resources. It holds id, group, path and a free-form tag, and exposes them
 * through IAttributes by name and by index so XmlAttributes.ReadAttributes can fill them. Reset
 * calls the virtual Unload before clearing the fields, so subclasses release loaded data there.
 * Names this class and its base don't handle are kept in mAttrs.
 */
using System.Collections.Generic;

using Common;

namespace Gui
{
	public class ResourceBase : IAttributes
	{
		protected object mTag = null;

		public ResourceBase()
		{
			/// Zero call for inherited class
			if (this is ResourceBase)
			{
				Reset();
			}
		}

		public string Id
		{
			get { return mId; }
			set { mId = value; }
		}

		public string Group
		{
			get { return mGroup; }
			set { mGroup = value; }
		}

		public string Path
		{
			get { return mPath; }
			set { mPath = value; }
		}

		public object Tag
		{
			get { return mTag; }
			set { mTag = value; }
		}

		/// <summary>
		/// Unload runs first so that a subclass can drop its loaded data while id and path still
		/// hold their values.
		/// </summary>
		public virtual void Reset()
		{
			Unload();

			mId = string.Empty;
			mGroup = string.Empty;
			mPath = string.Empty;
			mTag = null;
		}

		public virtual bool Unload()
		{
			return false;
		}

		public virtual bool IsLoaded()
		{
			return false;
		}

		#region Attributes

		protected string mId = string.Empty;
		protected string mGroup = string.Empty;
		protected string mPath = string.Empty;
		protected Dictionary<string,string> mAttrs = new Dictionary<string,string>();

		/// <summary>
		/// Unknown names never fail. When the base doesn't take the name, the value goes into
		/// mAttrs, replacing any earlier value, and true is returned.
		/// </summary>
		public override bool SetAttribute(string theName, string theValue)
		{
			var isSet = base.SetAttribute(theName, theValue);
			if (isSet)
			{
				return true;
			}

			mAttrs[theName] = theValue;
			return true;
		}

		/// <summary>
		/// The base is asked first; mAttrs is only consulted when the base reports nothing, and
		/// theValue is left untouched if neither has the name.
		/// </summary>
		public override bool GetAttribute(string theName, ref string theValue)
		{
			bool isGet = base.GetAttribute(theName, ref theValue);
			if(!isGet)
			{
				string value;
				if (mAttrs.TryGetValue(theName, out value))
				{
					theValue = value;
					isGet = true;
				}
			}
			return isGet;
		}

		/// <summary>
		/// The names of this attributes
		/// id, group, path
		/// </summary>
		protected string[] mBaseAttrNames = new string[]
		{
			"id",
			"group",
			"path",
		};

		/// <summary>
		/// Names are compared case-sensitively: "id", "group" and "path" map to 0, 1 and 2, and any
		/// other name goes to the base.
		/// </summary>
		public override int GetAttributeIndex(string theName)
		{
			for (int i = 0; i < mBaseAttrNames.Length; i++)
			{
				if (mBaseAttrNames[i] == theName)
					return i;
			}
			return base.GetAttributeIndex(theName);
		}

		public override string GetAttributeName(int theIndex)
		{
			if (theIndex >= 0 && theIndex < 3)
				return mBaseAttrNames[theIndex];
			return base.GetAttributeName(theIndex);
		}

		/// <summary>
		/// Counts the indexed attributes here; SoundResource adds its own after index 2 and returns
		/// 5.
		/// </summary>
		public override int GetAttrubuteCount()
		{
			return 3;
		}

		public override bool SetAttribute(int theIndex, string theValue)
		{
			switch ((ResourceAttribute)theIndex)
			{
			case ResourceAttribute.begin:
				mId = theValue;
				return true;
			case ResourceAttribute.group:
				mGroup = theValue;
				return true;
			case ResourceAttribute.path:
				mPath = theValue;
				return true;
			default:
				return base.SetAttribute(theIndex, theValue);
			}
		}

		public override bool GetAttribute(int theIndex, ref string theValue)
		{
			switch ((ResourceAttribute)theIndex)
			{
			case ResourceAttribute.begin:
				theValue = mId;
				return true;
			case ResourceAttribute.group:
				theValue = mGroup;
				return true;
			case ResourceAttribute.path:
				theValue = mPath;
				return true;
			default:
				return base.GetAttribute(theIndex, ref theValue);
			}
		}

		public override bool IsDefaultAttribute(int theIndex)
		{
			switch ((ResourceAttribute)theIndex)
			{
			case ResourceAttribute.begin:
				return false;
			case ResourceAttribute.group:
				return false;
			case ResourceAttribute.path:
				return false;
			default:
				return base.IsDefaultAttribute(theIndex);
			}
		}
		#endregion
	}
}
