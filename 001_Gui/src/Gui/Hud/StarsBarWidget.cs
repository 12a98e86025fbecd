/*
 * Stars bar whose prototype name includes the widget's Hint. It shows the stored star balance for
 * the player's own hero and hides itself for anyone else. The action button opens the exchange
 * form, a tap on the hint area shows the stars hint, and stored-data updates play a change
 * animation when the star count moved.
 */
using Logic;

namespace Gui.Hud
{
    [TypeName("StarsBar")]
    public sealed class StarsBarWidget : FlyBarWidget
    {
        public StarsBarWidget()
            : base()
        {
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            ApplyProto("Hud/StarsBar" + this.Hint + "Widget");
        }

        protected override void _HandleActionButtonPress(ButtonWidget actionButton)
        {
            base._HandleActionButtonPress(actionButton);
            ExchangeForm.Spawn();
        }
        protected override void _HandleHintAreaTap(TouchAreaWidget hintArea)
        {
            base._HandleHintAreaTap(hintArea);
            _ShowHint(hintArea);
        }

        protected override void _ShowHint(TouchAreaWidget hintArea)
        {
            base._ShowHint(hintArea);

            if (_IsSelfHero())
            {
                HintHelper._starsHintForm(hintArea, _actionButton);
            }
        }


        protected override void _HandleStoredHeroDataUpdate()
        {
            base._HandleStoredHeroDataUpdate();
            
            if (_IsSelfHero())
            {
                // Reads the changes with argument 2; only a nonzero stars delta starts the
                // animation, with 5 passed as its second argument.
                StoredHeroData changes = GameData.storedHeroData.getChanges(2);
                if (changes.stars != 0)
                {
                    _ShowChangeAnim(changes.stars, 5);
                }
            }
        }

        public override void OnUpdateData()
        {
            base.OnUpdateData();

            if (_IsSelfHero())
            {
                this.Visible = true;
                // The balance is formatted to fit the bar's maximum visual length.
                _SetValueLabel(GameRender.FormatAsMoney(GameData.storedHeroData.stars, this.getMaxVisualLength()));
            }
            else
                this.Visible = false;
        }
    }
}
