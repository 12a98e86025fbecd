/*
 * Shows a VIP badge in an active or inactive frame for the hero of the enclosing hero form, or for
 * the player's own hero otherwise, and can open a card hint when touched. Each data update finds
 * the hero again before choosing the frame. The hint opens on a tap or on a long hold, chosen once
 * from an attribute at construction, and only for the player's own hero.
 */
using System;
using Logic;

namespace Gui
{
    [TypeName("VipIcon")]
    public sealed class VipIconWidget : AnchorWidget
    {
        [BindWidget("vip_icon_img")]
        private ImageWidget _vipIcon;
        [BindWidget("vip_hint_area")]
        private TouchAreaWidget _hintArea;
        /// <summary>
        /// Read in _OnConstructed, so changing it later does not move the handler.
        /// </summary>
        [BindAttribute("long_tap_hint")]
        private bool _hintOnLongTap;

        [BindAttribute("show_hint")]
        private bool _showHint = true;

        private HeroData _heroData;

        /// <summary>
        /// Values are image frame indices.
        /// </summary>
        enum IconFrame
        {
            Active = 0,
            Inactive
        }

        public VipIconWidget()
        {
        }

        private void _ObtainHero()
        {
            var form = this.FindAncestorByType<Form>();
            if (form != null && form is HeroForm)
            {
                HeroForm heroForm = form as HeroForm;
                _heroData = heroForm.GetHeroData();
            }
            else
            {
                _heroData = GameData.hero;
            }
        }

        /// <summary>
        /// Adds a tap handler alongside any hint handler already attached.
        /// </summary>
        public void setVipTap(Action<TouchAreaWidget> handle)
        {
            _hintArea.tapped += handle;
        }

        private void _HandleHintAreaTap(TouchAreaWidget hintArea)
        {
            if (!_showHint)
                return;
            
            // Hints are shown only for the player's own hero.
            if (_heroData == null || !_IsSelfHero(_heroData))
            {
                return;
            }

            CardHintForm m = Widget.Spawn<CardHintForm>();
            if (m == null)
            {
                return;
            }

            // The hint is placed at the last touch position in the area.
            m.SetHintedPos(hintArea.LastTouchPos);
            m.Init(_heroData);
        }

        private void _UpdateVipIcon()
        {
            if (_vipIcon == null)
            {
                return;
            }

            IconFrame frame = IconFrame.Inactive;
            if (_heroData != null && HasVipAccount(_heroData))
            {
                frame = IconFrame.Active;
            }

            _vipIcon.ImageFrame = (uint)frame;
        }

        /// <summary>
        /// The own hero's status comes from hasVipAccount, another hero's from its acc flag.
        /// </summary>
        public bool HasVipAccount(HeroData hero)
        {
            if (_IsSelfHero(hero))
            {
                return hero.hasVipAccount();
            }

            return hero.acc;
        }

        private bool _IsSelfHero(HeroData hero)
        {
            // Heroes are matched by id against GameData.hero.
            return hero != null && hero.id == GameData.hero.id;
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            ApplyProto("VipIconWidget");
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();
            if (_hintOnLongTap)
            {
                _hintArea.longHold += _HandleHintAreaTap;
            }
            else
            {
                _hintArea.tapped += _HandleHintAreaTap;
            }
        }

        public override void OnUpdateData()
        {
            base.OnUpdateData();

            // The hero is found first, since the frame depends on it.
            _ObtainHero();
            _UpdateVipIcon();
        }
    }
}
