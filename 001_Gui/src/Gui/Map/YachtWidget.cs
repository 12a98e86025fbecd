/*
 * Sails a yacht image along a path given as a list of points. The first point is the start
 * position and each later point is an offset added to it. The image is built once as static
 * geometry, and each frame the dynamic transform moves and tilts it from a YachtState. That state
 * is static, so every YachtWidget shares one position. _StartSailing queues a ContinuousInvoke
 * step that moves along one segment at a time; at the end it resets the state and calls
 * _SailCycle, which starts again, so the sailing loops until the widget is destroyed. Slope
 * changes are eased by a separate queued function.
 */
using System;
using UnityEngine;
using Graphics;
using System.Collections.Generic;
using Logic;

namespace Gui.Map
{
	/// <summary>
	/// Progress along the path: origin of the current segment, offset reached within it, tilt as a
	/// y/x slope, index of the segment being sailed, and time spent on it.
	/// </summary>
	internal class YachtState
	{
		public Geom2d.Vector currentOrigin = Geom2d.Vector.Empty;
		public Geom2d.Vector diffProgress = Geom2d.Vector.Empty;
		public float slope = 0f;
		public int diffInd = 0;
		public float time = 0f;
	}
	
	[Gui.TypeName("YachtWidget")]
	public sealed class YachtWidget : CanvasElementWidget, IStaticGeometrySource, IDynamicGeometrySource
	{
		private Graphics.Image _yachtImage = null;
		private Func<bool> _sailFunc = null;
		private Func<bool> _slopeFunc = null;
		
		[BindAttribute("points")]
		string _pointsStr = string.Empty;

		[BindAttribute("image")]
		string _imageId = string.Empty;
		
		[BindAttribute("size")]
		Geom2d.Size _imageSize = Geom2d.Size.Empty;

		List<Geom2d.Vector> _points = new List<Geom2d.Vector>();
		
		public YachtWidget()
		{
		}

		/// <summary>
		/// Static, so all instances share one state, and it is created only by the first instance
		/// that has at least two points.
		/// </summary>
		static YachtState _state = null;
		void IStaticGeometrySource.CreateGeometry(IStaticGeometryBuffer buffer, Animations.Matrix2D transform)
		{
			if (this._yachtImage != null && this._yachtImage.IsValid)
			{
				// The anchor is the image's bottom centre. For a 100x60 image the rect spans from
				// (-50,-60) to (50,0), so rotation pivots at the keel.
				Geom2d.Vector yachtCenter = new Geom2d.Vector(this._imageSize.Width * 0.5f, this._imageSize.Height);
				Geom2d.Rect rect = new Geom2d.Rect(-yachtCenter, this._imageSize);
				buffer.AddImage(rect, this._yachtImage, this._yachtImage.GetFrameRect(0));
			}

		}
		
		/// <summary>
		/// The yacht is drawn at the segment origin plus its progress, rotated by atan(slope)
		/// radians.
		/// </summary>
		void IDynamicGeometrySource.UpdateGeometry(IDynamicGeometryBuffer buffer, Animations.Matrix2D transform)
		{
			if (_state == null)
			{
				return;
			}
			Geom2d.Vector origin = _state.currentOrigin + _state.diffProgress;
			float rotation = Mathf.Atan(_state.slope);
			buffer.SetTransform(transform.Mult(Animations.Matrix2D.Translate(origin)).Mult(Animations.Matrix2D.Rotate(rotation)));
		}
		
		/// <summary>
		/// Reads "x,y;x,y" pairs. Entries without exactly two parts, or with a number that fails to
		/// parse, are skipped. Points are appended, so each call adds to the list.
		/// </summary>
		private void _ParsePoints(string data)
		{
			if (data != null)
			{
				string[] points = data.Split(';');
				for (int i = 0; i < points.Length; i++)
				{
					string[] x_y = points[i].Split(',');
					if (x_y.Length == 2)
					{
						Geom2d.Vector point = Geom2d.Vector.Empty;
						bool xFloat = float.TryParse(x_y[0], out point.x);
						bool yFloat = float.TryParse(x_y[1], out point.y);
						if (xFloat && yFloat)
						{
							_points.Add(point);
						}
					}
				}
			}
		}

