/*
 * A checkbox whose look is picked by adding its State (Normal or Disabled) to its Status
 * (Unchecked or Checked) to get the image frame. A Begin touch with zero extent arms it, and an
 * End over the widget flips the status, plays a click and raises pressed; a disabled checkbox
 * ignores touches. The image is loaded by ImageId through ResourceManager and released on destroy.
 */
using UnityEngine;

namespace Gui
{
	using Geom2d;

	using Graphics;

	using Common;

	using Animations;

	[TypeName("checkbox")]
	public class CheckBoxWidget : CanvasElementWidget, IStaticGeometrySource
	{
		/// <summary>
		/// Disabled is 2 so that state plus status gives frames 0 normal unchecked, 1 normal
		/// checked, 2 disabled unchecked and 3 disabled checked.
		/// </summary>
		public enum State
		{
			Normal,
			Disabled = 2
		}

		public enum Status
		{
			Unchecked,
			Checked
		}

		[BindAttribute("checkbox_state")]
		CheckBoxWidget.State _checkboxState;

		[BindAttribute("checkbox_status")]
		CheckBoxWidget.Status _checkboxStatus;

		/// <summary>
		/// Draws only the chosen frame with the scale grid, with no color, flip or rotation.
		/// </summary>
		void IStaticGeometrySource.CreateGeometry(IStaticGeometryBuffer geometry, Matrix2D transform)
		{
			if (_image != null && _image.IsValid) {
				var frameRect = _image.GetFrameRect ((uint)_checkboxState + (uint)_checkboxStatus);
				var uv = frameRect;
				geometry.AddImageFrame (transform.ApplyTo (LocalRect), _image, uv, _scaleGrid);
			}
		}

		protected string _imageId;
		protected Graphics.Image _image;

		[BindAttribute("image")]
		public string ImageId {
			get {
				return _imageId;
			}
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

		public CheckBoxWidget() {
			_checkboxState = State.Normal;
			_checkboxStatus = Status.Unchecked;
			_wantTouches = true;
			_consumeTouches = true;
		}

		public event System.Action<CheckBoxWidget> pressed;

		/// <summary>
		/// A same-value call is a no-op; a change only redraws.
		/// </summary>
		public void SetState(State newState)
		{
			if (_checkboxState == newState)
				return;
			_checkboxState = newState;
			InvalidateView();
		}

		public State GetState()
		{
			return _checkboxState;
		}

		public Status GetStatus()
		{
			return _checkboxStatus;
		}

		protected override void _OnDestroy () {
			base._OnDestroy ();
			if (_image != null) {
				_image.Release ();
				_image = null;
			}
			pressed = null;
		}

		public void RaisePressedEvent()
		{
			OnPress ();
			if (pressed != null)
				pressed(this);
		}

		/// <summary>
		/// Setting the status from code redraws but raises no pressed event; only HandleTouch does
		/// that.
		/// </summary>
		public void SetStatus(Status st)
		{
			if (_checkboxStatus == st)
				return;
			_checkboxStatus = st;
			InvalidateView();
		}

		/* Gesture state -- cache & intermediate data  */
		Touch _prevTouch = Touch.None;

		public override void HandleTouch(Touch touch)
		{
			// Disabled returns before any tracking, so _prevTouch is left as it was.
			if (_checkboxState == CheckBoxWidget.State.Disabled)
				return;
			var hitTest = HitTest(LocalToScreen(touch.position));
			if (_prevTouch.type == TouchType.None) {
				if (touch.type == TouchType.Begin && touch.extent == 0)
				{
					_prevTouch = touch;
				}
			} else if (touch.type == TouchType.Break) {
				_prevTouch = Touch.None;
			} else if (touch.type == TouchType.End) {
				// Only an End that hits the widget toggles the status and clears tracking.
				if (hitTest) {
					if (GetStatus () == Status.Unchecked)
						SetStatus(Status.Checked);
					else
						SetStatus(Status.Unchecked);
					_prevTouch = Touch.None;
					RaisePressedEvent ();
				}
			} else {
				// While touches are consumed, intermediate touches are just recorded; otherwise a
				// Move drops the gesture.
				if (_consumeTouches) {
					_prevTouch = touch;
				} else {
					if (touch.type == TouchType.Move) {
						_prevTouch = Touch.None;
					} else {
						_prevTouch = touch;
					}
				}
			}
		}
		/// <summary>
		/// Always plays a random click sound.
		/// </summary>
		public virtual void OnPress() {
			Audio.SoundManager.PlayRandomClickSound();
		}
	}
}
