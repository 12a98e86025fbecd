/*
 * Runs the "style_select" animation, which shows four style bars with their localized titles.
 * During the drop-in intro, rollovers are only recorded. A command on the last frame of the "anim"
 * child ends the intro and highlights the recorded bar. The first Update in which the title text
 * symbols exist replaces them with the localized names. Bar ids 0 to 3 index both barNames and
 * mLocalizedNames.
 */
using UnityEngine;
using Gui;

namespace Animations
{
    class StyleSelector : AnimationObject
    {
        public StyleSelector()
            : base()
        {
        }

        /// <summary>
        /// The order sets the bar ids; the names also build the symbol paths
        /// "anim.style_&lt;name&gt;", and the 1-based id builds the highlight and title symbol
        /// names.
        /// </summary>
        private static string[] barNames = new string[]
        {
            "karaoke",
            "rock",
            "rap",
            "glamour"
        };

        private static int barsCount = barNames.Length;

        public int CurrentBarId
        {
            get
            {
                return mCurrentBarId;
            }
        }

        public void Construct()
        {
            if (IsConstructed)
            {
                Deconstruct();
            }

            mAnimation = AniManager.Instantiate("style_select");
            mAnimation.Play(1, true);

            for (int i = 0; i < barsCount; ++i)
            {
                // Titles default to the internal names, so a LocalizeText call made before
                // Construct is overwritten here.
                mLocalizedNames[i] = barNames[i];
            }

            mCurrentBarId = -1;
            mDropDownStage = true;
            mTextInitialized = false;

            const string eventPath = "anim";

            SearchPath sp = new SearchPath(eventPath, 1);

            ISymbol symb = mAnimation.FindChild(sp);

            if (symb != null)
            {
                // The end of the intro is the last frame of the "anim" child.
                mAnimation.AttachCommand(sp, symb.TotalFrames, new CommandRTDelegate
                    (
                        delegate(ISymbol symbol)
                        {
                            EndDropdownStage();
                            return true;
                        }
                    )
                );

                // Click sounds fire on frames 5, 10, 15 and 20 of the intro.
                for (int i = 1; i <= 4; ++i)
                {
                    mAnimation.AttachCommand(sp, 0 + i * 5, new CommandRTDelegate
                        (
                            delegate(ISymbol symbol)
                            {
                                Audio.SoundManager.PlayRandomClickSound();
                                return true;
                            }
                        )
                    );
                }
            }

        }

        public override bool Deconstruct()
        {
            bool deconstructed = base.Deconstruct();

            if (deconstructed)
            {
            }

            return deconstructed;
        }

        /// <summary>
        /// Takes effect only if called before Update has put the titles in place.
        /// </summary>
        public void LocalizeText(string karaoke, string rock, string rap, string glamour)
        {
            mLocalizedNames[0] = karaoke;
            mLocalizedNames[1] = rock;
            mLocalizedNames[2] = rap;
            mLocalizedNames[3] = glamour;
        }

        /// <summary>
        /// Clamps out-of-range ids, so -3 becomes 0 and 7 becomes 3. The id is recorded even during
        /// the intro, and EndDropdownStage replays it then.
        /// </summary>
        public void RollOver(int barId)
        {
            if (barId < 0)
            {
                barId = 0;
            }

            if (barId >= barsCount)
            {
                barId = barsCount - 1;
            }

            mCurrentBarId = barId;

            if (mDropDownStage)
            {
                return;
            }

            if (mAnimation != null)
            {
                // Clears every highlight first, so at most one bar stays highlighted.
                RollOut();

                mAnimation.GoToFrame(new Animations.SearchPath("anim.style_" + barNames[barId], 1), "highlight");
                mAnimation.Play(new Animations.SearchPath("anim.style_" + barNames[barId], 1), 1, true);

                mAnimation.GoToFrame(new Animations.SearchPath("highlight_rmk_" + (barId + 1) + "__C32", 1), "highlight");
            }
        }

