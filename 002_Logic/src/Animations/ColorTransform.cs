/*
 * An RGBA color transform that multiplies a color by a per-channel scale and then adds a
 * per-channel shift. Transforms can be built directly, parsed from a semicolon-separated string,
 * or copied to and from float arrays. They can be chained with Combine and reversed with Invert. A
 * cached "void" flag marks the identity transform, so ApplyTo, Combine and Invert can skip the
 * arithmetic for it.
 */
using System;
using UnityEngine;

namespace Animations
{
	public struct ColorTransform
	{
		/// <summary>
		/// Identity transform with scale 1 and shift 0. The (Color, Color) constructor clears the
		/// void flag, so the static constructor sets it again.
		/// </summary>
		public static readonly ColorTransform VoidTransform = new ColorTransform(new Color(1f, 1f, 1f, 1f), new Color(0f, 0f, 0f, 0f));
		private Color scale;
		private Color shift;
		/// <summary>
		/// Shortcut flag that lets ApplyTo, Combine and Invert skip the math. It is set on
		/// construction, from IsVoid in FromArray and ToArray, and cleared by every setter, even
		/// when the new value is the identity.
		/// </summary>
		private bool mIsVoid;

		static ColorTransform()
		{
			VoidTransform.mIsVoid = true;
		}

		public ColorTransform(Color scale, Color shift)
		{
			this.scale = scale;
			this.shift = shift;
			
			mIsVoid = false;
		}

		/// <summary>
		/// Expects eight ';'-separated floats: scale r,g,b,a and then shift r,g,b,a in 0–255 units.
		/// For example, "1;1;1;0.5;255;0;0;0" gives scale alpha 0.5 and shift red 1. A null string,
		/// a wrong count, or any unparsable part leaves the identity transform.
		/// </summary>
		public ColorTransform(string str)
		{
			scale = new Color(1f, 1f, 1f, 1f);
			shift = new Color(0f, 0f, 0f, 0f);

			mIsVoid = true;
			
			if( str != null )
			{
				string[] dataArray = str.Split(new char[] {';'});
				if( dataArray.Length == 8 )
				{
					float[] indata = new float[8];
					for( int q = 0; q < 8; ++q)
					{
						if( !float.TryParse(dataArray[q], out indata[q]) ) return;
					}
					scale = new Color(indata[0], indata[1], indata[2], indata[3]);
					shift = new Color(indata[4] / 255f, indata[5] / 255f, indata[6] / 255f, indata[7] / 255f);
					
					mIsVoid = false;
				}
				
			}
		}

		/// <summary>
		/// Reads eight floats starting at startId, with shift already in 0–1 units rather than the
		/// 0–255 units the string form uses.
		/// </summary>
		public void FromArray(float[] array, int startId)
		{
			scale.r = array[startId];
			scale.g = array[startId + 1];
			scale.b = array[startId + 2];
			scale.a = array[startId + 3];
			shift.r = array[startId + 4];
			shift.g = array[startId + 5];
			shift.b = array[startId + 6];
			shift.a = array[startId + 7];
			
			mIsVoid = IsVoid;
		}

		public void ToArray(float[] array, int startId)
		{
			array[startId] = scale.r;
			array[startId + 1] = scale.g;
			array[startId + 2] = scale.b;
			array[startId + 3] = scale.a;
			array[startId + 4] = shift.r;
			array[startId + 5] = shift.g;
			array[startId + 6] = shift.b;
			array[startId + 7] = shift.a;
			
			mIsVoid = IsVoid;
		}

		public Color Scale
		{
			get { return scale; }
			set { scale = value; mIsVoid = false; }
		}

		public Color Shift
		{
			get { return shift; }
			set { shift = value; mIsVoid = false; }
		}

		public bool Transparent
		{
			// Both alpha terms are near zero, so every output color gets alpha close to 0.
			get { return Mathf.Abs(this.scale.a) < 0.0001f && Mathf.Abs(this.shift.a) < 0.0001f; }
		}

