/*
 * Draws an attribute bar from one multi-frame image in three layers. The first is a background
 * frame. The second is an overlay spanning from base to actual, dark red when actual is below base
 * and light green when above. The third is a green frame covering the smaller of the two.
 * changeForce sets base and actual at once; changeSmooth instead makes OnUpdate interpolate from
 * the currently shown values over a given time. OnUpdateView turns the shown fractions into pixel
 * widths that CreateGeometry emits, and it shows the arrow child when actual exceeds 1.
 */
using UnityEngine;

namespace Gui
{
	[TypeName("battle_attribute")]
	public class BattleAttributeProgressWidget : CanvasElementWidget, IStaticGeometrySource
	{
		/// <summary>
		/// Frame indices into _image for GetFrameRect; which overlay frame is used depends on
		/// whether actual is below or above base.
		/// </summary>
		protected const int BACK_FRAME = 0;
		protected const int GREEN_FRAME = 1;
		protected const int DARK_RED_FRAME = 2;
		protected const int LIGHT_GREEN_FRAME = 3;
		protected const int RED_FRAME = 4;
		
		public enum FillDirection { right, left }

		[BindWidget("progress_arrow")]
		ImageWidget _arrow;

		protected string _imageId;
		protected Graphics.Image _image;

		[BindAttribute("horz_flip")]
		protected bool _horzFlip = false;
		[BindAttribute("scale_grid")]
		protected ScaleGrid _scaleGrid = ScaleGrid.empty;

		/// <summary>
		/// Pixel widths set by OnUpdateView: _greenWidth covers up to the smaller of base and
		/// actual, _addWidth the gap between them.
		/// </summary>
		protected float _greenWidth = float.Epsilon;
		protected float _addWidth = float.Epsilon;
		protected float _base = 0.0f;
		protected float _actual = 0.0f;

		protected bool _showArrow = false;
		protected bool _showRed = false;
		protected bool _showLightGreen = false;

		/// <summary>
		/// True while a smooth change runs; OnUpdateView then reads _currBase and _currActual
		/// instead of the targets.
		/// </summary>
		private bool _changes = false;

		private float _commonTime = float.Epsilon;
		private float _elapsedTime = float.Epsilon;
		private float _fromBase = float.Epsilon;
		private float _fromActual = float.Epsilon;
		private float _currBase = float.Epsilon;
		private float _currActual = float.Epsilon;

		// --- Methods ---
		void IStaticGeometrySource.CreateGeometry(IStaticGeometryBuffer geometry, Animations.Matrix2D transform)
		{
			if(_image == null || _image.IsValid == false)
				return;

			Geom2d.Rect frameRect = _image.GetFrameRect(BACK_FRAME);
			geometry.AddImageFrame(transform.ApplyTo(LocalRect), _image, frameRect, _scaleGrid, RotateDirection.None, _horzFlip, false);

			// The overlay is emitted before the green frame, so green covers its start and only
			// the difference between base and actual stays visible; at most one of the two flags
			// is set per view update.
			if(_showRed)
			{
				_showProgress(geometry, transform, _greenWidth + _addWidth, DARK_RED_FRAME);
			}
			else if(_showLightGreen)
			{
				_showProgress(geometry, transform, _greenWidth + _addWidth, LIGHT_GREEN_FRAME);
			}

			if(_greenWidth > 0)
			{
				_showProgress(geometry, transform, _greenWidth, GREEN_FRAME);
			}
		}
		// -------------------------------
		
		[BindAttribute("image")]
		public string ImageId
		{
			get
			{
				return _imageId;
			}
			set
			{
				if(_imageId != value)
				{
					_imageId = value;

					// The old image is released before the new one is fetched, so the widget holds
					// a single image reference.
					if(_image != null)
					{
						_image.Release();
						_image = null;
					}

					_image = ResourceManager.Singleton.GetImage(_imageId);
					InvalidateView();
				}
			}
		}

		/// <summary>
		/// Changes the row count on the loaded image itself; with no image the value is ignored.
		/// </summary>
		[BindAttribute("image_rows")]
		public uint ImageRows
		{
			get
			{
				return _image.Rows;
			}
			set
			{
				if(_image != null && _image.Rows != value)
				{
					_image.Rows = value;
					InvalidateView();
				}
			}
		}

		public ScaleGrid ScaleGrid
		{
			get
			{
				return _scaleGrid;
			}
			set
			{
				if(_scaleGrid != value)
				{
					_scaleGrid = value;
					InvalidateView();
				}
			}
		}

		public bool HorzFlip
		{
			get
			{
				return _horzFlip;
			}
			set
			{
				if(_horzFlip != value)
				{
					_horzFlip = value;
					InvalidateView();
				}
			}
		}

		public float Base
		{
			get
			{
				return _base;
			}
		}

