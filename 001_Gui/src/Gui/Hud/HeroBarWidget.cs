/*
 * A HUD bar for one hero, showing the portrait, name, class icon, level and exp progress, with an
 * exp-limit marker when dexp is zero. Tapping the action area opens the studio for that hero
 * through HaltForm. The hint area shows a level hint, and the class hint area shows a style hint.
 * OnUpdateData refreshes all parts after the base class has resolved the hero.
 */
using System;
using UnityEngine;
using Logic;

namespace Gui.Hud
{
    [TypeName("HeroBar")]
    public sealed class HeroBarWidget : FlyBarWidget
    {
        /// <summary>
        /// The fixed text placed in the exp-limit widget.
        /// </summary>
        private const string EXP_LIMIT_STR = "360";

        [BindWidget("exp_limit_widget")]
        private Widget _expLimitWidget;
        [BindWidget("exp_limit_text")]
        private TextWidget _expLimitText;
        [BindWidget("portrait_area")]
        private Widget _portraitArea;
        [BindWidget("name_label")]
        private TextWidget _nameLabel;
        [BindWidget("image_class")]
        private ImageWidget _classImage;
        [BindWidget("hint_class")]
        private TouchAreaWidget _classHint;
        /// <summary>
        /// One look object reused on each portrait update.
        /// </summary>
        private HeroLook _heroLook = new HeroLook();

        public HeroBarWidget() : base()
        {
        }

        /// <summary>
        /// Wired to the class hint area's tapped event despite its name.
        /// </summary>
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

        private void _UpdatePortrait()
        {
            if(_portraitArea != null)
            {
                // Draws the portrait of the bound hero.
                HeroData heroData = _HeroData();
                if(heroData == null)
                {
                    return;
                }
                _heroLook.setLook(heroData);
                // Old children are cleared before drawing, so if unpacking fails the portrait area
                // is left empty.
                _portraitArea.DestroyChilds();
                if(GameRender.customizer.unpackUnit(heroData))
                {
                    HeroPortraitHelper.DrawHeroPortrait(_portraitArea.Size, GameRender.customizer.unitData, false).AttachTo(_portraitArea);
                }
            }
        }

        private void _UpdateClass()
        {
            if(_classImage == null)
            {
                return;
            }
            HeroData heroData = _HeroData();
            if(heroData == null)
            {
                return;
            }
            // Maps each known style to a frame of the class image. Any other classID leaves the
            // frame unchanged.
            switch((HeroStyle)heroData.classID)
            {
                case HeroStyle.Rock:
                    _classImage.ImageFrame = 1;
                    break;
                case HeroStyle.Urban:
                    _classImage.ImageFrame = 2;
                    break;
                case HeroStyle.Club:
                    _classImage.ImageFrame = 3;
                    break;
                case HeroStyle.Karaoke:
                    _classImage.ImageFrame = 0;
                    break;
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
                _SetValueLabel("LVL " + heroData.lvl.ToString());
                // A ratio of exp to expNext. For example, 250 / 1000 gives 0.25.
                _SetValueProgress((float)heroData.exp / (float)heroData.expNext);
                
                // The limit marker shows only while dexp is zero.
                _expLimitWidget.Visible = heroData.dexp==0;
            }
        }

        protected override void _HandleStoredHeroDataUpdate()
        {
            base._HandleStoredHeroDataUpdate();
            if(_IsSelfHero())
            {
                // An exp delta is animated with the default length of 9.
                Logic.StoredHeroData shd = GameData.storedHeroData.getChanges(48);
                if(shd.exp != 0)
                {
                    _ShowChangeAnim(shd.exp);
                }
            }
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            ApplyProto("Hud/HeroBarWidget");
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();
            if(_classHint != null)
            {
                _classHint.tapped += _HandleClassHintAreaHold;
            }

            // The marker stays hidden until _UpdateValue decides on it.
            _expLimitWidget.Visible = false;
            _expLimitText.Text = EXP_LIMIT_STR;
            
        }

        protected override void _HandleActionAreaTap(TouchAreaWidget actionArea)
        {
            base._HandleActionAreaTap(actionArea);
            HeroData heroData = _HeroData();
            if(heroData != null)
            {
                // The delegate captures the hero held at tap time, and HaltForm.Visualize receives
                // it to open the studio.
                Action act = delegate {
                    StudioForm.Spawn().SetHeroData(heroData);
                };
                HaltForm.Visualize(act);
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
            HeroData heroData = _HeroData();
            if(heroData == null)
            {
                return;
            }
            LevelHintForm form = Widget.Spawn<LevelHintForm>();
            form.SetHintedPos(hintArea.LastTouchPos);
            form.Init(_HeroData());
        }

        public override void OnUpdateData()
        {
            base.OnUpdateData();
            _UpdatePortrait();
            _UpdateName();
            _UpdateClass();
            _UpdateValue();
        }
    }
}
