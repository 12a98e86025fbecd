/*
 * A touch-driven text button with three states (Normal, Pressed, Disabled) that pick the image
 * frame, the font and the text colors, and that shift the content by a press offset. HandleTouch
 * runs a small gesture machine keyed on _prevTouch: a Begin with zero extent presses, an End over
 * the widget releases and raises the pressed event, and Break, or Move when BreakGestureOnMove is
 * set, cancels. SetState moves the origin and the children, fires change_state and calls
 * InvalidateState, while OnUpdateState reapplies the current state's text style through
 * _SetTextState. Per-state fonts and colors sit in arrays indexed by the State value, and the
 * pressed and disabled entries fall back to the normal ones when unset.
 */
using UnityEngine;

namespace Gui {
	using Common;
	using Graphics;
	using System;

	[TypeName("button")]
	public class ButtonWidget : TextWidget {
		/// <summary>
		/// The numeric values (0, 1, 2) are used as indices into _textColors, _textBorderColors and
		/// _fontsIds, and as the image frame in CreateGeometry, so reordering them changes both
		/// styling and artwork.
		/// </summary>
		public enum State {
			Normal,
			Pressed,
			Disabled
		}

		[BindAttribute("button_state")]
		protected ButtonWidget.State _buttonState;

		[BindAttribute("ignore_childs")]
		public bool ignoreChilds;

		public event Action<ButtonWidget> change_state;
		public event Action<ButtonWidget> pressed;

		private string _sound;

		[BindAttribute("sound")]
		public string sound {
			get {
				return _sound;
			}
			// A non-empty sound resets the random type to Unknown, and the soundRndType setter
			// clears _sound, so the last one set decides what OnPress plays.
			set {
				if (_sound != value) {
					_sound = value;
					if (!string.IsNullOrEmpty(_sound))
						_soundRndType = Audio.SoundManager.RndSoundType.Unknown;
				}
			}
		}

		[BindAttribute("breakGestureOnMove")]
		public bool BreakGestureOnMove { get; set; }

		//Random sound type
		private Audio.SoundManager.RndSoundType _soundRndType;
		[BindAttribute("sound_random_type")]
		public Audio.SoundManager.RndSoundType soundRndType {
			get { return _soundRndType; }
			// Clearing _sound makes OnPress take its random-sound branch with this type.
			set {
				if (_soundRndType != value) {
					_soundRndType = value;
					_sound = null;
				}
			}
		}

		protected Graphics.Image _image;
		public Graphics.Image Image {
			get {
				return _image;
			}
			// Clears _imageId so ImageId no longer names the shown image, and releases the
			// previous image before taking the new one.
			set {
				_imageId = null;
				if (_image != null) {
					_image.Release();
					_image = null;
				}
				_image = value;
				InvalidateView();
			}
		}

		protected string _imageId;

		[BindAttribute("image")]
		public string ImageId {
			get {
				return _imageId;
			}
			// A null or empty id leaves the button with no image; otherwise the image comes from
			// ResourceManager, and the old one is released first.
			set {
				if (_imageId != value) {
					_imageId = value;
					if (_image != null) {
						_image.Release();
						_image = null;
					}

					if (!string.IsNullOrEmpty(_imageId))
						_image = ResourceManager.Singleton.GetImage(_imageId);
					InvalidateView();
				}
			}
		}

		/// <summary>
		/// Reads 0 and ignores writes while no image is loaded, so the column count only sticks if
		/// it is set after the image.
		/// </summary>
		[BindAttribute("image_cols")]
		public uint ImageCols {
			get {
				return _image != null ? _image.Cols : 0;
			}
			set {
				if (_image != null) {
					_image.Cols = value;
					InvalidateView();
				}
			}
		}

		/// <summary>
		/// While true, HandleTouch drops every touch; each SetState call overwrites it.
		/// </summary>
		protected bool _lockState = false;

		[BindAttribute("image_color")]
		protected Color _imageColor = Color.white;
		public Color ImageColor {
			get { return _imageColor; }
			set {
				if (_imageColor != value) {
					_imageColor = value;
					InvalidateView();
				}
			}
		}

		[BindAttribute("horz_flip")]
		protected bool _horzFlip = false;

		public bool HorzFlip {
			get { return _horzFlip; }
			set {
				if (_horzFlip != value) {
					_horzFlip = value;
					InvalidateView();
				}
			}
		}

		[BindAttribute("vert_flip")]
		protected bool _vertFlip = false;
		public bool VertFlip {
			get { return _vertFlip; }
			set {
				if (_vertFlip != value) {
					_vertFlip = value;
					InvalidateView();
				}
			}
		}

		[BindAttribute("rotate")]
		protected RotateDirection _rotateDirection;
		public RotateDirection RotateDirection {
			get { return _rotateDirection; }
			set {
				if (_rotateDirection != value) {
					_rotateDirection = value;
					InvalidateView();
				}
			}
		}

