/*
 * Shows the current hero's abilities in the slot widgets of the "AbilitiesWidget" proto. SetHero
 * moves the Hero event listener from the old hero to the new one, and each Hero event refills the
 * slots. _OnDestroy removes the listener. The tactics button only checks the player's level and
 * shows an error message.
 */
using Logic;

namespace Gui
{
	[TypeName("abilities")]
	public sealed class AbilitiesWidget : AnchorWidget
	{
		public AbilitiesWidget()
		{
			_wantTouches = true;
		}

		#region Hero
		public void SetHero(HeroData hero)
		{
			// Setting the same hero again does nothing, so the listener is never attached twice.
			if(_curHero == hero)
				return;

			if(_curHero != null)
				_curHero.removeEventListener(GameEvent.Hero, onHero);

			_curHero = hero;

			if(_curHero != null)
				_curHero.addEventListener(GameEvent.Hero, onHero);
		}

		private bool onHero(Event evt)
		{
			UpdateAbilities();
			return false;
		}
		#endregion

		#region Overrides
		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			ApplyProto("AbilitiesWidget");
		}

		protected override void _OnConstructed()
		{
			base._OnConstructed();

			// The button is bound by name from the proto and may be missing, so the handler is
			// attached only when it exists.
			if(_tacticsButton != null)
				_tacticsButton.pressed += _OnButtonPressed;
		}

		protected override void _OnDestroy()
		{
			if(_curHero != null)
			{
				_curHero.removeEventListener(GameEvent.Hero, onHero);
				_curHero = null;
			}

			base._OnDestroy();
		}
		#endregion

		public void UpdateAbilities()
		{
			// Every slot is cleared first, so slots beyond the number of abilities end up empty.
			foreach(Widget w in _abilities.ChildList)
			{
				AbilitySlotWidget a = w as AbilitySlotWidget;

				if(a != null)
					a.Clear();
			}

			// _curHero must already be set; a null ability list is treated as empty.
			System.Collections.Generic.List<Ability> heroAbilities = _curHero.abilities != null ? _curHero.abilities : new System.Collections.Generic.List<Ability>();
			int heroAbilitiesCount = heroAbilities.Count;
			int i = 0;

			foreach(Widget w in _abilities.ChildList)
			{
				AbilitySlotWidget a = w as AbilitySlotWidget;

				if(a != null)
				{
					if(i < heroAbilitiesCount)
						a.setData(heroAbilities[i]);
				}

				// i counts every child, not just slots. With children [label, slot, slot], the two
				// slots get abilities 1 and 2, and ability 0 is not shown.
				++i;
			}
		}

		private void _OnButtonPressed(ButtonWidget button)
		{
			// The check reads the global GameData.hero, not _curHero; when the level is high
			// enough, nothing else happens here.
			if(GameData.hero.lvl < HeroData.TACTIC_REQUIRED_LEVEL)
			{
				MessageForm.Error("STUDIO_TACTIC_REQUIRED_LEVEL_MSG");
				return;
			}
		}

		[BindWidget("button_tactics")]
		private ButtonWidget _tacticsButton;
		[BindWidget("abilities_slots")]
		private Widget _abilities;
		private HeroData _curHero;
	}
}
