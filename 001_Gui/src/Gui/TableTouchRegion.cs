/*
 * Touch mask built from a texture's alpha. The texture is reduced to a width-by-height table whose
 * cells hold alpha in steps of 5, and touch points in texture pixels are looked up in it. ToBase64
 * and the string constructor save and restore the table as "width height textureWidth
 * textureHeight base64".
 */
using System;
using Common;
using UnityEngine;
using Geom2d;

namespace Gui
{
	public class TableTouchRegion : ITouchRegion
	{
		private int mWidth;
		private int mHeight;

		private int mVirtualWidth;
		private int mVirtualHeight;

		private byte[] mTable;

		public TableTouchRegion(Texture2D texture, int width, int height)
		{
			mWidth = width;
			mHeight = height;
			mVirtualWidth = texture.width;
			mVirtualHeight = texture.height;

			mTable = new byte[mWidth * mHeight];

			Color[] pixels = texture.GetPixels();

			int[] counts = new int[100];

			// Each cell covers texture pixels wl..wh-1 by hl..hh-1 and stores their most frequent
			// quantized alpha. For example, a 100-pixel-wide texture with width 10 gives cell 3
			// the columns 30 to 39. Alpha 1 gives 255/5+0.5, which is 51, so indices stay within
			// counts.
			for (int w = 0; w < mWidth; w++)
			{
				int wl = (mVirtualWidth * w) / mWidth;
				int wh = (mVirtualWidth * (w + 1)) / mWidth;

				for (int h = 0; h < mHeight; h++)
				{
					int hl = (mVirtualHeight * h) / mHeight;
					int hh = (mVirtualHeight * (h + 1)) / mHeight;

					for (int vw = wl; vw < wh; vw++)
					{
						for (int vh = hl; vh < hh; vh++)
						{
							int index = (int)(pixels[vw + texture.width * vh].a * 255 / 5 + 0.5f);
							counts[index]++;
						}
					}

					int maxIndex = 0;
					int maxCount = counts[0];
					for (int i = 1; i < counts.Length; i++)
					{
						if (counts[i] > maxCount)
						{
							maxIndex = i;
							maxCount = counts[i];
						}

						// Counts are zeroed during the max search so the next cell starts from
						// zero; ties keep the lower value.
						counts[i] = 0;
					}
					counts[0] = 0;

					mTable[w + mWidth * h] = (byte)maxIndex;
				}
			}
		}

		public TableTouchRegion(string data)
		{
			string[] tokens = data.Split(' ');

			mWidth = System.Convert.ToInt32(tokens[0]);
			mHeight = System.Convert.ToInt32(tokens[1]);
			mVirtualWidth = System.Convert.ToInt32(tokens[2]);
			mVirtualHeight = System.Convert.ToInt32(tokens[3]);

			mTable = Base64.Unpack<byte>(tokens[4]);
		}

		public string ToBase64()
		{
			string res = mWidth + " " + mHeight + " " + mVirtualWidth + " " +
				mVirtualHeight + " ";

			res += Base64.Pack(mTable);

			return res;
		}

		public byte ValueAt01(Vector pos)
		{
			int tx = (int)(pos.x * mWidth);
			// Y is flipped before the lookup. The flat index is then clamped, so an out-of-range
			// point still reads some cell.
			int ty = (int)((1.0f - pos.y) * mHeight);
			int index = tx + mWidth * ty;
			index = Mathf.Clamp(index, 0, mTable.Length - 1);
			return (byte)(mTable[index] * 5);
		}

		public bool IsOpaque(Geom2d.Vector touchPos)
		{
			return ValueAt(touchPos) > 0;
		}

		public byte ValueAt(Geom2d.Vector touchPos)
		{
			return ValueAt01(new Vector(touchPos.x / mVirtualWidth, touchPos.y / mVirtualHeight));
		}
	}
}
