/*
 * A hero portrait cell with a name label whose text and border colors can be bound from
 * attributes. Color setters apply at once when the label is bound, and _OnConstructed reapplies
 * any color that is not clear. Content arrives either directly through setPortraitData, or by
 * requesting hero data in showHeroPortrait and filling the cell in the handler.
 */
using System;
using UnityEngine;
using Common;
using static GameCore;
using Logic;

namespace Gui
{
    [TypeName("hero_portrait_totalizator")]
    public sealed class HeroPortraitTotalizatorWidget : Widget
    {        
        [BindWidget("hero_portrait_widget")]
        private HeroPortraitToteWidget _heroPortrait;

        [BindWidget("label_name")]
        private TextWidget _labelName;

        /// <summary>
        /// Color.clear means "not set", so a deliberately transparent color is never applied at
        /// construction.
        /// </summary>
        private Color _textColor = Color.clear;

        private Color _textBorderColor = Color.clear;

        public HeroPortraitTotalizatorWidget()
        {
        }

        [BindAttribute("text_color")]
        public Color textColor
        {
            get
            {
                return _textColor;
            }
            set
            {
                _textColor = value;
                if (_labelName != null)
                {
                    _labelName.TextColor = textColor;
                }
            }
        }

        [BindAttribute("text_border_color")]
        public Color textBorderColor
        {
            get
            {
                return _textBorderColor;
            }
            set
            {
                _textBorderColor = value;
                if (_labelName != null)
                {
                    _labelName.TextBorderColor = textBorderColor;
                }
            }
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            ApplyProto("HeroPortraitTotalizatorWidget");
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();

            // Setters may run before the label is bound, so stored colors are reapplied here.
            if (textColor != Color.clear)
            {
                _labelName.TextColor = textColor;
            }
            if (textBorderColor != Color.clear)
            {
                _labelName.TextBorderColor = textBorderColor;
            }
        }

        public void clear()
        {
            _labelName.Text = String.Empty;
            _heroPortrait.clear();
        }

        public void setPortraitData(GeometrySnapshot snapshot, string name, int level)
        {
            _heroPortrait.setPortrait(snapshot, false);
            _heroPortrait.setLevel(level);
            // The name is cut to fit the label's current width.
            TextHelper.truncateTextToWidth(name, (int)_labelName.Width, _labelName);
        }

        public void showHeroPortrait(int heroId)
        {
            // The portrait is filled later, when the hero data event reaches HeroPortraitHandler.
            GameData.getHero(heroId, HeroPortraitHandler, true);            
        }

        private bool HeroPortraitHandler(Logic.Event e)
        {
            // The widget may be destroyed before the data arrives; the event is then ignored.
            if (GetAge() == Age.Destroyed)
            {
                return true;
            }
            HeroData hero = e.owner as HeroData;
            _heroPortrait.setPortraitData(hero, hero.GetLevel(), false);
            _heroPortrait.setHeroData(hero);
            TextHelper.truncateTextToWidth(hero.name, (int)_labelName.Width, _labelName);
            // The cell becomes visible only once the hero data has been applied.
            Visible = true;
            return true;
        }
    }
}
