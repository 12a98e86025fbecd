/*
 * Hint form built from the "Hint/HintFormWithRules" prototype with a rules button that closes the
 * hint and opens a RulesFormBase for the id given to SetRulesID.
 */
using System;
using Common;
using Logic;
using UnityEngine;

namespace Gui
{
    public class HintFormWithRules : CommonHintForm
    {
        public HintFormWithRules()
            : base()
        {
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();

            ApplyProto("Hint/HintFormWithRules");
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();

            _btnRules.pressed += _buttonHandler;
        }

        void _buttonHandler(ButtonWidget button)
        {
            if (button == _btnRules)
            {
                // The hint is destroyed before the rules form is spawned. Without a SetRulesID
                // call, the id passed is an empty string.
                if (GetAge() == Age.Constructed)
                    Destroy();
                Spawn<RulesFormBase>(_rulesId);
            }
        }

        public void SetRulesID(string id)
        {
            _rulesId = id;
        }

        [BindWidget("button_rules")]
        protected ButtonWidget _btnRules;

        protected string _rulesId = String.Empty;
    }
}
