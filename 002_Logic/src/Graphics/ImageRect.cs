using System;
using Geom2d;
using Rect = Geom2d.Rect;
using Color = UnityEngine.Color;

namespace Graphics {
	/// <summary>
	///	This class represents an image photo on screen. It has position, photo to draw on and texture coordinates
	/// </summary>
	public sealed class ImageRect : RefCounter {
		private ITextureRect _textureRect;
		private ImageRectType _type;
		private int _zOrder;
		private Vector _pt00 = Vector.Zero;
		private Vector _pt11 = Vector.Zero;
		private Vector _tx00 = Vector.Zero;
		private Vector _tx11 = Vector.One;
		private Color _color = Color.white;
		private Color _color2 = Color.black;

		#region Constructors

		/// <summary>
		/// Private default constructor
		/// </summary>
		private ImageRect() { }
		/// <summary>		/// Private copy constructor		/// </summary>
		private ImageRect(ImageRect img) {
			_pt00 = img._pt00;
			_pt11 = img._pt11;
			// The copy shares the texture, so it takes its own reference; Release on either copy
			// then drops only that copy's share.
			_textureRect = (img._textureRect == null) ? null : img._textureRect.AddRef();
			_tx00 = img._tx00;
			_tx11 = img._tx11;
			_color = img._color;
			_color2 = img._color2;
			_type = img._type;
			_zOrder = img._zOrder;
		}

		/// <summary>
		///	Creates photo by rect
		/// </summary>
		///	<param name="rect">Rectangle in screen space to draw on</param>
		private ImageRect(Rect rect) {
			_pt00 = rect.pt00;
			_pt11 = rect.pt11;
		}

		/// <summary>
		///	Creates photo by rect
		/// </summary>
		///	<param name="rect">Rectangle in screen space to draw on</param>
		public ImageRect(Rect rect, Color color) :
			this(rect) {
			_color = color;
		}

		/// <summary>
		///	Creates photo by rect
		/// </summary>
		///	<param name="rect">Rectangle in screen space to draw on</param>
		public ImageRect(Rect rect, Color color, Color color2, ImageRectType type, int zOrder = 0) :
			this(rect) {
			_color = color;
			_color2 = color2;
			_type = type;
			_zOrder = zOrder;
		}

		/// <summary>
		///	Creates photo by rect
		/// </summary>
		///	<param name="rect">Rectangle in screen space to draw on</param>
		///	<param name="texture">Texture from sprite sheet for drawing</param>
		public ImageRect(Rect rect, ITextureRect texture) :
			this(rect) {
			if (texture != null) {
				_textureRect = texture.AddRef();
			}
		}

		/// <summary>
		///	Creates photo by rect
		/// </summary>
		///	<param name="rect">Rectangle in screen space to draw on</param>
		///	<param name="texture">Texture from sprite sheet for drawing</param>
		public ImageRect(Rect rect, ITextureRect texture, Color color) :
			this(rect, texture) {
			_color = color;
		}

		/// <summary>
		///	Creates photo by rect
		/// </summary>
		///	<param name="rect">Rectangle in screen space to draw on</param>
		///	<param name="texture">Texture from sprite sheet for drawing</param>
		/// <param name="texRect">2d coordinates rectangle in pixels</param>
		public ImageRect(Rect rect, ITextureRect texture, Rect texRect) :
			this(rect, texture) {
			// The texture rect is converted from pixels to 0..1 fractions of the sheet cell, e.g.
			// cell (100,50)-(300,150) and texRect (150,50)-(250,150) give tx00 (0.25,0) and tx11
			// (0.75,1).
			if (texture != null) {
				Rect uvRect = texture.PixelRect;
				var tvRectSize = new Vector(uvRect.Width, uvRect.Height);
				Vector texRect00 = texRect.pt00 - uvRect.pt00;
				Vector texRect11 = texRect.pt11 - uvRect.pt00;

				texRect00.x = texRect00.x / tvRectSize.x;
				texRect00.y = texRect00.y / tvRectSize.y;
				texRect11.x = texRect11.x / tvRectSize.x;
				texRect11.y = texRect11.y / tvRectSize.y;

				_tx00 = texRect00;
				_tx11 = texRect11;
			}
		}