		/// <summary>
		/// Default press shift is (2,2). _currentOffset holds the total shift applied so far, so
		/// going back to Normal or Disabled can undo it exactly.
		/// </summary>
		[BindAttribute("press_offset")]
		protected Geom2d.Vector _pressOffset = new Geom2d.Vector(2f, 2f);
		protected Geom2d.Vector _currentOffset = Geom2d.Vector.Empty;

		/// <summary>
		/// Only the Normal slot has a default; a null Pressed or Disabled slot makes the matching
		/// getter fall back to the Normal value.
		/// </summary>
		protected Nullable<Color>[] _textColors = {Color.white, null, null};
		protected Nullable<Color>[] _textBorderColors = {Color.black, null ,null};
		protected string[] _fontsIds = {string.Empty, string.Empty, string.Empty};

		[BindAttribute("scale_grid")]
		protected ScaleGrid _scaleGrid = ScaleGrid.empty;
		public ScaleGrid ScaleGrid {
			get { return _scaleGrid; }
			set {
				if (_scaleGrid != value) {
					_scaleGrid = value;
					InvalidateView();
				}
			}
		}

		/// <summary>
		/// The font is kept in slot 0 rather than in the base class, and every style setter calls
		/// _SetTextState so the change shows at once for the current state.
		/// </summary>
		[BindAttribute("font"), BindAttribute("font_normal")]
		public override string FontId {
			get {
				return _fontsIds[0];
			}
			set {
				_fontsIds[0] = value;
				_SetTextState();
			}
		}
		[BindAttribute("font_pressed")]
		public string PressedFontId {
			get {
				// An empty pressed font falls back to FontId.
				return string.IsNullOrEmpty(_fontsIds[(int)State.Pressed]) ? FontId : _fontsIds[(int)State.Pressed];
			}
			set {
				_fontsIds[(int)State.Pressed] = value;
				_SetTextState();
			}
		}
		[BindAttribute("font_disabled")]
		public string DisabledFontId {
			get {
				return string.IsNullOrEmpty(_fontsIds[(int)State.Disabled]) ? FontId : _fontsIds[(int)State.Disabled];
			}
			set {
				_fontsIds[(int)State.Disabled] = value;
				_SetTextState();
			}
		}


		[BindAttribute("text_color"), BindAttribute("text_color_normal")]
		public override Color TextColor {
			get {
				return _textColors[(int)State.Normal].Value;
			}
			set {
				_textColors[(int)State.Normal] = value;
				_SetTextState();
			}
		}

		[BindAttribute("text_border_color"), BindAttribute("text_border_color_normal")]
		public override Color TextBorderColor {
			get {
				return _textBorderColors[(int)State.Normal].Value;
			}
			set {
				_textBorderColors[(int)State.Normal] = value;
				_SetTextState();
			}
		}

		[BindAttribute("text_color_disabled")]
		public virtual Color DisabledTextColor {
			// The null-coalescing fallback means an unset disabled color follows TextColor.
			get { return _textColors[(int)State.Disabled] ?? TextColor; }
			set {
				_textColors[(int)State.Disabled] = value;
				_SetTextState();
			}
		}

		[BindAttribute("text_border_color_disabled")]
		public virtual Color DisabledTextBorderColor {
			get { return _textBorderColors[(int)State.Disabled] ?? TextBorderColor; }
			set {
				_textBorderColors[(int)State.Disabled] = value;
				_SetTextState();
			}
		}
		[BindAttribute("text_color_pressed")]
		public virtual Color PressedTextColor {
			get { return _textColors[(int)State.Pressed] ?? TextColor; }
			set {
				_textColors[(int)State.Pressed] = value;
				_SetTextState();
			}
		}

		[BindAttribute("text_border_color_pressed")]
		public virtual Color PressedTextBorderColor {
			get { return _textBorderColors[(int)State.Pressed] ?? TextBorderColor; }
			set {
				_textBorderColors[(int)State.Pressed] = value;
				_SetTextState();
			}
		}

		[BindAttribute("image_rows")]
		public uint ImageRows {
			get {
				return _image != null ? _image.Rows : 0;
			}
			set {
				if (_image != null) {
					_image.Rows = value;
					InvalidateView();
				}
			}
		}

		public ButtonWidget()
		{
			_imageId = string.Empty;
			TextHorzAlign = HorzAlign.Left;
			TextVertAlign = VertAlign.Center;

			_buttonState = State.Normal;
			_wantTouches = true;
			_consumeTouches = true;
		}

		/// <summary>
		/// Moves Origin and, unless ignoreChilds, each direct child's Position by offset, then adds
		/// it to _currentOffset. Example: pressing adds (2,2); releasing applies -(2,2), which
		/// brings _currentOffset back to zero.
		/// </summary>
		void _OffsetContent(Geom2d.Vector offset)
		{
			Origin += offset;
			if (!ignoreChilds) {
                for (var item = FirstChild; item != null; item = item.Next)
                    item.Value.Position += offset;
            }
			_currentOffset += offset;
			InvalidateView();
			InvalidateText();
		}