		public ColorTransform Invert
		{
			get
			{
				// Reversing a void transform gives the same transform back.
				if( mIsVoid ) return this;
				
				// The inverse of c*s+h is c/s - h/s. For example, scale 0.5 and shift 0.2 become
				// scale 2 and shift -0.4, and (c*0.5+0.2)*2-0.4 = c.
				float sr = 1f/scale.r;
				float sg = 1f/scale.g;
				float sb = 1f/scale.b;
				float sa = 1f/scale.a;
				
				Color newScale = new Color(sr,sg,sb,sa);
				Color newShift = (shift*newScale);
				newShift.r = -newShift.r;
				newShift.g = -newShift.g;
				newShift.b = -newShift.b;
				newShift.a = -newShift.a;
	
				return new ColorTransform(newScale,newShift);
			}
		}

		/// <summary>
		/// The result equals this.ApplyTo(transform.ApplyTo(c)), so the argument acts first and the
		/// current transform acts after it.
		/// </summary>
		public void Combine(ColorTransform transform)
		{
			if( transform.mIsVoid ) return;
			else if( this.mIsVoid )
			{
				this.scale = transform.scale;
				this.shift = transform.shift;
				this.mIsVoid = transform.mIsVoid;
				return;
			}
			
			var scale = transform.scale;
			var shift = transform.shift;
			
			// The shift must be updated before the scale, because it uses the old this.scale.
			this.shift.r = shift.r * this.scale.r + this.shift.r;
			this.shift.g = shift.g * this.scale.g + this.shift.g;
			this.shift.b = shift.b * this.scale.b + this.shift.b;
			this.shift.a = shift.a * this.scale.a + this.shift.a;

			this.scale.r *= scale.r;
			this.scale.g *= scale.g;
			this.scale.b *= scale.b;
			this.scale.a *= scale.a;
		}

		public void Combine(float alpha)
		{
			// Only alpha changes, so the final output alpha is multiplied by the given value.
			this.scale.a *= alpha;
			this.shift.a *= alpha;

			mIsVoid = false;
		}

		public Color ApplyTo(Color color)
		{
			if( mIsVoid ) return color;

			return (color * scale) + shift;
		}

		public bool IsVoid
		{
			get
			{
				// A tolerance of 0.0001 counts near-identity values as the identity.
				return Mathf.Abs(this.scale.r - 1f) < 0.0001f && 
						Mathf.Abs(this.scale.g - 1f) < 0.0001f && 
						Mathf.Abs(this.scale.b - 1f) < 0.0001f && 
						Mathf.Abs(this.scale.a - 1f) < 0.0001f && 
						Mathf.Abs(this.shift.r) < 0.0001f && 
						Mathf.Abs(this.shift.g) < 0.0001f && 
						Mathf.Abs(this.shift.b) < 0.0001f && 
						Mathf.Abs(this.shift.a) < 0.0001f;
			}
		}

		public override string ToString()
		{
			float[] colorArray = new float[] { this.scale.r, this.scale.g, this.scale.b, this.scale.a,
												this.shift.r * 255, this.shift.g * 255, this.shift.b * 255, this.shift.a * 255};
			string outStr = string.Empty;
			for( int i = 0; i < 8; ++i)
			{
				// "F" gives two decimals, and a trailing ".00" is dropped, so 255 prints as "255"
				// and 0.5 as "0.50".
				string resStr = colorArray[i].ToString("F");
				if( resStr.EndsWith(".00") )
				{
					resStr = resStr.Substring(0, resStr.Length - 3);
				}
				outStr = outStr +(i == 0 ? string.Empty : ";") + resStr;
			}
			return outStr;
		}

		public override bool Equals(object obj)
		{
			if( obj == null ) return false;
			if( !(obj is ColorTransform) ) return false;

			ColorTransform color = (ColorTransform)obj;

			return this == color;
		}

		public bool Equals(ColorTransform color)
		{
			return this == color;
		}

		public override int GetHashCode()
		{
			return this.scale.GetHashCode() ^ this.shift.GetHashCode();
		}

		/// <summary>
		/// Equality and the hash compare scale and shift only, not the void flag.
		/// </summary>
		public static bool operator==(ColorTransform lhs, ColorTransform rhs)
		{
			return lhs.scale == rhs.scale && lhs.shift == rhs.shift;
		}

		public static bool operator!=(ColorTransform lhs, ColorTransform rhs)
		{
			return lhs.scale != rhs.scale || lhs.shift != rhs.shift;
		}
	}
}