		/// <summary>
		///	Creates photo by rect
		/// </summary>
		///	<param name="theRect">Rectangle in screen space to draw on</param>
		///	<param name="texture">Texture from sprite sheet for drawing</param>
		///	<param name="texRect">2d coordinates rectangle in pixels</param>
		public ImageRect(Rect theRect, ITextureRect texture, Rect texRect, Color color) :
			this(theRect, texture, texRect) {
			_color = color;
		}

		/// <summary>
		///	Creates photo by rect
		/// </summary>
		///	<param name="theRect">Rectangle in screen space to draw on</param>
		///	<param name="texture">Texture from sprite sheet for drawing</param>
		///	<param name="texRect">2d coordinates rectangle in pixels</param>
		public ImageRect(Rect theRect, ITextureRect texture, Rect texRect, Color color, Color color2,
			ImageRectType type, int zOrder = 0) :
				this(theRect, texture, texRect, color) {
			_color2 = color2;
			_type = type;
			_zOrder = zOrder;
		}

		/**
		 * Used to build an ImageRect without copying its parameters.
		 */
		private static ImageRect Construct(Vector pt00, Vector pt11,
			ITextureRect tex, Vector tx00, Vector tx11,
			Color color, Color color2, 
			ImageRectType type, int zOrder) {
			var rect = new ImageRect();
			rect._pt00 = pt00;
			rect._pt11 = pt11;
			// Construct always takes its own texture reference, so callers keep theirs and the
			// result must be released separately.
			rect._textureRect = (tex == null) ? null : tex.AddRef();
			rect._tx00 = tx00;
			rect._tx11 = tx11;
			rect._color = color;
			rect._color2 = color2;
			rect._type = type;
			rect._zOrder = zOrder;
			return rect;
		}

		#endregion

		#region Methods

		/// <summary>
		///	AddRef means that the refCounter for the object increases by one. 
		///  It also adds a reference to the texture.
		/// </summary>
		/// <returns>Return 'this' Object</returns>
		public ImageRect AddRef() {
			// The texture reference count follows this object's count one for one, so every AddRef
			// must be matched by a Release.
			_IncRefCount();

			if (_textureRect != null) {
				_textureRect.AddRef();
			}

			return this;
		}

		/// <summary>
		///		This method is used to release the reference to the object. 
		/// In short, its refCount reduces by one, and the texture reference is released too.
		/// </summary>
		/// <returns>Returns the updated refCount</returns>
		public int Release() {
			// The texture is released on every call, before the own count drops, matching the
			// extra reference taken in AddRef.
			if (_textureRect != null) {
				_textureRect.Release();
			}

			return _DecRefCount();
		}

		#endregion

		#region Members

		/// <summary>
		///	Texture of which this image is part
		/// </summary>
		public ITextureRect texture { get { return _textureRect; } }

		public ITextureProvider Texture {
			get {
				return (_textureRect == null) ? null : _textureRect.Texture;
			}
		}

		public ITextureProvider TextureAChannel {
			get {
				return (_textureRect != null) ? _textureRect.TextureAChannel : null;
			}
		}

		/// <summary>
		///	Rectangle in screen space to draw on
		/// </summary>
		public Rect Rect { get { return new Rect(_pt00, _pt11); } }

		/// <summary>
		///	Rectangle in texture coord space to pick from texture (in UV)
		/// </summary>
		public Rect LocalTexRect { get { return new Rect(_tx00, _tx11); } }

		/// <summary>
		/// Return photo area in pixels
		/// </summary>
		public Rect PixelRect {
			get { return GetPixelRect(_textureRect, _tx00, _tx11); }
		}

		public UnityEngine.Rect EngineTexRect {
			get {
				return GetEngineTexRect(_textureRect, _tx00, _tx11);
			}
		}

