/*
 * Parses text marked up with angle-bracket tags, lays it out into wrapped lines and emits
 * positioned Graphics.ImageRect pieces for drawing, plus metadata lookup by point. SetText splits
 * the source at '\n' into Paragraphs. Each Paragraph tokenizes its part through TokenizedText and
 * hands its still-open tags and final formats to the next paragraph. Layout is lazy:
 * Paragraph.RebuildSequence replays the tokens through a FormatContext, a stack of formats pushed
 * by opening tags and popped by closing ones, and a TextBuilder that breaks words into Line
 * objects made of Placers. The default-format setters only set RefreshMask bits, and
 * RefreshTextFormat, reached from GetTextSize, PushToSequence or GetMetadataAt, reapplies those
 * formats and recomputes the size before PushTo places the Placers. Image rects are reference
 * counted with AddRef and Release, so clones add references and the Clear methods release them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Text;

namespace Gui
{
	
	public class FormattedText
	{
		/// <summary>
		/// Colour values in the form getColored and getStrike write into markup: ToString("X")
		/// drops leading zeros, so TEXT_ITEM_COLOR is written as 8800.
		/// </summary>
		public const uint TEXT_ITEM_COLOR = 0x008800;
		public const uint TEXT_ADD_COLOR  = 0x00ff00;
		public const uint TEXT_SUB_COLOR  = 0xf00000;
		
		/// <summary>
		/// Markup strings the tokenizer recognises: Br ends the current line, Nbsp inserts a
		/// glyph-bound space as wide as the font's ' ' glyph, and Nbsp0 inserts a zero-width one
		/// that still keeps neighbouring words together.
		/// </summary>
		public const string Br = "<br>";
		public const string Nbsp0 = "<nbsp0>";
		public const string Nbsp = "<nbsp>";
		
		/// <summary>
		/// Static switch shared by every instance. When true, WordToken.Process adds a translucent
		/// red box over each glyph's ascent and a blue box over its descent, which shows the line
		/// metrics.
		/// </summary>
		public static bool DrawTextArea = false;

		#region Nested classes

		/// <summary>
		/// Parameters of the horizontal stroke used by both strike and underline tags. HalfHeight
		/// and YPos are fractions of the font ascent, which GetStrikeRect multiplies out into
		/// pixels.
		/// </summary>
		public struct StrikeInfo
		{
			public bool Enabled
			{
				get;
				set;
			}
			
			public float HalfHeight
			{
				get;
				set;
			}
			
			public float YPos
			{
				get;
				set;
			}
			
			public bool UseCustomColor
			{
				get;
				set;
			}
			
			public UnityEngine.Color Color
			{
				get;
				set;
			}
			
			/// <summary>
			/// Two disabled infos are equal whatever their other fields hold. Enabled ones compare
			/// floats with a 0.00001 tolerance, and compare Color only when a custom colour is in
			/// use, because otherwise the text colour is drawn and Color is ignored.
			/// </summary>
			public static bool Equal(StrikeInfo inf1, StrikeInfo inf2)
			{
				if(inf1.Enabled != inf2.Enabled)
					return false;
				if(inf1.Enabled)
				{
					if(Mathf.Abs(inf1.HalfHeight - inf2.HalfHeight) > 0.00001f)
						return false;
					if(Mathf.Abs(inf1.YPos - inf2.YPos) > 0.00001f)
						return false;
					if(inf1.UseCustomColor != inf2.UseCustomColor)
						return false;
					if(inf1.UseCustomColor && inf1.Color != inf2.Color)
						return false;
				}
				return true;
			}
			
			public override string ToString()
			{
				return "(Enabled=" + Enabled + " HalfHeight=" + HalfHeight + " YPos=" + YPos + " UseCColor=" + UseCustomColor + " CColor=" + Color + ")";
			}
		}
		
		/// <summary>
		/// Value type, so every copy kept in FormatContext's history is an independent snapshot
		/// that later tag changes cannot alter.
		/// </summary>
		public struct TextFormat
		{
			public Graphics.Font Font
			{
				get;
				set;
			}
			
			public UnityEngine.Color Color
			{
				get;
				set;
			}
			
			public UnityEngine.Color BorderColor
			{
				get;
				set;
			}
			
			/// <summary>
			/// A field rather than an auto property, so tags can assign members in place
			/// (context.CurTextFormat.Strike.Enabled = true) and GetStrikeRect can take the
			/// containing format by ref; a struct-typed property would return a copy.
			/// </summary>
			public StrikeInfo Strike;
			
			public int LineSpacing
			{
				get;
				set;
			}
			
			/// <summary>
			/// Used by Paragraph.SetStartFormat to decide whether a paragraph must be laid out
			/// again; a mismatch in any field, strike included, discards the paragraph's lines.
			/// </summary>
			public bool Equal(TextFormat format)
			{
				return Font == format.Font &&
					Color == format.Color &&
					BorderColor == format.BorderColor &&
					LineSpacing == format.LineSpacing &&
					StrikeInfo.Equal(Strike, format.Strike);
			}
			
			public override string ToString()
			{
				return "TextFormat {" +
					"Font = "   + Font.ToString()        + "; " +
					"Color = "  + Color.ToString()       + "; " +
					"BorderColor = "  + BorderColor.ToString()       + "; " +
					"Strike = " + Strike.ToString()      + "; " +
					"LineSpacing = " + LineSpacing.ToString() + "; " +
					"}";
			}
		}
		
		/// <summary>
		/// Line-breaking settings. WordWrap and Width drive TextBuilder.FinishWord, HAlign is
		/// stored on each Line for CreateGlyphPositioner, and VAlign of the last paragraph decides
		/// BaseVertExtent.
		/// </summary>
		public struct WrapFormat
		{
			public bool WordWrap
			{
				get;
				set;
			}
			
			int mWidth;
			/// <summary>
			/// The setter clamps to at least 1, but a default-constructed WrapFormat still reports
			/// 0 because the clamp runs only on assignment.
			/// </summary>
			public int Width
			{
				get
				{
					return mWidth;
				}
				
				set
				{
					mWidth = Math.Max(value, 1);
				}
			}
			
			public Graphics.HorzAlign HAlign
			{
				get;
				set;
			}
			
			public Graphics.VertAlign VAlign
			{
				get;
				set;
			}
			
			public bool Equal(WrapFormat format)
			{
				return WordWrap == format.WordWrap &&
					Width == format.Width &&
					HAlign == format.HAlign &&
					VAlign == format.VAlign;
			}
			
			public override string ToString()
			{
				return "TextFormat {" +
					"WordWrap = " + WordWrap.ToString() + "; " +
					"Width = "    + Width.ToString()    + "; " +
					"HAlign = "   + HAlign.ToString()   + "; " +
					"VAlign = "   + VAlign.ToString()   + ";" +
					"}";
			}
		}
		
		/// <summary>
		/// Format state while a paragraph is replayed: the current text, wrap and metadata values
		/// plus three stacks of saved values. mHistory records one entry per Push, holding the tag
		/// type and which stacks it added to, so Pop can unwind to a matching tag.
		/// </summary>
		private class FormatContext
		{
			/// <summary>
			/// Bit flags telling which current values a Push saved; None still records the tag so
			/// its closer can be matched.
			/// </summary>
			public enum PushDataFlag
			{
				None        = 0,
				TextFormat  = 1 << 0,
				WrapFormat  = 1 << 1,
				Metadata    = 1 << 2
			}

			private struct HistoryItem
			{
				public TokenizedText.Tag.TagType tag;
				public FormattedText.FormatContext.PushDataFlag flags;
				
				public HistoryItem(TokenizedText.Tag.TagType tag, FormattedText.FormatContext.PushDataFlag flags)
				{
					this.tag = tag;
					this.flags = flags;
				}
				public override string ToString ()
				{
					return "tag:"+tag + " " + flags;
				}
			}

			public TextFormat CurTextFormat;
			public WrapFormat CurWrapFormat;
			/// <summary>
			/// Key/value set by the innermost meta tag; a null Key means no metadata is active.
			/// </summary>
			public KeyValuePair<string,string> CurMetadata;

			List<TextFormat> mTextFormatHistory = new List<TextFormat>();
			List<WrapFormat> mWrapFormatHistory = new List<WrapFormat>();
			List<KeyValuePair<string,string> > mMetatadaHistory = new List<KeyValuePair<string,string> >();
			List<HistoryItem> mHistory = new List<HistoryItem>();
			
			/// <summary>
			/// Set by RebuildSequence after each renderable token from that token's
			/// CanCarryOverText. When false, as after a non-breaking space, the next word or image
			/// skips its FinishWord call and joins the same pending word, so no line break can fall
			/// between them.
			/// </summary>
			public bool CanCarryOverText = true;
			
			/// <summary>
			/// Scratch list reused by GetMetadata to avoid allocating on each token; TextMetadata
			/// copies it with ToArray, so reuse does not affect earlier results.
			/// </summary>
			List<KeyValuePair<string,string> > mTmpList = new List<KeyValuePair<string, string> >();
			
			public FormatContext(TextFormat textFormat, WrapFormat wrapFormat)
			{
				CurTextFormat = textFormat;
				CurWrapFormat = wrapFormat;
				CurMetadata = new KeyValuePair<string, string>(null, null);
			}

			public int HistorySize
			{
				get
				{
					return mHistory.Count;
				}
			}

			/// <summary>
			/// The text format in force before the most recent push when that push saved one,
			/// otherwise the current format.
			/// </summary>
			public TextFormat PrevTextFormat
			{
				get
				{
					if(mHistory.Count > 0 && (mHistory[mHistory.Count - 1].flags & PushDataFlag.TextFormat) != 0)
					{
						return mTextFormatHistory[mTextFormatHistory.Count - 1];
					}
					return CurTextFormat;
				}
			}

			/// <summary>
			/// Saves a copy of each flagged current value before the calling tag modifies it; every
			/// ApplyToFormat calls Push first and mutates Cur* afterwards.
			/// </summary>
			public void Push(TokenizedText.Tag.TagType tag, PushDataFlag flags)
			{
				if((flags & PushDataFlag.TextFormat) != 0)
					mTextFormatHistory.Add(CurTextFormat);
				if((flags & PushDataFlag.WrapFormat) != 0)
					mWrapFormatHistory.Add(CurWrapFormat);
				if((flags & PushDataFlag.Metadata) != 0)
					mMetatadaHistory.Add(CurMetadata);
				mHistory.Add( new HistoryItem(tag, flags) );
			}

			/// <summary>
			/// Walks mHistory back to the newest entry with this tag type, counting how many saved
			/// values of each kind those entries hold, then removes them and restores each current
			/// value to the oldest removed snapshot. For example, with history [color(T), align(W),
			/// size(T)], popping color counts two text snapshots and one wrap snapshot, restores
			/// the text format saved before color and the wrap format saved before align, so
			/// unclosed inner tags close as well.
			/// </summary>
			public void Pop(TokenizedText.Tag.TagType tag)
			{
				int i = mHistory.Count;
				int textSize = mTextFormatHistory.Count;
				int wrapSize = mWrapFormatHistory.Count;
				int metadataSize = mMetatadaHistory.Count;
				while(i > 0)
				{
					--i;
					PushDataFlag f = mHistory[i].flags;
					if((f & PushDataFlag.TextFormat) != 0)
						--textSize;
					if((f & PushDataFlag.WrapFormat) != 0)
						--wrapSize;
					if((f & PushDataFlag.Metadata) != 0)
						--metadataSize;
					if(mHistory[i].tag == tag)
						break;
				}
				// If no entry matches, i ends at 0 and the whole history is removed, restoring the
				// values saved by the first push of each kind.
				mHistory.RemoveRange(i, mHistory.Count - i);
				int textsToRemove = mTextFormatHistory.Count - textSize;
				int wrapsToRemove = mWrapFormatHistory.Count - wrapSize;
				int metasToRemove = mMetatadaHistory.Count - metadataSize;
				if(textsToRemove > 0)
				{
					// Index textSize is the first snapshot being removed, which holds the value
					// from before the earliest popped push.
					CurTextFormat = mTextFormatHistory[textSize];
					mTextFormatHistory.RemoveRange(textSize, textsToRemove);
				}
				if(wrapsToRemove > 0)
				{
					CurWrapFormat = mWrapFormatHistory[wrapSize];
					mWrapFormatHistory.RemoveRange(wrapSize, wrapsToRemove);
				}
				if(metasToRemove > 0)
				{
					CurMetadata = mMetatadaHistory[metadataSize];
					mMetatadaHistory.RemoveRange(metadataSize, metasToRemove);
				}
			}
			
			/// <summary>
			/// Collects the innermost value of each key: first the current pair, then history from
			/// newest to oldest, skipping null keys and keys already taken. For meta a=1, then b=2,
			/// then a=3, history holds [(null), (a,1), (b,2)] with current (a,3), so the result is
			/// {a:3, b:2}.
			/// </summary>
			public TextMetadata GetMetadata()
			{
				mTmpList.Clear();
				if(CurMetadata.Key != null)
					mTmpList.Add(CurMetadata);
				for(int i = mMetatadaHistory.Count - 1; i >=0; --i)
				{
					string key = mMetatadaHistory[i].Key;
					if(key != null)
					{
						bool skip = false;
						for(int j = mTmpList.Count - 1; j >=0; --j)
						{
							if(mTmpList[j].Key == key)
							{
								skip = true;
								break;
							}
						}
						if(!skip)
						{
							mTmpList.Add(mMetatadaHistory[i]);
						}
					}
				}
				return new TextMetadata(mTmpList);
			}
		}
		
		/// <summary>
		/// Immutable snapshot of key/value pairs attached to each Placer and returned by
		/// GetMetadataAt for hit testing.
		/// </summary>
		public class TextMetadata
		{
			KeyValuePair<string, string>[] metaList;
			
			public TextMetadata(List<KeyValuePair<string, string>> metaList)
			{
				// A null or empty list stores null, so GetData returns null for any id.
				if(metaList != null && metaList.Count > 0)
				{
					this.metaList = metaList.ToArray();
				}
				else
				{
					this.metaList = null;
				}
			}

			public string GetData(string metaId)
			{
				int n = metaList != null ? metaList.Length : 0;
				for(int i = n - 1; i >= 0; --i)
				{
					if(metaList[i].Key == metaId)
						return metaList[i].Value;
				}
				return null;
			}

			/// <summary>
			/// Returns -1 when the id is missing or its value is not an integer, so a stored "-1"
			/// cannot be told apart from absence.
			/// </summary>
			public int GetDataAsInt(string metaId)
			{
				string data = GetData(metaId);
				int res = -1;
				if(data != null)
				{
					if(int.TryParse(data,out res))
						return res;
				}
				return -1;
			}

			public override string ToString()
			{
				string str = "META[";
				int n = metaList != null ? metaList.Length : 0;
				for(int i = 0; i < n; ++i)
				{
					str += "{" + metaList[i].Key + ":" + metaList[i].Value + "}";
				}
				str += "]";
				return str;
			}
		}
		
		/// <summary>
		/// The tokens of one paragraph, plus the list of opening tags still unclosed after them,
		/// which SetText passes on to the next paragraph.
		/// </summary>
		private class TokenizedText
		{
			List<Token>     vTokens      = new List<Token>();
			List<Token>     vOpenedTags  = new List<Token>();
			string          mOriginalText = string.Empty;
			
			#region Nested classes
			
			private TokenizedText()
			{
			}
			
			/// <summary>
			/// vNotClosedTags seeds vOpenedTags but is not added to vTokens, so tags inherited from
			/// earlier paragraphs are not replayed in this paragraph's layout; ProcessOpenedTags
			/// then updates the list with this paragraph's own tags.
			/// </summary>
			public TokenizedText(string sText, List<Token> vNotClosedTags, bool bIgnoreFormat)
			{
				mOriginalText = sText;
				
				int nTextLength = sText.Length;
				int nCurPos = 0;
				
				vOpenedTags.AddRange(vNotClosedTags);

				while(nCurPos < nTextLength)
				{
					Token oToken = ParseToken(sText, ref nCurPos, nTextLength, bIgnoreFormat);
					if(oToken != null)
					{
						// Once stop_format is seen, the rest of the text is read with formatting
						// ignored, so later '<' characters become ordinary word text.
						if(oToken is Tag && (oToken as Tag).GetTagType() == Tag.TagType.stop_format)
						{
							bIgnoreFormat = true;
						}
						vTokens.Add(oToken);
					}
				}
				
				ProcessOpenedTags();
			}
			
			// Could be slow (some optimization is possible)
			public TokenizedText Clone(List<Token> vOpenedTags)
			{
				// Tokens are deep-copied through each Token.Clone; the inherited open tags of this
				// instance are replaced by the vOpenedTags argument before ProcessOpenedTags runs.
				TokenizedText clone = new TokenizedText();
				
				clone.mOriginalText = mOriginalText;
				
				for (int i = 0, cnt = vTokens.Count; i < cnt; ++i)
					clone.vTokens.Add(vTokens[i].Clone());
				
				clone.vOpenedTags.AddRange(vOpenedTags);
				clone.ProcessOpenedTags();
				
				return clone;
			}
			
			/// <summary>
			/// Lets each token release what it holds, such as image references and the emblem's
			/// refresh subscription.
			/// </summary>
			internal void Clear()
			{
				if(vTokens != null)
				{
					foreach(Token token in vTokens)
						token.Clear();
				}
			}
			
			public List<Token> GetOpenedTags()
			{
				return vOpenedTags;
			}

			public List<Token>.Enumerator GetTokensEnumerator()
			{
				return vTokens.GetEnumerator();
			}

			public List<Token>.Enumerator GetOpenedTagsEnumerator()
			{
				return vOpenedTags.GetEnumerator();
			}

			/// <summary>
			/// A closing tag removes the newest open tag of the same type together with every tag
			/// opened after it, as FormatContext.Pop does; with no match the list is emptied. Only
			/// tokens whose type is Tag count, so indent and nbsp, which report Object, never
			/// appear here.
			/// </summary>
			private void ProcessOpenedTags()
			{
				int nCount = vTokens.Count;
				for(int i = 0; i < nCount; ++i)
				{
					if(vTokens[i].GetTokenType() == Token.TokenType.Tag)
					{
						vOpenedTags.Add(vTokens[i]);
					}
					else if(vTokens[i].GetTokenType() == Token.TokenType.ClosedTag)
					{
						ClosingTag oClosingTag = vTokens[i] as ClosingTag;
						int nOpened = vOpenedTags.Count - 1;
						while(nOpened >= 0 && ((vOpenedTags[nOpened] as Tag).GetTagType() != oClosingTag.GetTagType()))
							--nOpened;
						
						if(nOpened < 0)
						{
							vOpenedTags.Clear();
						}
						else
						{
							vOpenedTags.RemoveRange(nOpened, vOpenedTags.Count - nOpened);
						}
					}
				}
			}
			
			// parsing
			private Token ParseToken(string sText, ref int nPos, int nLength, bool bIgnoreFormat)
			{
				// A '<' opens a tag only while formatting is on and some '>' exists anywhere later
				// in the text.
				if(!bIgnoreFormat && sText[nPos] == '<' && sText.IndexOf('>', nPos) >= 0)
				{
					++nPos;
					while(char.IsWhiteSpace(sText[nPos]))
						++nPos;
					
					bool bClosing = false;
					if(sText[nPos] == '/')
					{
						bClosing = true;
						++nPos;
						while(char.IsWhiteSpace(sText[nPos]))
							++nPos;
					}
					
					int nEnd = nPos;
					// The tag name ends at whitespace, '=' or '>', so "<br>" and "<br = 5>" both
					// give "br".
					while(nEnd < nLength && (!char.IsWhiteSpace(sText[nEnd]) && sText[nEnd] != '=' && sText[nEnd] != '>'))
						++nEnd;
					string sTagName = sText.Substring(nPos, nEnd - nPos);
					nPos = nEnd;
					
					Tag oTag = null;
					switch(sTagName)
					{
					case "div":
						oTag = bClosing ? (Tag)new ClosingTag(Tag.TagType.div) : new TagDiv();
						break;
					case "color":
						oTag = bClosing ? (Tag)new ClosingTag(Tag.TagType.color) : new TagColor();
						break;
					case "bcolor":
						oTag = bClosing ? (Tag)new ClosingTag(Tag.TagType.border_color) : new TagBorderColor();
						break;
					case "font":
						oTag = bClosing ? (Tag)new ClosingTag(Tag.TagType.font) : new TagFont();
						break;
					case "align":
						oTag = bClosing ? (Tag)new ClosingTag(Tag.TagType.align) : new TagAlign();
						break;
					case "valign":
						oTag = bClosing ? (Tag)new ClosingTag(Tag.TagType.valign) : new TagVAlign();
						break;
					case "line_spacing":
						oTag = bClosing ? (Tag)new ClosingTag(Tag.TagType.line_spacing) : new TagLineSpacing();
						break;
					case "indent":
						oTag = new TagIndent();
						break;
					case "nbsp":
						oTag = new TagNonBrakingSpace(false);
						break;
					case "nbsp0":
						oTag = new TagNonBrakingSpace(true);
						break;
					case "wordwrap":
						oTag = bClosing ? (Tag)new ClosingTag(Tag.TagType.wordwrap) : new TagWordWrap();
						break;
					case "br":
						oTag = bClosing ? (Tag)new ClosingTag(Tag.TagType.br) : new TagBr();
						break;
					case "image":
						oTag = bClosing ? (Tag)new ClosingTag(Tag.TagType.image) : new TagImage();
						break;
					case "clanemblem":
						oTag = bClosing ? (Tag)new ClosingTag(Tag.TagType.clanemblem) : new TagClanEmblem();
						break;
					case "strike":
						oTag = bClosing ? (Tag)new ClosingTag(Tag.TagType.strike) : new TagStrike();
						break;
					case "u":
						oTag = bClosing ? (Tag)new ClosingTag(Tag.TagType.u) : new TagUnderlined();
						break;
					case "size":
						oTag = bClosing ? (Tag)new ClosingTag(Tag.TagType.size) : new TagSize();
						break;
					case "border":
						oTag = bClosing ? (Tag)new ClosingTag(Tag.TagType.border) : new TagBorder();
						break;
					case "b":
						oTag = bClosing ? (Tag)new ClosingTag(Tag.TagType.b) : new TagBold();
						break;
					case "meta":
						oTag = bClosing ? (Tag)new ClosingTag(Tag.TagType.meta) : new TagMeta();
						break;
					case "stop_format":
						// stop_format is always produced as a closing tag, so no attributes are
						// parsed for it.
						oTag = new ClosingTag(Tag.TagType.stop_format);
						bClosing = true;
						break;
					// Any other name, opening or closing, produces an opening div, which only
					// records a history entry.
					default:
						oTag = new TagDiv();
						break;
					}
					
					while(nPos < nLength && char.IsWhiteSpace(sText[nPos]))
						++nPos;
					
					// Closing tags take no attributes. The following increment assumes nPos is
					// left on '>', which the Parse methods and the name scan do.
					if(!bClosing)
						oTag.Parse(sText, ref nPos, nLength);
					
					++nPos;
					return oTag;
				}
				
				// A run of whitespace becomes one SpaceToken that keeps the exact characters, and
				// each character later becomes a separate space.
				if(char.IsWhiteSpace(sText[nPos]))
				{
					int nSpaces = 0;
					while(nPos < nLength && char.IsWhiteSpace(sText[nPos]))
					{
						++nPos;
						++nSpaces;
					}
					return new SpaceToken(sText.Substring(nPos - nSpaces, nSpaces));
				}
				
				int nWordEnd = nPos;
				// A word ends at whitespace or at a '<', unless formatting is ignored or the '<'
				// is the word's first character, as happens when no '>' follows it.
				while(nWordEnd < nLength && (!char.IsWhiteSpace(sText[nWordEnd]) && (sText[nWordEnd] != '<' || bIgnoreFormat || nWordEnd == nPos)))
					++nWordEnd;
				Token oWord = new WordToken(sText.Substring(nPos, nWordEnd - nPos));
				nPos = nWordEnd;
				return oWord;
			}
			
			/// <summary>
			/// Base of all tokens. RebuildSequence calls ApplyToFormat for Tag tokens, pops
			/// FormatContext for ClosedTag tokens, and calls Process for every token whose
			/// Renderable is true.
			/// </summary>
			abstract public class Token
			{
				public enum TokenType
				{
					Object,
					Tag,
					ClosedTag
				}
				
				public abstract TokenType GetTokenType();
				public abstract bool Renderable { get; }
				
				public abstract Token Clone();
				
				protected Token()
				{
				}

				protected void DoClone(Token src)
				{
				}

				public virtual void ApplyToFormat(FormatContext context)
				{
				}
				public virtual void Process(TextBuilder textBuilder, FormatContext context)
				{
				}
				
				public virtual bool CanCarryOverText {
					get
					{
						return true;
					}
				}
				
				public virtual void Clear()
				{
				}

				/// <summary>
				/// Builds a colour bar spanning fromX to toX, in glyph-local coordinates where
				/// negative y is above the baseline, or returns null when the strike is off. With
				/// ascent 20, HalfHeight 0.025 and YPos 0.35, the bar runs from y -7.5 to -6.5, a
				/// band twice HalfHeight ascents thick centred 0.35 ascents above the baseline.
				/// </summary>
				protected Graphics.ImageRect GetStrikeRect(ref TextFormat format, float fromX, float toX)
				{
					Geom2d.Rect rc = new Geom2d.Rect();
					if(format.Strike.Enabled)
					{
						float asc = format.Font.Ascent;
						float pos = format.Strike.HalfHeight * asc;
						float neg = 2 * format.Strike.HalfHeight * asc - pos;
						rc.pt00.x = fromX;
						rc.pt00.y = -asc * format.Strike.YPos - pos;
						rc.pt11.x = toX;
						rc.pt11.y = -asc * format.Strike.YPos + neg;

						// Without a custom colour the bar takes the current text colour.
						UnityEngine.Color clr = format.Strike.UseCustomColor ? format.Strike.Color : format.Color;

						Graphics.ImageRect rect = new Graphics.ImageRect(rc, clr, Color.white, Graphics.ImageRectType.Colored);
						return rect;
					}
					return null;
				}
			}
			
			abstract public class Tag: Token
			{
				#region Nested classes
				
				/// <summary>
				/// The type is what ClosingTag, FormatContext.Pop and ProcessOpenedTags compare to
				/// pair a closer with its opener.
				/// </summary>
				public enum TagType
				{
					div          = 0,
					color        = 1,
					border_color = 2,
					font         = 3,
					strike       = 4,
					align        = 5,
					valign       = 6,
					line_spacing = 7,
					indent       = 8,
					nbsp         = 9,
					wordwrap     = 10,
					br           = 11,
					image        = 12,
					clanemblem   = 13,
					size         = 14,
					border       = 15,
					b            = 16,
					u            = 17,
					meta         = 18,
					stop_format  = 19,
				}
				
				#endregion

				private TagType tagType;
				
				public abstract bool IsClosed { get; }

				public abstract void Parse(String sText, ref int nPos, int nLength);

				protected Tag(TagType type)
				{
					tagType = type;
				}

				public override bool Renderable {
					get
					{
						return false;
					}
				}

				public TagType GetTagType()
				{
					return tagType;
				}

				/// <summary>
				/// Skips exactly one character, normally the '=' after the tag name, then
				/// surrounding whitespace, and reads the value up to whitespace or '&gt;'. For
				/// "&lt;font= big &gt;" it returns "big" and leaves nPos on '&gt;', or on the next
				/// attribute if there is one.
				/// </summary>
				protected string ParseSingleValueScheme(String sText, ref int nPos, int nLength)
				{
					++nPos;
					
					while(char.IsWhiteSpace(sText[nPos]))
						++nPos;
					
					int nEnd = nPos;
					while(nEnd < nLength && (!char.IsWhiteSpace(sText[nEnd]) && sText[nEnd] != '>'))
						++nEnd;
					
					string sValue = sText.Substring(nPos, nEnd-nPos);
					nPos = nEnd;
					
					while(char.IsWhiteSpace(sText[nPos]))
						++nPos;
					
					return sValue;
				}
				
				/// <summary>
				/// Returns false at '&gt;' or at the end of the text, which ends the attribute
				/// loops in the callers. Otherwise it reads the key up to whitespace or '=', skips
				/// one separator character, and reads the value up to whitespace or '&gt;'. For "
				/// color=FF0000&gt;" after a strike value it yields "color" and "FF0000" and leaves
				/// nPos on '&gt;'.
				/// </summary>
				protected bool ParseKeyValueScheme(String sText, ref int nPos, int nLength, out string sKey, out string sValue)
				{
					if(nPos >= nLength || sText[nPos] == '>')
					{
						sKey = string.Empty;
						sValue = string.Empty;
						return false;
					}
					
					int nEnd = nPos;
					while(nEnd < nLength && (!char.IsWhiteSpace(sText[nEnd]) && sText[nEnd] != '='))
						++nEnd;
					sKey = sText.Substring(nPos, nEnd-nPos);
					nPos = nEnd;
					
					while(char.IsWhiteSpace(sText[nPos]))
						++nPos;
					++nPos;
					while(char.IsWhiteSpace(sText[nPos]))
						++nPos;
					
					nEnd = nPos;
					while(nEnd < nLength && (!char.IsWhiteSpace(sText[nEnd]) && sText[nEnd] != '>'))
						++nEnd;
					sValue = sText.Substring(nPos, nEnd-nPos);
					nPos = nEnd;
					
					while(char.IsWhiteSpace(sText[nPos]))
						++nPos;
					
					return true;
				}
			}
			
			/// <summary>
			/// Default ApplyToFormat pushes an entry with no saved data, so a matching closer still
			/// finds its tag in FormatContext.Pop while the format is unchanged.
			/// </summary>
			abstract private class OpeningTag: Tag
			{				
				public OpeningTag(TagType type)
					: base(type)
				{
				}

				public override TokenType GetTokenType()
				{
					return TokenType.Tag;
				}

				public override bool IsClosed
				{
					get
					{
						return false;
					}
				}

				public override string ToString()
				{
					return "<" + GetTagType().ToString() + ">";
				}
				
				public override void ApplyToFormat(FormatContext context)
				{
					context.Push(GetTagType(), FormatContext.PushDataFlag.None);
				}
			}

			/// <summary>
			/// Carries only the tag type; it has no attributes and no format of its own.
			/// </summary>
			private class ClosingTag: Tag
			{
				public ClosingTag(TagType type)
					: base(type)
				{
				}

				public override TokenType GetTokenType()
				{
					return TokenType.ClosedTag;
				}

				public override bool IsClosed
				{
					get
					{
						return true;
					}
				}
				
				public override Token Clone()
				{
					return new ClosingTag(GetTagType());
				}

				public override void Parse(String sText, ref int nPos, int nLength)
				{
				}

				public override string ToString()
				{
					return "</" + GetTagType().ToString() + ">";
				}
			}

			private class WordToken: Token
			{
				private string mWord;
				
				public WordToken(string sWord)
				{
					mWord = sWord;
				}
				
				public override TokenType GetTokenType()
				{
					return TokenType.Object;
				}
				public override bool Renderable{
					get
					{
						return true;
					}
				}

				public override Token Clone()
				{
					return new WordToken(mWord);
				}
				
				/// <summary>
				/// Metadata is taken once for the whole word. FinishWord commits any previous
				/// pending word unless the prior token forbade carry-over, and UpdateFont raises
				/// the line's height and baseline to this font before any glyph is added.
				/// </summary>
				public override void Process(TextBuilder textBuilder, FormatContext context)
				{
					Graphics.Font font = context.CurTextFormat.Font;

					TextMetadata meta = context.GetMetadata();
					if(context.CanCarryOverText)
						textBuilder.FinishWord(context);
					textBuilder.UpdateFont(font);
					for(int i = 0; i < mWord.Length; i++)
					{
						// Characters with no glyph in the font are skipped and take no width.
						Graphics.Glyph glyph = font[mWord[i]];
						if(glyph != null)
						{
							Graphics.ImageRectType type;
							if(glyph.Pack == Graphics.GlyphPack.BasePack)
							{
								type = Graphics.ImageRectType.Tex;
							}
							else
							{
								type = Graphics.ImageRectType.ColoredTex;
							}
							Color borderClr = new Color(1.0f, 1.0f, 1.0f, 1.0f);
							
							if(font.HasBorder)
							{
								type |= Graphics.ImageRectType.Bordered;
								borderClr = context.CurTextFormat.BorderColor;
							}

							UnityEngine.Color textClr = context.CurTextFormat.Color;					

							// The glyph rect is built in glyph-local space with y negated, so the
							// area above the baseline is negative; fonts that are not HD have
							// their coordinates doubled, while the advance stays glyph.Width.
							Geom2d.Rect rc = new Geom2d.Rect(glyph.Offset.x, -glyph.Offset.y, glyph.Rect.Width, glyph.Rect.Height);
							if(!font.HD)
							{
								rc.pt00.x *= 2;
								rc.pt00.y *= 2;
								rc.pt11.x *= 2;
								rc.pt11.y *= 2;
							}

							LineMetrics size = new LineMetrics(glyph.Width, font.Height, font.Ascent);
							Graphics.ImageRect rect = new Graphics.ImageRect(rc, font.Texture, glyph.Rect, textClr, borderClr, type);
							
							// The strike runs from one unit before the glyph to one unit past its
							// advance, so strikes of adjacent glyphs overlap.
							Graphics.ImageRect strikeRect = GetStrikeRect(ref context.CurTextFormat, -1.0f, glyph.Width + 1);
							// The advance is added only by the last piece belonging to the glyph:
							// the text piece advances only when no strike or debug box follows, so
							// all pieces of one glyph start at the same x.
							textBuilder.AddGlyph(new Line.TextPlacer(meta, rect), size, strikeRect == null && !FormattedText.DrawTextArea);
							
							if(strikeRect != null)
								textBuilder.AddGlyph(new Line.TextPlacer(meta, strikeRect), size, !FormattedText.DrawTextArea);

							if(FormattedText.DrawTextArea)
							{
								rc.pt00.x = 0;
								rc.pt00.y = -font.Ascent;
								rc.pt11.x = glyph.Width;
								rc.pt11.y = 0;
								Graphics.ImageRect rectBase = new Graphics.ImageRect(rc, new Color(1.0f, 0.0f, 0.0f, 0.3f));
								textBuilder.AddGlyph(new Line.TextPlacer(meta, rectBase), size, false);

								rc.pt00.y = 0;
								rc.pt11.y = -font.Descent;
								rectBase = new Graphics.ImageRect(rc, new Color(0.0f, 0.0f, 1.0f, 0.3f));
								textBuilder.AddGlyph(new Line.TextPlacer(meta, rectBase), size, true);
							}
						}
					}
				}
			}
			
			private class SpaceToken: Token
			{
				private string mSpaces;
				
				public SpaceToken(string sSpaces)
				{
					mSpaces = sSpaces;
				}
				
				public override TokenType GetTokenType()
				{
					return TokenType.Object;
				}
				public override bool Renderable{
					get
					{
						return true;
					}
				}

				public override Token Clone()
				{
					return new SpaceToken(mSpaces);
				}
				
				/// <summary>
				/// Commits the pending word first, then adds each space character as pending
				/// whitespace on the line rather than in a word. Pending whitespace joins the line
				/// only when the next word is placed, so spaces before a wrap never reach the
				/// finished line's sequence or width.
				/// </summary>
				public override void Process(TextBuilder textBuilder, FormatContext context)
				{
					TextMetadata meta = context.GetMetadata();
					textBuilder.FinishWord(context);
					int n = mSpaces.Length;
					for(int i = 0; i < n; ++i)
					{
						Graphics.Glyph glyph = context.CurTextFormat.Font[mSpaces[i]];
						if(glyph != null)
						{
							// The strike for a space starts after the line's width plus the
							// whitespace already pending, and extends two units beyond the glyph
							// width.
							float start = textBuilder.CurLineWidth + textBuilder.CurLineEndingSpace;
							Graphics.ImageRect strikeRect = GetStrikeRect(ref context.CurTextFormat, start, start + glyph.Width + 2);
							textBuilder.AddSpace(new Line.WhiteSpacePlacer(meta, glyph.Width, strikeRect, true), glyph.Width);
						}
					}
				}
			}

			/// <summary>
			/// An Object token, so it is rendered rather than pushed: it adds a resizable
			/// whitespace of mSize pixels, which Width alignment can stretch. A value that fails to
			/// convert gives a width of 0.
			/// </summary>
			private class TagIndent: OpeningTag
			{
				protected int mSize;

				public TagIndent(): this(TagType.indent)
				{
				}

				protected TagIndent(TagType type): base(type)
				{
				}

				public override TokenType GetTokenType()
				{
					return TokenType.Object;
				}
				public override bool Renderable{
					get
					{
						return true;
					}
				}

				public override Token Clone()
				{
					return new TagIndent() { mSize = mSize };
				}

				public override void Parse(String sText, ref int nPos, int nLength)
				{
					string sValue = ParseSingleValueScheme(sText, ref nPos, nLength);
					try
					{
						mSize = Convert.ToInt32(sValue);
					}
					catch(System.Exception e)
					{
						Log.wtf(e);
						mSize = 0;
					}
				}
				
				public override void Process(TextBuilder textBuilder, FormatContext context)
				{
					TextMetadata meta = context.GetMetadata();
					float start = textBuilder.CurLineWidth + textBuilder.CurLineEndingSpace;
					Graphics.ImageRect strikeRect = GetStrikeRect(ref context.CurTextFormat, start, start + mSize + 2);
					textBuilder.FinishWord(context);
					textBuilder.AddSpace(new Line.WhiteSpacePlacer(meta, mSize, strikeRect, true), mSize);
				}
			}

			/// <summary>
			/// Unlike a space, it is appended to the pending word through AddGlyph without calling
			/// FinishWord, so it binds to the preceding word, and its false CanCarryOverText makes
			/// the next word skip FinishWord and bind to it too.
			/// </summary>
			private class TagNonBrakingSpace: TagIndent
			{
				bool mIsEmpty;

				public TagNonBrakingSpace(bool isEmpty): base(TagType.nbsp)
				{
					mIsEmpty = isEmpty;
				}

				public override Token Clone()
				{
					return new TagNonBrakingSpace(mIsEmpty) { mSize = mSize };
				}

				public override void Parse(String sText, ref int nPos, int nLength)
				{
				}

				public override void Process(TextBuilder textBuilder, FormatContext context)
				{
					// nbsp takes the width of the current font's ' ' glyph; nbsp0 takes 0 and
					// draws no strike.
					int start = mIsEmpty ? 0 : context.CurTextFormat.Font[' '].Width;
					TextMetadata meta = new TextMetadata(null);
					float startPos = -1;
					Graphics.ImageRect strikeRect = mIsEmpty ? null : GetStrikeRect(ref context.CurTextFormat, startPos, startPos + start + 2);
					// The placer is not resizable, so Width justification does not stretch it, and
					// it carries empty metadata.
					textBuilder.AddGlyph(new Line.WhiteSpacePlacer(meta, mSize, strikeRect, false), new LineMetrics(start, 0, 0), true);
				}

				public override bool CanCarryOverText
				{
					get {
						return false;
					}
				}
			}
			
			/// <summary>
			/// Groups text without changing the format; unknown tag names also become this.
			/// </summary>
			private class TagDiv: OpeningTag
			{
				public TagDiv()
					: base(TagType.div)
				{
				}
				
				public override Token Clone()
				{
					TagDiv tag = new TagDiv();
					return tag;
				}
				
				public override void Parse(String sText, ref int nPos, int nLength)
				{
				}
			}
			
			/// <summary>
			/// The first value is the stroke thickness in ascents, and an optional color= attribute
			/// sets a custom stroke colour. For "&lt;strike=0.05 color=FF0000&gt;" HalfHeight
			/// becomes 0.025.
			/// </summary>
			private class TagStrike: OpeningTag
			{
				protected float _strikeHeight;
				protected bool _useCustomColor;
				protected UnityEngine.Color _customColor;
				
				public TagStrike()
					: base(TagType.strike)
				{
				}
				
				protected TagStrike(TagType tagType):base(tagType)
				{
				}

				/// <summary>
				/// Stroke centre in ascents above the baseline; TagUnderlined overrides it with a
				/// value below the baseline.
				/// </summary>
				protected virtual float StrikeYPos
				{
					get
					{
						return 0.35f;
					}
				}
				
				public override Token Clone()
				{
					TagStrike newTag = new TagStrike();
					newTag.DoClone(this);
					return newTag;
				}

				/// <summary>
				/// Copies the stroke settings; both Clone overrides pass an instance of this class
				/// or a subclass.
				/// </summary>
				public virtual void DoClone(OpeningTag srcTag)
				{
					_strikeHeight = (srcTag as TagStrike)._strikeHeight;
					_useCustomColor = (srcTag as TagStrike)._useCustomColor;
					_customColor = (srcTag as TagStrike)._customColor;
				}

				public override void Parse(String sText, ref int nPos, int nLength)
				{
					try
					{
						// Defaults are set before parsing, so a value that fails to parse leaves a
						// thickness of 0.05 and no custom colour.
						_strikeHeight = 0.05f;
						_useCustomColor = false;
						_strikeHeight = float.Parse(ParseSingleValueScheme(sText, ref nPos, nLength));
						_useCustomColor = false;
						
						string sKey, sValue;
						while(ParseKeyValueScheme(sText, ref nPos, nLength, out sKey, out sValue))
						{
							if(sKey == "color")
							{
								_useCustomColor = true;
								_customColor = Common.Convert.ToColor(sValue);
							}
						}
					}
					catch(Exception oExp)
					{
						Log.e("Can't parse \"strike\" token at position " + nPos + " in: " + sText + ". " + oExp.ToString());
					}
				}
				public override void ApplyToFormat(FormatContext context)
				{
					// The text format is saved first so the closer restores the previous strike
					// state, including no strike at all.
					context.Push(GetTagType(), FormatContext.PushDataFlag.TextFormat);
					context.CurTextFormat.Strike.Enabled = true;
					context.CurTextFormat.Strike.HalfHeight = _strikeHeight * 0.5f;
					context.CurTextFormat.Strike.YPos = StrikeYPos;
					context.CurTextFormat.Strike.UseCustomColor = _useCustomColor;
					context.CurTextFormat.Strike.Color = _customColor;
				}
			}
			
			/// <summary>
			/// A fixed stroke of 0.07 ascents placed 0.08 ascents below the baseline; attributes
			/// are not read, which leaves nPos on '&gt;' for "&lt;u&gt;".
			/// </summary>
			private class TagUnderlined: TagStrike
			{
				public TagUnderlined()
					: base(TagType.u)
				{
				}
				
				public override Token Clone()
				{
					TagUnderlined newTag = new TagUnderlined();
					newTag.DoClone(this);
					return newTag;
				}

				public override void Parse(String sText, ref int nPos, int nLength)
				{
					_strikeHeight = 0.07f;
					_useCustomColor = false;
				}
				
				protected override float StrikeYPos
				{
					get
					{
						return -0.08f;
					}
				}
			}

			/// <summary>
			/// A colour that fails to parse is logged and mColor keeps its default value, which
			/// ApplyToFormat then uses.
			/// </summary>
			private class TagColor: OpeningTag
			{
				private UnityEngine.Color mColor;
				
				public TagColor()
					: base(TagType.color)
				{
				}
				
				public override Token Clone()
				{
					return new TagColor() { mColor = mColor };
				}
				
				public override void Parse(String sText, ref int nPos, int nLength)
				{
					string sValue = ParseSingleValueScheme(sText, ref nPos, nLength);
					try
					{
						mColor = Common.Convert.ToColor(sValue);
					}
					catch(Exception)
					{
						Log.e("Can't parse \"color\" token at position " + nPos + " in: " + sText);
					}
				}
				public override void ApplyToFormat(FormatContext context)
				{
					context.Push(GetTagType(), FormatContext.PushDataFlag.TextFormat);
					context.CurTextFormat.Color = mColor;
				}
			}
			
			private class TagBorderColor: OpeningTag
			{
				private UnityEngine.Color mColor;
				
				public TagBorderColor()
					: base(TagType.border_color)
				{
				}
				
				public override Token Clone()
				{
					return new TagBorderColor() { mColor = mColor };
				}
				
				public override void Parse(String sText, ref int nPos, int nLength)
				{
					string sValue = ParseSingleValueScheme(sText, ref nPos, nLength);
					try
					{
						mColor = Common.Convert.ToColor(sValue);
					}
					catch(Exception)
					{
						Log.e("Can't parse \"color\" token at position " + nPos + " in: " + sText);
					}
				}
				public override void ApplyToFormat(FormatContext context)
				{
					context.Push(GetTagType(), FormatContext.PushDataFlag.TextFormat);
					context.CurTextFormat.BorderColor = mColor;
				}
			}
			
			/// <summary>
			/// The font is looked up by name once at parse time; the format then refers to that
			/// font object.
			/// </summary>
			private class TagFont: OpeningTag
			{
				private Graphics.Font mFont;
				
				public TagFont()
					: base(TagType.font)
				{
				}
				
				public override Token Clone()
				{
					return new TagFont() { mFont = mFont };
				}
				
				public override void Parse(String sText, ref int nPos, int nLength)
				{
					string sValue = ParseSingleValueScheme(sText, ref nPos, nLength);
					mFont = ResourceManager.Singleton.GetFont(sValue);
				}
				public override void ApplyToFormat(FormatContext context)
				{
					context.Push(GetTagType(), FormatContext.PushDataFlag.TextFormat);
					context.CurTextFormat.Font = mFont;
				}
			}
			
			/// <summary>
			/// "width" selects justification, handled in Paragraph.CreateGlyphPositioner; unknown
			/// values fall back to Left.
			/// </summary>
			private class TagAlign: OpeningTag
			{
				private Graphics.HorzAlign hAlign;
				
				public TagAlign()
					: base(TagType.align)
				{
				}
				
				public override Token Clone()
				{
					return new TagAlign() { hAlign = hAlign };
				}
				
				public override void Parse(String sText, ref int nPos, int nLength)
				{
					string sValue = ParseSingleValueScheme(sText, ref nPos, nLength);
					switch(sValue)
					{
					case "left":
						hAlign = Graphics.HorzAlign.Left;
						break;
					case "center":
						hAlign = Graphics.HorzAlign.Center;
						break;
					case "right":
						hAlign = Graphics.HorzAlign.Right;
						break;
					case "width":
						hAlign = Graphics.HorzAlign.Width;
						break;
					default:
						hAlign = Graphics.HorzAlign.Left;
						break;
					}
				}
				public override void ApplyToFormat(FormatContext context)
				{
					// Alignment is stored in the wrap format and copied to each Line when the line
					// is finished, so the value in force at the line break applies to the whole
					// line.
					context.Push(GetTagType(), FormatContext.PushDataFlag.WrapFormat);
					context.CurWrapFormat.HAlign = hAlign;
				}
			}
			
			private class TagVAlign: OpeningTag
			{
				private Graphics.VertAlign vAlign;
				
				public TagVAlign()
					: base(TagType.valign)
				{
				}
				
				public override Token Clone()
				{
					return new TagVAlign() { vAlign = vAlign };
				}
				
				public override void Parse(String sText, ref int nPos, int nLength)
				{
					string sValue = ParseSingleValueScheme(sText, ref nPos, nLength);
					switch(sValue)
					{
					case "top":
						vAlign = Graphics.VertAlign.Top;
						break;
					case "center":
						vAlign = Graphics.VertAlign.Center;
						break;
					case "bottom":
						vAlign = Graphics.VertAlign.Bottom;
						break;
					default:
						vAlign = Graphics.VertAlign.Top;
						break;
					}
				}
				public override void ApplyToFormat(FormatContext context)
				{
					context.Push(GetTagType(), FormatContext.PushDataFlag.WrapFormat);
					context.CurWrapFormat.VAlign = vAlign;
				}
			}

			/// <summary>
			/// Extra pixels added under each line that finishes while the tag is in force.
			/// </summary>
			private class TagLineSpacing: OpeningTag
			{
				private int nLineSpacing;
				
				public TagLineSpacing()
					: base(TagType.line_spacing)
				{
				}
				
				public override Token Clone()
				{
					return new TagLineSpacing() { nLineSpacing = nLineSpacing };
				}
				
				public override void Parse(String sText, ref int nPos, int nLength)
				{
					try
					{
						string sValue = ParseSingleValueScheme(sText, ref nPos, nLength);
						nLineSpacing = Convert.ToInt32(sValue);
					}
					catch(Exception)
					{
						Log.e("Can't parse \"line_spacing\" token at position " + nPos + " in: " + sText);
					}
				}
				public override void ApplyToFormat(FormatContext context)
				{
					context.Push(GetTagType(), FormatContext.PushDataFlag.TextFormat);
					context.CurTextFormat.LineSpacing = nLineSpacing;
				}
			}
			
			/// <summary>
			/// Only the exact value "on" enables wrapping; anything else disables it.
			/// </summary>
			private class TagWordWrap: OpeningTag
			{
				private bool bWrap;
				
				public TagWordWrap()
					: base(TagType.wordwrap)
				{
				}
				
				public override Token Clone()
				{
					return new TagWordWrap() { bWrap = bWrap };
				}
				
				public override void Parse(String sText, ref int nPos, int nLength)
				{
					string sValue = ParseSingleValueScheme(sText, ref nPos, nLength);
					bWrap = sValue == "on";
				}
				public override void ApplyToFormat(FormatContext context)
				{
					context.Push(GetTagType(), FormatContext.PushDataFlag.WrapFormat);
					context.CurWrapFormat.WordWrap = bWrap;
				}
			}

			/// <summary>
			/// "&lt;br&gt;" alone gives an extra extent of 0, and "&lt;br=N&gt;" adds N pixels to
			/// the spacing of the line it ends.
			/// </summary>
			private class TagBr: OpeningTag
			{
				private int nVExtent;
				
				public TagBr()
					: base(TagType.br)
				{
				}
				
				public override bool Renderable {
					get {
						return true;
					}
				}
				
				public override Token Clone()
				{
					return new TagBr() { nVExtent = nVExtent };
				}
				
				public override void Parse(String sText, ref int nPos, int nLength)
				{
					if(sText[nPos] == '>')
					{
						nVExtent = 0;
					}
					else
					{
						string sValue = ParseSingleValueScheme(sText, ref nPos, nLength);
						nVExtent = Convert.ToInt32(sValue);
					}
				}
				/// <summary>
				/// UpdateFont makes an otherwise empty line take the current font's height before
				/// it is closed.
				/// </summary>
				public override void Process(TextBuilder textBuilder, FormatContext context)
				{
					textBuilder.FinishWord(context);
					textBuilder.UpdateFont(context.CurTextFormat.Font);
					textBuilder.FinishLine(context, nVExtent);
				}
			}

			/// <summary>
			/// Parse loads the named image, sets its frame grid and fixes the display size once;
			/// Process only places the prepared rect.
			/// </summary>
			private class TagImage: OpeningTag
			{
				protected Graphics.ImageRect mImageRect;
				protected Geom2d.Size mImageSize;
				protected UnityEngine.Color mColor;
				protected int mOffset;
				protected bool mAspect;
				protected bool mExtendHeight;
				
				public TagImage()
					: base(TagType.image)
				{
				}

				protected TagImage(TagType tagType)
					: base(tagType)
				{
				}
				
				public override bool Renderable {
					get {
						return true;
					}
				}
				
				public override Token Clone()
				{
					TagImage imageTag = new TagImage();
					imageTag.DoClone(this);
					return imageTag;
				}

				/// <summary>
				/// The rect gets its own reference through AddRef, so the clone and the source each
				/// release one reference in Clear.
				/// </summary>
				protected void DoClone(TagImage src)
				{
					base.DoClone(src);
					mImageRect = src.mImageRect != null ? src.mImageRect.AddRef() : null;
					mImageSize = src.mImageSize;
					mColor = src.mColor;
					mOffset = src.mOffset;
					mAspect = src.mAspect;
					mExtendHeight = src.mExtendHeight;
				}
				
				public override void Clear()
				{
					if(mImageRect != null)
					{
						mImageRect.Release();
						mImageRect = null;
					}
					base.Clear();
				}
				
				/// <summary>
				/// Attributes that fail to convert are logged and keep their defaults: offset 0,
				/// frame 0, a 1x1 grid, white, no aspect and no height extension.
				/// </summary>
				public override void Parse(String sText, ref int nPos, int nLength)
				{
					string sFilename = ParseSingleValueScheme(sText, ref nPos, nLength);
					mOffset = 0;
					uint frame = 0;
					uint rows = 1;
					uint cols = 1;
					mImageSize = Geom2d.Size.Empty;
					mColor = Color.white;
					mAspect = false;
					mExtendHeight = false;
					
					string sKey, sValue;
					while(ParseKeyValueScheme(sText, ref nPos, nLength, out sKey, out sValue))
					{
						try
						{
							switch(sKey)
							{
							case "offset":
								mOffset = Convert.ToInt32(sValue);
								break;
							case "frame":
								frame = Convert.ToUInt32(sValue);
								break;
							case "rows":
								rows = Convert.ToUInt32(sValue);
								break;
							case "cols":
								cols = Convert.ToUInt32(sValue);
								break;
							case "color":
								mColor = Common.Convert.ToColor(sValue);
								break;
							case "width":
								mImageSize.width = Convert.ToInt32(sValue);
								break;
							case "height":
								mImageSize.height = Convert.ToInt32(sValue);
								break;
							case "aspect":
								mAspect = (bool)Common.Convert.Parse(typeof(bool), sValue);
								break;
							case "extend_height":
								mExtendHeight = (bool)Common.Convert.Parse(typeof(bool), sValue);
								break;
							}
						}
						catch(System.Exception e)
						{
							Log.wtf(e);
						}
					}
					
					Graphics.Image image = ResourceManager.Singleton.GetImage(sFilename);
					if(image != null)
					{
						image.Rows = rows;
						image.Cols = cols;
						Geom2d.Rect frameRect = image.GetFrameRect(frame);
						// A missing width comes from the height when aspect is set, otherwise from
						// the frame. For a 40x20 frame, height=30 aspect=true gives width 40*30/20
						// = 60; without aspect on a non-HD screen the width is 80 and the given
						// height 30 stays.
						if(mImageSize.width == 0)
						{
							if(mImageSize.height != 0 && mAspect)
								mImageSize.width = frameRect.Width * mImageSize.height / frameRect.Height;
							else
							{
								mImageSize.width = frameRect.Width;
								if(!GuiScreenInfo.IsHd())
									mImageSize.width *= 2;
							}
						}
						if(mImageSize.height == 0)
						{
							mImageSize.height = frameRect.Height;
							if(!GuiScreenInfo.IsHd())
								mImageSize.height *= 2;
						}
						mImageRect = new Graphics.ImageRect(new Geom2d.Rect(Geom2d.Vector.Empty, mImageSize), image, frameRect, mColor);
						// The reference returned by GetImage is released once the ImageRect has
						// been built around it.
						image.Release();
					}
				}
				
				/// <summary>
				/// The line height is the font height plus twice the offset. With extend_height, a
				/// tall image may raise both the height and the ascent, the ascent taking the
				/// font's share of the image height: with ascent 16, descent -4 and image height
				/// 40, it becomes 40*16/20 = 32.
				/// </summary>
				public override void Process(TextBuilder textBuilder, FormatContext context)
				{
					int height = context.CurTextFormat.Font.Height + mOffset * 2;
					int ascent = context.CurTextFormat.Font.Ascent;
					if(mExtendHeight)
					{
						height = Math.Max(height, (int)GuiScreenInfo.RoundWidgetPos(mImageSize.height) + mOffset * 2);
						ascent = (int)GuiScreenInfo.RoundWidgetPos(Math.Max(ascent, mImageSize.height * context.CurTextFormat.Font.Ascent / (context.CurTextFormat.Font.Ascent - context.CurTextFormat.Font.Descent)));
					}
					if(context.CanCarryOverText)
						textBuilder.FinishWord(context);
					// An image that failed to load adds nothing.
					if(mImageRect == null)
						return;
					textBuilder.AddGlyph(
						new Line.ImagePlacer(context.GetMetadata(), mImageRect.Offset(0, 0), (int)GuiScreenInfo.RoundWidgetPos(mImageSize.height) + mOffset * 2 ),
						new LineMetrics((int)GuiScreenInfo.RoundWidgetPos(mImageSize.width), height, ascent),
						true
					);
				}
			}
			
			/// <summary>
			/// An emblem drawn into a texture by ClanEmblemPhotographer instead of being loaded
			/// from a file. Each instance subscribes to GameCore's onRefreshGPUResources so the
			/// emblem can be drawn again, and Clear unsubscribes.
			/// </summary>
			private class TagClanEmblem: TagImage
			{
				private Logic.HeroStyle mEmblemStyle;
				private int mFrontId;
				private int mBackId;
				private int mFrontColor;
				private int mBackColor;
				
				public TagClanEmblem()
					: base(TagType.clanemblem)
				{
				}
				
				public override void Clear()
				{
					GameCore.Instance.onRefreshGPUResources -= OnRefreshGPUResources;
					base.Clear();
				}
				
				public override Token Clone()
				{
					TagClanEmblem emblemTag = new TagClanEmblem();
					emblemTag.DoClone(this);
					// The clone subscribes itself, because DoClone copies fields only and the
					// clone's Clear will unsubscribe it.
					GameCore.Instance.onRefreshGPUResources += emblemTag.OnRefreshGPUResources;
					return emblemTag;
				}

				protected void DoClone(TagClanEmblem src)
				{
					base.DoClone(src);
					mEmblemStyle = src.mEmblemStyle;
					mFrontId = src.mFrontId;
					mBackId = src.mBackId;
					mFrontColor = src.mFrontColor; 
					mBackColor = src.mBackColor; 
				}

				public override void Parse(String sText, ref int nPos, int nLength)
				{
					// Each field is reset first, so attributes left out or failing to convert keep
					// these values; an unknown style leaves HeroStyle.None.
					mOffset = 0;
					mColor = Color.white;
					mImageSize = Geom2d.Size.Empty;
					mAspect = false;
					mExtendHeight = false;
					
					mEmblemStyle = Logic.HeroStyle.None;
					mFrontId = 0;
					mBackId = 0;
					mFrontColor = 0;
					mBackColor = 0;
					
					string sKey, sValue;
					while(ParseKeyValueScheme(sText, ref nPos, nLength, out sKey, out sValue))
					{
						try
						{
							switch(sKey)
							{
							case "style":
								switch(sValue.ToLower())
								{
								case "rock":
									mEmblemStyle = Logic.HeroStyle.Rock;
									break;
								case "karaoke":
									mEmblemStyle = Logic.HeroStyle.Karaoke;
									break;
								case "urban":
									mEmblemStyle = Logic.HeroStyle.Urban;
									break;
								case "club":
									mEmblemStyle = Logic.HeroStyle.Club;
									break;
								default:
									break;
								}
								break;
							case "front_id":
								mFrontId = Convert.ToInt32(sValue);
								break;
							case "back_id":
								mBackId = Convert.ToInt32(sValue);
								break;
							case "front_color":
								mFrontColor = Convert.ToInt32(sValue);
								break;
							case "back_color":
								mBackColor = Convert.ToInt32(sValue);
								break;
							case "offset":
								mOffset = Convert.ToInt32(sValue);
								break;
							case "color":
								mColor = Common.Convert.ToColor(sValue);
								break;
							case "width":
								mImageSize.width = Convert.ToInt32(sValue);
								break;
							case "height":
								mImageSize.height = Convert.ToInt32(sValue);
								break;
							case "aspect":
								mAspect = (bool)Common.Convert.Parse(typeof(bool), sValue);
								break;
							case "extend_height":
								mExtendHeight = (bool)Common.Convert.Parse(typeof(bool), sValue);
								break;
							default:
								break;
							}
						}
						catch(System.Exception e)
						{
							Log.wtf(e);
						}
					}

					// Width and height are clamped to at least 1 before the emblem texture is
					// requested.
					mImageSize.width = Math.Max(mImageSize.width, 1);
					mImageSize.height = Math.Max(mImageSize.height, 1);
					GameCore.Instance.onRefreshGPUResources += OnRefreshGPUResources;

					BuildEmbplem();
				}

				/// <summary>
				/// If the current rect already holds a RenderTextureRect, the emblem is drawn again
				/// into that texture and an extra reference is taken for the new rect; otherwise a
				/// new texture of mImageSize is requested. The old rect is then released and
				/// replaced, and the local texture reference is released.
				/// </summary>
				void BuildEmbplem()
				{
					ITextureRect texture = null;
					RenderTextureRect rt = mImageRect != null ? (mImageRect.texture as RenderTextureRect) : null;
					if(rt != null)
					{
						texture = rt.AddRef();
						Animations.ClanEmblemPhotographer.Instance.DrawRawImage(rt, mEmblemStyle, mFrontId, mBackId, mFrontColor, mBackColor);
					}
					else
						texture = Animations.ClanEmblemPhotographer.Instance.DrawRawImage(mImageSize, mEmblemStyle, mFrontId, mBackId, mFrontColor, mBackColor);
					if(texture != null)
					{
						Geom2d.Rect rect = texture.PixelRect; 
						if(mImageSize.width == 0)
						{
							if(mImageSize.height != 0 && mAspect)
								mImageSize.width = rect.Width * mImageSize.height / rect.Height;
							else
							{
								mImageSize.width = rect.Width;
								if(!GuiScreenInfo.IsHd())
									mImageSize.width *= 2;
							}
						}
						if(mImageSize.height == 0)
						{
							mImageSize.height = rect.Height;
							if(!GuiScreenInfo.IsHd())
								mImageSize.height *= 2;
						}
						if(mImageRect != null)
						{
							mImageRect.Release();
						}
						mImageRect = new Graphics.ImageRect(new Geom2d.Rect(Geom2d.Vector.Empty, mImageSize), texture, rect, mColor);
						texture.Release();
					}
				}

				/// <summary>
				/// Draws again only if an emblem was built before.
				/// </summary>
				void OnRefreshGPUResources()
				{
					if(mImageRect != null)
					{
						BuildEmbplem();
					}
				}
			}
			
			/// <summary>
			/// Switches to the same font family at the current size plus the rounded delta, keeping
			/// the bold and border settings. Math.Round rounds halves to even, so 2.6 adds 3 and
			/// 2.5 adds 2.
			/// </summary>
			private class TagSize: OpeningTag
			{
				private float mSize;
				
				public TagSize()
					: base(TagType.size)
				{
				}
				
				public override Token Clone()
				{
					return new TagSize() { mSize =  mSize};
				}
				
				public override void Parse(String sText, ref int nPos, int nLength)
				{
					try
					{
						string sValue = ParseSingleValueScheme(sText, ref nPos, nLength);
						mSize = float.Parse(sValue);
					}
					catch(Exception)
					{
						Log.e("Can't parse \"size\" token at position " + nPos + " in: " + sText);
					}
				}
				public override void ApplyToFormat(FormatContext context)
				{
					Graphics.Font oldFont = context.CurTextFormat.Font;
					Graphics.Font newFont = ResourceManager.Singleton.GetFont(oldFont.Family, oldFont.Size + (int)System.Math.Round(mSize), oldFont.IsBold, oldFont.HasBorder);
					
					if(newFont != null)
					{
						context.Push(GetTagType(), FormatContext.PushDataFlag.TextFormat);
						context.CurTextFormat.Font = newFont;
					}
					else
					{
						// When no such font exists, an empty entry is still pushed so the closer
						// pops the right tag while the format stays unchanged.
						context.Push(GetTagType(), FormatContext.PushDataFlag.None);
					}
				}
			}
			
			private class TagBorder: OpeningTag
			{
				private bool mHasBorder;
				
				public TagBorder()
					: base(TagType.border)
				{
				}
				
				public override Token Clone()
				{
					return new TagBorder() { mHasBorder = mHasBorder };
				}
				
				/// <summary>
				/// bool.Parse accepts "true" or "false" in any letter case, which matches what
				/// fontBorder writes.
				/// </summary>
				public override void Parse(String sText, ref int nPos, int nLength)
				{
					try
					{
						string sValue = ParseSingleValueScheme(sText, ref nPos, nLength);
						mHasBorder = bool.Parse(sValue);
					}
					catch(Exception)
					{
						Log.e("Can't parse \"border\" token at position " + nPos + " in: " + sText);
					}
				}
				public override void ApplyToFormat(FormatContext context)
				{
					Graphics.Font oldFont = context.CurTextFormat.Font;
					Graphics.Font newFont = oldFont;
					// A new font is requested only when the border setting actually changes.
					if(mHasBorder != oldFont.HasBorder)
					{
						newFont = ResourceManager.Singleton.GetFont(oldFont.Family, oldFont.Size, oldFont.IsBold, mHasBorder);
					}
					
					if(newFont != null)
					{
						context.Push(GetTagType(), FormatContext.PushDataFlag.TextFormat);
						context.CurTextFormat.Font = newFont;
					}
					else
					{
						context.Push(GetTagType(), FormatContext.PushDataFlag.None);
					}
				}
			}
			
			private class TagBold: OpeningTag
			{
				private bool mBold;
				
				public TagBold()
					: base(TagType.b)
				{
				}
				
				public override Token Clone()
				{
					return new TagBold() { mBold = mBold };
				}
				
				/// <summary>
				/// "&lt;b&gt;" alone means bold, and "&lt;b=N&gt;" means bold for any nonzero
				/// integer N.
				/// </summary>
				public override void Parse(String sText, ref int nPos, int nLength)
				{
					if(sText[nPos] == '>')
					{
						mBold = true;
					}
					else
					{
						try
						{
							string sValue = ParseSingleValueScheme(sText, ref nPos, nLength);
							mBold = int.Parse(sValue) != 0;
						}
						catch(Exception)
						{
							Log.e("Can't parse \"b\" token at position " + nPos + " in: " + sText);
						}
					}
				}
				public override void ApplyToFormat(FormatContext context)
				{
					Graphics.Font oldFont = context.CurTextFormat.Font;
					Graphics.Font newFont = ResourceManager.Singleton.GetFont(oldFont.Family, oldFont.Size, mBold, oldFont.HasBorder);
					
					if(newFont != null)
					{
						context.Push(GetTagType(), FormatContext.PushDataFlag.TextFormat);
						context.CurTextFormat.Font = newFont;
					}
					else
					{
						context.Push(GetTagType(), FormatContext.PushDataFlag.None);
					}
				}
			}
			
			/// <summary>
			/// "&lt;meta=link x=42&gt;" stores name "link" and data "42"; the attribute's key is
			/// ignored, and without one the data is an empty string. Text inside the tag carries
			/// this pair in its TextMetadata.
			/// </summary>
			private class TagMeta: OpeningTag
			{
				private string name;
				private string data;

				public TagMeta()
					: base(TagType.meta)
				{
				}
				
				public override Token Clone()
				{
					TagMeta ret = new TagMeta() { name = name, data = data };
					return ret;
				}
				
				public override void Parse(String sText, ref int nPos, int nLength)
				{
					name = ParseSingleValueScheme(sText, ref nPos, nLength);
					string sKey, sValue;
					bool parsed = ParseKeyValueScheme(sText, ref nPos, nLength, out sKey, out sValue);
					data = sValue;
				}
				public override void ApplyToFormat(FormatContext context)
				{
					context.Push(GetTagType(), FormatContext.PushDataFlag.Metadata);
					context.CurMetadata = new KeyValuePair<string,string>(name, data);
				}
			}
			#endregion
		}
		
		/// <summary>
		/// Width, height and baseline position. In TextBuilder's vSizes, mWidth holds the right
		/// edge of each piece measured from the start of the word, not the piece's own width.
		/// </summary>
		private struct LineMetrics
		{
			public int mWidth;
			public int mHeight;
			public int mBaseLinePos;
			
			public LineMetrics(int nWidth, int nHeight, int nBaseLinePos)
			{
				mWidth = nWidth;
				mHeight = nHeight;
				mBaseLinePos = nBaseLinePos;
			}
		}
		
		/// <summary>
		/// One laid-out line. mSequence holds its placers in order, and mSizesList holds the right
		/// edge and height after each of them. mWhiteSpaces and mWhiteSpace hold spaces waiting for
		/// the next word, and mActiveWhiteSpaces counts the committed spaces that justification
		/// spreads extra width over.
		/// </summary>
		private class Line
		{
			public LineMetrics mSize;
			public int mLineSpacing;
			public int mWhiteSpace;
			public int mActiveWhiteSpaces;
			public List<Placer> mSequence = ListPool<Placer>.Instance.Allocate();
			public List<Geom2d.Size> mSizesList = ListPool<Geom2d.Size>.Instance.Allocate();
			public List<Placer> mWhiteSpaces = ListPool<Placer>.Instance.Allocate();
			public Graphics.HorzAlign mAlign = Graphics.HorzAlign.Left;

			#region Nested classes

			/// <summary>
			/// Holds an ImageRect in word-local coordinates relative to the baseline and owns one
			/// reference to it; Place turns that into line coordinates given the top, baseline and
			/// bottom rows.
			/// </summary>
			abstract public class Placer
			{
				protected TextMetadata metadata;
				protected Graphics.ImageRect image;

				abstract public Placer Clone();
				abstract public Graphics.ImageRect Place(int topLine, int baseLine, int bottomLine);
				abstract public bool IsVisible {get;}
				abstract public float Width {get;}
				
				public Placer(TextMetadata metadata)
				{
					this.metadata = metadata;
					image = null;
				}
				public Placer(TextMetadata metadata, Graphics.ImageRect img)
				{
					this.metadata = metadata;
					image = img;
				}

				public void Clear()
				{
					if(image != null)
					{
						image.Release();
						image = null;
					}
				}
				
				public TextMetadata Metadata
				{
					get
					{
						return metadata;
					}
				}
				
				/// <summary>
				/// Swaps the image for an offset copy and releases the previous one, so the placer
				/// still owns exactly one reference.
				/// </summary>
				public void Offset(float dx, float dy)
				{
					if(image != null)
					{
						Graphics.ImageRect offseted = image.Offset(dx, dy);
						image.Release();
						image = offseted;
					}
				}

				/// <summary>
				/// Only stretchable whitespace returns true; Width alignment adds extra space after
				/// each such placer.
				/// </summary>
				public virtual bool IsResizable
				{
					get
					{
						return false;
					}
				}
			}

			public class TextPlacer: Placer
			{
				public TextPlacer(TextMetadata metadata, Graphics.ImageRect img) : base(metadata, img)
				{
				}
				public override Placer Clone()
				{
					return new TextPlacer(metadata, image.AddRef());
				}
				/// <summary>
				/// Text pieces sit on the baseline: their negative y above the baseline becomes a
				/// row above baseLine.
				/// </summary>
				public override Graphics.ImageRect Place(int topLine, int baseLine, int bottomLine)
				{
					Graphics.ImageRect imgRop = image.Offset(0, baseLine);
					return imgRop;
				}
				public override bool IsVisible
				{
					get
					{
						return true;
					}
				}
				public override float Width
				{
					get
					{
						return image.Width;
					}
				}
			}

			/// <summary>
			/// A gap of the given width that draws only its optional strike bar; without one it is
			/// invisible and Place returns null.
			/// </summary>
			public class WhiteSpacePlacer: Placer
			{
				float width;
				bool resizable;
				public WhiteSpacePlacer(TextMetadata metadata, float width, Graphics.ImageRect strikeImage, bool resizable): base(metadata)
				{
					this.width = width;
					image = strikeImage;
					this.resizable = resizable;
				}

				public override bool IsResizable
				{
					get
					{
						return resizable;
					}
				}
				public override Placer Clone()
				{
					// Adds a strike image reference so each placer releases its own.
					return new WhiteSpacePlacer(metadata, width, image != null ? image.AddRef() : null, resizable);
				}
				public override Graphics.ImageRect Place(int topLine, int baseLine, int bottomLine)
				{
					if(image != null)
					{
						Graphics.ImageRect imgRop = image.Offset(0, baseLine);
						return imgRop;
					}
					else
					{
						return null;
					}
				}
				public override bool IsVisible
				{
					get
					{
						return image != null;
					}
				}
				public override float Width
				{
					get
					{
						return width;
					}
				}
			}

			public class ImagePlacer: Placer
			{
				int mHeight;
				public ImagePlacer(TextMetadata metadata, Graphics.ImageRect image, int height) : base(metadata, image)
				{
					mHeight = height;
				}
				public override Placer Clone()
				{
					return new ImagePlacer(metadata, image.AddRef(), mHeight);
				}
				/// <summary>
				/// Centres the image between the line's top and bottom rows: top 100, bottom 130
				/// and height 20 give row 105.
				/// </summary>
				public override Graphics.ImageRect Place(int topLine, int baseLine, int bottomLine)
				{
					Graphics.ImageRect imgRop = image.Offset(0, topLine + (bottomLine - topLine - mHeight) / 2);
					return imgRop;
				}
				public override bool IsVisible
				{
					get
					{
						return true;
					}
				}
				public override float Width
				{
					get
					{
						return image.Width;
					}
				}

				public int Height{
					get{
						return mHeight;
					}
				}
			}
			#endregion

			public Line()
			{
			}
			
			/// <summary>
			/// Each placer is cloned, which adds a reference to its image, so the two lines release
			/// their images independently.
			/// </summary>
			public Line Clone()
			{
				Line newLine = new Line();
				newLine.mSize = mSize;
				newLine.mLineSpacing = mLineSpacing;
				newLine.mWhiteSpace = mWhiteSpace;
				newLine.mActiveWhiteSpaces = mActiveWhiteSpaces;
				newLine.mAlign = mAlign;
				
				if(mSequence != null)
				{
					newLine.mSequence = new List<Placer>();
					newLine.mSizesList = new List<Geom2d.Size>();
					for(int i = 0, n = mSequence.Count; i < n; ++i)
						newLine.mSequence.Add(mSequence[i].Clone());
					newLine.mSizesList.AddRange(mSizesList);
				}
				
				for(int i = 0; i < mWhiteSpaces.Count; i++)
				{
					newLine.mWhiteSpaces.Add(mWhiteSpaces[i].Clone());
				}
				
				return newLine;
			}

			/// <summary>
			/// Releases every placer's image and returns the lists to ListPool, so the line must
			/// not be used afterwards.
			/// </summary>
			public void Clear()
			{
				int cnt = mSequence != null ? mSequence.Count : 0;
				for(int i = 0; i < cnt; ++i)
					mSequence[i].Clear();

				cnt = mWhiteSpaces.Count;
				for(int i = 0; i < cnt; ++i)
					mWhiteSpaces[i].Clear();
				
				ListPool<Placer>.Instance.Free(ref mSequence);
				ListPool<Geom2d.Size>.Instance.Free(ref mSizesList);
				ListPool<Placer>.Instance.Free(ref mWhiteSpaces);
				mActiveWhiteSpaces = 0;
			}

			public bool IsCleard()
			{
				int cnt = mSequence != null ? mSequence.Count : 0;
				for(int i = 0; i < cnt; ++i)
					if(mSequence[i] != null)
						return false;
				
				for(int i = 0; i < mWhiteSpaces.Count; ++i)
					if(mWhiteSpaces[i] != null)
						return false;
				
				return true;
			}
			
			/// <summary>
			/// Commits the waiting spaces to the line just before the next word is placed, counting
			/// them for justification. With line width 50 and two spaces of width 4, the size
			/// entries 54 and 58 are added and the width becomes 58.
			/// </summary>
			public void PushPendingWhiteSpaces(FormatContext context)
			{
				int n = mWhiteSpaces.Count;
				for(int i = 0; i < n; ++i)
				{
					mSequence.Add(mWhiteSpaces[i]);
					mSize.mWidth += (int)mWhiteSpaces[i].Width;
					mSizesList.Add(new Geom2d.Size(mSize.mWidth, mSize.mHeight));
				}
				mActiveWhiteSpaces += n;
				mWhiteSpaces.Clear();
				mWhiteSpace = 0;
			}
		}
		
		/// <summary>
		/// Builds lines for one paragraph. Glyph placers gather in wordSequence with cumulative
		/// sizes in vSizes until FinishWord places the word on the current line or wraps it, and
		/// finished lines are appended to the list given to the constructor, which is the
		/// paragraph's vLines.
		/// </summary>
		private class TextBuilder
		{
			private Line curLine;
			private List<Line> text;
			private int wordWidth = 0;
			private List<Line.Placer> wordSequence = new List<Line.Placer>();
			private List<LineMetrics> vSizes = new List<LineMetrics>();
			
			public TextBuilder(List<Line> pushToThisList)
			{
				text = pushToThisList;
				
				curLine = new Line();
			}
			
			public int CurLineWidth
			{
				get
				{
					return curLine.mSize.mWidth;
				}
			}
			
			public int CurLineEndingSpace
			{
				get
				{
					return curLine.mWhiteSpace;
				}
			}
			
			public void UpdateFont(Graphics.Font font)
			{
				if(font != null)
				{
					curLine.mSize.mHeight = Math.Max(curLine.mSize.mHeight, font.Height);
					curLine.mSize.mBaseLinePos = Math.Max(curLine.mSize.mBaseLinePos, font.Ascent);
				}
			}
			
			/// <summary>
			/// With updateCursorPos the piece's advance is added to the word width; otherwise it is
			/// recorded at the current width. From wordWidth 10 and a glyph of width 6, the entry
			/// becomes 16 and wordWidth becomes 16, or the entry stays 10 without the flag.
			/// </summary>
			public void AddGlyph(Line.Placer glyphPlacer, LineMetrics size, bool updateCursorPos)
			{
				wordSequence.Add(glyphPlacer);
				if(updateCursorPos)
				{
					size.mWidth += wordWidth;
					wordWidth = size.mWidth;
				}
				else
				{
					size.mWidth = wordWidth;
				}
				
				vSizes.Add(size);
			}
			
			/// <summary>
			/// Spaces bypass the pending word and wait on the line, which makes them the only
			/// places a word can move to a new line.
			/// </summary>
			public void AddSpace(Line.Placer spacePlacer, int width)
			{
				curLine.mWhiteSpaces.Add(spacePlacer);
				curLine.mWhiteSpace += width;
			}
			
			/// <summary>
			/// Places the pending word. If it does not fit after the line's content and waiting
			/// spaces, a non-empty line is closed and the word moves to a fresh one. A word too
			/// wide for an empty line is cut between pieces: with width 20 and cumulative widths 8,
			/// 16, 24 and 32, pieces 0 and 1 fill one line, then 32-16 = 16 fits, so pieces 2 and 3
			/// go on the next line.
			/// </summary>
			public void FinishWord(FormatContext context)
			{
				if(vSizes.Count == 0)
					return;
				
				int nStartWord = 0;
				if(context.CurWrapFormat.WordWrap)
				{
					int nFirstElemWidth = 0;
					
					while(wordWidth - nFirstElemWidth + curLine.mSize.mWidth + curLine.mWhiteSpace > context.CurWrapFormat.Width)
					{
						if(curLine.mSequence.Count == 0)
						{
							int nFirstWordWidth = nStartWord++;
							// nStartWord has already moved past the first piece, so each line
							// takes at least one piece even if that piece alone is wider than the
							// wrap width.
							if(nStartWord < vSizes.Count)
							while(vSizes[nStartWord].mWidth - nFirstElemWidth + curLine.mSize.mWidth + curLine.mWhiteSpace <= context.CurWrapFormat.Width)
								++nStartWord;
							PutLettersToLine(context, nFirstWordWidth, nStartWord);
							// Width consumed by the pieces already placed, which is subtracted
							// from later cumulative widths.
							nFirstElemWidth = vSizes[nStartWord-1].mWidth;
						}
						
						// A line closed by wrapping takes the spacing and alignment in force at
						// this moment.
						curLine.mLineSpacing = context.CurTextFormat.LineSpacing;
						curLine.mAlign = context.CurWrapFormat.HAlign;
						
						AddNewLine();
					}
				}
				
				PutLettersToLine(context, nStartWord, wordSequence.Count);
				
				wordSequence.Clear();
				vSizes.Clear();
				wordWidth = 0;
			}
			
			/// <summary>
			/// Commits the last word and closes the final line. An empty final line gets the
			/// current font's height and ascent, so even an empty paragraph has the height of one
			/// line.
			/// </summary>
			public void FinishText(FormatContext context)
			{
				FinishWord(context);
				
				if(curLine != null && curLine.mSequence != null && curLine.mSequence.Count > 0)
				{
					ProcessLine();
				}
				
				if(curLine.mSequence.Count == 0)
				{
					curLine.mSize.mHeight = context.CurTextFormat.Font.Height;
					curLine.mSize.mBaseLinePos = context.CurTextFormat.Font.Ascent;
					curLine.mSize.mWidth = 0;
				}
				
				curLine.mLineSpacing = context.CurTextFormat.LineSpacing;
				curLine.mAlign = context.CurWrapFormat.HAlign;
				
				text.Add(curLine);
				curLine = new Line();
			}
			
			/// <summary>
			/// Offsets each piece from word-local to line x. nStratPos is the line width minus the
			/// start of the first piece, so for a second line after a break (line width 0, first
			/// piece starting at 16) the pieces starting at 16 and 24 land at x 0 and 8.
			/// </summary>
			private void PutLettersToLine(FormatContext context, int nFrom, int nTill)
			{
				curLine.PushPendingWhiteSpaces(context);
				int nStratPos = curLine.mSize.mWidth;
				if(nFrom > 0)
					nStratPos -= vSizes[nFrom-1].mWidth;
				
				for(int i = nFrom; i < nTill; ++i)
				{
					int nStart = i > 0 ? vSizes[i-1].mWidth : 0;
					wordSequence[i].Offset(nStratPos + nStart, 0);
					curLine.mSequence.Add(wordSequence[i]);
					curLine.mSize.mHeight = Math.Max(curLine.mSize.mHeight, vSizes[i].mHeight);
					curLine.mSize.mBaseLinePos = Math.Max(curLine.mSize.mBaseLinePos, vSizes[i].mBaseLinePos);
					curLine.mSizesList.Add(new Geom2d.Size(nStratPos + vSizes[i].mWidth, curLine.mSize.mHeight));
				}
				
				// The line grows by the span of the placed pieces.
				curLine.mSize.mWidth += vSizes[nTill-1].mWidth - (nFrom == 0 ? 0 : vSizes[nFrom-1].mWidth);
			}
			
			/// <summary>
			/// Closes the line at a br. Waiting spaces are dropped, so trailing spaces take no
			/// width. An empty line gets the requested shift, or one font height when there is
			/// none, added to its spacing.
			/// </summary>
			public void FinishLine(FormatContext context, int downShift)
			{
				curLine.mWhiteSpace = 0;
				curLine.mActiveWhiteSpaces = 0;
				curLine.mWhiteSpaces.Clear();
				curLine.mLineSpacing = context.CurTextFormat.LineSpacing;
				if(curLine.mSequence.Count != 0)
				{
					curLine.mLineSpacing += downShift;
				}
				else
				{
					curLine.mLineSpacing += downShift != 0 ? downShift : context.CurTextFormat.Font.Height;
				}
				curLine.mAlign = context.CurWrapFormat.HAlign;
				AddNewLine();
			}
			
			private void AddNewLine()
			{
				ProcessLine();
				text.Add(curLine);
				curLine = new Line();
			}
			
			/// <summary>
			/// A line made only of images takes the tallest image's height and puts its baseline at
			/// the bottom. An empty line also counts as image-only, so its height becomes 0 and the
			/// extra spacing from FinishLine is all the space a blank line takes.
			/// </summary>
			private void ProcessLine()
			{
				bool images = true;
				int cnt = curLine.mSequence.Count;
				for(int i = 0; i < cnt; ++i)
				{
					if(!(curLine.mSequence[i] is Line.ImagePlacer))
					{
						images = false;
						break;
					}
				}
				if(images)
				{
					curLine.mSize.mHeight = 0;
					for(int i = 0; i < cnt; ++i)
					{
						curLine.mSize.mHeight = Math.Max(curLine.mSize.mHeight, (curLine.mSequence[i] as Line.ImagePlacer).Height);
					}
					curLine.mSize.mBaseLinePos = curLine.mSize.mHeight;
				}
			}
		}
		
		/// <summary>
		/// One '\n'-separated part of the text: its tokens, starting and final formats, lazily
		/// built lines and size. vLines being null means layout must run again.
		/// </summary>
		private class Paragraph
		{
			private TextFormat mInitialTextFormat;
			private TextFormat mFinalTextFormat;
			private WrapFormat mInitialWrapFormat;
			private WrapFormat mFinalWrapFormat;
			TokenizedText mText;
			/// <summary>
			/// Set on copies made by Clone(): SetStartFormat then keeps the copied text format and
			/// follows only wrap format changes.
			/// </summary>
			bool mConstantInitialTextFormat;
			private List<Line> vLines;
			private Geom2d.Size mSize;
			
			public Paragraph(TextFormat textFormat, WrapFormat wrapFormat)
			{
				mInitialTextFormat = textFormat;
				mFinalTextFormat = textFormat;
				mInitialWrapFormat = wrapFormat;
				mFinalWrapFormat = wrapFormat;
				// Starts with an empty token list, and vLines null defers layout until the first
				// size query.
				mText = new TokenizedText(string.Empty, new List<TokenizedText.Token>(), true);
				mConstantInitialTextFormat = false;
				vLines = null;
			}
			
			/// <summary>
			/// Releases the old tokens and lines, tokenizes the new text, and forces SetStartFormat
			/// so the final formats for the next paragraph are ready at once.
			/// </summary>
			public void SetText(string sText, List<TokenizedText.Token> vOpenedTags, bool bIgnoreFormat)
			{
				Clear();
				mText = new TokenizedText(sText, vOpenedTags, bIgnoreFormat);
				SetStartFormat(mInitialTextFormat, mInitialWrapFormat, true);
			}
			
			public void Clear()
			{
				if(mText != null)
				{
					mText.Clear();
					mText = null;
				}
				if(vLines != null)
				{
					int n = vLines.Count;
					for(int i = 0; i < n; ++i)
						vLines[i].Clear();
					ListPool<Line>.Instance.Free(ref vLines);
				}
			}
			
			public bool IsCleared()
			{
				if(vLines != null)
				{
					int n = vLines.Count;
					for(int i = 0; i < n; ++i)
						if(!vLines[i].IsCleard())
							return false;
				}
				return true;
			}
			
			public List<TokenizedText.Token> GetOpenedTags()
			{
				return mText.GetOpenedTags();
			}
			
			public void SetStartFormat(TextFormat textFormat, WrapFormat wrapFormat)
			{
				SetStartFormat(textFormat, wrapFormat, false);
			}
			
			/// <summary>
			/// Recomputes only when forced or when a starting format differs. It replays this
			/// paragraph's open tags over the starting formats to obtain the final formats passed
			/// on to the next paragraph, then releases the lines through ListPool.Free(ref vLines);
			/// RebuildSequence lays out again only once vLines is null.
			/// </summary>
			private void SetStartFormat(TextFormat textFormat, WrapFormat wrapFormat, bool bForceUpdate)
			{
				if(bForceUpdate || (!mConstantInitialTextFormat && !mInitialTextFormat.Equal(textFormat)) || !mInitialWrapFormat.Equal(wrapFormat))
				{
					if(!mConstantInitialTextFormat)
						mInitialTextFormat = textFormat;
					mInitialWrapFormat = wrapFormat;
					
					FormatContext context = new FormatContext(mInitialTextFormat, mInitialWrapFormat);
					TokenizedText.Token token = null;
					var it = mText.GetOpenedTagsEnumerator();
					while(it.MoveNext())
					{
						token = it.Current;
						token.ApplyToFormat(context);
					}
					if(!mConstantInitialTextFormat)
						mFinalTextFormat = context.CurTextFormat;
					mFinalWrapFormat = context.CurWrapFormat;
					
					int nCount = vLines != null ? vLines.Count : 0;
					for(int i = 0; i < nCount; ++i)
					{
						vLines[i].Clear();
					}
					ListPool<Line>.Instance.Free(ref vLines);
				}
			}
			
			public TextFormat GetFinalTextFormat()
			{
				return mFinalTextFormat;
			}

			public WrapFormat GetFinalWrapFormat()
			{
				return mFinalWrapFormat;
			}

			/// <summary>
			/// Copies formats and tokens, with no inherited open tags, and clones the built lines
			/// so no layout is needed. The copy keeps its own text format when later chained after
			/// other paragraphs.
			/// </summary>
			public Paragraph Clone()
			{
				Paragraph newParagraph = new Paragraph(mInitialTextFormat, mInitialWrapFormat);
				newParagraph.mConstantInitialTextFormat = true;
				
				newParagraph.mText = mText.Clone(new List<TokenizedText.Token>());
				
				if(vLines != null)
				{
					newParagraph.vLines = ListPool<Line>.Instance.Allocate();
					for(int i = 0; i < vLines.Count; i++)
					{
						newParagraph.vLines.Add(vLines[i].Clone());
					}
				}
				newParagraph.mSize = mSize;
				
				return newParagraph;
			}
			
			/// <summary>
			/// Starts the copy from the given formats and open tags with no lines, so it is laid
			/// out again on demand and takes on the destination's styling.
			/// </summary>
			public Paragraph Clone(TextFormat textFormat, WrapFormat wrapFormat, List<TokenizedText.Token> vOpenedTags)
			{
				Paragraph newParagraph = new Paragraph(textFormat, wrapFormat);
				newParagraph.mText = mText.Clone(vOpenedTags);
				ListPool<Line>.Instance.Free(ref newParagraph.vLines);
				
				return newParagraph;
			}

			public Geom2d.Size GetSize()
			{
				RebuildSequence();
				return mSize;
			}

			/// <summary>
			/// The position is relative to the paragraph's top-left corner. Lines are found by
			/// cumulative height plus spacing and pieces by their right edges as shifted by the
			/// line's alignment; bounds are inclusive, so a point on a shared edge matches the
			/// earlier one. Returns null when nothing is hit.
			/// </summary>
			public TextMetadata GetMetadataAt(Geom2d.Vector position)
			{
				RebuildSequence();
				float beg = 0;
				float end = 0;
				int vc = vLines != null ? vLines.Count : 0;
				for(int j = 0; j < vc; ++j)
				{
					Line l = vLines[j];
					beg = end;
					end = beg + l.mSize.mHeight + l.mLineSpacing;
					if(beg <= position.y && position.y <= end)
					{
						GlyphPositioner positioner = CreateGlyphPositioner(l, j + 1 == vc);
						float w = 0;
						beg = positioner.GlyphPosition(w) + w;
						end = beg;
						for(int k = 0, cc = l.mSequence.Count; k < cc; ++k)
						{
							w = l.mSizesList[k].width;
							beg = end;
							end = positioner.GlyphPosition(w) + w;
							if(beg <= position.x && position.x <= end)
							{
								return l.mSequence[k].Metadata;
							}
							else if(l.mSequence[k].IsResizable)
							{
								positioner.AddWhiteSpace();
							}
						}
						break;
					}
				}
				return null;
			}
			
			/// <summary>
			/// True when layout produced a single line with no placers; FinishText always adds at
			/// least one line.
			/// </summary>
			public bool IsEmpty()
			{
				RebuildSequence();
				return vLines.Count == 1 && vLines[0].mSequence.Count == 0;
			}

			/// <summary>
			/// Centre and right alignment shift the whole line; Width spreads the leftover width
			/// over the committed spaces on every line but the paragraph's last. With width 100,
			/// line width 88 and 3 spaces, each space gets 4 extra; the integer division drops
			/// remainders. All lines use the paragraph's final wrap width.
			/// </summary>
			GlyphPositioner CreateGlyphPositioner(Line line, bool isLastLine)
			{
				Graphics.HorzAlign halign = line.mAlign;
				float initial = 0;
				float whiteSpaceSize = 0.0f;
				if(halign == Graphics.HorzAlign.Center)
				{
					initial = (mFinalWrapFormat.Width - line.mSize.mWidth) / 2;
				}
				else if(halign == Graphics.HorzAlign.Right)
				{
					initial = (mFinalWrapFormat.Width - line.mSize.mWidth);
				}
				else if(halign == Graphics.HorzAlign.Width && !isLastLine)
				{
					whiteSpaceSize = line.mActiveWhiteSpaces != 0 ? (mFinalWrapFormat.Width - line.mSize.mWidth) / line.mActiveWhiteSpaces : 0;
				}
				return new GlyphPositioner(initial, whiteSpaceSize);
			}
			
			/// <summary>
			/// Gives the horizontal shift of a piece: the base shift plus the extra width of the
			/// stretchable spaces passed so far, nudged so the piece's absolute x lands on a
			/// position rounded by GuiScreenInfo.RoundWidgetPos.
			/// </summary>
			private class GlyphPositioner
			{
				float mBaseExtent;
				float mWhiteSpaceSize;
				int mProcessedWhiteSpaces;
				
				public GlyphPositioner(float initialExtent, float whiteSpaceSize)
				{
					mBaseExtent = initialExtent;
					mWhiteSpaceSize = whiteSpaceSize;
					mProcessedWhiteSpaces = 0;
				}
				
				public void AddWhiteSpace()
				{
					++mProcessedWhiteSpaces;
				}
				
				public int NumWhiteSpaces
				{
					get{ return mProcessedWhiteSpaces; }
				}
				
				/// <summary>
				/// With c = pos + base, the result is base + (round(c) - c), so pos plus the result
				/// equals round(c).
				/// </summary>
				public float GlyphPosition(float pos)
				{
					float baseExt = mBaseExtent + mProcessedWhiteSpaces * mWhiteSpaceSize;
					float c = pos + baseExt;
					float alignDelta = GuiScreenInfo.RoundWidgetPos(c) - c;
					float glyphPos = baseExt + alignDelta;
					return glyphPos;
				}
			}
			
			/// <summary>
			/// For each line, computes the top, baseline and bottom rows from the running
			/// vertExtent, places every placer, shifts it by the destination x plus alignment,
			/// releases the intermediate rect and adds the shifted one to the caller's list. A
			/// stretchable space is counted only after it is placed, so its extra width moves the
			/// placers that follow it.
			/// </summary>
			public void PushSequence(List<Graphics.ImageRect> sequence, Geom2d.Rect theDstRect, ref float vertExtent)
			{
				int nLines = vLines != null ? vLines.Count : 0;
				for(int i = 0; i < nLines; ++i)
				{
					GlyphPositioner positioner = CreateGlyphPositioner(vLines[i], i + 1 == nLines);
					int top = Mathf.RoundToInt(vertExtent + theDstRect.Position.y);
					int original = Mathf.RoundToInt(vertExtent + theDstRect.Position.y + vLines[i].mSize.mBaseLinePos);
					int bottom = Mathf.RoundToInt(vertExtent + theDstRect.Position.y + vLines[i].mSize.mHeight);
					List<Line.Placer> sq = vLines[i].mSequence;
					for(int k = 0, n = sq.Count; k < n; ++k)
					{
						Graphics.ImageRect rect = sq[k].Place(top, original, bottom);
						
						if(rect != null)
						{
							float alignedPos = theDstRect.Position.x + positioner.GlyphPosition(rect.Pt00.x);
							Graphics.ImageRect offseted = rect.Offset(alignedPos, 0);
							rect.Release();
							sequence.Add(offseted);
						}
						if(sq[k].IsResizable)
						{
							positioner.AddWhiteSpace();
						}
					}
					vertExtent += vLines[i].mSize.mHeight;
					vertExtent += vLines[i].mLineSpacing;
				}
			}
			
			/// <summary>
			/// Does nothing while lines exist. Otherwise it replays the tokens: Tag tokens apply
			/// their format, ClosedTag tokens pop it, and renderable tokens are processed after
			/// that, so br and image tags both record a history entry and produce output.
			/// </summary>
			void RebuildSequence()
			{
				if(vLines != null)
					return;
				
				vLines = ListPool<Line>.Instance.Allocate();
				
				FormatContext context = new FormatContext(mInitialTextFormat, mInitialWrapFormat);
				List<TokenizedText.Tag> vTags = new List<TokenizedText.Tag>();
				TextBuilder builder = new TextBuilder(vLines);
				var it = mText.GetTokensEnumerator();
				while(it.MoveNext())
				{
					TokenizedText.Token token = it.Current;
					if(token != null)
					{
						if(token.GetTokenType() == TokenizedText.Token.TokenType.Tag)
						{
							var historySize = context.HistorySize;
							
							token.ApplyToFormat(context);
							vTags.Add(token as TokenizedText.Tag);
						}
						else if(token.GetTokenType() == TokenizedText.Token.TokenType.ClosedTag)
						{
							context.Pop((token as TokenizedText.Tag).GetTagType());
						}
						
						if(token.Renderable)
						{
							token.Process(builder, context);
							context.CanCarryOverText = token.CanCarryOverText;
						}
					}
				}
				
				builder.FinishText(context);
				
				// Trailing empty lines, as from text ending in "<br><br>", are folded into the
				// previous line's spacing, so they still add height but are not separate lines.
				while(vLines.Count > 1 && vLines[vLines.Count - 1].mSequence.Count == 0)
				{
					vLines[vLines.Count - 2].mLineSpacing += vLines[vLines.Count - 1].mLineSpacing + vLines[vLines.Count - 1].mSize.mHeight;
					vLines[vLines.Count - 1].Clear();
					vLines.RemoveAt(vLines.Count - 1);
				}
				
				// Paragraph width is the widest line, and height is the sum of line heights and
				// spacings.
				mSize = Geom2d.Size.Empty;
				int nSize = vLines.Count;
				for(int i = 0; i < nSize; i++)
				{
					mSize.Width = Math.Max(mSize.Width, vLines[i].mSize.mWidth);
					mSize.Height += vLines[i].mSize.mHeight + vLines[i].mLineSpacing;
				}
			}
			
			/// <summary>
			/// FormattedText subtracts this from the total height so spacing under the very last
			/// line is not counted.
			/// </summary>
			public int GetLastLineSpacing()
			{
				RebuildSequence();
				return vLines[vLines.Count - 1].mLineSpacing;
			}
		}
		
		/// <summary>
		/// Set by the setters and SetText; RefreshTextFormat distinguishes only UPDATE_TEXT from
		/// the other bits.
		/// </summary>
		private enum RefreshMask
		{
			UPDATE_FONT = 1 << 0,
			UPDATE_COLOR = 1 << 1,
			UPDATE_LINE_SPACING = 1 << 2,
			UPDATE_WORD_WRAPPING = 1 << 3,
			UPDATE_ALIGNMENT = 1 << 4,
			UPDATE_WIDTH = 1 << 5,
			UPDATE_TEXT = 1 << 6,
		}
		
		#endregion
		
		List<Paragraph> vParagraphsList = new List<Paragraph>();
		TextFormat defaultTextFormat = new TextFormat();
		WrapFormat defaultWrapFormat = new WrapFormat();
		Geom2d.Size mSize = Geom2d.Size.Empty;
		/// <summary>
		/// Applies when text is next tokenized by SetText.
		/// </summary>
		bool ignoreFormat;
		
		RefreshMask defaultFormatRefreshMask;
		/// <summary>
		/// Full source text, paragraphs joined by '\n'. SetText compares against it to skip
		/// unchanged text, and Rebuild reparses it.
		/// </summary>
		StringBuilder sText;
		
		
		#region Static methods
		
		/// <summary>
		/// Returns an empty string for a count of 0 or less.
		/// </summary>
		public static string BrMulty(int count)
		{
			string res = string.Empty;
			for(int i=0; i<count; ++i)
			{
				res += FormattedText.Br;
			}
			return res;
		}
		
		public static string getBold(string str)
		{
			return "<b>" + str + "</b>";
		}
		
		public static string getStrike(string str, float width, uint color)
		{
			return "<strike=" + width + " color=" + color.ToString("X") + ">" + str + "</strike>";
		}
		
		/// <summary>
		/// getColored("hi", 0x00ff00) gives "&lt;color=FF00&gt;hi&lt;/color&gt;".
		/// </summary>
		public static string getColored(string text, uint color)
		{
			return "<color=" + color.ToString("X") + ">" + text + "</color>";
		}

		/// <summary>
		/// A delta of 0 returns the text unchanged, without a tag.
		/// </summary>
		public static string changeFontSize(string text, int deltaSize)
		{
			if(deltaSize == 0)
			{
				return text;
			}
			return "<size=" + deltaSize + ">" + text + "</size>";
		}

		/// <summary>
		/// Concatenating a bool writes "True" or "False", which TagBorder's bool.Parse accepts.
		/// </summary>
		public static string fontBorder(string text, bool border)
		{
			return "<border=" + border + ">" + text + "</border>";
		}
		
		/// <summary>
		/// size is written as both width and height, so the emblem is square.
		/// </summary>
		public static string createGroupEmblemTag(Logic.Group.GroupEmblemData _emblemData, int size, bool extendHeight)
		{
			return string.Format("<clanemblem style={0} front_id={1} back_id={2} front_color={3} back_color={4} width={5} height={5} extend_height={6}>",
					Logic.HeroClassData.getHeroStyleFromLabel(_emblemData.cl), _emblemData.fr, _emblemData.bg, _emblemData.frc, _emblemData.bgc, size, extendHeight);
		}
		
		/// <summary>
		/// Strips "&lt;br&gt;" repeatedly while it ends the text: "a&lt;br&gt;&lt;br&gt;" becomes
		/// "a", and "&lt;br&gt;" alone becomes an empty string.
		/// </summary>
		public static string removeTrailingBr(string text)
		{
			int len = text.Length;
			int brLen = Br.Length;
			int index = text.LastIndexOf(Br);
			while(index == (len - brLen))
			{
				text = text.Remove(index);
				len = text.Length;
				index = text.LastIndexOf(Br);
			}
			return text;
		}
		#endregion
		
		#region Properties
		public bool IgnoreFormat
		{
			get
			{
				return ignoreFormat;
			}
			set 
			{
				ignoreFormat = value;
			}
		}
		
		/// <summary>
		/// Only Width and WordWrap are copied; the target's alignment is kept.
		/// </summary>
		public WrapFormat DefaultWrapFormat
		{
			get
			{
				return defaultWrapFormat;
			}
			set
			{
				Width = value.Width;
				WordWrap = value.WordWrap;
			}
		}

		/// <summary>
		/// Copies colour, border colour, font and line spacing; the strike settings are not copied.
		/// </summary>
		public TextFormat DefaultTextFormat
		{
			get
			{
				return defaultTextFormat;
			}
			set
			{
				DefaultColor = value.Color;
				DefaultBorderColor = value.BorderColor;
				DefaultFont = value.Font;
				DefaultLineSpacing = value.LineSpacing;
			}
		}
		
		/// <summary>
		/// Fonts are compared with ResourceManager.CompareFonts, and only an actual change marks
		/// UPDATE_FONT.
		/// </summary>
		public Graphics.Font DefaultFont
		{
			get
			{
				return defaultTextFormat.Font;
			}
			set
			{
				if(!ResourceManager.CompareFonts(DefaultTextFormat.Font, value))
				{
					defaultTextFormat.Font = value;
					defaultFormatRefreshMask |= RefreshMask.UPDATE_FONT;
				}
			}
		}

		public UnityEngine.Color DefaultColor
		{
			get
			{
				return defaultTextFormat.Color;
			}
			set
			{
				if(defaultTextFormat.Color != value)
				{
					defaultTextFormat.Color = value;
					defaultFormatRefreshMask |= RefreshMask.UPDATE_COLOR;
				}
			}
		}

		public UnityEngine.Color DefaultBorderColor
		{
			get
			{
				return defaultTextFormat.BorderColor;
			}
			set
			{
				if(defaultTextFormat.BorderColor != value)
				{
					defaultTextFormat.BorderColor = value;
					defaultFormatRefreshMask |= RefreshMask.UPDATE_COLOR;
				}
			}
		}

		public int DefaultLineSpacing
		{
			get
			{
				return defaultTextFormat.LineSpacing;
			}
			set
			{
				if(defaultTextFormat.LineSpacing != value)
				{
					defaultTextFormat.LineSpacing = value;
					defaultFormatRefreshMask |= RefreshMask.UPDATE_LINE_SPACING;
				}
			}
		}

		public bool WordWrap
		{
			get
			{
				return defaultWrapFormat.WordWrap;
			}
			set
			{
				if(defaultWrapFormat.WordWrap != value)
				{
					defaultWrapFormat.WordWrap = value;
					defaultFormatRefreshMask |= RefreshMask.UPDATE_WORD_WRAPPING;
				}
			}
		}

		/// <summary>
		/// Clamped to at least 1. PushToSequence sets this from the destination width on every
		/// call, and only a change marks UPDATE_WIDTH and leads to a new layout.
		/// </summary>
		public int Width
		{
			get
			{
				return defaultWrapFormat.Width;
			}
			set
			{
				value = Math.Max(value, 1);
				if(defaultWrapFormat.Width != value)
				{
					defaultWrapFormat.Width = value;
					defaultFormatRefreshMask |= RefreshMask.UPDATE_WIDTH;
				}
			}
		}

		public Graphics.HorzAlign HAlign
		{
			get
			{
				return defaultWrapFormat.HAlign;
			}
			set
			{
				if(defaultWrapFormat.HAlign != value)
				{
					defaultWrapFormat.HAlign = value;
					defaultFormatRefreshMask |= RefreshMask.UPDATE_ALIGNMENT;
				}
			}
		}

		public Graphics.VertAlign VAlign
		{
			get
			{
				return defaultWrapFormat.VAlign;
			}
			set
			{
				if(defaultWrapFormat.VAlign != value)
				{
					defaultWrapFormat.VAlign = value;
					defaultFormatRefreshMask |= RefreshMask.UPDATE_ALIGNMENT;
				}
			}
		}
		#endregion
		
		#region Public methods
		/// <summary>
		/// Clear sets every default and an empty text, so the instance is always in a usable state.
		/// </summary>
		public FormattedText()
		{
			Clear();
		}
		
		public FormattedText(WrapFormat defaultWrapFormat, TextFormat defaultTextFormat)
		{
			Clear();
			DefaultTextFormat = defaultTextFormat;
			DefaultWrapFormat = defaultWrapFormat;
		}
		
		public FormattedText(string sText)
		{
			Clear();
			SetText(sText);
		}
		
		public void CloneFormat(FormattedText text)
		{
			DefaultTextFormat = text.DefaultTextFormat;
			DefaultWrapFormat = text.DefaultWrapFormat;
		}

		/// <summary>
		/// Copies formats, then appends copies of the other text's paragraphs with their own
		/// formats and lines.
		/// </summary>
		public void Clone(FormattedText text)
		{
			Clear();
			CloneFormat(text);
			Append(text, false);
		}

		/// <summary>
		/// Resets defaults through the setters so each change sets a refresh bit. Until Width is
		/// set, wrapping at width 1 puts each glyph wider than 1 on a line of its own.
		/// </summary>
		public void Clear()
		{
			DefaultFont = ResourceManager.Singleton.GetFont("default");
			DefaultColor = Color.white;
			DefaultBorderColor = Color.black;
			DefaultLineSpacing = 0;
			
			WordWrap = true;
			Width = 1;
			HAlign = Graphics.HorzAlign.Left;
			VAlign = Graphics.VertAlign.Top;
			
			ignoreFormat = false;
			
			SetText(string.Empty);
		}
		
		public bool SetText(string sText)
		{
			return SetText(sText, false);
		}
		
		/// <summary>
		/// A null text is treated as empty. Unchanged text returns false without work unless
		/// forced. Each '\n'-separated part becomes a Paragraph that starts from the previous one's
		/// final formats and open tags; layout waits for the UPDATE_TEXT bit to be processed.
		/// </summary>
		public bool SetText(string sText, bool bForced)
		{
			if(sText == null)
			{
				sText = string.Empty;
			}
			
			if(this.sText != null && !bForced && sText == this.sText.ToString())
			{
				return false;
			}
			
			this.sText = new StringBuilder(sText);
			
			string[] parts = sText.Split(new char[] {'\n'});
			
			List<TokenizedText.Token> openTags = new List<TokenizedText.Token>();
			TextFormat curFormat = defaultTextFormat;
			WrapFormat wrapFormat = defaultWrapFormat;
			
			ClearParagraphs();
			
			
			for(int i = 0, n = parts.Length; i < n; ++i)
			{
				Paragraph par = new Paragraph(curFormat, wrapFormat);
				par.SetText(parts[i], openTags, IgnoreFormat);
				openTags = par.GetOpenedTags();
				curFormat = par.GetFinalTextFormat();
				wrapFormat = par.GetFinalWrapFormat();
				vParagraphsList.Add(par);
			}
			
			defaultFormatRefreshMask |= RefreshMask.UPDATE_TEXT;
			return true;
		}
		
		public void ClearParagraphs()
		{
			foreach(Paragraph par in vParagraphsList)
				par.Clear();
			vParagraphsList.Clear();
		}
		
		/// <summary>
		/// Joins the source text with '\n'. A single empty paragraph is dropped first, so appending
		/// to empty text leaves no blank line. With useDstTextFormat, copies are re-tokenized after
		/// this text's final formats and open tags, inheriting its styling; otherwise they keep
		/// their own formats and lines.
		/// </summary>
		public void Append(FormattedText text, bool useDstTextFormat)
		{
			if(this.sText.Length != 0)
				this.sText.Append("\n");
			this.sText.Append(text.ToString());
			
			if(vParagraphsList.Count == 1 && vParagraphsList[0].IsEmpty())
			{
				ClearParagraphs();
			}
			
			if(useDstTextFormat)
			{
				List<TokenizedText.Token> openedTags = vParagraphsList.Count > 0 ? vParagraphsList[vParagraphsList.Count - 1].GetOpenedTags() : new List<TokenizedText.Token>();
				TextFormat curFormat;
				WrapFormat wrapFormat;
				GetFormatAfterLastSymbol(out curFormat, out wrapFormat);
				
				for(int i = 0, n = text.vParagraphsList.Count; i < n; ++i)
				{
					Paragraph par = text.vParagraphsList[i].Clone(curFormat, wrapFormat, openedTags);
					openedTags = par.GetOpenedTags();
					curFormat = par.GetFinalTextFormat();
					wrapFormat = par.GetFinalWrapFormat();
					vParagraphsList.Add(par);
				}
			}
			else 
			{
				for(int i = 0, n = text.vParagraphsList.Count; i < n; ++i)
				{
					Paragraph par = text.vParagraphsList[i].Clone();
					vParagraphsList.Add(par);
				}
			}
			
			defaultFormatRefreshMask |= RefreshMask.UPDATE_TEXT;
		}
		
		public override string ToString()
		{
			return sText.ToString();
		}
		
		/// <summary>
		/// Forces formats and layout to be computed now rather than at first draw.
		/// </summary>
		public void Prepare()
		{
			GetTextSize();
		}
		
		/// <summary>
		/// The destination width becomes the wrap width before layout is refreshed, and the
		/// produced rects are appended to sequence.
		/// </summary>
		public void PushToSequence(List<Graphics.ImageRect> sequence, Geom2d.Rect dstRect)
		{
			Width = UnityEngine.Mathf.RoundToInt(dstRect.Width);
			RefreshTextFormat();
			PushTo(sequence, dstRect);
		}
		
		/// <summary>
		/// Total size after refreshing; the spacing under the last line is not included.
		/// </summary>
		public Geom2d.Size GetTextSize()
		{
			RefreshTextFormat();
			return mSize;
		}
		
		/// <summary>
		/// The vertical start matches PushTo's; the hit paragraph receives coordinates relative to
		/// its own top-left corner. Returns null outside any paragraph or glyph.
		/// </summary>
		public TextMetadata GetMetadataAt(Geom2d.Rect dstRect, Geom2d.Vector position)
		{
			RefreshTextFormat();
			float beg = BaseVertExtent(dstRect) + dstRect.pt00.y;
			float end = beg;
			for(int i = 0, n = vParagraphsList.Count; i < n; ++i)
			{
				Paragraph par = vParagraphsList[i];
				beg = end;
				end = beg + par.GetSize().height;
				
				if(beg <= position.y && position.y <= end)
				{
					return par.GetMetadataAt(new Geom2d.Vector(position.x - dstRect.pt00.x, position.y - beg));
				}
			}
			return null;
		}
		#endregion
		
		public int Length
		{
			get
			{
				return sText.Length;
			}
		}
		
		/// <summary>
		/// Defaults are used when there are no paragraphs.
		/// </summary>
		void GetFormatAfterLastSymbol(out TextFormat outTextFormat, out WrapFormat outWrapFormat)
		{
			if(vParagraphsList.Count > 0)
			{
				Paragraph last = vParagraphsList[vParagraphsList.Count - 1];
				outTextFormat = last.GetFinalTextFormat();
				outWrapFormat = last.GetFinalWrapFormat();
			}
			else
			{
				outTextFormat = defaultTextFormat;
				outWrapFormat = defaultWrapFormat;
			}
		}
		
		/// <summary>
		/// Diagnostic comparison of two rect lists, field by field, logging every difference.
		/// Returns true only when the lengths match and some pair differs; a length mismatch is
		/// logged and returns false.
		/// </summary>
		bool CompareSequences(string sText, List<Graphics.ImageRect> seq1, List<Graphics.ImageRect> seq2)
		{
			if(seq1.Count != seq2.Count)
			{
				Log.e("Sequences have different size " + seq1.Count + " vs " + seq2.Count + ": \n" + sText);
				return false;
			}

			bool res = false;
			StringBuilder b = new StringBuilder();
			for(int i = 0; i<seq1.Count; ++i)
			{
				Graphics.ImageRect s1 = seq1[i];
				Graphics.ImageRect s2 = seq2[i];
				bool comp = false;
				
				if(s1.Color != s2.Color)
				{
					comp = true;
					b.AppendLine("COLOR: " + s1.Color + " vs " + s2.Color);
				}
				if(s1.EngineTexRect != s2.EngineTexRect)
				{
					comp = true;
					b.AppendLine("EngineTextRect: " + s1.EngineTexRect + " vs " + s2.EngineTexRect);
				}
				if(s1.Height != s2.Height)
				{
					comp = true;
					b.AppendLine("Height: " + s1.Height + " vs " + s2.Height);
				}
				if(s1.Width != s2.Width)
				{
					comp = true;
					b.AppendLine("Width: " + s1.Width + " vs " + s2.Width);
				}
				if(s1.Position != s2.Position)
				{
					comp = true;
					b.AppendLine("Position: " + s1.Position + " vs " + s2.Position);
				}
				if(s1.Pt00 != s2.Pt00)
				{
					comp = true;
					b.AppendLine("Pt00: " + s1.Pt00 + " vs " + s2.Pt00);
				}
				if(s1.Pt11 != s2.Pt11)
				{
					comp = true;
					b.AppendLine("Pt11: " + s1.Pt11 + " vs " + s2.Pt11);
				}
				if(s1.Rect != s2.Rect)
				{
					comp = true;
					b.AppendLine("Rect: " + s1.Rect + " vs " + s2.Rect);
				}
				if(s1.Size != s2.Size)
				{
					comp = true;
					b.AppendLine("Size: " + s1.Size + " vs " + s2.Size);
				}
				if(s1.PixelRect != s2.PixelRect)
				{
					comp = true;
					b.AppendLine("TexRect: " + s1.PixelRect + " vs " + s2.PixelRect);
				}
				if(s1.Texture != s2.Texture)
				{
					comp = true;
					b.AppendLine("Texture: " + s1.Texture + " vs " + s2.Texture);
				}
				if(seq1[i].Type != seq2[i].Type)
				{
					comp = true;
					b.AppendLine("ImageRectType: " + seq1[i].Type + " vs " + seq2[i].Type);
				}
					
				if(comp)
				{
					b.AppendLine("----------" + i + "------------");
				}
				
				res |= comp;
			}

			if(res)
			{
				Log.e("COMPARE:\n" + sText);
				Log.e(b.ToString());
				Log.e(defaultTextFormat.ToString() + "\n" + defaultWrapFormat.ToString());
			}
			return res;
		}
		
		/// <summary>
		/// Nothing happens while the mask is clear. Any bit other than UPDATE_TEXT reapplies
		/// starting formats along the chain, each paragraph starting from the previous one's final
		/// formats, and SetStartFormat discards lines only where a format really changed. The size
		/// is then recomputed, which runs any pending layout.
		/// </summary>
		void RefreshTextFormat()
		{
			if(defaultFormatRefreshMask == 0)
				return;
			
			if((defaultFormatRefreshMask & ~RefreshMask.UPDATE_TEXT) != 0)
			{
				TextFormat curFormat = defaultTextFormat;
				WrapFormat wrapFormat = defaultWrapFormat;
				
				for(int i = 0, n = vParagraphsList.Count; i < n; ++i)
				{
					vParagraphsList[i].SetStartFormat(curFormat, wrapFormat);
					curFormat = vParagraphsList[i].GetFinalTextFormat();
					wrapFormat = vParagraphsList[i].GetFinalWrapFormat();
				}
			}
			if(defaultFormatRefreshMask != 0)
				RefreshTextSize();
			defaultFormatRefreshMask = 0;
		}
		
		/// <summary>
		/// Sums paragraph heights, takes the widest paragraph, then removes the last line's
		/// spacing. It reads the last paragraph, and SetText always creates one because Split
		/// returns at least one part.
		/// </summary>
		void RefreshTextSize()
		{
			int size = vParagraphsList.Count;
			mSize = Geom2d.Size.Empty;
			for(int i = 0; i < size; i++)
			{
				mSize.Height += vParagraphsList[i].GetSize().Height;
				mSize.Width = Math.Max(mSize.Width, vParagraphsList[i].GetSize().Width);
			}
			mSize.Height -= vParagraphsList[size - 1].GetLastLineSpacing();
			TextFormat format;
			WrapFormat wrap;
			GetFormatAfterLastSymbol(out format, out wrap);
		}
		
		/// <summary>
		/// Vertical placement follows the final wrap format of the last paragraph, so a valign
		/// still open at the end governs the whole block. For a rect of height 100 and text height
		/// 40, Center gives 30 and Bottom gives 60.
		/// </summary>
		float BaseVertExtent(Geom2d.Rect theDstRect)
		{
			TextFormat textFormat;
			WrapFormat wrapFormat;
			GetFormatAfterLastSymbol(out textFormat, out wrapFormat);
			
			float vertExtent = 0;
			if(wrapFormat.VAlign == Graphics.VertAlign.Center)
			{
				vertExtent = (theDstRect.Height - mSize.Height) / 2;
			}
			else if(wrapFormat.VAlign == Graphics.VertAlign.Bottom)
			{
				vertExtent = theDstRect.Height - mSize.Height;
			}
			vertExtent = GuiScreenInfo.RoundWidgetPos(vertExtent);
			return vertExtent;
		}
		
		/// <summary>
		/// Paragraphs share one running vertExtent, so each begins where the previous one's height
		/// and spacing end.
		/// </summary>
		void PushTo(List<Graphics.ImageRect> sequence, Geom2d.Rect theDstRect)
		{
			float vertExtent = BaseVertExtent(theDstRect);
			
			for(int i = 0, n = vParagraphsList.Count; i < n; ++i)
				vParagraphsList[i].PushSequence(sequence, theDstRect, ref vertExtent);
		}
		#region ReloadResources
		/// <summary>
		/// Reparses the same text so tags load their fonts and images again, then reloads the
		/// default font by alias. That font is assigned directly after SetText, and UPDATE_FONT
		/// makes the next RefreshTextFormat push it into every paragraph.
		/// </summary>
		internal void Rebuild()
		{
			SetText(sText.ToString(), true);
			defaultFormatRefreshMask |= RefreshMask.UPDATE_FONT | RefreshMask.UPDATE_TEXT;
			
			defaultTextFormat.Font = ResourceManager.Singleton.GetFont(DefaultTextFormat.Font.AliasName);
		}
		#endregion ReloadResources
	}
}
