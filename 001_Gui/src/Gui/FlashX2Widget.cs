/*
 * Plays the "minigame_x2_green" animation and sizes its view from the bounds at frame 10. It then
 * rewinds to frame 1 and plays. IsActive switches the root symbol between its "start" and "end"
 * segments, but only when the value changes.
 */
namespace Gui
{
    [TypeName("flash_x2")]
    public class FlashX2Widget : AnimationWidget
    {
        private bool mIsActive;

        protected override void _OnConstructed()
        {
            Animation = "minigame_x2_green";
            base._OnConstructed();
            if (mAnimation != null)
            {
                Animations.ISymbol anchor = mAnimation.FindChild(Animations.SearchPath.Root);
                if (anchor != null)
                {
                    anchor.CurrentFrame = 10;
                    // Update runs after the frame jump so the bounding box reflects frame 10 and
                    // not the previous frame.
                    mAnimation.Update();
                    Geom2d.Rect rect = mAnimation.GetChildBBoxNoMasks(string.Empty);
                    // One vertical indent is the full height, so a box 40 high becomes 80 high.
                    rect.Inflate(new Geom2d.RectIndent(0.0f, 0.0f, rect.Height, 0.0f));
                    ViewRect = rect;
                    // Rewinds and updates before playing, so playback starts from frame 1 after
                    // the measurement.
                    anchor.CurrentFrame = 1;
                    mAnimation.Update();
                    anchor.Play();
                }
            }
        }

        public bool IsActive
        {
            set
            {
                if (mIsActive != value)
                {
                    mIsActive = value;
                    if (mAnimation != null)
                    {
                        Animations.ISymbol anchor = mAnimation.FindChild(Animations.SearchPath.Root);
                        if (anchor != null)
                        {
                            anchor.CurLabel = mIsActive ? "start" : "end";
                            anchor.Play(1);
                        }
                    }
                }
            }
            get
            {
                return mIsActive;
            }
        }
    }
}
