/*
 * Drives a clan emblem built from two animations: the emblem itself and a palette animation whose
 * frames and labels encode colour data. Construct instantiates both. Style moves the palette to a
 * style frame and collects the front and back pattern labels. SetPattern sends an emblem part and
 * its palette part to a pattern label and parses that label's colour table from a child symbol's
 * name. SetPalette then tints the emblem's "colorN" symbols with one row of those tables, so the
 * usual order of calls is Construct, then Style, then SetPattern for each side, then SetPalette.
 */
using Geom2d;
using Logic;
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Animations
{
    internal class ClanEmblem : AnimationObject
    {
        public enum RenderMode
        {
            /// <summary>
            /// Flag values, so Both equals 3 and a mode is tested with a bitwise AND.
            /// </summary>
            Front = 0x1,
            Back = 0x2,

            Both = Front | Back
        }

        /// <summary>
        /// Each starts as one empty colour list, so SetPalette(0, 0) before any SetPattern paints
        /// every coloured symbol white.
        /// </summary>
        Color[][] mBackPalette = new Color[][] { new Color[0] };
        Color[][] mFrontPalette = new Color[][] { new Color[0] };
        RenderMode mRenderMode = RenderMode.Both;
        CAnimation mPalette;
        List<Pair<int, string>> mBackColorLabels;
        List<Pair<int, string>> mFrontColorLabels;

        public ClanEmblem()
        {
        }

        public override bool Deconstruct()
        {
            if (mPalette != null)
            {
                mPalette.Clear();
                mPalette = null;
            }
            return base.Deconstruct();
        }

        /// <summary>
        /// Both animations are required, so most members do nothing unless both instantiated.
        /// </summary>
        public override bool IsConstructed
        {
            get 
            { 
                return mPalette != null && base.IsConstructed; 
            }
        }

        public void Construct()
        {
            if (!IsConstructed)
            {
				mAnimation = AniManager.Instantiate("group_emblem");
				mPalette = AniManager.Instantiate("group_emblem_palette");

                Style = HeroStyle.Karaoke;
                // mRenderMode already starts as Both, so on first construction this setter changes
                // nothing, because it only acts on a change.
                CurRenderMode = RenderMode.Both;

                if (mAnimation != null && mPalette != null)
                {
            		OnConstructed();
                }
            }
        }

        public Geom2d.Rect BBox
        {
            get
            {
                return IsConstructed ? mAnimation.FindChild(SearchPath.Root).GetBounds(true) : Geom2d.Rect.Empty;
            }
        }

        public HeroStyle Style
		{
            set
            {
                if (IsConstructed)
                {
                    string styleName = string.Empty;
                    // Values not listed here leave styleName empty before GoToFrame is called.
                    switch (value)
                    {
                        case HeroStyle.Club:
                            styleName = "glamour";
                            break;
                        case HeroStyle.Karaoke:
                            styleName = "karaoke";
                            break;
                        case HeroStyle.Rock:
                            styleName = "rock";
                            break;
                        case HeroStyle.Urban:
                            styleName = "rap";
                            break;
                    }

                    mPalette.GoToFrame(styleName);

                    // The label lists of the palette's style.front and style.back parts define
                    // which patterns SetPattern can select by index.
                    mFrontColorLabels = mPalette.FindChild(new SearchPath("style.front")).Labels.ListAll;
                    mBackColorLabels = mPalette.FindChild(new SearchPath("style.back")).Labels.ListAll;
                }
            }
        }

        public RenderMode CurRenderMode
        {
            get
            {
                return mRenderMode;
            }
            set
            {
                if (IsConstructed && mRenderMode != value)
                {
                    mRenderMode = value;
                    mAnimation.FindChild(new SearchPath("front")).Visible = (mRenderMode & RenderMode.Front) != 0;
                    mAnimation.FindChild(new SearchPath("back")).Visible = (mRenderMode & RenderMode.Back) != 0;
                }
            }
        }

        public int PatternsCount(bool isFront)
        {
            if (IsConstructed)
                return isFront ? mFrontColorLabels.Count : mBackColorLabels.Count;
            else
                return 0;
        }

        /// <summary>
        /// Counts the colour variants parsed for the current pattern of that side, meaning the
        /// first dimension of the parsed table.
        /// </summary>
        public int PaletteSize(bool isFront)
		{
            if (IsConstructed)
			{
                var palette = isFront ? mFrontPalette : mBackPalette;
                if (palette != null)
                    return palette.Length;
			}
			return 0;
		}

        public void SetPattern(bool isFront, int paletteId)
        {
            if (IsConstructed)
            {
                var palette = isFront ? mFrontColorLabels[paletteId] : mBackColorLabels[paletteId];

                var partName = isFront ? "front" : "back";

                mAnimation.GoToFrame(new SearchPath(partName), palette.second);

                mPalette.GoToFrame(new SearchPath("style." + partName), palette.second);
                mPalette.GoToFrame(new SearchPath("style." + partName), palette.second);
                // The colour table is stored as the name of the palette part's first child at the
                // selected frame.
                var paletteElem = mPalette.FindChild(new SearchPath("style." + partName)).GetChild(0);
                var paletteStr = paletteElem.Name;

                var paletteEx = ParsePalette(paletteStr);
                if (isFront)
                    mFrontPalette = paletteEx;
                else
                    mBackPalette = paletteEx;
            }
        }

        public void SetPalette(int frontId, int backId)
        {
            if (IsConstructed)
            {
                Colorize(mFrontPalette[frontId], mBackPalette[backId]);
            }
        }

        private void Colorize(Color[] frontColors, Color[] backColors)
        {
            mAnimation.DoAction(new SymbolAction((symbol, depth) =>
            {
                // Only names of exactly six characters, "color" plus one digit, are tinted; for
                // example color3 gives id 3, which uses index 2, and an id beyond the list gets
                // white.
                if (symbol.Name.StartsWith("color") && symbol.Name.Length == 6)
                {
                    int id = symbol.Name[5] - '0';
                    Color c;
                    // Symbols whose full path starts with "back" use the back colours, and all
                    // others use the front colours.
                    if (symbol.FullName.StartsWith("back"))
                    {
                        c = id <= backColors.Length ? backColors[id - 1] : Color.white;
                    }
                    else
                    {
                        c = id <= frontColors.Length ? frontColors[id - 1] : Color.white;
                    }
                    symbol.CurColorModifier = new ColorModifier(new ColorTransform(c, new Color(0, 0, 0, 0)));
                }
                return true;
            }));
        }

        /// <summary>
        /// The format is "n m" followed by n × m "r;g;b" tokens read with invariant culture; for
        /// example with n = 2, the token at p[2 + 1 × 2 + 0] = p[4] becomes res[0][1], so tokens
        /// are grouped by colour slot and then by variant.
        /// </summary>
        private Color[][] ParsePalette(string palette)
        {
            var p = palette.Split(' ');
            var n = Convert.ToInt32(p[0]);
            var m = Convert.ToInt32(p[1]);
            var res = new Color[n][];
            for (var i = 0; i < n; ++i)
            {
                res[i] = new Color[m];
            }
            for (var no = 0; no < m; ++no)
            {
                for (var c = 0; c < n; ++c)
                {
                    var pal = p[2 + no * n + c];
                    var colors = pal.Split(';');
                    res[c][no] = new Color(Convert.ToSingle(colors[0], CultureInfo.InvariantCulture), Convert.ToSingle(colors[1], CultureInfo.InvariantCulture), Convert.ToSingle(colors[2], CultureInfo.InvariantCulture));
                }
            }
            return res;
        }
    }
}
