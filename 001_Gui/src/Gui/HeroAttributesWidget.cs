/*
 * Groups four attribute bars, a panel of plus buttons and a set of glow animations. Construction
 * picks a layout prototype from Hint and wires a tap hint on each bar. It also collects glow
 * animations from the glow anchor. SetValues pushes the hero's four stats into the bars against
 * one shared reference value. The button setters find plus buttons whose Tag equals the stat enum
 * name. ShowGrammyAnim runs staggered glow sweeps and then calls a handler.
 */
using Animations;
using System;
using UnityEngine;
using static GameCore;
using Logic;
using Gui.Animation;
using System.Collections.Generic;
using Common;

namespace Gui
{
    [TypeName("hero_attributes")]
    public sealed class HeroAttributesWidget : AnchorWidget
    {
        [BindWidget("strength_bar")]
        private HeroAttributeBarWidget _strengthBar;

        [BindWidget("dexterity_bar")]
        private HeroAttributeBarWidget _dexterityBar;

        [BindWidget("talent_bar")]
        private HeroAttributeBarWidget _talentBar;

        [BindWidget("vitality_bar")]
        private HeroAttributeBarWidget _vitalityBar;

        [BindWidget("glow_anchor")]
        private Widget _glowAnchor;

        [BindWidget("buttons_panel")]
        private Widget _plusButtons;

        private bool _isOwnHero;

        private List<AnimableWidget> _anims = new List<AnimableWidget>();

        public HeroAttributesWidget()
        {
        }
        public Widget PlusButtons
        {
            get { return _plusButtons; }
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            // An unmatched or null Hint falls to the default prototype.
            switch (Hint)
            {
                case "CellsUpgrade":
                    ApplyProto("HeroAttributesWidgetCellsUpgrade");
                    break;
                case "upgrade":
                    ApplyProto("HeroAttributesWidgetUpgrade");
                    break;
                case "UpgradeBig":
                    ApplyProto("HeroAttributesWidgetUpgradeBig");
                    break;
                case "grammy":
                    ApplyProto("HeroAttributesWidgetGrammy");
                    break;
                default:
                    ApplyProto("HeroAttributesWidget");
                    break;
            }
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();

            _initHint(_strengthBar, CharsParam.STRENGTH);
            _initHint(_dexterityBar, CharsParam.DEXTERITY);
            _initHint(_talentBar, CharsParam.TALENT);
            _initHint(_vitalityBar, CharsParam.VITALITY);

            if (_glowAnchor != null)
            {
                foreach (Widget w in _glowAnchor.ChildList)
                {
                    AnimableWidget anim = w as AnimableWidget;
                    // Glow animations are kept in child order, and ShowGrammyAnim addresses them
                    // by that position.
                    if (anim != null && anim.Tag.StartsWith("anim_glow"))
                        _anims.Add(anim);
                }
            }
        }
        /// <summary>
        /// Maps glow positions to stat ids: 0 strength, 1 dexterity, 2 vitality, 3 talent.
        /// </summary>
        static private int[] order = { (int)CharsParam.STRENGTH, (int)CharsParam.DEXTERITY, (int)CharsParam.VITALITY, (int)CharsParam.TALENT };
        /// <summary>
        /// Number of positions; _animateEffect indexes _anims up to COUNT - 1, so four glow
        /// animations are expected.
        /// </summary>
        static private int COUNT = 4;

        public void ShowGrammyAnim(int statType, Action handler)
        {
            if (_anims == null || _anims.Count == 0)
                return;
            // Stays -1 when statType is not in order, which makes the second sweep cover all
            // positions.
            int targetPos = -1;

            for (var i = 0; i < COUNT; i ++)
            {
                if (order[i] == statType)
                {
                    targetPos = i;
                    break;
                }
            }

            // A full sweep starts now and a second sweep up to the target starts after 700 ms.
            // Example: vitality gives targetPos 2, so positions 0, 1 and 2 light at 700, 900 and
            // 1100 ms. The handler runs at 1500 + 2*50 = 1600 ms and then hides the "Grammy" wait
            // form.
            _animateEffect(-1);
            DelayedCall.SetTimeout(() => {
                _animateEffect(targetPos);
            }, 700);

            if (handler != null)
            {
                DelayedCall.SetTimeout(() => {
                    handler();
                    WaitForm.hide("Grammy");
                }, 1500 + targetPos * 50);
            }
        }

        private void _animateEffect(int finalPosition)
        {
            // -1 means sweep every position; otherwise sweep up to and including finalPosition.
            int count = finalPosition >= 0 ? finalPosition + 1 : COUNT;

            for (int i = 0; i < count; ++i)
            {
                // Position 0 starts at once; each later position starts i*200 ms after this call.
                if (i == 0)
                {
                    _anims[i].Visible = true;
                    _anims[i].StartAnimation();
                }
                else
                {
                    // Copies the index because a for-loop variable is shared across iterations, so
                    // the delayed lambdas would otherwise all read its final value.
                    int ii = i;
                    DelayedCall.SetTimeout(() =>
                    {
                        _anims[ii].Visible = true;
                        _anims[ii].StartAnimation();
                    }, ii * 200);
                }
            }
        }

        /// <summary>
        /// Locking hides the matching button entirely; the Tag match is case-sensitive, unlike the
        /// case-insensitive parse in the gym form.
        /// </summary>
        public void SetBtnLock(PointsData.PointStatsType t)
        {
            if (PlusButtons == null)
                return;
            foreach (var widget in PlusButtons.ChildList)
            {
                if ((widget is ButtonWidget) && (widget.Tag == t.ToString()))
                {
                    var btn = widget as ButtonWidget;
                    btn.Visible = false;
                }
            }
        }

        public void SetBtnPlus(PointsData.PointStatsType t)
        {
            if (PlusButtons == null)
                return;
            foreach (var widget in PlusButtons.ChildList)
            {
                if ((widget is ButtonWidget) && (widget.Tag == t.ToString()))
                {
                    var btn = widget as ButtonWidget;
                    btn.SetState(ButtonWidget.State.Normal, false);
                    btn.Visible = true;
                }
            }
        }

        public void SetDisableBtn(PointsData.PointStatsType t)
        {
            if (PlusButtons == null)
                return;
            foreach (var widget in PlusButtons.ChildList)
            {
                if ((widget is ButtonWidget) && (widget.Tag == t.ToString()))
                {
                    var btn = widget as ButtonWidget;
                    btn.SetState(ButtonWidget.State.Disabled, false);
                    btn.Visible = true;
                }
            }
        }

        /// <summary>
        /// All four bars use the same reference value; isOwnHero is stored for the tap hints.
        /// </summary>
        public void SetValues(IHeroBase heroBase, int average, bool isOwnHero, bool showChanges, bool force = false)
        {
            _isOwnHero = isOwnHero;

            _strengthBar.SetValue(heroBase.getStrength(), average, showChanges, force);
            _dexterityBar.SetValue(heroBase.getDexterity(), average, showChanges, force);
            _talentBar.SetValue(heroBase.getTalent(), average, showChanges, force);
            _vitalityBar.SetValue(heroBase.getVitality(), average, showChanges, force);
        }

        void _initHint(HeroAttributeBarWidget bar, CharsParam charParam)
        {
            if (bar != null && bar.hintArea != null)
            {
                // The lambda reads _isOwnHero at tap time, so the latest SetValues call decides
                // the hint.
                bar.hintArea.tapped += (TouchAreaWidget widget) =>
                {
                    HintHelper.showCharacterParamHint(charParam, widget.LastTouchPos, _isOwnHero);
                };
            }
        }
    }
}
