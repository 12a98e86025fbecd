/*
 * Map icon for an available battle quest that can show a hero portrait in its hero area, hiding
 * the fallback hero image whenever that area holds any child.
 */
namespace Gui.Map
{
    public sealed class AvailableBattleQuestIcon : QuestIconWidget
    {
        [BindWidget("hero_area")]
        private AnchorWidget _heroArea;
        [BindWidget("hero_image")]
        private ImageWidget _heroImage; 

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();

            ApplyProto("Map/AvailableBattleQuestIcon");
        }

        public override void OnUpdateState()
        {
            base.OnUpdateState();

            var show = true;
            if (_heroArea != null)
            {
                // With no hero area bound, the fallback image stays visible.
                show = (_heroArea.ChildCount < 1);
            }
            if (_heroImage!=null)
            {
                _heroImage.Visible = show;
            }
        }

        public void SetPortrait(GeometrySnapshot heroPortrait)
        {
            // The icon takes ownership of the portrait, so when there is nowhere to attach it, it
            // is destroyed here.
            if (_heroArea == null)
            {
                if (heroPortrait != null)
                {
                    heroPortrait.Destroy();
                }
                return;
            }

            // Removes any earlier portrait so the area holds at most one; a null portrait leaves
            // it empty, and the next state update shows the fallback image again.
            _heroArea.DestroyChilds();
            
            if (heroPortrait != null)
            {
                heroPortrait.AttachTo(_heroArea);
                heroPortrait.HorzAnchor = WidgetHorzAnchor.Center;
            }
            InvalidateView();
        }

		public void EnableTaskQuestAnim ()
		{

		}
    }
}
