/*
 * A bar showing the player's own gem count, hidden for other heroes. The button opens the bank, a
 * hint tap shows the gem hint, and stored-data updates animate the change.
 */
using UnityEngine;
using Logic;

namespace Gui.Hud
{
    [TypeName("GemsBar")]
    public sealed class GemsBarWidget : FlyBarWidget
    {
        public GemsBarWidget() : base()
        {
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            // The prototype name is built around the Hint value, so each Hint variant loads its
            // own layout.
            ApplyProto("Hud/GemsBar" + Hint + "Widget");
        }

        protected override void _HandleActionButtonPress(ButtonWidget actionButton)
        {
            base._HandleActionButtonPress(actionButton);
            BankForm.Spawn();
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
                HintHelper._rubinHintForm(hintArea, _actionButton);
            }
        }

        protected override void _HandleStoredHeroDataUpdate()
        {
            base._HandleStoredHeroDataUpdate();
            if(_IsSelfHero())
            {
                // Only a nonzero reals delta is animated, capped at 5 characters.
                Logic.StoredHeroData shd = GameData.storedHeroData.getChanges(64);
                if(shd.reals != 0)
                {
                    _ShowChangeAnim(shd.reals, 5);
                }
            }
        }

        public override void OnUpdateData()
        {
            base.OnUpdateData();
            if(_IsSelfHero())
            {
                Visible = true;
                // The amount is formatted to fit the character count the label width allows.
                _SetValueLabel(GameRender.FormatAsMoney(GameData.storedHeroData.reals, getMaxVisualLength()));
            }
            else
            {
                Visible = false;
            }
        }
    }
}