        public void RollOut()
        {
            if (mAnimation != null)
            {
                for (int i = 0; i < barsCount; ++i)
                {
                    mAnimation.GoToFrame(new Animations.SearchPath("anim.style_" + barNames[i], 1), "normal");
                    mAnimation.GoToFrame(new Animations.SearchPath("highlight_rmk_" + (i + 1) + "__C32", 1), "normal");
                }
            }
        }

        /// <summary>
        /// Unlike RollOver, an out-of-range id here gives an empty string instead of being clamped.
        /// </summary>
        public string BarName(int barId)
        {
            if (barId < 0 || barId >= barsCount)
            {
                return string.Empty;
            }

            return barNames[barId];
        }

        public override void Update()
        {
            base.Update();
            // Retries on each Update until a title symbol exists. Every bar found in that same
            // pass gets its text, and the pass is then never repeated.
            if (!mTextInitialized)
            {
                for (int i = 0; i < barsCount; ++i)
                {
                    string sPath = "anim.style_" + barNames[i] + ".anim_text";
                    string sTextName = ".textid_intro_title" + (i + 1);

                    if (mAnimation.IsExists(new SearchPath(sPath + sTextName, 1)))
                    {
                        Gui.FormattedText text = new Gui.FormattedText(mLocalizedNames[i]);
                        text.WordWrap = false;
                        text.DefaultFont = Gui.ResourceManager.Singleton.GetFont("tahoma_bold_18_smooth");
                        // Passes no flip, a scale of 1 and a vertical shift of -4.
                        ReplaceText(sPath, sTextName, text, false, 1.0f, -4.0f);
                        text.Clear();
                        mTextInitialized = true;
                    }
                }
            }
        }

        /// <summary>
        /// Renders the text into image rects centered on the origin. It takes the target symbol's
        /// transform with its scale multiplied by the custom scale, then moves it to the center of
        /// the symbol's text box, dividing the offset by that scale. It can mirror it horizontally,
        /// and adds the result as a new child animation under sPath. The pooled list is returned to
        /// the pool at the end.
        /// </summary>
        private void ReplaceText(string sPath, string sTextName, Gui.FormattedText text, bool flip, float fCustomScale, float fCustomShiftY)
        {
            if (mAnimation != null)
            {
                Geom2d.Size s = text.GetTextSize();

                SearchPath sp = new SearchPath(sPath + sTextName, 1);

                ISymbol symb = mAnimation.FindChild(sp);

                ITextSymbol ts = symb.GetTextInterface;

                Matrix2D symbmat = symb.Transform;

                float customScaleX = symbmat.m00;
                float customScaleY = symbmat.m11;

                customScaleX *= fCustomScale;
                customScaleY *= fCustomScale;

                symbmat.SetScale(customScaleX, customScaleY);

                System.Collections.Generic.List<Graphics.ImageRect> imList = ListPool<Graphics.ImageRect>.Instance.Allocate();
                // The 10000 by 10000 box lets the text lay out without a practical size limit.
                text.PushToSequence(imList, new Geom2d.Rect(-s.Width / 2, -s.Height / 2, 10000.0f, 10000.0f));
                symbmat = symbmat.Mult(Matrix2D.Translate(ts.TextBoxWidth * 0.5f / customScaleX, (ts.TextBoxHeight * 0.5f + fCustomShiftY) / customScaleY));

                if (flip)
                {
                    symbmat.AddScaleRight(-1, 1);
                }
                CAnimation anim = CAnimation.ImageList2Animation(imList, symbmat);

                mAnimation.AddChildTo(new SearchPath(sPath, 1), false, anim, false);

                ListPool<Graphics.ImageRect>.Instance.Free(ref imList);
            }
        }

        /// <summary>
        /// Called by the frame command at the end of the intro; a recorded id of -1 means no
        /// rollover happened.
        /// </summary>
        private void EndDropdownStage()
        {
            mDropDownStage = false;
            if (mCurrentBarId != -1)
            {
                RollOver(mCurrentBarId);
            }
        }

        private int mCurrentBarId;
        private string[] mLocalizedNames = new string[barsCount];
        private bool mDropDownStage = false;
        private bool mTextInitialized = false;
    }
}
