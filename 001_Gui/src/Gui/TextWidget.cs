/*
 * Displays a block of formatted text inside a canvas widget. Property setters push fonts, colors,
 * alignment, spacing and wrapping into one FormattedText object and mark the text dirty, and the
 * next OnUpdateView turns that flag into a single OnUpdateText pass. That pass resolves either the
 * raw string or the TextId through TextManager, using Context and Params, and can shrink the font
 * to fit. When static geometry is built, the laid-out text is pushed into a scratch list of image
 * rects, which are transformed, handed to the buffer and then released. Measuring calls force any
 * pending update first, so sizes reflect the current settings.
 */
using UnityEngine;
using Graphics;
using Geom2d;
using Rect = Geom2d.Rect;
using Common;
using System.Collections.Generic;

namespace Gui {
    [TypeName( "text" )]
    // contains a string of text
    public class TextWidget : CanvasElementWidget, IStaticGeometrySource {
        /// <summary>
        /// Chooses which measured dimension _autoTextFontSize compares against the widget: Width
        /// checks only the width, Height only the height, Size checks both, and None skips
        /// shrinking.
        /// </summary>
        public enum AutoFontSizeStyle {
            None,
            Height,
            Width,
            Size
        }

        public static readonly RectIndent DefaultTextIdent = new RectIndent( 2, 2, 0, 0 );

        [BindAttribute( "ignore_format" )]
        protected bool _ignoreFormat = false;
        /// <summary>
        /// Extra offset added to the text rect in CreateGeometry only; hit testing in
        /// GetHintMetadata does not apply it.
        /// </summary>
        protected Vector _origin = Vector.Empty;

        [BindAttribute( "text_indent" )]
        [BindAttribute( "indent" )]
        protected RectIndent _textIndent;
        [BindAttribute( "auto_font_size" )]
        protected AutoFontSizeStyle mAutoFontSize;

        protected string mFontId = string.Empty;

        //save text key id
        protected string mTextId = string.Empty;
        /// <summary>
        /// Single text model shared by every setter, the layout pass, measuring and hit testing;
        /// most of the text state lives here rather than in widget fields.
        /// </summary>
        protected FormattedText mText = new FormattedText();
        /// <summary>
        /// Dirty flag set by InvalidateText and cleared by UpdateTextState just before OnUpdateText
        /// runs, so several setter calls in a row lead to one rebuild.
        /// </summary>
        protected bool mInvalidText = false;
        [BindAttribute( "internal_align" )]
        protected bool mInternalAlign = true;
        /// <summary>
        /// Reusable scratch list of image rects; its entries must go through ClearLocalSequence,
        /// which releases each one, before the list is reused.
        /// </summary>
        protected readonly List<ImageRect> mLocalSequence = new List<ImageRect>();

        /// <summary>
        /// Defaults are assigned through the properties so they also reach mText; Context and
        /// Params start null and are passed to TextManager as they are.
        /// </summary>
        public TextWidget() {
            FontId = string.Empty;
            TextId = string.Empty;
            TextColor = Color.white;
            TextHorzAlign = HorzAlign.Default;
            TextVertAlign = VertAlign.Default;
            TextIndent = DefaultTextIdent;
            LineSpacing = 0;
            WordWrap = true;

            Context = null;
            Params = null;
        }

        // IStaticGeometrySource implementation
        void IStaticGeometrySource.CreateGeometry( IStaticGeometryBuffer buffer, Animations.Matrix2D transform ) {
            // The virtual hook runs first, so any geometry a subclass adds goes into the buffer
            // before the text rects.
            CreateGeometry( buffer, transform );

            // Text is laid out inside the local rect shrunk by the indent and shifted by Origin.
            var rect = LocalRect - _textIndent;
            rect.Offset( Origin );

            mText.PushToSequence( mLocalSequence, rect );

            for ( int i = 0, cnt = mLocalSequence.Count; i < cnt; ++i ) {
                // Each entry is replaced in place by the result of transforming it, so the list
                // ends up holding only transformed rects.
                mLocalSequence[ i ] = mLocalSequence[ i ].TransformRectAndRelease( transform );
            }

            buffer.Add( mLocalSequence, true );

            // Releasing after the Add leaves the scratch list empty for the next layout or
            // geometry pass.
            ClearLocalSequence();
        }

