/*
 * Loads a texture atlas description from an XML text asset into a table of named sub-rectangles,
 * and builds Image objects from that table on request. Setting the "path" attribute on
 * AtlasResource calls _Atlas.Load with that one string as both the layout asset and the texture
 * path. Load fills the table through ReadAtlas and ReadElement, which hand each XML node's
 * attributes to the setters below through Common.XmlAttributes. GetImage then looks up an entry by
 * its lower-cased id and wraps the atlas texture, plus a separate alpha texture when
 * separate_alpha is set, in a new Image.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.IO;

using UnityEngine;

using Geom2d;
using Graphics;

using Rect = Geom2d.Rect;

namespace Gui
{
	//--------------------------------------------------------------------------
	// IMPORTANT!!!
	// Do not forget to synchronize _Atlas, _AtlasElement and AtlasResource
	//--------------------------------------------------------------------------

	public class AtlasResource : ResourceBase
	{
		/// <summary>
		/// Indices for _Atlas attributes. begin and end bound the range that GetAttributeName and
		/// GetAttrubuteCount use, and end (3) is also the index where AtlasResource puts its own
		/// "reserved" attribute.
		/// </summary>
		public enum AtlasAttributes
		{
			begin = 0,

			separate_alpha = 0,
			compress_alpha = 1,
			alpha_image = 2,

			end = 3
		};

		/// <summary>
		/// Indices for _AtlasElement attributes, laid out like AtlasAttributes: values 0 to 3
		/// follow the order of that class's name table, and end (4) is the count.
		/// </summary>
		public enum AtlasElementAttributes
		{
			begin = 0,

			path = 0,
			rect = 1,
			rows = 2,
			cols = 3,

			end = 4
		};

		/// <summary>
		/// Per-atlas state: the texture path, the alpha options, and the element table keyed by
		/// lower-cased element path.
		/// </summary>
		public class _Atlas : Common.IAttributes
		{
			public const string TypeName = "elements";

			protected string mPath = string.Empty;
			protected bool mSeparateAlpha = false;
			protected AlphaCompressionFormat mCompressAlpha = AlphaCompressionFormat.none;
			protected Dictionary<string, _AtlasElement> mElements = new Dictionary<string, _AtlasElement>();

			/// <summary>
			/// Each instance takes the next value of a static counter when it is constructed, so
			/// the first atlas gets 0, the next gets 1, and so on.
			/// </summary>
			private static int TEXTURE_ID_COUNT = 0;
			protected int mTextureId = TEXTURE_ID_COUNT++;

			/// <summary>
			/// Alpha image file name, stored lower-cased; AlphaPath joins it to the directory of
			/// the atlas texture.
			/// </summary>
			protected string mAlphaName = string.Empty;

			//--------------------------------------------------------------------------
			// get, set
			//--------------------------------------------------------------------------
			public Dictionary<string, _AtlasElement> Elements { get { return mElements; } }
			public bool SeparateAlpha { get { return mSeparateAlpha; } }
			public AlphaCompressionFormat AlphaFormat { get { return mCompressAlpha; } }

			/// <summary>
			/// Example: mPath "gui/main" with alpha name "main_a" gives "gui/main_a"; a texture
			/// path with no directory part gives an empty directory and so "/main_a".
			/// </summary>
			public string AlphaPath { get { return System.IO.Path.GetDirectoryName(mPath) + "/" + mAlphaName; } }

			//--------------------------------------------------------------------------
			// construct, destroy
			//--------------------------------------------------------------------------
			public _Atlas()
			{
				// Reset is virtual, so it is called only for an exact _Atlas; for a derived type
				// the call is skipped, and an override never runs from this base constructor.
				if (GetType() == typeof(_Atlas))
				{
					Reset();
				}
			}

			public virtual void Reset()
			{
				mElements.Clear();
			}

			//--------------------------------------------------------------------------
			// Common.IAttributes members
			//--------------------------------------------------------------------------
			public virtual string GetTypeName() { return TypeName; }

			/// <summary>
			/// Order must follow AtlasAttributes, because GetAttributeName indexes this array by
			/// enum value minus begin.
			/// </summary>
			protected static readonly string[] mAttrNames =
			{
				"separate_alpha",
				"compress_alpha",
				"alpha_image",
			};

			public override string GetAttributeName(int theIndex)
			{
				// Indices 0 to 2 map straight to the name table; anything outside that range goes
				// to the base implementation.
				if (theIndex >= (int)AtlasAttributes.begin && theIndex < (int)AtlasAttributes.end)
				{
					return mAttrNames[theIndex - (int)AtlasAttributes.begin];
				}
				return base.GetAttributeName(theIndex);
			}

			public override int GetAttributeIndex(string theName)
			{
				// Linear, case-sensitive search; a match returns its array position offset by
				// begin, otherwise the base result is returned.
				for (int i = 0; i < mAttrNames.Length; ++i)
				{
					if (mAttrNames[i] == theName)
					{
						return i + (int)AtlasAttributes.begin;
					}
				}
				return base.GetAttributeIndex(theName);
			}

			public override bool SetAttribute(int theIndex, string theValue)
			{
				switch ((AtlasAttributes)theIndex)
				{
					case AtlasAttributes.separate_alpha:
						// Convert.ToBoolean accepts "true" or "false" in any letter case and
						// throws FormatException for other text.
						mSeparateAlpha = Convert.ToBoolean(theValue);
						return true;

					case AtlasAttributes.compress_alpha:
						// Matching is case-sensitive, so "Fold" is not recognised; an unrecognised
						// value keeps the current format, yet the setter still reports success.
						switch (theValue)
						{
							case "none":
								mCompressAlpha = AlphaCompressionFormat.none;
								break;
							case "fold":
								mCompressAlpha = AlphaCompressionFormat.fold;
								break;
							case "scale":
								mCompressAlpha = AlphaCompressionFormat.scale;
								break;
							case "max":
								mCompressAlpha = AlphaCompressionFormat.max;
								break;
							default: break;
						}
						return true;

					case AtlasAttributes.alpha_image:
						// Stored lower-cased, so "Main_A.png" is kept as "main_a.png".
						mAlphaName = theValue.ToLower();
						return true;

					default:
						return base.SetAttribute(theIndex, theValue);
				}
			}

			public override bool GetAttribute(int theIndex, ref string theValue)
			{
				switch ((AtlasAttributes)theIndex)
				{
					case AtlasAttributes.separate_alpha:
						theValue = mSeparateAlpha.ToString();
						return true;

					case AtlasAttributes.compress_alpha:
						// Enum ToString gives the member name, for example "fold", which
						// SetAttribute parses back.
						theValue = mCompressAlpha.ToString();
						return true;

					case AtlasAttributes.alpha_image:
						theValue = mAlphaName;
						return true;

					default:
						// Unlike SetAttribute, indices outside this class's range are not
						// forwarded to the base and report false.
						return false;
				}
			}

			public override bool IsDefaultAttribute(int theIndex)
			{
				// True when a value still equals its field initialiser: false, none, or empty.
				switch ((AtlasAttributes)theIndex)
				{
					case AtlasAttributes.separate_alpha: return !mSeparateAlpha;
					case AtlasAttributes.compress_alpha: return mCompressAlpha == AlphaCompressionFormat.none;
					case AtlasAttributes.alpha_image: return mAlphaName == String.Empty;
					default: return false;
				}
			}

			public override int GetAttrubuteCount()
			{
				return (int)AtlasAttributes.end;
			}

			//--------------------------------------------------------------------------
			// methods
			//--------------------------------------------------------------------------
			public Image GetImage(string theId)
			{
				_AtlasElement element;
				// The lookup uses the lower-cased id, the same form ReadElement stores keys in, so
				// "Button" finds an entry loaded from path "button"; a miss returns null.
				if (!mElements.TryGetValue(theId.ToLower(), out element))
				{
					return null;
				}

				// A provider is constructed on every call; a missing texture is only logged, and
				// the Image is still built with the invalid provider.
				ITextureProvider textureProvider = ReloadableLocalTextureProvider.Construct(mPath);
				if(!textureProvider.IsValid)
				{
					Log.e("Failed to get '" + theId + "' image. '"
						+ mPath + "' atlas texture not found"
					);
				}

				ITextureProvider alphaProvider = null;
				if (mSeparateAlpha)
				{
					alphaProvider = ReloadableLocalTextureProvider.Construct(AlphaPath);
					if (!alphaProvider.IsValid)
					{
						Log.e("Failed to get '" + theId + "' alpha. '"
							+ AlphaPath + "' atlas alpha texture not found"
						);
						// Dropping the invalid alpha provider gives the Image no alpha texture.
						alphaProvider = null;
					}
				}

				// Id keeps the caller's original casing, unlike the table key.
				return new Image(textureProvider, alphaProvider, AlphaFormat)
				{
					Rect = element.Rect,
					Rows = element.Rows,
					Cols = element.Cols,
					Id = theId
				};
			}

			public bool ContainImage(string theId)
			{
				return mElements.ContainsKey(theId.ToLower());
			}

			/// <summary>
			/// Fills the element table from the XML at layout and remembers texture as the atlas
			/// texture path. Returns false only when the layout asset cannot be found, leaving
			/// earlier elements in place; otherwise the table is replaced.
			/// </summary>
			public bool Load(string layout, string texture)
			{
				XmlTextReader reader = null;

				byte[] bytes = null;
				// The bytes are copied out inside the using block, so the asset is disposed before
				// parsing starts.
				using (Resource<TextAsset> resource = Resource.Get<TextAsset>(layout))
				{
					if (null == resource)
					{
						Log.e(string.Format("Can't load atlas desc from  \"{0}\"", layout));
						return false;
					}
					TextAsset ta = resource.Value();
					bytes = ta.bytes;
				}

				// The table is cleared only after the asset was found.
				mElements.Clear();

				reader = new XmlTextReader(new MemoryStream(bytes, false));
				// Whitespace nodes are skipped, and a null resolver stops the reader from fetching
				// external DTDs or entities.
				reader.WhitespaceHandling = WhitespaceHandling.None;
				reader.XmlResolver = null;

				// Each element the outer loop reaches is offered to ReadAtlas, which ignores names
				// other than "elements"; several such blocks all add to the same table.
				while (reader.Read())
				{
					if (reader.NodeType != XmlNodeType.Element)
					{
						continue;
					}
					ReadAtlas(reader);
				}

				if (null != reader)
				{
					reader.Close();
				}

				// The texture path is set only after parsing; GetImage and AlphaPath read it from
				// here.
				mPath = texture;

				return true;
			}

			/// <summary>
			/// Reads the attributes of an "elements" node onto this atlas, then walks its
			/// descendants until the reader is back at that node's depth, passing each "element"
			/// node to ReadElement.
			/// </summary>
			bool ReadAtlas(XmlTextReader theReader)
			{
				if (theReader.Name != TypeName)
				{
					return false;
				}

				Common.XmlAttributes.ReadAttributes(theReader, this);

				// A self-closing <elements/> has no children and no end tag, so the depth loop
				// must not run.
				if (theReader.IsEmptyElement)
				{
					return true;
				}

				int baseDepth = theReader.Depth;

				while (theReader.Read())
				{
					// Reaching baseDepth again means this block's end tag; breaking here lets the
					// outer Load loop carry on with the following node.
					if (baseDepth >= theReader.Depth)
					{
						break;
					}

					if (theReader.NodeType != XmlNodeType.Element)
					{
						continue;
					}

					ReadElement(theReader);
				}

				return true;
			}

			bool ReadElement(XmlTextReader theReader)
			{
				if (theReader.Name != _AtlasElement.TypeName)
				{
					return false;
				}

				_AtlasElement item = new _AtlasElement();
				Common.XmlAttributes.ReadAttributes(theReader, item);

				// Dictionary.Add throws ArgumentException when two element paths are equal after
				// lower-casing, for example "Icon" and "icon".
				mElements.Add(item.Path.ToLower(), item);

				return true;
			}
		};

		/// <summary>
		/// One named sub-rectangle of the atlas; rows and cols default to 1.
		/// </summary>
		public class _AtlasElement : Common.IAttributes
		{
			public _AtlasElement()
			{
				if (GetType() == typeof(_AtlasElement))
				{
					Reset();
				}
			}
			/// <summary>
			/// Copy constructor; like the default one, it copies only for an exact _AtlasElement.
			/// </summary>
			public _AtlasElement(_AtlasElement theItem)
			{
				if (GetType() == typeof(_AtlasElement))
				{
					Copy(theItem);
				}
			}

			public const string TypeName = "element";

			protected string mPath = string.Empty;
			protected Rect mRect = Rect.Empty;
			protected uint mRows = 1;
			protected uint mCols = 1;

			//--------------------------------------------------------------------------
			// get, set
			//--------------------------------------------------------------------------
			public string Path { get { return mPath; } }
			public Rect Rect { get { return mRect; } }
			public uint Rows { get { return mRows; } }
			public uint Cols { get { return mCols; } }

			//--------------------------------------------------------------------------
			// methods
			//--------------------------------------------------------------------------
			public virtual void Reset()
			{
				mPath = string.Empty;
				mRect = Rect.Empty;
				mRows = 1;
				mCols = 1;
			}

			public virtual _AtlasElement Copy(_AtlasElement theItem)
			{
				// A null source resets this element to its defaults instead of throwing; either
				// way this is returned for chaining.
				if (null == theItem)
				{
					Reset();
					return this;
				}
				mPath = theItem.mPath;
				mRect = theItem.mRect;
				mRows = theItem.mRows;
				mCols = theItem.mCols;
				return this;
			}

			public virtual _AtlasElement Clone()
			{
				return new _AtlasElement(this);
			}

			//--------------------------------------------------------------------------
			// Common.IAttributes members
			//--------------------------------------------------------------------------
			public virtual string GetTypeName() { return TypeName; }

			/// <summary>
			/// Order must follow AtlasElementAttributes.
			/// </summary>
			protected static readonly string[] mAttrNames =
			{
				"path",
				"rect",
				"rows",
				"cols",
			};

			public override string GetAttributeName(int theIndex)
			{
				if (theIndex >= (int)AtlasElementAttributes.begin && theIndex < (int)AtlasElementAttributes.end)
				{
					return mAttrNames[theIndex - (int)AtlasElementAttributes.begin];
				}
				return base.GetAttributeName(theIndex);
			}

			public override int GetAttributeIndex(string theName)
			{
				for (int i = 0; i < mAttrNames.Length; ++i)
				{
					if (mAttrNames[i] == theName)
					{
						return i + (int)AtlasElementAttributes.begin;
					}
				}
				return base.GetAttributeIndex(theName);
			}

			public override bool SetAttribute(int theIndex, string theValue)
			{
				switch ((AtlasElementAttributes)theIndex)
				{
					case AtlasElementAttributes.path:
						mPath = theValue;
						return true;

					case AtlasElementAttributes.rect:
						mRect = Common.Convert.ToRect(theValue);
						return true;

					case AtlasElementAttributes.rows:
						// Convert.ToUInt32 throws on text that is negative or not a number; for
						// example "-1" raises OverflowException.
						mRows = Convert.ToUInt32(theValue);
						return true;

					case AtlasElementAttributes.cols:
						mCols = Convert.ToUInt32(theValue);
						return true;

					default:
						return base.SetAttribute(theIndex, theValue);
				}
			}

			public override bool GetAttribute(int theIndex, ref string theValue)
			{
				switch ((AtlasElementAttributes)theIndex)
				{
					case AtlasElementAttributes.path:
						theValue = mPath;
						return true;

					case AtlasElementAttributes.rect:
						theValue = mRect.ToString();
						return true;

					case AtlasElementAttributes.rows:
						theValue = mRows.ToString();
						return true;

					case AtlasElementAttributes.cols:
						theValue = mCols.ToString();
						return true;

					default:
						return false;
				}
			}

			public override bool IsDefaultAttribute(int theIndex)
			{
				switch ((AtlasElementAttributes)theIndex)
				{
					case AtlasElementAttributes.path: return mPath == string.Empty;
					case AtlasElementAttributes.rect: return mRect == Rect.Empty;
					case AtlasElementAttributes.rows: return mRows == 1;
					case AtlasElementAttributes.cols: return mCols == 1;
					default: return false;
				}
			}

			public override int GetAttrubuteCount()
			{
				return (int)AtlasElementAttributes.end;
			}
		};

		/// <summary>
		/// The public field and the Atlas property expose the same object; assigning a new one
		/// replaces the whole element table.
		/// </summary>
		public _Atlas mAtlas = new _Atlas();

		//--------------------------------------------------------------------------
		// get, set
		//--------------------------------------------------------------------------
		public _Atlas Atlas { get { return mAtlas; } set { mAtlas = value; } }

		//--------------------------------------------------------------------------
		// construct, destroy
		//--------------------------------------------------------------------------
		public AtlasResource()
		{
			if (GetType() == typeof(AtlasResource))
			{
				Reset();
			}
		}
		/// <summary>
		/// With one argument, the id also serves as the path.
		/// </summary>
		public AtlasResource(string sId)
			: this()
		{
			Id = sId;
			Path = sId;
		}
		public AtlasResource(string sId, string sPath)
			: this()
		{
			Id = sId;
			Path = sPath;
		}

		//--------------------------------------------------------------------------
		// IResource members
		//--------------------------------------------------------------------------
		public override bool Unload()
		{
			// Nothing is released here, so the atlas table stays in memory.
			return true;
		}

		//--------------------------------------------------------------------------
		// Common.IAttributes members
		//--------------------------------------------------------------------------
		protected static readonly string[] mAttrNames =
		{
			"reserved",
		};

		/// <summary>
		/// The single "reserved" name sits at index AtlasAttributes.end (3), just past the _Atlas
		/// range; other names are resolved by ResourceBase.
		/// </summary>
		public override int GetAttributeIndex(string theName)
		{
			for (int i = 0; i < mAttrNames.Length; ++i)
			{
				if (mAttrNames[i] == theName)
				{
					return i + (int)AtlasAttributes.end;
				}
			}
			return base.GetAttributeIndex(theName);
		}

		public override string GetAttributeName(int theIndex)
		{
			if (theIndex >= (int)AtlasAttributes.end && theIndex < (int)AtlasAttributes.end+1)
			{
				return mAttrNames[theIndex - (int)AtlasAttributes.end];
			}
			return base.GetAttributeName(theIndex);
		}

		public override int GetAttrubuteCount()
		{
			// One more than AtlasAttributes.end, counting the "reserved" slot.
			return (int)AtlasAttributes.end+1;
		}

		public override bool SetAttribute(string theName, string theValue)
		{
			if (theName == "path")
			{
				// The same string is passed as both the layout asset and the texture path, and the
				// atlas is loaded before the base setter runs; a failed load is only logged and
				// does not stop the base call.
				mAtlas.Load(theValue, theValue);
			}
			return base.SetAttribute(theName, theValue);
		}


		public override bool SetAttribute(int theIndex, string theValue)
		{
			// The index AtlasResourceAttribute.begin is accepted and ignored; every other index
			// goes to ResourceBase.
			AtlasResourceAttribute index = (AtlasResourceAttribute)theIndex;
			switch (index)
			{
				case AtlasResourceAttribute.begin:
					return true;
			}
			return base.SetAttribute(theIndex, theValue);
		}

		public override bool GetAttribute(int theIndex, ref string theValue)
		{
			AtlasResourceAttribute index = (AtlasResourceAttribute)theIndex;
			switch (index)
			{
				// Reading that index leaves theValue unchanged but reports success.
				case AtlasResourceAttribute.begin:
					return true;
			}
			return base.GetAttribute(theIndex, ref theValue);
		}

		public override bool IsDefaultAttribute(int theIndex)
		{
			AtlasResourceAttribute index = (AtlasResourceAttribute)theIndex;
			switch (index)
			{
				case AtlasResourceAttribute.begin:
					// That index always counts as default.
					return true;
			}
			return base.IsDefaultAttribute(theIndex);
		}
	};
};
