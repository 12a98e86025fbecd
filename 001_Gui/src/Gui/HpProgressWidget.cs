/*
 * Draws a bar from two frames of one image. The back frame (0) spans up to the larger of Value and
 * Target, and the front frame (1) spans up to the smaller one. OnUpdateView turns the values into
 * pixel extents and a front alpha. CreateGeometry turns those last computed extents into geometry:
 * it crops the image when there is no scale grid and stretches the frame through the grid
 * otherwise. A left direction fills from the right edge.
 */
using System;
using UnityEngine;
using Animations;
using Logic;
using Geom2d;
using Graphics;
using TweenEngine;
using Rect = Geom2d.Rect;

namespace Gui
{


[TypeName("hpprogress")]
public class HpProgressWidget : CanvasElementWidget, IStaticGeometrySource
{
	public enum FillDirection
	{
		right = 0,
		left,
	}

	// Internals
	protected float _valuePosBack;
	protected float _valuePosFore;
	protected uint _backFrame;

	// Deps
	protected string _imageId;
	protected Image _image;

	[BindAttribute("image")]
	public string ImageId
	{
		get { return _imageId; }
		// Setting the same id does nothing. A new id releases the old image before the new one is
		// loaded.
		set {
			if (_imageId != value) {
				_imageId = value;
				if (_image != null) {
					_image.Release();
					_image = null;
				}
				_image = ResourceManager.Singleton.GetImage(_imageId);
				InvalidateView();
			}
		}
	}
	[BindAttribute("image_cols")]
	public uint ImageCols
	{
		get { return _image.Cols; }
		// Does nothing while no image is loaded, so it only takes effect once an image is set.
		set {
			if (_image != null && _image.Cols != value) {
				_image.Cols = value;
				InvalidateView();
			}
		}
	}
	[BindAttribute("image_rows")]
	public uint ImageRows
	{
		get { return _image.Rows; }
		set {
			if (_image != null && _image.Rows != value) {
				_image.Rows = value;
				InvalidateView();
			}
		}
	}

	protected uint _foreFrame = 1;

	protected FillDirection _direction;

	public FillDirection Direction
	{
		get{ return _direction; }
		set{
			if(_direction != value){
				_direction = value;
				InvalidateView();
			}
		}
	}

	protected float _value;

	[BindAttribute("value")]
	public float Value {
		get{ return _value; }
		set{
			// Clamped into 0..1, so 1.3 is stored as 1 and -0.2 as 0.
			float new_val = Mathf.Clamp01(value);
			if(_value != new_val){
				_value = new_val;
				InvalidateView();
			}
		}
	}

	protected float _target;
	[BindAttribute("target")]
	public float Target {
		get{ return _target; }
		set{
			float new_val = Mathf.Clamp01(value);
			if(_target != new_val){
				_target = new_val;
				InvalidateView();
			}
		}
	}

	protected float _alpha = 1;

	protected override void _OnDestroy()
	{
		if (_image != null) {
			_image.Release();
			_image = null;
		}
		base._OnDestroy();
	}
	[BindAttribute("scale_grid_fill")]
	protected bool _scaleGridFill = true;
	[BindAttribute("scale_grid")]
	protected ScaleGrid _scaleGrid = ScaleGrid.empty;


	
	// Widget overrides
	public HpProgressWidget() : base()
	{
		_imageId = String.Empty;
		if (_image != null) {
			_image.Release();
			_image = null;
		}
		_direction = FillDirection.right;
		_value = 0;
		_target = 0f;
		_backFrame = 0;
		_foreFrame = 1;
        // Every instance constructed registers a new HpProgressAccessor for the whole type.
        TweenEngine.Tween.RegisterAccessor(typeof(HpProgressWidget), new HpProgressAccessor() );
    }
	
	public override Size GetActualSize()
	{
		if (_image != null && _image.IsValid) {
			return _image.FrameSize;
		}
		return base.GetActualSize();
	}

