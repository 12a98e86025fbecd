/*
 * Holds a bitmap font description read from XML: font-level metrics, a glyph per character and
 * optional per-glyph kerning entries. Font.Load resets the object, then ReadFont walks the
 * elements in a fixed order, feeding each element's attributes through Common.XmlAttributes to
 * SetAttribute on the Font, a new Glyph or a new Kerning. After parsing, the metrics are widened
 * by the border and, when text is not HD, doubled, and Glyph.Width doubles its advance in the same
 * case by asking its owning font. The glyph atlas texture is a separate step: LoadTexture builds
 * it from the file attribute, and Reset releases it.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Xml;
using Geom2d;

namespace Graphics {
	#region Kerning

	/// <summary>
	/// Advance adjustment for one following character, stored in the owning glyph's KerningList
	/// under that character.
	/// </summary>
	public class Kerning : Common.IAttributes
	{
		protected char mChar = '\0';
		protected int mAdvance = 0;

		public Kerning()
		{
		}

		public int Advance
		{
			get { return mAdvance; }
			set { mAdvance = value; }
		}

		public char Char
		{
			get { return mChar; }
			set { mChar = value; }
		}

		// Common.IAttributes
		public override bool SetAttribute(string theName, string theValue)
		{
			if(theName == "id")
			{
				// Convert.ToChar on a string needs exactly one character, so the id attribute must
				// hold the character itself; any other length throws.
				mChar = Convert.ToChar(theValue);
				return true;
			}
			else
			if(theName == "advance")
			{
				mAdvance = Convert.ToInt32(theValue);
				return true;
			}

			return false;
		}

		public override bool GetAttribute(string theName, ref string theValue)
		{
			// not implemented
			return false;
		}

		public override string ToString()
		{
			return this.GetType().ToString() + " { " + "char: " + mChar + ", advance: " + mAdvance + " } ";
		}
	}

	#endregion

	#region Glyph
	public class Glyph : Common.IAttributes
	{
		/// <summary>
		/// Which pair of texture channels holds this glyph's image; None when the glyph is not
		/// packed.
		/// </summary>
		public enum PackCannels
		{
			None = -1,
			Pack_RA_to_RG = 0,	// char in RA packed into RG channels
			Pack_BA_to_BA = 1,	// char in RA packed into BA channels
		}

		protected char mChar = '\0';
		protected int mWidth = 0;
		protected Rect mRect = new Rect(0,0,0,0);
		protected Vector mOffset = new Vector(0,0);
		protected PackCannels mPack = PackCannels.None;
		protected Dictionary<char, Kerning> mKerningList;
		protected Font mOwner;

		public Glyph(Font owner)
		{
			mOwner = owner;
		}

		public Rect Rect
		{
			get { return mRect; }
			set { mRect.Copy(value); }
		}

		public Vector Offset
		{
			get { return mOffset; }
			set 
			{ 
				mOffset.Copy(value);
			}
		}

		public int Width
		{
			// Non-HD fonts have their metrics doubled in ReadFont, so the advance is doubled here
			// to match, e.g. an advance of 7 reports 14.
			get { return mOwner.HD ? mWidth : (mWidth * 2); }
		}

		public char Char
		{
			get { return mChar; }
			set { mChar = value; }
		}

		public PackCannels Pack
		{
			get { return mPack; }
			set { mPack = value; }
		}

		public Dictionary<char, Kerning> KerningList
		{
			get { return mKerningList; }
			set { mKerningList = value; }
		}

		// Common.IAttributes
		public override bool SetAttribute(string theName, string theValue)
		{
			if(theName == "id")
			{
				mChar = Convert.ToChar(theValue);
				return true;
			}
			else
			if(theName == "advance")
			{
				mWidth = Convert.ToInt32(theValue);
				return true;
			}
			else
			if(theName == "offset")
			{
				Offset = Common.Convert.ToVector(theValue);
				return true;
			}
			else
			if(theName == "rect")
			{
				Rect = Common.Convert.ToRect(theValue);
				return true;
			}
			else
			if(theName == "pack")
			{
				// The integer is cast without a range check, so values outside the declared
				// members are kept as they are.
				mPack = (PackCannels)(Convert.ToInt32(theValue));
				return true;
			}

			return false;
		}

		public override bool GetAttribute(string theName, ref string theValue)
		{
			// not implemented
			return false;
		}

		public override string ToString()
		{
			return this.GetType().ToString() + " { " + "char: " + mChar + ", width: " + mWidth + ", offset: " + mOffset + ", rect: " + mRect + " } ";
		}
	}
	#endregion

	public class Font : Common.IAttributes
	{
		/// <summary>
		/// Filled from the font's name attribute.
		/// </summary>
		protected string mTag = string.Empty;
		protected string mType = string.Empty;
		protected string mAliasTag = string.Empty;

		protected int mSize = 0;
		protected int mHeight = 0;
		protected int mAscent = 0;
		protected int mDescent = 0;
		protected int mBorderWidth = 0;

		protected string mFamily = string.Empty;
		protected string mStyle = string.Empty;

		protected string mFileName = string.Empty;
		/// <summary>
		/// Null until LoadTexture runs and again after Reset; IsValid depends only on it.
		/// </summary>
		protected TextureRect mTexture;

		protected bool mHD = false;
		
		protected Dictionary<char, Glyph> mGlyphs = new Dictionary<char, Glyph>();

		public Font()
		{
		}

		public string Tag
		{
			get { return mTag; }
			set { mTag = value; }
		}

		public string Type
		{
			get { return mType; }
			set { mType = value; }
		}

		public string AliasName
		{
			get { return mAliasTag; }
			set { mAliasTag = value; }
		}

		public ITextureRect Texture
		{
			get { return mTexture; }
		}

		public int Height
		{
			get { return mHeight; }
			set { mHeight = value; }
		}

		public int Size
		{
			get { return mSize; }
			set { mSize = value; }
		}

		public int Ascent
		{
			get { return mAscent; }
			set { mAscent = value; }
		}

		public int Descent
		{
			get { return mDescent; }
			set { mDescent = value; }
		}

		public int BorderWidth
		{
			get { return mBorderWidth; }
			set { mBorderWidth = value; }
		}

		public int VerticalExtent { get { return mAscent; } }
		public string Family { get { return mFamily; } set { mFamily = value; } }
		public string Style { get { return mStyle; } set { mStyle = value; } }
		public string FileName { get { return mFileName; } set { mFileName = value; } }
		public bool HasBorder { get { return mBorderWidth != 0; } }
		public bool IsBold { get { return mStyle == "Bold"; } }
		public bool IsRegular { get { return mStyle == "Regular"; } }
		public bool HD { get { return mHD; } }

		public Dictionary<char, Glyph> Glyphs
		{
			get { return mGlyphs; } set { mGlyphs = value; }
		}

		public Glyph this[char theChar]
		{
			get { return GetGlyph(theChar); }
		}

		public bool IsValid
		{
			get { return mTexture != null; }
		}

		public virtual void Reset()
		{
			mTag = string.Empty;
			mType = string.Empty;
			mSize = 0;
			mHeight = 0;
			mAscent = 0;
			mDescent = 0;
			mBorderWidth = 0;

			mFamily = string.Empty;
			mStyle = string.Empty;

			if (mTexture != null)
			{
				mTexture.Release();
				mTexture = null;
			}
			mFileName = string.Empty;
			mHD = false;
			mGlyphs.Clear();
		}

		public Font ShallowClone()
		{
			// MemberwiseClone copies references, so the clone shares the glyph dictionary and
			// texture with this font; Reset on either clears the shared glyphs and releases the
			// shared texture.
			return (Font)this.MemberwiseClone();
		}

		// Common.IAttributes
		public override bool SetAttribute(string theName, string theValue)
		{
			if(theName == "type")
			{
				mType = theValue;
				return true;
			}
			else
			if(theName == "name")
			{
				mTag = theValue;
				return true;
			}
			else
			if(theName == "size")
			{
				mSize = Convert.ToInt32(theValue);
				return true;
			}
			else
			if(theName == "family")
			{
				mFamily = theValue;
				return true;
			}
			else
			if(theName == "style")
			{
				mStyle = theValue;
				return true;
			}
			else
			if(theName == "ascender")
			{
				mAscent = Convert.ToInt32(theValue);
				return true;
			}
			else
			if(theName == "descender")
			{
				mDescent = Convert.ToInt32(theValue);
				return true;
			}
			else
			if (theName == "height")
			{
				// Only the first height attribute after Reset is kept, since later ones find
				// mHeight already non-zero.
				if (mHeight == 0)
				{
					mHeight = Convert.ToInt32(theValue);
				}
				return true;
			}
			else
			if (theName == "border")
			{
				mBorderWidth = Convert.ToInt32(theValue);
				return true;
			}
			else
			if(theName == "file")
			{
				mFileName = theValue;
				return true;
			}

			return false;
		}

		public Glyph GetGlyph(char theChar)
		{
			Glyph aGlyph;
			// A missing character logs a warning and falls back to the '*' glyph; if '*' is also
			// missing the result is null.
			if (!mGlyphs.TryGetValue(theChar, out aGlyph))
			{
				Log.w("Unknown glyph '{0}' in font {1}", theChar, FileName);
				mGlyphs.TryGetValue('*', out aGlyph);
			}
			return aGlyph;
		}

		public bool LoadTexture()
		{
			if (string.IsNullOrEmpty(FileName))
			{
				return false;
			}
			else
			{
				// The path is "fonts/" followed by the file attribute; an unknown path gives the
				// void provider from Construct rather than null.
				StringBuilder assetResPath = new StringBuilder("fonts/");
				{
					assetResPath.Append(FileName);
				}

				mTexture = new TextureRect(-1, ReloadableLocalTextureProvider.Construct(assetResPath.ToString()));
				mTexture.TextureUnloadTreshold = 1;
				return true;
			}
		}

		public bool Load(XmlTextReader theReader)
		{
			// Reset comes first so values from a previous load, including the height guard, don't
			// carry over; the result of ReadFont is not checked.
			this.Reset();
			ReadFont(theReader);
			return true;
		}

		public bool ReadFont(XmlTextReader theReader)
		{
			if (theReader.Name != "font")
			{
				return false;
			}

			Common.XmlAttributes.ReadAttributes(theReader, this);
			// A self-closed font element carries only its own attributes and skips the border and
			// HD adjustments below.
			if (theReader.IsEmptyElement)
			{
				return true;
			}

			// Each Read is expected to land on the next element in this order; info, common and
			// pages feed the font attributes, and a chars element met early is skipped by
			// ReadFontAttributes.
			theReader.Read();	// <info ...>
			this.ReadFontAttributes(theReader);
			theReader.Read();	// <common ...>
			this.ReadFontAttributes(theReader);
			theReader.Read();	// <pages ...>
			this.ReadFontAttributes(theReader);
			theReader.Read();	// <chars ... >
			this.ReadGlyphs(theReader);

			// The border grows the line on both sides, e.g. ascender 20, descender -4, height 24
			// and border 1 become 21, -5 and 26.
			Ascent += mBorderWidth;
			Descent -= mBorderWidth;
			Height += mBorderWidth * 2;

			mHD = GuiScreenInfo.IsHdText();

			// For non-HD text ascent and height are doubled and descent recomputed from them, so
			// the numbers above give Ascent 42, Height 52 and Descent -10.
			if (!mHD)
			{
				Ascent *= 2;
				Height *= 2;
				// Fix descender to avoid gaps between lines of text
				Descent = Ascent - Height;
			}

			return true;
		}

		private bool ReadFontAttributes(System.Xml.XmlTextReader theReader)
		{
			if (theReader.Name == "chars")
			{
				return false;
			}
			Common.XmlAttributes.ReadAttributes(theReader, this);

			return true;
		}

		private bool ReadGlyphs(System.Xml.XmlTextReader theReader)
		{
			if (theReader.Name != "chars")
			{
				return false;
			}
			
			if (theReader.IsEmptyElement)
			{
				return true;
			}

			int aDepth = theReader.Depth;
			// Reads until the reader climbs back to the chars depth, which is its end element;
			// non-element nodes such as comments are skipped.
			while (theReader.Read())
			{
				if (aDepth >= theReader.Depth)
				{
					break;
				}

				if (theReader.NodeType != System.Xml.XmlNodeType.Element)
				{	//maybe comment
					continue;
				}

				ReadGlyph(theReader);
			}
			return true;
		}

		private bool ReadGlyph(System.Xml.XmlTextReader theReader)
		{
			if (theReader.Name != "char")
			{
				return false;
			}

			Glyph aGlyph = new Glyph(this);
			Common.XmlAttributes.ReadAttributes(theReader, aGlyph);

			// A later char element with the same id replaces the earlier glyph.
			mGlyphs[aGlyph.Char] = aGlyph;

			ReadKernings(theReader, aGlyph);
			return true;
		}

		private bool ReadKernings(System.Xml.XmlTextReader theReader, Glyph theGlyph)
		{
			if (theReader.Name != "char")
			{
				return false;
			}

			if (theReader.IsEmptyElement)
			{
				return true;
			}

			int aDepth = theReader.Depth;
			while (theReader.Read())
			{
				if (aDepth >= theReader.Depth)
				{
					break;
				}

				if (theReader.NodeType != System.Xml.XmlNodeType.Element)
				{	//maybe comment
					continue;
				}

				ReadKerning(theReader, theGlyph);
			}
			return true;
		}

		private bool ReadKerning(System.Xml.XmlTextReader theReader, Glyph theGlyph)
		{
			if (theReader.Name != "kerning")
			{
				return false;
			}

			// create list if needed
			if (theGlyph.KerningList == null)
			{
				theGlyph.KerningList = new Dictionary<char,Kerning>();
			}

			Kerning aKerning = new Kerning();
			Common.XmlAttributes.ReadAttributes(theReader, aKerning);

			// Dictionary.Add throws on a second kerning entry for the same character within one
			// glyph.
			theGlyph.KerningList.Add(aKerning.Char, aKerning);

			return true;
		}

		public override string ToString()
		{
			// The pooled builder is emptied before it goes back to the pool so the next user
			// starts clean.
			StringBuilder aBuilder = UnsafeObjectsPool<StringBuilder>.Instance.Allocate();
			
			aBuilder.AppendLine("Font {");
			aBuilder.AppendLine("mTag = " + mTag.ToString());
			aBuilder.AppendLine("mType = " + mType.ToString());
			aBuilder.AppendLine("mAliasTag = " + mAliasTag.ToString());
			aBuilder.AppendLine("mSize = " + mSize.ToString());
			aBuilder.AppendLine("mHeight = " + mHeight.ToString());
			aBuilder.AppendLine("mAscent = " + mAscent.ToString());
			aBuilder.AppendLine("mDescent = " + mDescent.ToString());
			aBuilder.AppendLine("mBorderWidth = " + mBorderWidth.ToString());
			aBuilder.AppendLine("mFamily = " + mFamily.ToString());
			aBuilder.AppendLine("mStyle = " + mStyle.ToString());
			aBuilder.AppendLine("}");
			
			string s = aBuilder.ToString();
			
			aBuilder.Length = 0;
			UnsafeObjectsPool<StringBuilder>.Instance.Free(ref aBuilder);

			return s;
		}
	}
}
