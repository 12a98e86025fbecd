/*
 * Runs the "minigame_guitar" animation as a progress bar, with a prize chest, an x2 badge and a
 * bubbles layer as sub-symbols. Construction starts the root, x2 and chest symbols playing, trims
 * the view rectangle from the animation's bounds and forces the chest into its "disabled" state.
 * The ShowX2 and ActiveChest setters act only when the value changes, then switch the matching
 * symbol to a labelled segment and play it. A level-of-detail change shows or hides the bubbles.
 */
using Animations;

namespace Gui
{
    using Geom2d;

    [TypeName("flash_guitar")]
    public class FlashGuitarWidget : AnimationProgressbar
    {
        private bool mShowX2;
        private bool mActiveChest;
        /// <summary>
        /// Both paths are looked up again on every use, so a symbol missing from the animation is
        /// silently skipped each time.
        /// </summary>
        private SearchPath mChest = new SearchPath("statecomp_prize", 1);
        private SearchPath mX2 = new SearchPath("statecomp_x2_yellow", 1);

        protected override void _Construct()
        {
            base._Construct();
            Animation = "minigame_guitar";
            NodeForProgress = "progress_prize";
            LodThreshold = Config.GetValue(ConfigParam.LOW_QUALITY_GUITAR_WIDGET_THRESHOLD, 0.9f);
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();
            ResetAnimation();
            if (mAnimation != null)
            {
                ISymbol anchor = mAnimation.FindChild(SearchPath.Root);
                if (anchor != null)
                {
                    anchor.CurrentFrame = 1;
                    anchor.Play();
                }
    
                ISymbol x2 = mAnimation.FindChild(mX2);
                if (x2 != null)
                {
                    x2.Play();
                }

                ISymbol chest = mAnimation.FindChild(mChest);
                if (chest != null)
                {
                    chest.Play();
                }

                Rect rect = mAnimation.GetChildBBoxNoMasks(string.Empty);
                // The first two indents are zero and the other two take 30% and 26% of the height,
                // so a box 100 units high loses 30 and 26 units and keeps 44.
                rect.Deflate(new RectIndent(0.0f, 0.0f, rect.Height * 0.3f, rect.Height * 0.26f));
                ViewRect = rect;
            }
            // Called directly instead of through ActiveChest, because mActiveChest is already
            // false and the setter would do nothing; this applies the "disabled" label at startup.
            DoActivateChest(false);
        }

        public bool ShowX2
        {
            set
            {
                // Setting the same value again does not replay the x2 animation.
                if (mShowX2 != value)
                {
                    DoShowX2(value);
                }
            }
            get
            {
                return mShowX2;
            }
        }

        public bool ActiveChest
        {
            set
            {
                if (value != mActiveChest)
                {
                    DoActivateChest(value);
                }
            }
            get
            {
                return mActiveChest;
            }
        }

        private void DoShowX2(bool value)
        {
            mShowX2 = value;
            if (mAnimation != null)
            {
                ISymbol x2 = mAnimation.FindChild(mX2);
                if (x2 != null)
                {
                    x2.CurLabel = mShowX2 ? "start" : "end";
                    x2.Play(1);
                }
            }
        }

        private void DoActivateChest(bool value)
        {
            mActiveChest = value;
            if (mAnimation != null)
            {
                ISymbol chest = mAnimation.FindChild(mChest);
                if (chest != null)
                {
                    chest.CurLabel = mActiveChest ? "start" : "disabled";
                    // Active chests play with 1 and disabled chests with 0, cast to sbyte.
                    chest.Play((sbyte)(mActiveChest ? 1 : 0));
                }
            }
        }

        protected override void OnLodChange()
        {
            if (mAnimation != null)
            {
                SearchPath bubbles = new SearchPath("progress_prize.bubbles", 1);
                ISymbol bubblesSym = mAnimation.FindChild(bubbles);
                if (bubblesSym != null)
                {
                    // Bubbles stay visible only at Lod 0 or below and are hidden at any higher
                    // level.
                    bubblesSym.Visible = Lod <= 0;
                }
            }
        }
    }
}
