/*
 * Shows one training program. Four progress bars show str, dex, vit and talent against the
 * program's max, and an ability slot with its name and level. SetProgram only stores the data.
 * ShowFinished draws everything at once, while SetProgramValues and AnimateAbility draw the bars
 * and the ability separately, and the end of the star effect raises animComplete.
 */
using System;

using Logic;
using Common;
using Animations;
using TweenEngine;
using Audio;


namespace Gui
{

    [TypeName("training_program")]
    public class TrainingProgramWidget : Widget
    {
        [BindWidgetAttribute("label_ability_name")]
        private TextWidget _lblAbilName;

        [BindWidgetAttribute("label_ability_level")]
        private TextWidget _lblAbilLevel;

        [BindWidgetAttribute("abil_slot")]
        private AbilitySlotWidget _abilWidget;

        [BindWidgetAttribute("graph_1")]
        private TrainingProgressBarWidget _strProgress;

        [BindWidgetAttribute("graph_2")]
        private TrainingProgressBarWidget _dexProgress;

        [BindWidgetAttribute("graph_3")]
        private TrainingProgressBarWidget _vitProgress;

        [BindWidgetAttribute("graph_4")]
        private TrainingProgressBarWidget _talProgress;

        private TrainProgramData _program;
        private bool _isFutureResult;
        public event Action<TrainingProgramWidget> animComplete;

        public TrainingProgramWidget() {}

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            // A Hint of "result" picks the result layout, and any other hint picks the regular
            // one.
            if (Hint == "result")
            {
                ApplyProto("TrainingProgramResultWidget");
            }
            else
            {
                ApplyProto("TrainingProgramWidget");
            }
        }
        
        /// <summary>
        /// Nothing is redrawn here. With future set, the slot also gets the "train" hint parameter.
        /// </summary>
        public void SetProgram(TrainProgramData trainProgramData, bool future)
        {
            _program = trainProgramData;
            _isFutureResult = future;
            if (_isFutureResult)
            {
                _abilWidget.AddHintParam("train", true);
            }
        }
        
        public void ShowFinished()
        {
            SetProgramValues();
            _updateAbility();
        }
        
        public void SetProgramValues()
        {
            if (_program != null)
            {
                _strProgress.SetValue(_program.str, _program.max);
                _dexProgress.SetValue(_program.dex, _program.max);
                _talProgress.SetValue(_program.talent, _program.max);
                _vitProgress.SetValue(_program.vit, _program.max);
            }
        }
        
        /// <summary>
        /// The level is the hero's current level of the ability plus one when future is set, so
        /// level 2 shows as 3. Nothing is drawn when protoId is not positive or the proto is
        /// missing.
        /// </summary>
        private void _updateAbility()
        {
            if (_program != null && _program.protoId > 0)
            {
                AbilityProto abilProto = GameData.abilityProto(_program.protoId);
                Ability baseAbil = GameData.findAbility(_program.protoId, -1);
                if (abilProto == null)
                {
                    return;
                }
                int lvl = 0;
                if (baseAbil != null)
                {
                    lvl += baseAbil.lvl;
                }
                if (_isFutureResult)
                {
                    ++lvl;
                }
                if (_lblAbilName != null)
                {
                    _lblAbilName.Text = TextManager.Singleton.ParseAndFormat(abilProto.name);
                }
                if (_lblAbilLevel != null)
                {
                    _lblAbilLevel.Text = TextManager.Singleton.ParseAndFormat("TRAINING_ABILITY_LEVEL", lvl);
                }
                if (_abilWidget != null && abilProto != null)
                {
					if (_isFutureResult)
					{
						// In the future view the slot shows a copy made by Ability.copy with its
						// level raised by one.
						baseAbil = Ability.copy(baseAbil, _program.protoId, GameData.hero.id);
						baseAbil.lvl++;
					}
					_abilWidget.setData(baseAbil);
                }
            }
        }
        
        public Geom2d.Vector GetAbilityPosition()
        {
            return _abilWidget.ScreenPos;
        }
        
        /// <summary>
        /// Redraws the ability first so the star effect plays on the updated slot. Its completion
        /// raises animComplete.
        /// </summary>
        public void AnimateAbility(string sound)
        {
            _updateAbility();
            _abilWidget.startStarEffect(_onAnimComplete);
            if (!string.IsNullOrEmpty(sound))
            {
                SoundManager.PlaySoundCoroutine(sound);
            }
        }
        
        /// <summary>
        /// Clears only the slot and the two labels. The progress bars keep their values until
        /// SetProgramValues runs.
        /// </summary>
        public void Reset()
        {
            _abilWidget.Clear();
            _lblAbilLevel.Text = string.Empty;
            _lblAbilName.Text = string.Empty;
        }
        
        private void _onAnimComplete(AbilitySlotWidget w)
        {
            if (animComplete != null)
            {
                animComplete(this);
            }
        }
    }
}
