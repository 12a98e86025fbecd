/*
 * A header for the hero info view, showing the name, group label and emblem, class icon, VIP
 * state, and level with exp progress. The group emblem is requested from GameData.getEmblem only
 * when the group id changes, and _OnEmblem swaps the drawn snapshot when the request answers.
 * Tapping the name of a group opens its GroupForm, tapping VIP opens the VIP form for the own
 * hero, and stored-data updates animate exp and level deltas.
 */
using UnityEngine;
using Logic;
using Event = Logic.Event;

namespace Gui.Hud
{
    [TypeName("HeroInfoHeader")]
    public sealed class HeroInfoHeaderWidget : FlyBarWidget
    {
        private const string EXP_LIMIT_STR = "360";
        [BindWidget("name_label")]
        private TextWidget _nameLabel;
        [BindWidget("group_label")]
        private TextWidget _groupLabel;
        [BindWidget("vip_icon")]
        private VipIconWidget _vipIcon;
        [BindWidget("exp_limit_widget")]
        private Widget _expLimitWidget;
        [BindWidget("exp_limit_text")]
        private TextWidget _expLimitText;
        [BindWidget("hint_class")]
        private TouchAreaWidget _classHint;
        [BindWidget("no_vip_label")]
        private TextWidget _noVipLabel;
        [BindWidget("image_icon_class")]
        private ImageWidget _iconClass;
        [BindWidget("vip_button")]
        private ButtonWidget _buttonVip;
        [BindWidget("level_anim")]
        private ValueAnimationWidget _levelAnim;
        [BindWidget("group_label_button")]
        private ButtonWidget _buttonGroupLabel;
        [BindWidget("button_group_emblem")]
        private ButtonWidget _buttonGroupEmblem;
        [BindWidget("group_emblem")]
        private Widget _groupEmblemPlace;
        /// <summary>
        /// The emblem currently drawn. It is destroyed before a new one replaces it.
        /// </summary>
        private ClanEmblemSnapshot _imgEmblem;
        /// <summary>
        /// The group id whose emblem was last requested, or 0 when there is no group.
        /// </summary>
        private int _grId;
        
        public HeroInfoHeaderWidget() : base()
        {
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            ApplyProto("Hud/HeroInfoHeaderWidget");
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();
            _vipIcon.setVipTap(_HandleVipTap);

            _buttonGroupEmblem.pressed += _OnGroupPressed;
            _buttonGroupLabel.pressed += _OnGroupPressed;
 
            _classHint.tapped += _HandleClassHintAreaHold;
            _expLimitWidget.Visible = false;
            _expLimitText.Text = EXP_LIMIT_STR;
        }

        private void _HandleClassHintAreaHold(TouchAreaWidget hintArea)
        {
            HeroData heroData = _HeroData();
            if(heroData == null)
            {
                return;
            }
            StyleHintForm form = Widget.Spawn<StyleHintForm>();
            form.SetHintedPos(hintArea.LastTouchPos);
            form.Init(GameData.getClass(heroData.classID));
        }

        private void _OnGroupPressed(ButtonWidget w)
        {
             // Only positive group ids open a group form.
             if (_heroData != null && _heroData.grId > 0)
                GroupForm.Spawn(_heroData.grId);
        }

        private void _HandleVipTap(TouchAreaWidget hintArea)
        {
            if (this._IsSelfHero())
            {
                Widget.Spawn<VIPForm>();
            }

        }

        protected override void _HandleStoredHeroDataUpdate()
        {
            base._HandleStoredHeroDataUpdate();
            if(_IsSelfHero())
            {
                Logic.StoredHeroData shd = GameData.storedHeroData.getChanges(48);
                if(shd.exp != 0)
                {
                    _ShowChangeAnim(shd.exp);
                }
                if(shd.level != 0)
                {
                    // The level delta is animated separately from exp, through the level animation
                    // widget.
                    _levelAnim.AnimateChange(shd.level);
                }

            }
        }
        protected override void _HandleHintAreaTap(TouchAreaWidget hintArea)
        {
            base._HandleHintAreaTap(hintArea);
            _ShowHint(hintArea);
        }

        protected override void _ShowHint(TouchAreaWidget hintArea)
        {
            base._ShowHint(hintArea);
            if(_IsSelfHero())
            {
                LevelHintForm form = Widget.Spawn<LevelHintForm>();
                form.SetHintedPos(hintArea.LastTouchPos);
                form.Init(_HeroData());
            }
        }

