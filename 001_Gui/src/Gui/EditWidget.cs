/*
 * Keeps an editable text buffer in a FormattedText, a caret index into it, and an in-progress IME
 * composition string that is spliced into the buffer just before the caret. Editor keystrokes
 * arrive through HandleKey and HandleChar; on devices OnUpdate copies text from a
 * TouchScreenKeyboard instead. OnUpdate also blinks the caret and polls Input.compositionString
 * every frame. Edits call InvalidateView, so OnUpdateView recomputes the text rect, the caret's
 * pixel offset and the horizontal scroll. Callers watch the changed, done and history events, and
 * static geometry draws the laid-out text clipped to the widget rect.
 */
using UnityEngine;
using System.Text.RegularExpressions;

namespace Gui
{
	[TypeName("edit")]
	public class EditWidget : CanvasElementWidget,
		IStaticGeometrySource
	{
		// internal data
		protected int _textCursorIndex = 0;
		/// <summary>
		/// Caret offset in pixels from the left edge of the text, summed from glyph widths by
		/// _UpdateTextCursor.
		/// </summary>
		protected int _textCursorPos = 0;
		protected bool _textCursorVisibility = false;

		protected Geom2d.Rect _textRect = Geom2d.Rect.Empty;
		private Geom2d.Vector _textOrigin;

		/// <summary>
		/// Composition text currently inserted into _text, ending at the caret. _TextWithoutIme
		/// strips it out and _ApplyCompositionString replaces it.
		/// </summary>
		private string _compositionString = string.Empty;

		protected FormattedText _text = new FormattedText();
		protected string _fontId = string.Empty; // Font ID item in config
		protected string _textId = string.Empty; // Text ID item in config
		protected Geom2d.RectIndent _textIndent = Geom2d.RectIndent.Empty;
		/// <summary>
		/// Blink clock: with a delay of 0.5 the caret shows during [0, 0.5), hides during [0.5,
		/// 1.0), and the clock resets at 1.0. Edits reset it to 0 so the caret shows at once.
		/// </summary>
		protected float _textCursorTime = 0.0f;
		protected float _textCursorDelay = 0.5f;

		[Bind("multiline")]
		private bool _multiline = false;

		[Bind("char_filter")]
		public string charFilter = string.Empty;

		protected TouchScreenKeyboard TouchKeyboard;

		private int _maxChars = int.MaxValue;

		/// <summary>
		/// When false, only HandleTouch is ignored; keys and characters are still handled.
		/// </summary>
		protected bool _enabled = true;
		#region Event Signature Declaration

		/// <summary>
		/// Raises the changed event.
		/// The event may be raised from setters, and HandleKey methods.
		/// Use flags if you need to modify this widget in event handler.
		/// </summary>
		public event System.Action<EditWidget> changed;

		/// <summary>
		/// Raises the done event.
		/// </summary>
		public event System.Action<EditWidget> done;

		/// <summary>
		/// Raises the history event.
		/// </summary>
		public event System.Action<EditWidget, bool> history;
		#endregion

		public EditWidget()
		{
			_wantTouches = true;
			_consumeTouches = true;

			_fontId = string.Empty;
			_textId = string.Empty;
			_text.Clear();
			_text.IgnoreFormat = true;
			_textIndent = Geom2d.RectIndent.Empty;
			_textCursorTime = 0.0f;
			_textCursorDelay = 0.5f;
			_textRect = Geom2d.Rect.Empty;

			_text.WordWrap = false;
			_text.Width = 0;
		}

		/// <summary>
		/// The text is pushed at _textRect shifted by _textOrigin, so single-line scrolling shows
		/// up here. Clipping to the transformed widget rect hides text that was scrolled outside
		/// the box.
		/// </summary>
		void global::Gui.IStaticGeometrySource.CreateGeometry(
			IStaticGeometryBuffer buffer, Animations.Matrix2D transform)
		{
			System.Collections.Generic.List<Graphics.ImageRect> pseq =
				new System.Collections.Generic.List<Graphics.ImageRect>();
			Geom2d.Rect textRect = _textRect;
			textRect.Offset(_textOrigin);
			_text.PushToSequence(pseq, textRect);
			buffer.Add(pseq, transform.ApplyTo(Geom2d.Vector.Zero), true);
			buffer.Clip(transform.ApplyTo(LocalRect));
		}

		/// <summary>
		/// Zero means no limit. Otherwise the _TextWithoutIme setter truncates to this many
		/// characters, and HandleChar refuses input once length + 1 reaches it.
		/// </summary>
		[Bind("length_limit")]
		public int LengthLimit { get; set; }

		[Bind("font")]
		public string FontId {
			get { return _fontId; }
			set {
				_fontId = value;
				_text.DefaultFont = ResourceManager.Singleton.GetFont(_fontId);
				InvalidateView();
			}
		}

		public Graphics.Font Font {
			get { return _text.DefaultFont; }
			set {
				_text.DefaultFont = value;
				InvalidateView();
			}
		}

		[Bind("text")]
		public string TextId {
			get { return _textId; }
			set {
				_textId = value;
				// Sets the localized string directly. This skips the composition splice and
				// LengthLimit, and raises changed even if the text is the same.
				_text.SetText(Common.TextManager.Singleton[_textId]);
				RaiseChangedEvent();
				InvalidateView();
			}
		}

		/// <summary>
		/// The getter includes any composition text. The setter puts the caret at the length of the
		/// new text with the composition left out.
		/// </summary>
		public string Text {
			get { return _text.ToString(); }
			set { 
				_TextWithoutIme = value;
				_textCursorIndex = _TextWithoutIme.Length; 
			}
		}
		/// <summary>
		/// The getter removes the composition that ends at the caret; for example, text "abXY" with
		/// composition "XY" and caret 4 gives "ab". The setter re-inserts the composition at the
		/// caret minus its length, advances the caret by that length, and applies LengthLimit. It
		/// raises changed only when SetText returns true.
		/// </summary>
		private string _TextWithoutIme
		{
			get {
				string newText = _text.ToString();
				if (_compositionString.Length > 0 && 
				    newText.Length > 0 && _textCursorIndex >= _compositionString.Length)
				{
					newText = newText.Remove(_textCursorIndex - _compositionString.Length, _compositionString.Length);
				}
				return newText;
			}
			set
			{
				// add string after text cursor position, not at the end
				if (_compositionString.Length > 0)
				{
					value = value.Insert(Mathf.Max(0, _textCursorIndex - _compositionString.Length), _compositionString);
					_textCursorIndex += _compositionString.Length;
				}
				if (_text.SetText(LengthLimit == 0 ? value : value.Substring(0, Mathf.Min(LengthLimit, value.Length))))
				{
					_textCursorIndex = Mathf.Min(_textCursorIndex, _text.Length);
					RaiseChangedEvent();
					InvalidateView();
				}
			}
		}

		[Bind("text_color")]
		public Color TextColor {
			get { return _text.DefaultColor; }
			set {
				if (_text.DefaultColor != value) {
					_text.DefaultColor = value;
					InvalidateView();
				}
			}
		}

		[Bind("halign")]
		public Graphics.HorzAlign TextHorzAlign {
			get { return _text.HAlign; }
			set {
				if (_text.HAlign != value) {
					_text.HAlign = value;
					InvalidateView();
				}
			}
		}

		[Bind("valign")]
		public Graphics.VertAlign TextVertAlign {
			get { return _text.VAlign; }
			set {
				if (_text.VAlign != value) {
					_text.VAlign = value;
					InvalidateView();
				}
			}
		}

		[Bind("indent")]
		public Geom2d.RectIndent TextIndent {
			get { return _textIndent; }
			set {
				if (_textIndent != value) {
					_textIndent = value;
					InvalidateView();
				}
			}
		}

		[Bind("line_spacing")]
		public int LineSpacing {
			get { return _text.DefaultLineSpacing; }
			set {
				if (_text.DefaultLineSpacing != value) {
					_text.DefaultLineSpacing = value;
					InvalidateView();
				}
			}
		}

		/// <summary>
		/// This offset is applied only in CreateGeometry; caret placement and _GetIndexAt ignore
		/// it.
		/// </summary>
		public void SetTextOrigin(Geom2d.Vector value) {
			if (_textOrigin != value) {
				_textOrigin = value;
				InvalidateView();
			}
		}

		/// <summary>
		/// Out-of-range values are ignored without error. Accepted values restart the blink clock.
		/// </summary>
		public int TextCursorIndex {
			get { return _textCursorIndex; }
			set {
				if (value >= 0 && value <= _text.Length) {
					_textCursorIndex = value;
					_textCursorTime = 0.0f;
					InvalidateView();
				}
			}
		}

		public void setEnabled(bool val)
		{
			_enabled = val;
		}

		// !!! Field length limitation should be set in Lua file since this method aftr setting Text field 
		// will not limit it to desired length they just be the same
		public void setMaxChars(int count)
		{
			_maxChars = count;
		}

		public Geom2d.Vector GetTextSize() {
			return (Geom2d.Vector)_text.GetTextSize();
		}

		/// <summary>
		/// Multiline text wraps at the widget width and fills the whole widget. Single-line text
		/// gets a rect sized to its content, which _UpdateTextPos then scrolls. The caret offset is
		/// computed first because the scroll depends on it.
		/// </summary>
		public override void OnUpdateView() {
			base.OnUpdateView();

			if (_multiline) {
				_text.WordWrap = true;
				_text.Width = Mathf.RoundToInt(Width);
				_textRect.Width = Width;
				_textRect.Height = Height;
			}
			else {
				_textRect.Size = _text.GetTextSize();
			}
			_UpdateTextCursor();
			_UpdateTextPos();
		}

		// ImeString issue
		public override void OnUpdate(float delta) {
			base.OnUpdate(delta);

			// The caret is visible in the first delay period and hidden in the second, and the
			// clock wraps after two periods.
			_textCursorTime += delta;
			if (_textCursorTime >= _textCursorDelay && _textCursorVisibility)
				_textCursorVisibility = false;

			if (_textCursorTime < _textCursorDelay && !_textCursorVisibility)
				_textCursorVisibility = true;

			if (_textCursorTime >= _textCursorDelay * 2f)
				_textCursorTime = 0.0f;
			
			// While the keyboard is active, its text is mirrored only if it differs and is shorter
			// than _maxChars. When the keyboard closes, done fires unless it was cancelled, the
			// keyboard is dropped, and form focus is cleared.
			if (!Config.Platform.Editor && TouchKeyboard != null)
			{
				if (TouchKeyboard.active)
				{
					string str = TouchKeyboard.text;
					if (Text != str && str.Length < _maxChars)
					{
						Text = str;
						_textCursorIndex = _text.Length;
					}
				}
				else 
				{
					if (TouchKeyboard.done && !TouchKeyboard.wasCanceled)
					{
						RaiseDoneEvent();
					}
					TouchKeyboard = null;
					FindAncestorByType<Form>().SetFocus(null); // To erase focus, and make HUD button works after MessageBox
				}
			}

			// Runs after the keyboard sync so a composition change seen this frame is applied to
			// the text just copied.
			_UpdateImeString();
		}

		// ImeString issue - android mostly
		public override void GotFocus() {
			base.GotFocus();
			// The arguments are the current text, the default keyboard, autocorrection on, the
			// multiline flag, and non-secure input.
			if (!Config.Platform.Editor)
				TouchKeyboard = TouchScreenKeyboard.Open(Text, TouchScreenKeyboardType.Default, true, _multiline, false);
		}

		public override void LostFocus() {
			base.LostFocus();
		}

		/// <summary>
		/// A begin touch inside the widget takes focus, and one outside releases it. After that,
		/// every touch phase on a focused single-line field moves the caret to the touch x and
		/// reopens or reactivates the keyboard.
		/// </summary>
		public override void HandleTouch(global::Touch touch) {
			if (!_enabled)
				return;

			base.HandleTouch(touch);

			Form form = FindAncestorByType<Form>();

			if (touch.type == TouchType.Begin) {
				if (HitTest(LocalToScreen(touch.position))) {
					if (form.FocusedWidget != this) {
						form.SetFocus(this);
					}
				}
				else if (form.FocusedWidget == this) {
					form.SetFocus(null);
				}
			}

			if (form.FocusedWidget == this && !_multiline) {
				TextCursorIndex = _GetIndexAt(touch.position);

				// ImeString issue - android mostly
				if (!Config.Platform.Editor)
				{
					if (TouchKeyboard != null)
					{
						if (!TouchKeyboard.active)
							TouchKeyboard.active = true;
					}
					else
						TouchKeyboard = TouchScreenKeyboard.Open(Text, TouchScreenKeyboardType.Default, true, _multiline, false);
				}
			}
		}

		/// <summary>
		/// Backspace and Delete remove only characters before the composition region, which leaves
		/// IME text to the IME. Arrows, Home and End go through TextCursorIndex so the blink
		/// restarts. Up and Down raise history with next set to false and true.
		/// </summary>
		public override void HandleKey(KeyCode key) {
			switch (key) {

				case KeyCode.Backspace:
					if (_textCursorIndex > 0) {
						_textCursorIndex--;
						
						// Example: text "abc", caret 2, no composition. The caret becomes 1, 1 <
						// 3, so "b" is removed, giving "ac".
						if (_textCursorIndex < _text.Length - _compositionString.Length) // handle imecomposition escape.
							_TextWithoutIme = _TextWithoutIme.Remove(_textCursorIndex, 1);
						_textCursorTime = 0.0f;
						InvalidateView();
					}
					break;

				case KeyCode.Delete:
					if (_textCursorIndex < _text.Length) {
						if (_textCursorIndex < _text.Length - _compositionString.Length) // handle imecomposition escape.
							_TextWithoutIme = _TextWithoutIme.Remove(_textCursorIndex, 1);
						_textCursorTime = 0.0f;
						InvalidateView();
					}
					break;

				case KeyCode.LeftArrow:
					if (_textCursorIndex > 0) {
						TextCursorIndex--;
						InvalidateView();
					}
					break;

				case KeyCode.RightArrow:
					if (_textCursorIndex < _text.Length) {
						TextCursorIndex++;
						InvalidateView();
					}
					break;

				case KeyCode.Home:
					TextCursorIndex = 0;
					InvalidateView();
					break;

				case KeyCode.End:
					TextCursorIndex = _text.Length;
					InvalidateView();
					break;

				case KeyCode.KeypadEnter:
				case KeyCode.Return:
					RaiseDoneEvent();
					break;

				case KeyCode.UpArrow:
					RaiseHistoryEvent(false);
					break;

				case KeyCode.DownArrow:
					RaiseHistoryEvent(true);
					break;

				default:
					break;
			}
		}

		/// <summary>
		/// Handled only in the editor. The composition is removed before inserting the character so
		/// the plain-text caret index is right, and it is re-applied afterwards. charFilter is a
		/// regex tested against the single character; for example "[0-9]" would accept only digits.
		/// </summary>
		public override void HandleChar(char value) {
			if (Config.Platform.Editor)
			{
				if (_text.Length == _maxChars)
					return;
				// Note that backspace is actually a ASCII control character, but ignoring everything in this category seems wrong. We still want to delete characters.
				if (char.IsControl(value))
					return;
				
				// "+1" is needed due to the unity ime string feature.
				if (LengthLimit != 0 && _text.Length + 1 >= LengthLimit)
					return;

				_ApplyCompositionString ("");
				
				if (string.IsNullOrEmpty(charFilter) || Regex.IsMatch(value.ToString(), charFilter)) {
					string newText = _text.ToString().Insert(_textCursorIndex, value.ToString());
					_text.SetText(newText);
					_textCursorIndex += 1;

					RaiseChangedEvent();
				}

				_ApplyCompositionString (Input.compositionString);

				_textCursorTime = 0.0f;
				InvalidateView();			
			}
		}

		/// <summary>
		/// For multiline fields this only raises changed and leaves the text alone. Otherwise it
		/// removes the old composition ending at the caret, moves the caret by the length
		/// difference, and inserts the new composition ending at the caret. Example: "abXY", caret
		/// 4, "XY" replaced by "XYZ" gives "ab", caret 5, and then "abXYZ".
		/// </summary>
		private void _ApplyCompositionString(string value)
		{
			if (_multiline) {
				RaiseChangedEvent();
			}
			else {
				string newText = _text.ToString();
				if (_compositionString.Length > 0) {
					newText = newText.Remove(_textCursorIndex - _compositionString.Length, _compositionString.Length);
				}
				_textCursorIndex += value.Length - _compositionString.Length;
				_compositionString = value;
				if (_compositionString.Length > 0) {
					newText = newText.Insert(_textCursorIndex - _compositionString.Length, _compositionString);
				}
				_text.SetText(newText);
				RaiseChangedEvent();
			}
		}

		#region Private methods

		/// <summary>
		/// Clamps the caret to the text length, then adds the default-font glyph widths of every
		/// character before it.
		/// </summary>
		private void _UpdateTextCursor() {
			_textCursorPos = 0;
			if (_textCursorIndex > _text.Length) {
				_textCursorIndex = _text.Length;
			}

			Graphics.Font f = _text.DefaultFont;
			string s = _text.ToString();
			for (int i = 0; i < _textCursorIndex; i++) {
				_textCursorPos += f.GetGlyph (s [i]).Width;
			}
		}

		/// <summary>
		/// Scrolls single-line text horizontally inside the indented rect. Example: Width 100,
		/// indents 5 and 5 (rc width 90), text width 200, caret at 150, text x 5. Since 155 &gt;=
		/// 94, pt.x becomes -56; the overflow of 50 is capped at 45, giving -101. That leaves the
		/// caret at 49 with some room to the right.
		/// </summary>
		private void _UpdateTextPos() {
			if (_multiline) {
				// do nothing
				return;
			}

			Geom2d.Rect rc = LocalRect - _textIndent;

			// if text width <= width: show all, center align
			if (_textRect.Width <= rc.Width)
			{
				_textRect.Position = _GetAlignTextPos();
			}
			// if cursor.pos >= right indent: move text to left a little
			else if (_textRect.pt00.x + _textCursorPos >= Width - _textIndent.right - 1)
			{
				Geom2d.Vector pt = new Geom2d.Vector(Width - _textIndent.right - 1 - _textCursorPos, _textRect.pt00.y);
				
				// move text when shift pressed
				float diff = _textRect.Width - _textCursorPos;
				if (diff > 0)
				{
					if (diff > rc.Width / 2) {
						diff = rc.Width / 2;
					}
					pt.x -= diff;
				}
				_textRect.Position = pt;
			}
			// if cursor.pos <= left indent: move text to right a little
			else if (_textCursorPos + _textRect.pt00.x <= _textIndent.left)
			{
				Geom2d.Vector pt = new Geom2d.Vector(_textIndent.left - _textCursorPos, _textRect.pt00.y);

				// move text when shift pressed
				float diff = _textCursorPos;
				if (diff > 0) {
					if (diff > rc.Width / 2) {
						diff = rc.Width / 2;
					}
					pt.x += diff;
				}
				_textRect.Position = pt;
			}
			// align left
			else if (_textRect.pt00.x >= _textIndent.left) {
				_textRect.Position = new Geom2d.Vector(_textIndent.left, _textRect.pt00.y);
			}
			// align right
			else if (_textRect.pt11.x <= Width - _textIndent.right - 1) {
				_textRect.Position = new Geom2d.Vector(Width - _textIndent.right - 1 - _textRect.Width, _textRect.pt00.y);
			}
		}

		/// <summary>
		/// Places the text rect inside the indented rect; unknown alignments act as left or top.
		/// Example: rc width 90, text width 40, Center gives an offset of 25.
		/// </summary>
		private Geom2d.Vector _GetAlignTextPos()
		{
			Geom2d.Rect rc = LocalRect - _textIndent;
			Geom2d.Vector pt = rc.pt00;

			switch (_text.HAlign)
			{
				default:
				case Graphics.HorzAlign.Left:
					break;
				case Graphics.HorzAlign.Center:
					pt.x += (rc.Width - _textRect.Width) / 2;
					break;
				case Graphics.HorzAlign.Right:
					pt.x += rc.Width - _textRect.Width;
					break;
			}

			switch (_text.VAlign)
			{
				default:
				case Graphics.VertAlign.Top:
					break;
				case Graphics.VertAlign.Middle:
					pt.y += (rc.Height - _textRect.Height) / 2;
					break;
				case Graphics.VertAlign.Bottom:
					pt.y += rc.Height - _textRect.Height;
					break;
			}

			return pt;
		}

		/// <summary>
		/// Walks glyph widths from the text rect's left edge. A point left of a character's
		/// midpoint returns that character's index, otherwise the next index; points past the end
		/// return the length. Example: 10-pixel glyphs at x 14 give 1, and at x 16 give 2.
		/// </summary>
		private int _GetIndexAt(Geom2d.Vector thePos) {
			Graphics.Font f = _text.DefaultFont;
			string s = _text.ToString();

			thePos.x -= _textRect.pt00.x;
			int widthSum = 0;
			int charWidth = 0;
			int size = _text.Length;
			for (int i = 0; i < size; i++) {
				charWidth = f.GetGlyph(s[i]).Width;
				widthSum += charWidth;
				if (widthSum >= thePos.x) {
					if (widthSum - (charWidth >> 1) > thePos.x) //if mouse pointer placed or before text caret, we should place caret there, otherwise - after
						return i;
					else
						return i + 1;
				}
			}

			return size;
		}

		#endregion

		#region IME Input

		/// <summary>
		/// Applies the composition only when the OS value differs from the stored one, so unchanged
		/// frames cause no text churn.
		/// </summary>
		private void _UpdateImeString() {
			if (this._compositionString != Input.compositionString) {
				_ApplyCompositionString (Input.compositionString);
				InvalidateView();
			}
		}

		#endregion

		#region Event Raising

		/// <summary>
		/// Raises the changed event.
		/// </summary>
		public void RaiseChangedEvent() {
			if (changed != null)
				changed(this);
		}

		// <summary>
		/// Raises the done event.
		/// </summary>
		public void RaiseDoneEvent() {
			if (done != null)
				done(this);
		}

		// <summary>
		/// Raises the history event.
		/// </summary>
		public void RaiseHistoryEvent(bool next) {
			// Only when a handler is attached, the caret moves to the end of whatever text the
			// handlers left.
			if (history != null) {
				history(this, next);
				// set cursor to text end
				TextCursorIndex = _text.Length;
				InvalidateView();
			}
		}
		#endregion

		protected override void _OnDestroy() {
			_text.ClearParagraphs();
			base._OnDestroy();
		}
	}
}
