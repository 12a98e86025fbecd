using System.Globalization;

namespace Animations
{
	/// <summary>
	/// An opaque colour packed as 0xRRGGBB, as the animation data stores colours.
	/// </summary>
	public struct Color32
	{
		public int color_s;

		public Color32(uint rgb)
		{
			color_s = (int)(rgb & 0xFFFFFF);
		}

		/// <summary>
		/// Channels from 0 to 255.
		/// </summary>
		public Color32(int r, int g, int b)
		{
			color_s = ((r & 0xFF) << 16) | ((g & 0xFF) << 8) | (b & 0xFF);
		}

		/// <summary>
		/// Channels from 0 to 1.
		/// </summary>
		public Color32(float r, float g, float b)
			: this(_toByte(r), _toByte(g), _toByte(b))
		{
		}

		private static int _toByte(float value)
		{
			return (int)(UnityEngine.Mathf.Clamp01(value) * 255f + 0.5f);
		}

		public UnityEngine.Color ToUnityColor(float alpha)
		{
			return new UnityEngine.Color(((color_s >> 16) & 0xFF) / 255f, ((color_s >> 8) & 0xFF) / 255f, (color_s & 0xFF) / 255f, alpha);
		}

		public override string ToString()
		{
			return "#" + color_s.ToString("X6");
		}

		/// <summary>
		/// Reads "#RRGGBB", "0xRRGGBB" or a decimal number; the colour is left as it was when the
		/// text is none of these.
		/// </summary>
		public static bool TryParse(string text, ref Color32 color)
		{
			if (string.IsNullOrEmpty(text))
				return false;

			uint value;
			bool ok;
			if (text.StartsWith("#"))
				ok = uint.TryParse(text.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value);
			else if (text.StartsWith("0x") || text.StartsWith("0X"))
				ok = uint.TryParse(text.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value);
			else
				ok = uint.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);

			if (ok)
				color = new Color32(value);
			return ok;
		}
	}
}