	void IStaticGeometrySource.CreateGeometry(IStaticGeometryBuffer geometry, Matrix2D transform)
	{
		if (_image == null || !_image.IsValid) {
			return;
		}

		RectIndent scaleGrid = _scaleGrid.ToRectIndent();
		// Generate frames
		Rect backRect = Rect.Empty;
		Rect foreRect = Rect.Empty;
		// Right fills from x = 0 to the stored position. Left fills from the stored position to
		// Width, so there the positions are left edges.
		switch(_direction){
		case FillDirection.right:
			backRect = new Rect(0f, 0f, _valuePosBack, Height);
			foreRect = new Rect(0f, 0f, _valuePosFore, Height);
			break;
		case FillDirection.left:
			backRect = new Rect(_valuePosBack, 0f, Width - _valuePosBack, Height);
			foreRect = new Rect(_valuePosFore, 0f, Width - _valuePosFore, Height);
			break;
		}

		Rect localRect = LocalRect;
		localRect = transform.ApplyTo(localRect);
		// Create geometry
		if (!backRect.IsEmpty && _image.HasFrame(_backFrame)) {
			Rect imageFrame = _image.GetFrameRect(_backFrame);
			// Without a grid, the image is laid over the full widget and intersected with the fill
			// rect, which crops rather than stretches it. The uncropped rect is then released.
			if (scaleGrid == RectIndent.Empty) {
				ImageRect image = new ImageRect(localRect, _image, imageFrame);
				ImageRect oldImage = image.Intersect(transform.ApplyTo(backRect));
				image.Release();
				geometry.AddImage(oldImage);
			} else {
				// With a grid, the frame is stretched into the fill rect and keeps its border
				// indents.
				Rect dstFrame = transform.ApplyTo(backRect);
				geometry.AddImageFrame(dstFrame, _image, imageFrame, _scaleGrid);
			}
		}

		if (!foreRect.IsEmpty && _image.HasFrame(_foreFrame)) {
			Rect imageFrame = _image.GetFrameRect(_foreFrame);
			// Only the front frame is tinted with the alpha computed in OnUpdateView.
			UnityEngine.Color ca = new UnityEngine.Color(1f, 1f, 1f, _alpha);
			if (scaleGrid == RectIndent.Empty) {
				ImageRect image = new ImageRect(localRect, _image, imageFrame, ca);
				ImageRect oldImage = image.Intersect(transform.ApplyTo(foreRect));
				image.Release();
				geometry.AddImage(oldImage);
			} else {
				Rect dstFrame = transform.ApplyTo(foreRect);
				geometry.AddImageFrame(dstFrame, _image, imageFrame, _scaleGrid, ca);
			}
		}
	}

	public override void OnUpdateView()
	{
		base.OnUpdateView();
		float dstv = 0f;
		float curv = 0f;
		// This local shadows the field and is copied into it afterwards.
		float _alpha = 1f;
		// dstv becomes the larger of Value and Target and curv the smaller; the back frame uses
		// dstv and the front frame uses curv.
		if(_target > _value){
			dstv = _target;
			curv = _value;
		}else{
			dstv = _value;
			curv = _target;
		}
		// Below half, the front frame fades linearly: curv 0.25 gives alpha 0.5. At 0.5 or above,
		// alpha stays 1.
		if(curv < 0.5f){
			_alpha = curv / 0.5f;
		}
		this._alpha = _alpha;
		Geom2d.RectIndent scaleGrid = _scaleGrid.ToRectIndent();
		// A fill narrower than the grid's left plus right indents snaps up to that width if
		// _scaleGridFill is set and the value is above zero, and to 0 otherwise. For example,
		// Width 200 with dstv 0.05 gives 10, and with indents of 8 and 8 the back extent becomes
		// 16.
		float minSizeValue = scaleGrid.Left + scaleGrid.Right;
		switch(_direction){
		case FillDirection.right:{
			int xf = (int)(Width * dstv);
			int xb = (int)(Width * curv);
			_valuePosBack = ((xf >= minSizeValue) ? xf : (_scaleGridFill && dstv > 0) ? minSizeValue : 0);
			_valuePosFore = ((xb >= minSizeValue) ? xb : (_scaleGridFill && curv > 0) ? minSizeValue : 0);
			break;
		}
		case FillDirection.left:{
			// Extents are mirrored. Width 200 with dstv 0.25 gives xbb = 150, so the back rect
			// covers 150..200. The too-narrow fallback is Width - minSizeValue, or Width for an
			// empty fill.
			int xbb = (int)(Width * (1f - dstv));
			int xff = (int)(Width * (1f - curv));
			_valuePosBack = ((Width - xbb >= minSizeValue) ? xbb : (_scaleGridFill && dstv > 0) ? Width - minSizeValue : Width);
			_valuePosFore = ((Width - xff >= minSizeValue) ? xff : (_scaleGridFill && curv > 0) ? Width - minSizeValue : Width);
			break;
		}
		}

	}
}
}