        public virtual Vector Origin {
            get {
                return _origin;
            }
            set {
                // Origin only moves the text, so a change repaints without re-running the text
                // layout.
                if ( _origin != value ) {
                    _origin = value;

                    InvalidateView();
                }
            }
        }

        public ContextKeyResolver Context {
            get;
            set;
        }

        public object[] Params {
            get;
            set;
        }

        public bool IgnoreFormat {
            get {
                return _ignoreFormat;
            }
            set {
                if ( _ignoreFormat != value ) {
                    _ignoreFormat = value;
                    mText.IgnoreFormat = _ignoreFormat;
                }
            }
        }
        [BindAttribute( "rect" )]
        public override Rect Rect {
            get {
                return base.Rect;
            }
            set {
                if ( base.Rect != value ) {
                    Size oSize = base.Rect.Size;
                    Size newSize = value.Size;

                    base.Rect = value;

                    // Only a size change beyond the 1e-05 tolerance needs a new layout, since
                    // wrapping and auto sizing depend on size; a pure move, such as from
                    // (0,0,100,20) to (5,5,100,20), only repaints.
                    if ( Mathf.Abs( oSize.width - newSize.width ) > 1e-05f ||
                        Mathf.Abs( oSize.height - newSize.height ) > 1e-05f )
                        InvalidateText();
                    else
                        InvalidateView();
                }
            }
        }
        public override Size Size {
            get {
                return base.Size;
            }
            set {
                if ( base.Size != value ) {
                    base.Size = value;
                    InvalidateText();
                }
            }
        }

        public override float Width {
            get {
                return base.Width;
            }
            set {
                if ( base.Width != value ) {
                    base.Width = value;
                    InvalidateText();
                }
            }
        }
        public override float Height {
            get {
                return base.Height;
            }
            set {
                if ( base.Height != value ) {
                    base.Height = value;
                    InvalidateText();
                }
            }
        }

        public virtual Font Font {
            get {
                return mText.DefaultFont;
            }
            set {
                // There is no equality check here, so assigning the same font still schedules a
                // text rebuild.
                mText.DefaultFont = value;
                InvalidateText();
            }
        }

        [BindAttribute( "font" )]
        public virtual string FontId {
            get {
                return mFontId;
            }
            set {
                if ( mFontId != value ) {
                    mFontId = value;
                    // The font is looked up by id whenever the id changes; the Font setter then
                    // marks the text dirty.
                    Font = ResourceManager.Singleton.GetFont( mFontId );
                }
            }
        }
        [BindAttribute( "raw_text" )]
        public string Text {
            get {
                return mText.ToString();
            }
            set {
                // Setting raw text drops any text id, so OnUpdateText takes the raw-text branch;
                // the rebuild is scheduled only when SetText returns true.
                mTextId = string.Empty;
                if ( mText.SetText( value ) )
                    InvalidateText();
            }
        }
        [BindAttribute( "text" )]
        public string TextId {
            get {
                return mTextId;
            }
            set {
                // The raw text is left untouched; while the id is non-empty, OnUpdateText formats
                // the id instead.
                if ( mTextId != value ) {
                    mTextId = value;
                    InvalidateText();
                }
            }
        }

        [BindAttribute( "text_color" )]
        public virtual Color TextColor {
            get {
                return mText.DefaultColor;
            }
            set {
                if ( mText.DefaultColor != value ) {
                    mText.DefaultColor = value;
                    InvalidateText();
                }
            }
        }

