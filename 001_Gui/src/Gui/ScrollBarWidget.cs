using System;
using Geom2d;

namespace Gui
{
    /// <summary>
    /// ScrollBarWidget class widget type scrollbar ( ScrollBarWidget )
    /// </summary>
    [TypeName("scrollbar")]
    public class ScrollBarWidget : CanvasElementWidget, IStaticGeometrySource
    {
		/// <summary>
		/// This event is emitted when the scroll bar is moved by user touches
		/// or by setting the ScrollPos property.
		/// </summary>
		public event Action<ScrollBarWidget> moved;

		/// <summary>
		/// Background image object
		/// </summary>
		protected Graphics.Image mImage = null;
		/// <summary>
		/// background image id
		/// </summary>
		protected string mImageId = string.Empty;
		/// <summary>
		/// image borders
		/// </summary>
		protected ScaleGrid mScaleGrid = Gui.ScaleGrid.empty;
		/// <summary>
		/// thumb image size
		/// </summary>
		protected Geom2d.Rect mThumbRect = Geom2d.Rect.Empty;
		/// <summary>
		/// scroll bar orientation
		/// </summary>
		protected ScrollBarOrientation mOrientation;
		/// <summary>
		/// value between [0,1]
		/// </summary>
		protected float mValue;
		/// <summary>
		/// minimum scroll value between [0,mMaxPos]
		/// </summary>
		protected float mMinPos;
		/// <summary>
		/// maximum scroll value
		/// </summary>
		protected float mMaxPos = 100;
		/// <summary>
		/// current scroll position in pixels between [mMinPos,mMaxPos]
		/// </summary>
		protected float mPos;
		/// <summary>
		/// When set, the bar and its thumb are hidden whenever the range is empty.
		/// </summary>
		protected bool mAutoHide;
		/// <summary>
		/// indicator position
		/// </summary>
		protected Vector mIndicatorPosition = new Vector (0, 0);
		/// <summary>
		/// thumb button
		/// </summary>
		protected ButtonWidget mThumbButton = Widget.Spawn<ButtonWidget> ();
		/// <summary>
		/// base scroll position indent for thumb button
		/// </summary>
		protected Vector mAnchor = new Vector (0, 0);

		[Bind("disable_limits")]
		public bool DisableLimits = false;

		/// <summary>
		/// Inset on each side of the track; the thumb travels only inside Width/Height minus twice
		/// this.
		/// </summary>
		[Bind("thumb_scroll_indent")]
		private Vector _scrollIndent = Vector.Empty;
		private bool _touched = false;

		public ScrollBarWidget ()
		{
			_Reset ();
			mThumbButton.Name = "Thumb";
			mThumbButton.AttachTo (this);
			// Touches fall through the thumb to this widget, which does the dragging.
			mThumbButton.ConsumeTouches = false;
		}

		void IStaticGeometrySource.CreateGeometry (IStaticGeometryBuffer buffer, Animations.Matrix2D transform)
		{
		    if (mImage != null && mImage.IsValid)
		    {
		    	buffer.AddImageFrame (transform.ApplyTo (LocalRect), mImage, mImage.GetFrameRect (0), mScaleGrid);
		    }
		}

        /// <summary>
        /// Gets or sets background image.
        /// </summary>
        /// <value>The image.</value>
        [Bind("image")]
        public string ImageId
        {
            get
            {
                return this.mImageId;
            }
            set
            {
                if(this.mImageId != value)
                {
                    this.mImageId = value;

                    if(mImage != null)
                    {
                        mImage.Release();
                        mImage = null;
                    }
                    mImage = ResourceManager.Singleton.GetImage(mImageId);
                    this.InvalidateView();
                }
            }
        }
		
		/// <summary>
		/// Gets or sets the image object.
		/// </summary>
		/// <value>The image.</value>
		public Graphics.Image Image
		{
			get
			{
				return this.mImage;
			}
			
			set
			{
				if(mImage != value)
				{
					if(mImage != null)
					{
						mImage.Release();
						mImage = null;
					}
					
					this.mImage = value;
					this.InvalidateView();
				}
			}
		}

		/// <summary>
		/// Set/Get image borders.
		/// </summary>
		[Bind("scale_grid")]
		public ScaleGrid ScaleGrid
		{
			get{return this.mScaleGrid;}
			set
			{
				if(this.mScaleGrid != value)
				{
					this.mScaleGrid = value;
					this.InvalidateView();
				}
			}
		}
		