        private void _UpdateName()
        {
            if(_nameLabel == null)
            {
                return;
            }
            HeroData heroData = _HeroData();
            if(heroData == null)
            {
                return;
            }
            _nameLabel.Text = heroData.name;
        }

        private void _UpdateValue()
        {
            HeroData heroData = _HeroData();
            if(heroData != null)
            {
                // The level number is wrapped in size, border and colour formatting and then
                // followed by " LVL".
                _SetValueLabel(FormattedText.getColored(FormattedText.fontBorder(FormattedText.changeFontSize(heroData.lvl.ToString(), 4), false), 0) + " LVL");
                _SetValueProgress((float)heroData.exp / (float)heroData.expNext);
                
                // Other heroes never show the exp-limit marker.
                _expLimitWidget.Visible = _IsSelfHero()? heroData.dexp==0 : false;
                
            }
        }

        private void _UpdateGroup()
        {
            // The emblem area and its button are shown only when the hero belongs to a group.
            _groupEmblemPlace.Visible = _heroData.grId > 0;  
            _buttonGroupEmblem.Visible = _heroData.grId > 0;

            if(_heroData.grId > 0)
            {
                // A request goes out only when the id changes. For example, 12 followed by 12
                // requests once, while leaving the group resets the id to 0, so rejoining group 12
                // requests again.
                if(_grId != _heroData.grId)
                {
                    _grId = _heroData.grId;
                    GameData.getEmblem(_heroData.grId, _OnEmblem);
                }
            }
            else
            {
                _grId = 0;
            }

            // The class icon is centred when there is no group and moves left to make room for the
            // emblem.
            _iconClass.HorzAnchor = _grId == 0 ? WidgetHorzAnchor.Center : WidgetHorzAnchor.Left;
            _groupLabel.Text = Common.TextHelper.truncateTextToWidth(_heroData.gr, (int)_groupLabel.Width, _groupLabel);
        }

        /// <summary>
        /// The emblem callback destroys the previous snapshot, draws a new one from the style,
        /// frame, background and colours in the event owner, and attaches it only if drawing
        /// returned an image.
        /// </summary>
        private bool _OnEmblem(Event evt)
        {
            if(_imgEmblem != null)
            {
                _imgEmblem.Destroy();
                _imgEmblem = null;
            }

            Logic.Group.GroupEmblemData gd = evt.owner as Logic.Group.GroupEmblemData;

            _imgEmblem = Animations.ClanEmblemPhotographer.Instance.DrawImage(
                _groupEmblemPlace.Size,
                HeroClassData.getHeroStyleFromLabel(gd.cl),
                gd.fr, gd.bg, gd.frc, gd.bgc);


            if(_imgEmblem != null)
            {
                _imgEmblem.AttachTo(_groupEmblemPlace);
            }


            return true;
        }

        public override void OnUpdateData()
        {
            base.OnUpdateData();
            _UpdateName();
            _UpdateClass();
            _UpdateValue();
            _UpdateGroup();
            _UpdateVip();
        }
        private void _UpdateClass()
        {                    
            // Uses the same style-to-frame mapping as HeroBarWidget. Unknown styles keep the
            // current frame.
            switch((HeroStyle)_heroData.classID)
            {
                case HeroStyle.Rock:
                {
                    _iconClass.ImageFrame = 1;
                }
                break;
                case HeroStyle.Urban:
                {
                    _iconClass.ImageFrame = 2;
                }
                break;
                case HeroStyle.Club:
                {
                    _iconClass.ImageFrame = 3;
                }
                break;
                case HeroStyle.Karaoke:
                {
                    _iconClass.ImageFrame = 0;
                }
                break;
            }
        }

        private void _UpdateVip()
        {
    
            if(!_IsSelfHero())
            {
                // For another player's hero the VIP button is put into the Normal state.
                _buttonVip.SetState(ButtonWidget.State.Normal, true);
            } 
            // The no-VIP label is shown exactly when the shown hero has no VIP account.
            if(_vipIcon.HasVipAccount(_HeroData()))
            {
                _noVipLabel.Visible = false;
            } else {
                _noVipLabel.Visible = true;
            }  
        }

    }
}