		private void _SailCycle()
		{
			_StartSailing(_SailCycle);
		}

		private void _StartSailing(Action onComplete)
		{
			if (GetAge() == Age.Destroyed)
			{
				return;
			}
			
			_StopSailing();

			// Each frame it moves along the current segment. Past the last segment it resets,
			// calls onComplete, and removes itself by returning false.
			_sailFunc = delegate()
			{
				if (_state.diffInd >= _points.Count)
				{
					_resetState();
					if (onComplete != null)
					{
						onComplete();
					}
					
					return false;
				}
				
				Geom2d.Vector diff = _points[_state.diffInd];
				// The slope is the segment's y/x. A change starts an eased tilt from the current
				// slope.
				float newSlope = diff.y / diff.x;
				if (newSlope != _state.slope)
				{
					_SmoothSlope(newSlope - _state.slope);
				}
				
				_state.time += UnityEngine.Time.smoothDeltaTime;
				// The segment takes magnitude/10 seconds. For a segment of length 50, progress is
				// time/5, so it is complete after 5 s.
				float progress = UnityEngine.Mathf.Clamp01(_state.time / diff.Magnitude() * 10);
				_state.diffProgress = diff * progress;
				
				bool ready =  progress >= 1;
				if (ready)
				{
					_state.diffInd++;
					// The finished segment is folded into the origin, so the next offset starts
					// where this one ended.
					_state.currentOrigin = _state.currentOrigin + _state.diffProgress;
					_state.diffProgress = Geom2d.Vector.Empty;
					_state.time = 0;
				}

				return true;
			};
			
			ContinuousInvoke.Enqueue(_sailFunc);
		}
		
		private void _resetState()
		{
			_state.currentOrigin = _points[0];
			// Index 1 is the first offset, because index 0 is the start position.
			_state.diffInd = 1;
			_state.slope = 0.0f;
			_state.diffProgress = Geom2d.Vector.Empty;
			_state.time = 0;
		}
		
		/// <summary>
		/// Moves the slope by delta in fixed steps of delta/50, one per invocation, so the change
		/// finishes after about 50 steps. It stops when the accumulated progress is within 0.01 of
		/// delta.
		/// </summary>
		private void _SmoothSlope(float delta)
		{
			_StopSloping();
			
			float progress = 0;
			float startFrom = _state.slope;
			
			_slopeFunc = delegate()
			{
				progress += delta / 50.0f;
				
				_state.slope = startFrom + progress;
				
				bool ready = Mathf.Abs(progress - delta) < 0.01;
					
				return !ready;
			};
			
			ContinuousInvoke.Enqueue(_slopeFunc);
		}
		
		private void _StopSloping()
		{
			if (_slopeFunc != null)
			{
				ContinuousInvoke.Dequeue(_slopeFunc);
				_slopeFunc = null;
			}
		}
		
		private void _StopSailing()
		{
			if (_sailFunc != null)
			{
				ContinuousInvoke.Dequeue(_sailFunc);
				_sailFunc = null;
			}
		}
		
		protected override void _OnConstructed()
		{
			base._OnConstructed();

			this._LoadImage();
			
			_ParsePoints(_pointsStr);
			
			// With fewer than two points there is no segment to sail, so no state is created and
			// no sailing starts.
			if (_points.Count < 2)
			{
				return;
			}
			
			if (_state == null)
			{
				_state = new YachtState();
				
				_resetState();
			}
			
			_SailCycle();
		}
		
		protected override void _OnDestroy()
		{	
			this._FreeImage();
			
			_StopSailing();
			
			_StopSloping();
			
			base._OnDestroy();	
		}

		private void _FreeImage()
		{
			if (this._yachtImage == null)
			{
				return;
			}
			
			this._yachtImage.Release();
			this._yachtImage = null;
		}

		private void _LoadImage()
		{
			if (this._yachtImage != null)
			{
				return;
			}
			
			if (!String.IsNullOrEmpty(this._imageId))
			{
				this._yachtImage = ResourceManager.Singleton.GetImage(this._imageId);		
			}
		}
		
	}
}