		/// <summary>
		/// Writes through base so the base text setters receive the chosen values; the overrides in
		/// this class only store per-state values.
		/// </summary>
		protected virtual void _SetTextState() {
			switch (_buttonState)
			{
				case State.Normal:
					base.FontId = FontId;
					base.TextColor = TextColor;
					base.TextBorderColor = TextBorderColor;
					break;
				case State.Pressed:
					base.FontId = PressedFontId;
					base.TextColor = PressedTextColor;
					base.TextBorderColor = PressedTextBorderColor;
					break;
				case State.Disabled:
					base.FontId = DisabledFontId;
					base.TextColor = DisabledTextColor;
					base.TextBorderColor = DisabledTextBorderColor;
					break;
			}
		}

		public virtual void SetState(State newState)
		{
			SetState(newState, false);
		}

		/// <summary>
		/// The lock flag is stored even when the state is unchanged. Pressed adds _pressOffset,
		/// while Normal and Disabled subtract the whole accumulated offset, and the early return
		/// keeps a repeated Pressed from shifting twice.
		/// </summary>
		public virtual void SetState(State newState, bool lockState)
		{
			_lockState = lockState;
			if (_buttonState == newState)
				return;

			switch (newState)
			{
				case State.Normal:
					_OffsetContent(-_currentOffset);
					break;
				case State.Pressed:
					_OffsetContent(_pressOffset);
					break;
				case State.Disabled:
					_OffsetContent(-_currentOffset);
					break;
			}

			_buttonState = newState;
			// change_state fires only on a real transition.
			if (change_state != null)
				change_state(this);
			InvalidateState();
		}

		public State GetState()
		{
			return _buttonState;
		}

		protected override void _OnDestroy () {
			base._OnDestroy ();
			if (_image != null) {
				_image.Release ();
				_image = null;
			}

			pressed = null;

		}

		/// <summary>
		/// The image frame index is the state number (0 normal, 1 pressed, 2 disabled), and the
		/// base geometry is added after the image frame.
		/// </summary>
		protected override void CreateGeometry(IStaticGeometryBuffer geometry, Animations.Matrix2D transform)
		{
			if (_image != null && _image.IsValid)
			{
				var frameRect = _image.GetFrameRect((uint)_buttonState);
				var uv = frameRect;
				geometry.AddImageFrame(transform.ApplyTo(LocalRect), _image, uv, _scaleGrid, _rotateDirection, _horzFlip, _vertFlip);
				geometry.SetColor(_imageColor);
			}

			base.CreateGeometry(geometry, transform);
		}

		/// <summary>
		/// The press sound plays before any pressed subscriber runs.
		/// </summary>
		public void RaisePressedEvent()
		{
			OnPress ();
			if (pressed != null)
				pressed(this);
		}

		public override void OnUpdateState() {
			base.OnUpdateState ();
			_SetTextState();
		}
		/// <summary>
		/// A named sound wins; otherwise a random sound of _soundRndType plays, with Unknown mapped
		/// to ButtonPress.
		/// </summary>
		public virtual void OnPress() {
			if (!string.IsNullOrEmpty(_sound)) {
				Audio.SoundManager.PlaySoundCoroutine(_sound);
			} else {
				Audio.SoundManager.RndSoundType t = _soundRndType == Audio.SoundManager.RndSoundType.Unknown ? (Audio.SoundManager.RndSoundType.ButtonPress) : _soundRndType;
				Audio.SoundManager.PlayRandomSound(t);
			}
		}

		/* Gesture state -- cache & intermediate data  */
		protected Touch _prevTouch = Touch.None;

		public override void HandleTouch(Touch touch) {
			if (_lockState) {
				_prevTouch = Touch.None;
				return;
			}
			if (_buttonState == State.Disabled) {
				_prevTouch = Touch.None;
				return;
			}
			// When idle, only a Begin with zero extent starts a press; every other touch is
			// ignored.
			if (_prevTouch.type == TouchType.None) {
				if (touch.type == TouchType.Begin && touch.extent == 0) {
					SetState (State.Pressed);
					_prevTouch = touch;
				}
			} else if (touch.type == TouchType.Break) {
				SetState (State.Normal);
				_prevTouch = Touch.None;
			} else if (touch.type == TouchType.End) {
				SetState (State.Normal);
				_prevTouch = Touch.None;
				if (HitTest (LocalToScreen (touch.position)))
					RaisePressedEvent ();
			} else if (BreakGestureOnMove) {
				if (touch.type == TouchType.Move) {
					SetState (State.Normal);
					_prevTouch = Touch.None;
				} else {
					_prevTouch = touch;
				}
			} else {
				if (HitTest (LocalToScreen (touch.position)))
					SetState (State.Pressed);
				else
					SetState (State.Normal);
				_prevTouch = touch;
			}
		}

		/// <summary>
		/// Stops tracking and releases a held press, keeping the current lock flag.
		/// </summary>
		public void CancelGesture() {
			_prevTouch = Touch.None;
			if (GetState () == State.Pressed) {
				SetState (State.Normal, _lockState);
			}
		}
	}
}