        [BindAttribute( "text_border_color" )]
        public virtual Color TextBorderColor {
            get {
                return mText.DefaultBorderColor;
            }
            set {
                if ( mText.DefaultBorderColor != value ) {
                    mText.DefaultBorderColor = value;
                    InvalidateText();
                }
            }
        }
        [BindAttribute( "halign" )]
        public virtual HorzAlign TextHorzAlign {
            get {
                return mText.HAlign;
            }
            set {
                if ( mText.HAlign != value ) {
                    mText.HAlign = value;
                    InvalidateText();
                }
            }
        }
        [BindAttribute( "valign" )]
        public virtual VertAlign TextVertAlign {
            get {
                return mText.VAlign;
            }
            set {
                if ( mText.VAlign != value ) {
                    mText.VAlign = value;
                    InvalidateText();
                }
            }
        }
        public virtual RectIndent TextIndent {
            get {
                return _textIndent;
            }
            set {
                if ( _textIndent != value ) {
                    _textIndent = value;
                    InvalidateText();
                }
            }
        }

        public AutoFontSizeStyle AutoFontSize {
            get {
                return mAutoFontSize;
            }
            set {
                if ( mAutoFontSize != value ) {
                    mAutoFontSize = value;
                    InvalidateText();
                }
            }
        }

        [BindAttribute( "line_spacing" )]
        public virtual int LineSpacing {
            get {
                return mText.DefaultLineSpacing;
            }
            set {
                if ( mText.DefaultLineSpacing != value ) {
                    mText.DefaultLineSpacing = value;
                    InvalidateText();
                }
            }
        }
        [BindAttribute( "wordwrap" )]
        public virtual bool WordWrap {
            get {
                return mText.WordWrap;
            }
            set {
                if ( mText.WordWrap != value ) {
                    mText.WordWrap = value;
                    InvalidateText();
                }
            }
        }

        protected override bool DeviceSpecificAlign {
            // Bound to internal_align and true unless the bound data turns it off.
            get { return mInternalAlign; }
        }

        public override Size GetActualSize() {
            return GetActualSize( Width );
        }

        public override void OnUpdateView() {
            base.OnUpdateView();
            // Pending text changes are applied here: UpdateTextState runs OnUpdateText only when
            // the dirty flag is set.
            UpdateTextState();
        }

        public virtual void OnUpdateText() {
            var lastContext = Context;
            string txt = string.Empty;

            // An empty id means the current contents of mText are parsed and formatted with a
            // fresh tag stack; otherwise the id is resolved with Context and the Params set by
            // Format.
            if ( string.IsNullOrEmpty( mTextId ) ) {
                txt = TextManager.Singleton.ParseAndFormat( mText.ToString(), new Stack<string>(), lastContext );
            } else {
                txt = TextManager.Singleton.ParseAndFormat( mTextId, lastContext, Params );
            }

            mText.SetText( txt );
            // Auto sizing must follow SetText because it measures and rewrites the text just
            // stored.
            _autoTextFontSize();

            // The pushed rects are released at once, so this pass leaves nothing held in the
            // scratch list.
            mText.PushToSequence( mLocalSequence, LocalRect - _textIndent );

            ClearLocalSequence();
        }

        protected virtual void CreateGeometry( IStaticGeometryBuffer buffer, Animations.Matrix2D transform ) {
            // base impl does nothing
        }

        protected override void _OnConstructed() {
            base._OnConstructed();
            // Copies the bound field into mText, since binding can set _ignoreFormat without going
            // through the IgnoreFormat setter.
            mText.IgnoreFormat = _ignoreFormat;
        }

        public virtual Size GetTextSize() {
            // UpdateView is called first so any pending text rebuild is done before measuring.
            UpdateView();

            return mText.GetTextSize();
        }

