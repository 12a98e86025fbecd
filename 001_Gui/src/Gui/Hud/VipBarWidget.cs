/*
 * Hud bar that shows VIP status for a hero. For the player's own hero it shows the remaining
 * premium time; for another hero it shows a VIP title or hides itself. Its action button opens the
 * VIP form and is shown only for the player's own hero. Tapping the hint area opens a card hint
 * about that hero.
 */
using System;
using Common;
using Logic;

namespace Gui.Hud
{
  [TypeName("VipBar")]
  public sealed class VipBarWidget : FlyBarWidget
  {
    public VipBarWidget() : base()
    {
    }

    protected override void _ConstructHierarchy()
    {
      base._ConstructHierarchy();
      ApplyProto("Hud/VipBarWidget");
    }

    protected override void _HandleActionButtonPress(ButtonWidget actionButton)
    {
      base._HandleActionButtonPress(actionButton);
      Form.Spawn<VIPForm>();
    }

		protected override void _HandleHintAreaTap(TouchAreaWidget hintArea) {
			base._HandleHintAreaTap(hintArea);
			_ShowHint(hintArea);
		}

    protected override void _ShowHint(TouchAreaWidget hintArea)
    {
      base._ShowHint(hintArea);

			if (_IsSelfHero()) {
				CardHintForm cardHintForm = Form.Spawn<CardHintForm>();
				cardHintForm.SetHintedPos(hintArea.LastTouchPos);
				cardHintForm.Init(Logic.GameData.hero);
			}
    }

    public override void OnUpdateState()
    {
      base.OnUpdateState();

      // The button needs the bar to be enabled, a bound hero, and that hero's id to equal the
      // player's own.
      bool btnVisible = _enabled && _heroData != null && _heroData.id == Logic.GameData.hero.id;

      _actionButton.Visible = btnVisible;
    }

    public override void OnUpdateData()
    {
      base.OnUpdateData();

      var heroData = _HeroData();
      if (heroData != null)
      {
				if (_IsSelfHero()) { // own hero
					// label
					TimeSpan difference = LogicSession.UnixTimeToDateTime(Logic.GameData.hero.acu * (long)1000).ToLocalTime() - DateTime.Now;
					if (difference.TotalSeconds > 1.0)
						_SetValueLabel(TextHelper.BriefTimeSpan(difference));
					else
						_SetValueLabel(TextManager.Singleton.GetText ("LABEL_NO"));
				}
				else { // opponent
					// Visibility changes only here, for other heroes; the own-hero branch leaves
					// it as it is.
					if (heroData.acc) { // has premium
						Visible = true;
						_SetValueLabel(TextManager.Singleton.GetText ("TEXTID_VIP_TITLE"));
					} else // hasn't premium
						Visible = false;
				}
      }
			
    }
  }// VipBarWidget class
}// namespace Gui.Hud