		/// <summary>
		/// thumb button scalegrid
		/// </summary>
		[Bind("thumb_scale_grid")]
		public ScaleGrid ThumbScaleGrid
		{
			set{if(mThumbButton != null) mThumbButton.ScaleGrid = value;}
		}
		
		/// <summary>
		/// thumb button role size
		/// </summary>
		[Bind("thumb_rect")]
		public Geom2d.Rect ThumbRect
		{
			set{if(this.mThumbRect != value){this.mThumbRect = value; this.InvalidateView();}}
		}

		/// <summary>
		/// scrollbar orientation
		/// </summary>
		[Bind("orientation")]
		public ScrollBarOrientation Orientation
		{
			get
			{
				return this.mOrientation;
			}
			set
			{
				if (this.mOrientation != value)
				{
					this.mOrientation = value;
					this.InvalidateView();
				}
			}
		}

        [Bind("auto_hide")]
        public bool AutoHide
        {
            get { return mAutoHide; }

            set
            {
                if (mAutoHide != value)
                {
                    mAutoHide = value;
                    // Calls SetRange again with the same range so visibility is updated for the
                    // new flag.
                    SetRange(mMinPos, mMaxPos);
                }
            }
        }

        /// <summary>
        /// scrollbar scroll rang
        /// </summary>
        [Bind("range")]
        public string Range
        {
            set
            {
                String[] values = value.Split(';');
                if (values.Length >= 2)
                {
                    float xMin = Convert.ToSingle(values[0]);
                    // Parsed with the current culture, so the decimal separator depends on the
                    // device locale.
                    float xMax = Convert.ToSingle(values[1]);

                    this.SetRange(xMin, xMax);
                }
            }
        }

        /// <summary>
        /// gets thumb image
        /// </summary>
        [Bind("thumb_image")]
        public string ThumbImage
        {
            set { if (mThumbButton != null) mThumbButton.ImageId = value; }
        }

        /// <summary>
        /// gets thumb image colomns
        /// </summary>
        [Bind("thumb_image_cols")]
        public uint ThumbImageCols
        {
            set
            {
                // Assumes the thumb image is already loaded; set thumb_image before this binding.
                if (mThumbButton != null) mThumbButton.Image.Cols = value;
            }
        }

        /// <summary>
        /// Gets or sets thumb rows.
        /// </summary>
        /// <value>The get/set thumb image rows.</value>
        [Bind("thumb_image_rows")]
        public uint ThumbImageRows
        {
            set
            {
                if (mThumbButton != null) mThumbButton.Image.Rows = value;
            }
        }

        /// <summary>
        /// Gets thumb out button element.
        /// </summary>
        /// <value>The get thumb button.</value>
        public ButtonWidget ThumbButton { get { return mThumbButton; } }

		/// <summary>
		/// Gets or sets current position in pixels of ScrollArea.
		/// </summary>
		/// <value>The current position in pixels of ScrollArea.</value>
		public float ScrollPos
		{
		    get { return mPos; }
		    set { SetPos(value); }
		}

		/// <summary>
		/// Gets or sets value between [0,1] .
		/// </summary>
		/// <value>The interpolated value between [0,1] position of ScrollWidget.</value>
		public float ScrollValue
		{
		    get { return mValue; }
		    set
		    {
		        // Setting the current value again is skipped, so no duplicate moved event is
		        // raised.
		        if (mValue != value)
		            SetValue(value);
		    }
		}

		/// <summary>
		/// Gets or sets minimum scroll position in pixels of ScrollArea.
		/// </summary>
		/// <value>The minimum scroll position in pixels of ScrollArea.</value>
		public float MinScrollPos
		{
		    get { return mMinPos; }
		    set
		    {
		        if (mMinPos != value)
		            SetRange(value, mMaxPos);
		    }
		}
		
		/// <summary>
		/// maximum scroll position in pixels of ScrollArea.
		/// </summary>
		public float MaxScrollPos
		{
		    get { return mMaxPos; }
		    set
		    {
		        if (mMaxPos != value)
		            SetRange(mMinPos, value);
		    }
		}

		/// <summary>
		/// Reset the object.
		/// </summary>
		private void _Reset()
		{
			mImageId = string.Empty;
			
			if(mImage != null)
			{
				mImage.Release();
				mImage = null;
			}
			
			mScaleGrid = Gui.ScaleGrid.empty;
			
			mOrientation = ScrollBarOrientation.east;
			
			mValue = 0;
			mMinPos = 0;
			mMaxPos = 100;
			mPos = 0;
			mAutoHide = false;

			// моментально обнуляем делегат.
			moved = null;
		}
		