        public virtual Size GetTextSize( int theWidth ) {
            UpdateView();

            // The wrap width is swapped in only for this measurement and then restored, so the
            // widget's own layout width is unchanged afterwards.
            int oWidth = mText.Width;
            mText.Width = theWidth;

            Size size = mText.GetTextSize();

            mText.Width = oWidth;
            return size;
        }

        public virtual Size GetActualSize( float theWidth ) {
            UpdateView();

            // Measures at the width left after the horizontal indents and adds all four indents
            // back; with width 100.4 and indents left 3, right 5, top 1, bottom 1, text measured
            // at width 92 as 80 by 20 gives 88 by 22.
            Size size = GetTextSize( Mathf.RoundToInt( theWidth - _textIndent.left - _textIndent.right ) );
            size.width += _textIndent.left + _textIndent.right;
            size.height += _textIndent.top + _textIndent.bottom;
            return size;
        }

        protected void UpdateTextState() {
            if ( mInvalidText ) {
                // The flag is cleared before the rebuild, so an invalidation raised during
                // OnUpdateText survives until the next pass.
                mInvalidText = false;

                OnUpdateText();
            }
        }

        protected void ClearLocalSequence() {
            foreach ( ImageRect i in mLocalSequence )
                i.Release();
            mLocalSequence.Clear();
        }

        public void InvalidateText() {
            mInvalidText = true;
            InvalidateView();
        }

        public void InvalidateTextHardcore() {
            // mText.Rebuild runs immediately, while the layout pass still waits for the next view
            // update like any other invalidation.
            mText.Rebuild();
            InvalidateText();
        }

        public void Format( params object[] args ) {
            Params = args;
            InvalidateText();
            // This applies the new parameters at once instead of waiting for the next view update.
            UpdateTextState();
        }

        protected override void _OnDestroy() {
            // Paragraphs and scratch rects are dropped before the base teardown.
            mText.ClearParagraphs();
            ClearLocalSequence();

            base._OnDestroy();
        }

        public virtual FormattedText.TextMetadata GetHintMetadata( Vector hitPosition ) {
            Rect rect = LocalRect - _textIndent;
            // The hit position is made relative to ScreenPos and tested against the indented local
            // rect; Origin is not added here.
            return mText.GetMetadataAt( rect, hitPosition - ScreenPos );
        }

        public int GetHint( Vector hitPosition, string metaId ) {
            FormattedText.TextMetadata md = GetHintMetadata( hitPosition );

            if ( md != null ) {
                return md.GetDataAsInt( metaId );
            }

            // -1 means no metadata lies under the point.
            return -1;
        }

        public void _autoTextFontSize() {
            if ( mAutoFontSize == AutoFontSizeStyle.None )
                return;

            // The original text is kept so each round shrinks from it, not from the previous
            // result: reductions go 2, 4, 6 and so on up to 12 over at most six rounds, so text
            // that first fits in round three ends 6 smaller.
            string oldText = Text;
            float width = Width;
            float height = Height;
            int roundFontSize = 0;
            while ( roundFontSize < 6 ) {
                Size actualSize = GetActualSize();
                bool needReduceSize = false;

                if ( mAutoFontSize == AutoFontSizeStyle.Width || mAutoFontSize == AutoFontSizeStyle.Size ) {
                    // The compared size includes the indents, since GetActualSize adds them back,
                    // matching the widget's full width and height.
                    needReduceSize = actualSize.Width > width;
                }
                if ( mAutoFontSize == AutoFontSizeStyle.Height || mAutoFontSize == AutoFontSizeStyle.Size ) {
                    // The |= keeps a width overflow found above when the style is Size.
                    needReduceSize |= actualSize.Height > height;
                }

                if ( needReduceSize ) {
                    roundFontSize += 1;
                    mText.SetText( FormattedText.changeFontSize( oldText, -2 * roundFontSize ) );
                } else {
                    // Stops as soon as the text fits; after the sixth reduction the text keeps
                    // that size even if it still overflows.
                    break;
                }
            }
        }
    }
}