		public float Actual
		{
			get
			{
				return _actual;
			}
		}

		protected override void _OnDestroy()
		{
			if(_image != null)
			{
				_image.Release();
				_image = null;
			}

			base._OnDestroy();
		}

		public override void OnUpdateView()
		{
			base.OnUpdateView();

			// During a smooth change the interpolated values drive the layout, otherwise the final
			// targets.
			float actual = _changes == true ? _currActual : _actual;
			float b = _changes == true ? _currBase : _base;
			
			_showArrow = false;
			
			// Actual above 1 is clamped to the full width and flagged by the arrow; both values
			// are kept at least float.Epsilon.
			if(actual > 1.0f)
			{
				_showArrow = true;
				actual = 1.0f;
			}
			else if(actual < float.Epsilon)
			{
				actual = float.Epsilon;
			}
			
			if(b < float.Epsilon)
			{
				b = float.Epsilon;
			}
			else if(b > 1.0f)
			{
				b = 1.0f;
			}
			
			// Example: Width 200, base 0.5, actual 0.3 gives red, green 60 and add 40, so the dark
			// red overlay spans 100 pixels under a 60 pixel green part; equal values show no
			// overlay.
			_showRed = actual < b;
			_showLightGreen = actual > b;
			if(_showRed)
			{
				_greenWidth = Mathf.RoundToInt(Width * actual);
				_addWidth = Mathf.RoundToInt(Width * (b - actual));
			}
			else
			{
				_greenWidth = Mathf.RoundToInt(Width * b);
				_addWidth = Mathf.RoundToInt(Width * (actual - b));
			}
			
			if(_arrow != null)
			{
				_arrow.Visible = _showArrow;
				_arrow.ImageFrame = 0;
			}
		}

		private void _showProgress(IStaticGeometryBuffer buffer, Animations.Matrix2D transform, float width, uint textureFrameIndex)
		{
			Geom2d.Rect rect = LocalRect;
			Geom2d.Rect frameRect = _image.GetFrameRect(textureFrameIndex);
			
			// The width is kept at least the scale grid's left plus right indents so both slice
			// ends fit.
			Geom2d.RectIndent indent = _scaleGrid.ToRectIndent();
			float indentSum = indent.left + indent.right;
			if(width < indentSum)
			{
				width = indentSum;
			}

			// When flipped, the rect is moved to the right edge so the bar grows leftwards.
			if(_horzFlip == true)
			{
				rect.X = rect.Width - width;
			}
			
			rect.Width = width;
			
			buffer.AddImageFrame(transform.ApplyTo(rect), _image, frameRect, _scaleGrid, RotateDirection.None, _horzFlip, false);
		}
		
		private bool _updateValues(float newBase, float newActual)
		{
			// Returns whether anything changed, which changeForce uses to skip a redundant
			// invalidate.
			if(this._base != newBase || this._actual != newActual)
			{
				this._base = newBase;
				this._actual = newActual;
				return true;
			}
			return false;
		}
		
		public void changeForce(float newBase, float newActual)
		{
			_changes = false;
			if(this._updateValues(newBase, newActual) == true)
			{
				this.Invalidate();
			}
		}
		
		/// <summary>
		/// A change started while another runs begins from the current interpolated values, so the
		/// bar does not jump; otherwise it begins from the previous targets, which are then
		/// replaced.
		/// </summary>
		public void changeSmooth(float newBase, float newActual, float changeTime)
		{
			// conflicts
			if(_changes == true)
			{
				this._initChangedData(_currBase, _currActual, changeTime);
			}
			else
			{
				this._initChangedData(this._base, this._actual, changeTime);
				_changes = true;
			}
			this._updateValues(newBase, newActual);
		}
		
		private void _initChangedData(float fromBase, float fromActual, float commonTime)
		{
			_commonTime = commonTime;
			_elapsedTime = float.Epsilon;
			
			_fromBase = fromBase;
			_fromActual = fromActual;
			_currBase = _fromBase;
			_currActual = _fromActual;
		}

		public override void OnUpdate(float delta)
		{
			base.OnUpdate(delta);
			
			if(_changes == true)
			{
				_elapsedTime += delta;
				// Once elapsed time reaches the duration the flag drops and the next view update
				// uses the targets directly.
				if (_elapsedTime >= _commonTime)
				{
					_changes = false;
				}
				else
				{
					float k = _elapsedTime / _commonTime;

					// Linear interpolation: from 0.2 to 0.6 with k 0.25 gives 0.3.
					_currBase = (_base - _fromBase) * k + _fromBase;
					_currActual = (_actual - _fromActual) * k + _fromActual;
				}
				
				// Invalidates on every frame of the change, including the last, so the final
				// redraw uses the targets.
				Invalidate();
			}
		}
	}
}
