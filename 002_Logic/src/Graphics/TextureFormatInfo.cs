/*
 * Answers per-format questions about Unity textures: whether a pixel format carries alpha and how
 * many bits one pixel takes, plus texel and byte totals for a whole texture. The static
 * constructor runs Info.Init once for every value of TextureFormat and RenderTextureFormat and
 * stores the results in two arrays indexed by the enum's integer value. Every public method casts
 * a format to int, bounds-checks it against the matching array and reads that entry. Texture2D
 * formats use one table and RenderTexture formats the other, so the same integer means different
 * things depending on the table. TextureByteSize chains TextureSize and PixelBitSize.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Graphics
{
    public class TextureFormatInfo
    {
        /// <summary>
        /// Holds the two facts recorded for one format. A fresh instance reads HasAlpha false and
        /// PixelBitSize 0. Those defaults stay for any format an Init switch has no case for, and
        /// for the enum gaps the static constructor pads over.
        /// </summary>
        private class Info
        {
            public bool HasAlpha;
            public int PixelBitSize;

            /// <summary>
            /// Fills the fields from a fixed table keyed by TextureFormat. PixelBitSize counts bits
            /// per pixel rather than per compressed block, so DXT1's 4 means a 256x256 level costs
            /// 256 * 256 * 4 / 8 = 32768 bytes.
            /// </summary>
            public void Init(TextureFormat format)
            {
                switch (format)
                {
                    case TextureFormat.Alpha8:
                        HasAlpha = true;
                        PixelBitSize = 8;
                        break;
                    case TextureFormat.ARGB4444:
                        HasAlpha = true;
                        PixelBitSize = 16;
                        break;
                    case TextureFormat.RGB24:
                        HasAlpha = false;
                        PixelBitSize = 24;
                        break;
                    case TextureFormat.RGBA32:
                        HasAlpha = true;
                        PixelBitSize = 32;
                        break;
                    case TextureFormat.ARGB32:
                        HasAlpha = true;
                        PixelBitSize = 32;
                        break;
                    case TextureFormat.RGB565:
                        HasAlpha = false;
                        PixelBitSize = 16;
                        break;
                    case TextureFormat.DXT1:
                        HasAlpha = false;
                        PixelBitSize = 4;
                        break;
                    case TextureFormat.DXT5:
                        HasAlpha = true;
                        PixelBitSize = 8;
                        break;
                    case TextureFormat.RGBA4444:
                        HasAlpha = true;
                        PixelBitSize = 16;
                        break;
                    case TextureFormat.BGRA32:
                        HasAlpha = true;
                        PixelBitSize = 32;
                        break;
                    case TextureFormat.PVRTC_RGB2:
                        HasAlpha = false;
                        PixelBitSize = 2;
                        break;
                    case TextureFormat.PVRTC_RGBA2:
                        HasAlpha = true;
                        PixelBitSize = 2;
                        break;
                    case TextureFormat.PVRTC_RGB4:
                        HasAlpha = false;
                        PixelBitSize = 4;
                        break;
                    case TextureFormat.PVRTC_RGBA4:
                        HasAlpha = true;
                        PixelBitSize = 4;
                        break;
                    case TextureFormat.ETC_RGB4:
                        HasAlpha = false;
                        PixelBitSize = 4;
                        break;
                    case TextureFormat.ATC_RGB4:
                        HasAlpha = false;
                        PixelBitSize = 4;
                        break;
                    case TextureFormat.ATC_RGBA8:
                        HasAlpha = true;
                        PixelBitSize = 9;
                        break;
                    // The ATF cases record 0 bits, so PixelBitSize and TextureByteSize report 0
                    // for textures in these formats.
                    case TextureFormat.ATF_RGB_DXT1:
                        HasAlpha = false;
                        PixelBitSize = 0;
                        break;
                    case TextureFormat.ATF_RGBA_JPG:
                        HasAlpha = true;
                        PixelBitSize = 0;
                        break;
                    case TextureFormat.ATF_RGB_JPG:
                        HasAlpha = false;
                        PixelBitSize = 0;
                        break;
                    case TextureFormat.EAC_R:
                        HasAlpha = false;
                        PixelBitSize = 4;
                        break;
                    case TextureFormat.EAC_R_SIGNED:
                        HasAlpha = false;
                        PixelBitSize = 4;
                        break;
                    case TextureFormat.EAC_RG:
                        HasAlpha = false;
                        PixelBitSize = 8;
                        break;
                    case TextureFormat.EAC_RG_SIGNED:
                        HasAlpha = false;
                        PixelBitSize = 8;
                        break;
                    case TextureFormat.ETC2_RGB:
                        HasAlpha = false;
                        PixelBitSize = 4;
                        break;
                    case TextureFormat.ETC2_RGBA1:
                        HasAlpha = true;
                        PixelBitSize = 4;
                        break;
                    case TextureFormat.ETC2_RGBA8:
                        HasAlpha = true;
                        PixelBitSize = 8;
                        break;
                    case TextureFormat.ASTC_RGB_4x4:
                        HasAlpha = false;
                        PixelBitSize = 8;
                        break;
                    case TextureFormat.ASTC_RGB_5x5:
                        HasAlpha = false;
                        PixelBitSize = 5;
                        break;
                    case TextureFormat.ASTC_RGB_6x6:
                        HasAlpha = false;
                        PixelBitSize = 3;
                        break;
                    case TextureFormat.ASTC_RGB_8x8:
                        HasAlpha = false;
                        PixelBitSize = 2;
                        break;
                    case TextureFormat.ASTC_RGB_10x10:
                        HasAlpha = false;
                        PixelBitSize = 1;
                        break;
                    case TextureFormat.ASTC_RGB_12x12:
                        HasAlpha = false;
                        PixelBitSize = 1;
                        break;
                    case TextureFormat.ASTC_RGBA_4x4:
                        HasAlpha = true;
                        PixelBitSize = 8;
                        break;
                    case TextureFormat.ASTC_RGBA_5x5:
                        HasAlpha = true;
                        PixelBitSize = 5;
                        break;
                    case TextureFormat.ASTC_RGBA_6x6:
                        HasAlpha = true;
                        PixelBitSize = 3;
                        break;
                    case TextureFormat.ASTC_RGBA_8x8:
                        HasAlpha = true;
                        PixelBitSize = 2;
                        break;
                    case TextureFormat.ASTC_RGBA_10x10:
                        HasAlpha = true;
                        PixelBitSize = 1;
                        break;
                    case TextureFormat.ASTC_RGBA_12x12:
                        HasAlpha = true;
                        PixelBitSize = 1;
                        break;
                }
            }

            /// <summary>
            /// Same scheme for render-target formats, with full bits per pixel summed over the
            /// channels; ARGBFloat has four 32-bit channels, giving 128.
            /// </summary>
            public void Init(RenderTextureFormat format)
            {
                switch (format)
                {
                    case RenderTextureFormat.ARGB32:
                        HasAlpha = true;
                        PixelBitSize = 32;
                        break;
                    case RenderTextureFormat.Depth:
                        HasAlpha = false;
                        PixelBitSize = 16;
                        break;
                    case RenderTextureFormat.ARGBHalf:
                        HasAlpha = true;
                        PixelBitSize = 64;
                        break;
                    case RenderTextureFormat.RGB565:
                        HasAlpha = false;
                        PixelBitSize = 16;
                        break;
                    case RenderTextureFormat.ARGB4444:
                        HasAlpha = true;
                        PixelBitSize = 16;
                        break;
                    case RenderTextureFormat.ARGB1555:
                        HasAlpha = true;
                        PixelBitSize = 16;
                        break;
                    case RenderTextureFormat.Default:
                        HasAlpha = true;
                        PixelBitSize = 32;
                        break;
                    case RenderTextureFormat.DefaultHDR:
                        HasAlpha = true;
                        PixelBitSize = 64;
                        break;
                    case RenderTextureFormat.ARGBFloat:
                        HasAlpha = true;
                        PixelBitSize = 128;
                        break;
                    case RenderTextureFormat.RGFloat:
                        HasAlpha = false;
                        PixelBitSize = 64;
                        break;
                    case RenderTextureFormat.RGHalf:
                        HasAlpha = false;
                        PixelBitSize = 32;
                        break;
                    case RenderTextureFormat.RFloat:
                        HasAlpha = false;
                        PixelBitSize = 32;
                        break;
                    case RenderTextureFormat.RHalf:
                        HasAlpha = false;
                        PixelBitSize = 16;
                        break;
                    case RenderTextureFormat.R8:
                        HasAlpha = false;
                        PixelBitSize = 8;
                        break;
                    case RenderTextureFormat.ARGBInt:
                        HasAlpha = true;
                        PixelBitSize = 128;
                        break;
                    case RenderTextureFormat.RGInt:
                        HasAlpha = false;
                        PixelBitSize = 64;
                        break;
                    case RenderTextureFormat.RInt:
                        HasAlpha = false;
                        PixelBitSize = 32;
                        break;
                }
            }
        }

        /// <summary>
        /// Lookup table for Texture2D formats, indexed by (int)TextureFormat; its length is one
        /// past the largest enum value.
        /// </summary>
        private static Info[] mTextureFormats;
        /// <summary>
        /// Matching table for RenderTextureFormat, read for RenderTexture objects and for
        /// render-target providers.
        /// </summary>
        private static Info[] mRTextureFormats;
        /// <summary>
        /// Builds both tables once, before any static member of the class is first used, so no
        /// lookup ever sees a null array.
        /// </summary>
        static TextureFormatInfo()
        {
            int[] values = Enum.GetValues(typeof(TextureFormat)) as int[];
            List<Info> info = new List<Info>();
            for (int i = 0; i < values.Length; i++)
            {
                // Pads the list with default Info entries until the enum value is a valid index,
                // so list position equals enum value. For example, values 1 and 4 produce entries
                // 0 to 4, where 0, 2 and 3 keep the false/0 defaults. Enum.GetValues repeats
                // aliased values, and a repeat only re-runs Init on the same entry with the same
                // result.
                while (info.Count <= values[i])
                    info.Add(new Info());
                info[values[i]].Init((TextureFormat)values[i]);
            }
            mTextureFormats = info.ToArray();

            // Same build for render-texture formats, into a separate list so the two index spaces
            // never mix.
            int[] rvalues = Enum.GetValues(typeof(RenderTextureFormat)) as int[];
            List<Info> rinfo = new List<Info>();
            for (int i = 0; i < rvalues.Length; i++)
            {
                while (rinfo.Count <= rvalues[i])
                    rinfo.Add(new Info());
                rinfo[rvalues[i]].Init((RenderTextureFormat)rvalues[i]);
            }
            mRTextureFormats = rinfo.ToArray();
        }

        /// <summary>
        /// A format at or past the end of the table answers false instead of throwing; the
        /// &amp;&amp; short-circuit skips the array read.
        /// </summary>
        public static bool HasAlpha(TextureFormat textureFormat)
        {
            int f = (int)textureFormat;
            return f < mTextureFormats.Length && mTextureFormats[f].HasAlpha;
        }

        public static bool HasAlpha(RenderTextureFormat rtextureFormat)
        {
            int f = (int)rtextureFormat;
            return f < mRTextureFormats.Length && mRTextureFormats[f].HasAlpha;
        }

        /// <summary>
        /// Tries Texture2D first, then RenderTexture. Null and any other Texture subtype fall
        /// through to false, because as yields null for them.
        /// </summary>
        public static bool HasAlpha(UnityEngine.Texture texture)
        {
            Texture2D tex2D = texture as Texture2D;
            if (tex2D != null)
                return HasAlpha(tex2D.format);

            RenderTexture rtex2D = texture as RenderTexture;
            if (rtex2D != null)
                return HasAlpha(rtex2D.format);

            return false;
        }

        /// <summary>
        /// Reads the provider's integer Format through the table that IsRenderTarget selects: a
        /// render target's value is cast to RenderTextureFormat, anything else to TextureFormat. A
        /// null or invalid provider answers false without reading Format.
        /// </summary>
        public static bool HasAlpha(ITextureProvider texture)
        {
            if (texture != null && texture.IsValid)
            {
                if (texture.IsRenderTarget)
                    return HasAlpha((RenderTextureFormat)texture.Format);
                else
                    return HasAlpha((TextureFormat)texture.Format);
            }
            return false;
        }

        /// <summary>
        /// Returns 0 in four cases: null, a texture that is neither Texture2D nor RenderTexture, a
        /// format past the table end, and a format with no table case. Callers multiplying by the
        /// result therefore get 0 rather than an error.
        /// </summary>
        public static int PixelBitSize(UnityEngine.Texture texture)
        {
            Texture2D tex2D = texture as Texture2D;
            if (tex2D != null)
            {
                int f = (int)tex2D.format;
                if (f < mTextureFormats.Length)
                    return mTextureFormats[f].PixelBitSize;
            }
            else
            {
                RenderTexture rtex2D = texture as RenderTexture;
                if (rtex2D != null)
                {
                    int f = (int)rtex2D.format;
                    if (f < mRTextureFormats.Length)
                        return mRTextureFormats[f].PixelBitSize;
                }
            }
            return 0;
        }

        /// <summary>
        /// Counts texels, not bytes. For a Texture2D it adds every mip level after the base; other
        /// textures, including RenderTexture, count only the base level, and null counts 0. For a
        /// 256x64 texture with 9 levels the sum is 16384 + 4096 + 1024 + 256 + 64 + 16 + 4 + 2 + 1
        /// = 21847.
        /// </summary>
        public static int TextureSize(UnityEngine.Texture texture)
        {
            if (texture != null)
            {
                int width = texture.width;
                int height = texture.height;
                int totalSize = width * height;

                if (texture is Texture2D)
                {
                    Texture2D tex2d = texture as Texture2D;
                    for (int i = 1; i < tex2d.mipmapCount; i++)
                    {
                        // Integer division floors each halving; the clamps below stop a thin
                        // texture's short side at 1 while the long side keeps shrinking, so 4x1
                        // becomes 2x1, not 2x0.
                        width /= 2;
                        height /= 2;
                        if (width == 0)
                            width = 1;
                        if (height == 0)
                            height = 1;
                        totalSize += width * height;
                    }
                }
                return totalSize;
            }
            return 0;
        }

        /// <summary>
        /// Multiplies texels by bits before dividing by 8 so sub-byte sizes keep their value. A
        /// one-level 256x256 DXT1 texture gives 65536 * 4 / 8 = 32768, whereas dividing 4 by 8
        /// first would give 0. Integer division drops any leftover bits.
        /// </summary>
        public static int TextureByteSize(UnityEngine.Texture texture)
        {
            return (TextureSize(texture) * PixelBitSize(texture)) / 8;
        }
    }
}