		/// <summary>
		/// Maps UV fractions inside the sheet cell back to pixels, e.g. cell (100,50)-(300,150)
		/// with tx00 (0.25,0) and tx11 (0.75,1) gives (150,50)-(250,150). Returns Rect.Empty with
		/// no texture.
		/// </summary>
		public static Rect GetPixelRect(ITextureRect img, Vector texRect00, Vector texRect11) {
			Rect thePixelRect = Rect.Empty;
			if (img != null) {
				thePixelRect = img.PixelRect;
				Vector pixelsInRect = thePixelRect.pt11 - thePixelRect.pt00;
				thePixelRect.pt00 = thePixelRect.pt00 +
				                    new Vector(pixelsInRect.x*texRect00.x, pixelsInRect.y*texRect00.y);
				thePixelRect.pt11 = thePixelRect.pt11 -
				                    new Vector(pixelsInRect.x*(1 - texRect11.x), pixelsInRect.y*(1 - texRect11.y));
			}
			return thePixelRect;
		}

		/// <summary>
		/// Converts to whole-texture UV with the y axis flipped, since pixel rows here count from
		/// the top and engine UV counts from the bottom; on a 400-pixel-high texture, pixel y
		/// 50..150 becomes yMin 0.625 and yMax 0.875.
		/// </summary>
		public static UnityEngine.Rect GetEngineTexRect(ITextureRect img, Vector texRect00, Vector texRect11) {
			UnityEngine.Rect engineRect = new UnityEngine.Rect();
			if (img != null && img.Texture != null) {
				Rect pixelRect = GetPixelRect(img, texRect00, texRect11);
				float xCoef = 1.0f/img.Texture.Width;
				float yCoef = 1.0f/img.Texture.Height;

				engineRect.xMin = pixelRect.pt00.x*xCoef;
				engineRect.xMax = pixelRect.pt11.x*xCoef;
				engineRect.yMin = 1 - pixelRect.pt11.y*yCoef;
				engineRect.yMax = 1 - pixelRect.pt00.y*yCoef;
			}
			return engineRect;
		}

		/// <summary>
		///		Position of the photo
		/// </summary>
		public Vector Position { get { return _pt00; } }

		/// <summary>
		///	Size of the photo
		/// </summary>
		public Size Size {
			get {
				return new Size(
					_pt11.x - _pt00.x,
					_pt11.y - _pt00.y
					);
			}
		}

		public Color Color { get { return _color; } }
		public Color Color2 { get { return _color2; } }
		public ImageRectType Type { get { return _type; } }
		public int ZOrder { get { return _zOrder; } }

		public Vector Pt00 { get { return _pt00; } }
		public Vector Pt11 { get { return _pt11; } }
		public Vector Pt10 { get { return new Vector(_pt11.x, _pt00.y); } }
		public Vector Pt01 { get { return new Vector(_pt00.x, _pt11.y); } }
		public float Width { get { return _pt11.x - _pt00.x; } }
		public float Height { get { return _pt11.y - _pt00.y; } }
		public bool IsEmpty { get { return Width == 0f || Height == 0f; } }

		#endregion

		#region Methods

		/// <summary>
		/// Returns a new object holding its own texture reference; this instance is left unchanged
		/// and still has to be released by its owner.
		/// </summary>
		public ImageRect Offset(float theX, float theY) {
			ImageRect aImg = new ImageRect(this);
			aImg._pt00.Offset(theX, theY);
			aImg._pt11.Offset(theX, theY);
			return aImg;
		}

		public ImageRect TransformRect(Animations.Matrix2D transform) {
			ImageRect aImg = new ImageRect(this);
			aImg._pt00 = transform.ApplyTo(aImg._pt00);
			aImg._pt11 = transform.ApplyTo(aImg._pt11);
			return aImg;
		}

		/// <summary>
		/// Consumes the caller's reference to this instance, so the caller must not release it
		/// again.
		/// </summary>
		public ImageRect TransformRectAndRelease(Animations.Matrix2D transform) {
			ImageRect result = TransformRect(transform);
			Release();
			return result;
		}

