/*
 * A portrait slot for a battle quest view that wraps a hero portrait, a name label, a speaker sign
 * and a switch. setState and setNormal pick the switch case by the lowercased State name. The
 * other methods forward data to the inner portrait or label.
 */
using System;
using UnityEngine;
using Common;
using static GameCore;
using Logic;

namespace Gui
{
    [TypeName("hero_portrait_battle_quest")]
    public sealed class HeroPortraitBattleQuestWidget : Widget
    {
        /// <summary>
        /// Names are lowercased to select switch cases, so the cases must be named "normal",
        /// "unknown" and "disabled".
        /// </summary>
        public enum State
        {
            Normal,
            Unknown,
            Disabled,
        }

        [BindWidget("switch_portrait")]
        private SwitchWidget _switch;

        [BindWidget("portrait")]
        private HeroPortraitWidget _heroPortrait;

        [BindWidget("image_quest")]
        private ImageWidget _questSpeakerImage;

        [BindWidget("label_name")]
        private TextWidget _labelName;

        public HeroPortraitBattleQuestWidget()
        {
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            ApplyProto("HeroPortraitBattleQuestWidget");
        }

        public void clear()
        {
            // Clearing empties both the name label and the inner portrait.
            setName(String.Empty);
            _heroPortrait.clear();
        }

        public void setPortrait(GeometrySnapshot snapshot)
        {
            _heroPortrait.setPortrait(snapshot, false);
        }

        public void setNormal()
        {
            _switch.Switch(State.Normal.ToString().ToLower());
        }

        public void setData(UnitRenderData heroData)
        {
            _heroPortrait.setHeroData(heroData);
        }

        public void showSpeakerSign(bool show)
        {
            _questSpeakerImage.Visible = show;
        }

        public void setLevel(int level)
        {
            // Unlike the other setters, this one tolerates a missing portrait widget.
            if (_heroPortrait != null)
            {
                _heroPortrait.setLevel(level);
            }
        }

        public void setName(string name)
        {
            _labelName.Text = name;
        }

        public void setState(State state)
        {
            _switch.Switch(state.ToString().ToLower());
        }
    }
}