		protected override void _OnConstructed()
		{
			base._OnConstructed();
			mThumbButton.SetTouchMargin(_touchMargin);
		}
		
		protected override void _OnDestroy()
		{
			base._OnDestroy();
			
			if(mImage != null)
			{
				mImage.Release();
				mImage = null;
			}
			
			this._Reset();
		}
		
		public override void OnUpdateView()
		{
			base.OnUpdateView();
			UpdateIndicator();
		}

		public override void HandleTouch(Touch touch)
		{
			// An empty range gives a zero denominator in CalculateValue, so touches are ignored.
			if (mMinPos == mMaxPos)
				return;
			
			switch (touch.type)
			{
				case TouchType.Begin:
					_touched = true;
					Vector position = touch.position;
					float value = CalculateValue(position);
					// Touching the track jumps the thumb straight to the touch point instead of
					// moving it by steps.
					if (mValue != value)
						ScrollValue = value;
					break;
				case TouchType.Move:
				case TouchType.Hold:
					if (_touched)
					{
						Vector position1 = touch.position;
						float value1 = CalculateValue(position1);
						ScrollValue = value1;
					}
					break;
				case TouchType.End:
					_touched = false;
					break;
			}
		}
		
		/// <summary>
		/// Sets scroll range
		/// </summary>
		/// <param name="theMinPos">The minimum position.</param>
		/// <param name="theMaxPos">The maximum position.</param>
		public void SetRange(float theMinPos, float theMaxPos)
		{
			mMinPos = theMinPos;
			mMaxPos = theMaxPos;
			
			if(mPos > mMaxPos)
			{
				SetPos(mMaxPos);
			}
			else if(mPos < mMinPos)
			{
				SetPos(mMinPos);
			}
			
			// With an empty range the bar stays visible unless AutoHide is set; any real range
			// always shows it.
			if(mMinPos == mMaxPos)
			{
				this.Visible = mAutoHide ? false : true;
				mThumbButton.Visible = mAutoHide ? false : true;
			}
			else
			{
				this.Visible = true;
				mThumbButton.Visible = true;
			}
			
			UpdateValue();
			InvalidateView();
		}
		
		/// <summary>
		/// Sets the current scroll position.
		/// </summary>
		/// <param name="thePos">The new position.</param>
        public void SetPos(float thePos)
        {
            SetPos(thePos, true);
        }
		
		/// <summary>
		/// Sets the current scroll position.
		/// </summary>
		/// <param name="thePos">The new position.</param>
		/// <param name="raiseEvent"><c>true</c> if should raise change event or <c>false</c> otherwise.</param>
		public void SetPos(float thePos, bool raiseEvent)
		{
			//no event
			if(thePos == mPos)
			{
				return;
			}

			mPos = thePos;

			UpdateValue();
			
			if(raiseEvent)
			{
				raiseScrollBarEvent();
			}
		}
		
		/// <summary>
		/// Sets the current scroll position.
		/// </summary>
		/// <param name="thePos">The new position.</param>
        public void SetPosForce(float thePos)
        {
            SetPosForce(thePos, true);
        }
		
		/// <summary>
		/// Sets the current scroll position.
		/// </summary>
		/// <param name="thePos">The new position.</param>
		public void SetPosForce(float thePos, bool raiseEvent)
		{
			// Always recomputes and notifies, even when the position is the same.
			mPos = thePos;
			UpdateValue();
			if(raiseEvent)
			{
				raiseScrollBarEvent();
			}
		}
		
		/// <summary>
		/// Offset position on a specified value.
		/// </summary>
		/// <param name="theValue">The value.</param>
		public void OffsetPos(float theValue)
		{
			SetPos(mPos + theValue);
		}
		