		public override string ToString() {
			return String.Format("{0}-{1}; {2}-{3} {4}", _pt00, _pt11, _tx00, _tx11,
				(_textureRect != null) ? _textureRect.ToString() : "NULL");
		}

		public override bool Equals(object other) {
			return (other is ImageRect) && ((other as ImageRect) == this);
		}

		public override int GetHashCode() {
			return _pt00.GetHashCode() >> 16 | _pt00.GetHashCode() << 16;
		}

		#endregion

		#region Static methods

		/// <summary>
		///	Checks whether rectangles intersects
		///	<param name="rect">rectangle</param>
		///	<returns>True if intersected, i.e. if they have one or more common points</returns>
		///	</summary>
		public bool Intersects(Rect rect) {
			// Strict comparisons mean rectangles that only touch along an edge do not count as
			// intersecting.
			return rect.pt11.x - _pt00.x > 0f && rect.pt11.y - _pt00.y > 0f &&
				_pt11.x - rect.pt00.x > 0f && _pt11.y - rect.pt00.y > 0f;
		}

		/// <summary>
		///	Intersect rectangles, i.e. calculates intersection at pixel-level
		///	<param name="rect">rectangle</param>
		///	<returns>Rectangle which corresponds intersection</returns>
		///	</summary>
		public ImageRect Intersect(Rect rect) {
			if (!Intersects(rect))
			{
				// With no overlap the result is a zero-size rect that keeps texture and colours,
				// so callers can test IsEmpty instead of null.
				return Construct(Vector.Zero, Vector.Zero, _textureRect, _tx00, _tx11, _color, _color2, _type, _zOrder);
			}
			Vector pt00 = _pt00;
			Vector pt11 = _pt11;
			Vector tx00 = _tx00;
			Vector tx11 = _tx11;

			// texture rect left down
			if (rect.pt00.x > _pt00.x)
			{
				// The share of screen width cut off on the left moves the left UV edge by the same
				// share, e.g. cutting 10 of 40 pixels moves tx00.x a quarter of the UV width.
				float coef = (rect.pt00.x - _pt00.x)/(_pt11.x - _pt00.x);
				tx00.x += (_tx11.x-_tx00.x)*coef;
				pt00.x = rect.pt00.x;
			}
			if (rect.pt00.y > _pt00.y)
			{
				float coef = (rect.pt00.y - _pt00.y)/(_pt11.y - _pt00.y);
				tx00.y += (_tx11.y-_tx00.y)*coef;
				pt00.y = rect.pt00.y;
			}

			// texture rect right up
			if (rect.pt11.x < _pt11.x)
			{
				// Here coef is negative, so the right UV edge moves inward by the clipped share of
				// the width.
				float coef = (rect.pt11.x - _pt11.x) / (_pt11.x - _pt00.x);
				tx11.x += (_tx11.x-_tx00.x)*coef;
				pt11.x = rect.pt11.x;
			}
			if (rect.pt11.y < _pt11.y)
			{
				float coef = (rect.pt11.y - _pt11.y) / (_pt11.y - _pt00.y);
				tx11.y += (_tx11.y-_tx00.y)*coef;
				pt11.y = rect.pt11.y;
			}

			// An uncut rect returns this instance with an extra reference, so the caller releases
			// the result in either case.
			if (_pt00 == pt00 && _pt11 == pt11 && _tx00 == tx00 && _tx11 == tx11) {
				return AddRef();
			}
			return Construct(pt00, pt11, _textureRect, tx00, tx11, _color, _color2, _type, _zOrder); 
		}

		public void ProduceQuad(Vertex6[] rect) {
			var uv = EngineTexRect;
			// Corners go in order 00, 10, 11, 01; the V values swap because pt00 sits at uv.yMax
			// after the flip in GetEngineTexRect.
			rect[0].Set(Pt00, 0, Color, uv.xMin, uv.yMax);
			rect[1].Set(Pt10, 0, Color, uv.xMax, uv.yMax);
			rect[2].Set(Pt11, 0, Color, uv.xMax, uv.yMin);
			rect[3].Set(Pt01, 0, Color, uv.xMin, uv.yMin);
		}

		#endregion
	}
}
