/*
 * Draws the studio room background, choosing its image frame from the class of the hero shown by
 * the enclosing HeroForm on each data update.
 */
using System;
using UnityEngine;

using Logic;

namespace Gui
{
    [TypeName]
    public sealed class StudioRoom : ImageWidget
    {
        public StudioRoom()
        {
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();

            ApplyProto("StudioRoom");
        }

        public override void OnUpdateData()
        {
            base.OnUpdateData();

            SetBackgroundStyle(GetHeroStyle());
        }

        private HeroStyle GetHeroStyle()
        {
            HeroStyle Style = HeroStyle.None;

            HeroForm Form = this.FindAncestorByType<HeroForm>();

            if(Form != null)
            {
                HeroData Hero = Form.GetHeroData();

                if(Hero != null && Hero.isInited())
                {
                    // classID is cast straight to HeroStyle; with no form or an uninitialized
                    // hero, the style stays None.
                    Style = (HeroStyle)Hero.classID;
                }
            }

            return Style;
        }

        private void SetBackgroundStyle(HeroStyle Style)
        {
            int StyleID = (int)Style;
            // The frame is the style value minus one, floored at 0: classID 3 gives frame 2, and 0
            // or less gives frame 0.
            this.ImageFrame = (uint)Math.Max(0, StyleID - 1);
        }
    }
}