		/// <summary>
		/// Updates the indicator position.
		/// </summary>
		public void UpdateIndicator()
		{
			mThumbButton.Visible = !(mMinPos == mMaxPos);
			
			if(mThumbRect != Geom2d.Rect.Empty)
			{
				mThumbButton.Size = mThumbRect.Size;
			}
			else
			{
				mThumbButton.Size = mThumbButton.Image.FrameSize;	
			}
			
			float w = (Width - _scrollIndent.x * 2);
			float h = (Height - _scrollIndent.y * 2);
			// Clamped only for drawing, so with DisableLimits the thumb stays inside the track
			// while mValue can go past [0,1].
			float tmpValue = mValue;
			
			tmpValue = Math.Min(tmpValue, 1);
			tmpValue = Math.Max(tmpValue, 0);
			
			switch(mOrientation)
			{
				case ScrollBarOrientation.east:
					// The thumb centre moves from half a thumb in to half a thumb from the end,
					// e.g. w=200, thumb 40, value 0.5 puts the centre at 100 plus the indent.
					mIndicatorPosition.x = (mThumbButton.Width / 2) + ((w - mThumbButton.Width) * tmpValue) + _scrollIndent.x;
					mIndicatorPosition.y = Height / 2;
				break;
				case ScrollBarOrientation.north:
					mIndicatorPosition.x = Width / 2;
					// north and west reverse the axis, so value 0 puts the thumb at the far end.
					mIndicatorPosition.y = (mThumbButton.Height / 2) + ((h - mThumbButton.Height) * (1 - tmpValue)) + _scrollIndent.y;
					break;
				case ScrollBarOrientation.west:
					mIndicatorPosition.x = (mThumbButton.Width / 2) + ((w - mThumbButton.Width) * (1 - tmpValue)) + _scrollIndent.x;
					mIndicatorPosition.y = Height / 2;
					break;
				case ScrollBarOrientation.south:
					mIndicatorPosition.x = Width / 2;
					mIndicatorPosition.y = (mThumbButton.Height / 2) + ((h - mThumbButton.Height) * tmpValue) + _scrollIndent.y;
					break;
			}
			
			mThumbButton.Position = mIndicatorPosition - new Vector(mThumbButton.Width / 2, mThumbButton.Height / 2);
		}
		
		/// <summary>
		/// Calculates the value.
		/// </summary>
		/// <returns>The value.</returns>
		/// <param name="thePos">The position.</param>
		private float CalculateValue(Vector thePos)
		{
			float res = 0;
			
			float w = (Width - _scrollIndent.x * 2);
			float h = (Height - _scrollIndent.y * 2);
			
			switch(mOrientation)
			{
				case ScrollBarOrientation.east:
				    // This is the inverse of UpdateIndicator: the touch point becomes the thumb
				    // centre. It divides by zero when the thumb fills the track.
				    res = (thePos.x - _scrollIndent.x - mThumbButton.Width / 2        + 0.5f) / (w - mThumbButton.Width);
					break;
				case ScrollBarOrientation.north:
				    res = (h - thePos.y + _scrollIndent.y - mThumbButton.Height / 2   + 0.5f) / (h - mThumbButton.Height);
					break;
				case ScrollBarOrientation.west:
				    res = (w - thePos.x + _scrollIndent.x - mThumbButton.Width / 2    + 0.5f)  / (w - mThumbButton.Width);
					break;
				case ScrollBarOrientation.south:
				    res = (thePos.y - _scrollIndent.y - mThumbButton.Height / 2       + 0.5f) / (h - mThumbButton.Height);
					break;
			}
			
			return res;
		}
		
        /// <summary>
        /// Sets the value.
        /// </summary>
        /// <param name="theValue">The value.</param>
        protected void SetValue(float theValue)
        {
            SetValue(theValue, true);
        }
		
		/// <summary>
		/// /Sets the value.
		/// </summary>
		/// <param name="theValue">The value.</param>
		protected void SetValue(float theValue, bool raiseEvent)
		{
			mValue = theValue;

			if (!DisableLimits)
			{
				mValue = Math.Min(mValue, 1);
				mValue = Math.Max(mValue, 0);
			}
			
			// Position is rounded to whole pixels from the value, so a later UpdateValue can give
			// a slightly different value.
			mPos = mMinPos + Convert.ToInt32((mMaxPos - mMinPos) * mValue);
			
			this.InvalidateView();
			
			if(raiseEvent)
			{
				raiseScrollBarEvent();
			}
		}
		
		/// <summary>
		/// Updates the  value.
		/// </summary>
		protected void UpdateValue()
		{
			mValue = 0;
			if(mMaxPos != mMinPos)
			{
				// Not clamped here, so a position set outside the range gives a value outside
				// [0,1].
				mValue = (mPos - mMinPos) / (mMaxPos - mMinPos);
			}
			this.InvalidateView();
		}
		
		/// <summary>
		/// Raises the  scroll bar event.
		/// </summary>
		public void raiseScrollBarEvent()
		{
			if(moved != null)
			{
				moved(this);
			}
		}
	}
}
