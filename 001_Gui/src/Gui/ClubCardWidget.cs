/*
 * Shows the player's club card. FullUpdate picks the On or Off page of the switch from the hero's
 * VIP status, fills the name and expiry labels, and then calls CreateSnapshot. CreateSnapshot
 * draws the hero's portrait into the portrait widget only when the switch is on On.
 * DestroySnapshot removes whatever the portrait widget holds, so owners pair it with
 * CreateSnapshot.
 */
using System;
using Gui;
using Logic;
using Logic.ProtocolModels;
using Common;

namespace Gui
{
    [TypeName("club_card")]
    public sealed class ClubCardWidget: Widget
    {
        [BindWidget("hero")]
        private Widget _portrait = null;
        [BindWidget("switch_card")]
        private SwitchWidget _switchCardWidget = null;
        [BindWidget("label_data")]
        private TextWidget _lblName;
        [BindWidget("label_expired")]
        private TextWidget _lblTime;

        /// <summary>
        /// The switch pages are tagged with these member names, so Switch and ActiveTag compare the
        /// strings "On" and "Off", not the numbers.
        /// </summary>
        enum ClubCardStates
        {
            On = 1,
            Off
        }

        public ClubCardWidget()
        {
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            ApplyProto("ClubCardWidget");
        }

        public void CreateSnapshot()
        {
            // All three must hold: the On page is active, a hero exists, and the customizer could
            // unpack it, which fills the customizer.unitData read below.
            if (_switchCardWidget.ActiveTag == ClubCardStates.On.ToString() && GameData.hero != null && GameRender.customizer.unpackUnit(GameData.hero))
            {
                var unitData = GameRender.customizer.unitData;

                // The portrait is framed to the bounding box of the figure's "anims" child.
                Func<Animations.Human, Geom2d.Rect> makeSnapshotRect = delegate(Animations.Human human)
                {
                    return human.GetChildBBox("anims");
                };

                var portrait = Animations.HumanPhotographer.Instance.DrawPortrait(
                    "stand", makeSnapshotRect, _portrait.Size, unitData);

                portrait.AttachTo(_portrait);
            }
        }

        public void DestroySnapshot()
        {
            _portrait.DestroyChilds();
        }

        public void FullUpdate()
        {
            HeroData hero = GameData.hero;
            if (hero != null && hero.isInited() && hero.hasVipAccount())
            {
                _switchCardWidget.Switch(ClubCardStates.On.ToString());      
                _lblName.Text = GameData.hero.name;
                // The acu field is scaled by 1000 before conversion and shown in local time with
                // the day unpadded, e.g. day 5 of month 3 prints as 5.03 followed by the
                // four-digit year.
                _lblTime.Text = LogicSession.UnixTimeToDateTime(hero.acu * 1000).ToLocalTime().ToString("d.MM.yyyy");
            }
            else
            {
                _switchCardWidget.Switch(ClubCardStates.Off.ToString());    
            }
            
            // Runs after the switch is set, so the On check in CreateSnapshot sees the new state.
            CreateSnapshot();
        }
    }
}
