/*
 * ScaleGrid holds the four edge indents of a nine-slice style grid, the design size they were
 * measured against, and a hollow-center switch. Parse builds it from an "@"-separated string.
 * ToRectIndent turns it into a RectIndent, either unchanged or rescaled to a target size. Equality
 * and hashing use the indents and size only, so hollowCenter takes no part in comparison.
 */
using Geom2d;

namespace Gui
{
	public struct ScaleGrid : System.IEquatable<ScaleGrid>
	{
		public float left, right, top, bottom;
		public Vector size;
		public bool hollowCenter;
		
		/// <summary>
		/// The all-zero default value, returned by Parse whenever the input cannot be read.
		/// </summary>
		public static readonly ScaleGrid empty = default(ScaleGrid);
		
		/// <summary>
		/// Parses the value.
		/// </summary>
		/// <returns>The value.</returns>
		/// <param name="value">Format: indent@size[@hollowCenter]</param>
		public static ScaleGrid Parse(string value)
		{
			var result = ScaleGrid.empty;
			if(string.IsNullOrEmpty(value))
			{
				Log.e("Failed to parse value: Value is empty");
				return result;
			}
			
			var values = value.Split('@');
			// At least an indent part and a size part are required, so a string with no "@" is
			// rejected.
			if(values.Length == 1)
			{
				Log.e("Failed to parse \"{0}\": Invalid format");
				return result;
			}
			
			var indent = RectIndent.Parse(values[0]);
			var size = Vector.Parse(values[1]);
			result.left = indent.left;
			result.right = indent.right;
			result.top = indent.top;
			result.bottom = indent.bottom;
			result.size = size;
			
			// The third part is optional; when it is absent or not a valid bool, hollowCenter
			// stays false.
			if(values.Length >= 3)
			{
				var hollowCenter = false;
				if(bool.TryParse(values[2], out hollowCenter))
				{
					result.hollowCenter = hollowCenter;
				}
			}
			
			return result;
		}
		
		/// <summary>
		/// Scales each indent by the ratio of the requested size to the stored design size,
		/// horizontally for left/right and vertically for top/bottom. For example, left 10 with
		/// design width 100 and requested width 200 gives x = 2 and left 20.
		/// </summary>
		public RectIndent ToRectIndent(Vector size)
		{
			var x = 1f;
			var y = 1f;
			// With no design size recorded, both factors stay 1 and the indents are returned as
			// stored.
			if(this.size != Vector.Empty)
			{
				x = size.x / this.size.x;
				y = size.y / this.size.y;
			}
			
			return new RectIndent(this.left * x, this.right * x, this.top * y, this.bottom * y);
		}
		
		public RectIndent ToRectIndent()
		{
			return new RectIndent(this.left, this.right, this.top, this.bottom);
		}
		
		#region Comparison
		
		public override int GetHashCode()
		{
			return left.GetHashCode() ^ right.GetHashCode() ^ top.GetHashCode() ^ bottom.GetHashCode() ^ size.GetHashCode();
		}
		
		public bool Equals(ScaleGrid other)
		{
			return left == other.left
				&& right == other.right
				&& top == other.top
				&& bottom == other.bottom
				&& size == other.size;
		}
		
		public override bool Equals(object obj)
		{
			return obj is ScaleGrid && Equals((ScaleGrid)obj);
		}
		
		public static bool operator==(ScaleGrid lhs, ScaleGrid rhs)
		{
			return lhs.Equals(rhs);
		}
		
		public static bool operator!=(ScaleGrid lhs, ScaleGrid rhs)
		{
			return !lhs.Equals(rhs);
		}
		
		#endregion
	}
}
