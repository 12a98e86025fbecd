/*
 * Builds the hero's grid of active-ability slots for a battle and keeps it in step with the battle
 * provider's choices. On construction it reads the first unit of team 0. It creates one leading
 * empty slot plus one slot per usable non-passive ability, lays them out in rows of RowSize, and
 * sizes the widget and the touch area to the grid. A tapped slot becomes the active slot, and its
 * ability becomes the provider's NextChoice; with no active slot, auto battle is on and NextChoice
 * is 0. Provider events and every frame update recompute slot states from mana, the current choice
 * list and the abilities already sent, which _used accumulates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Battle;
using Common;
using Geom2d;
using Logic;
using Audio;
using BattleSerializer;

namespace Gui
{

	[TypeName("battle_managed_actions")]
	public class BattleManagedActionsWidget : AnchorWidget
	{
		/// <summary>
		/// Slots per grid row, used both for the row count and for the row mapping handed to the
		/// grid.
		/// </summary>
		const int RowSize = 6;

		[BindWidget("touch")]
		protected TouchAreaWidget _touch;
		
		List<BattleAbilitySlot> _slots = new List<BattleAbilitySlot>();
		/// <summary>
		/// Ability proto ids recorded each time a decision is sent; this widget only adds to it, so
		/// once an ability is sent its slot stays Extinct.
		/// </summary>
		List<int> _used = new List<int>();

		AbilityAnimsWidget _animation;

		BattleController _controller;
		IBattleProviderControl _provider;
		
		BattleActionsGrid.IBattleActionsGrid mGrid;

		public System.Action<bool> onAutoChanged;

		public int getSlotsRowsCount()
		{
			// Ceiling division: with 7 slots, (7 + 5) / 6 = 2 rows.
			return (_slots.Count + RowSize - 1) / RowSize; //round up
		}

		public BattleManagedActionsWidget()
		{
		}

		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			
			ApplyProto("BattleManagedActionsWidget");
		}

		protected override void _OnConstructed()
		{
			_controller = BattleController.instance;
			_provider = _controller.battleProviderControl;

			if (_provider != null)
			{
				_provider.OnDecisionSend += decisionSend;
				_provider.OnChoicesUpdate += choicesUpdated;
			}

			// fillActions runs before the touch area takes Size because _fillAbilities resizes the
			// widget to the grid rectangle; in the other order the touch area would keep the old
			// size and skew the normalised tap positions in FindSlot.
			fillActions();

			_touch.Size = Size;
			_touch.tapped += OnTapped;
			_touch.longHold += OnLongHold;

			base._OnConstructed();
		}

		protected override void _OnDestroy()
		{
			base._OnDestroy();

			_provider.OnDecisionSend -= decisionSend;
			_provider.OnChoicesUpdate -= choicesUpdated;

			foreach (BattleAbilitySlot slot in _slots)
				slot.Clear();

			_slots.Clear();

			mGrid = null;
		}

		//-------------------------------------------------------------
		//
		// A u t o   b a t t l e
		//
		//-------------------------------------------------------------

		public void onAutoBattle(ButtonWidget autoBattle)
		{
			// Toggles auto battle: a selected slot is cleared, otherwise slot 0, the empty leading
			// slot, becomes active; NextChoice is then derived again and normalised, and listeners
			// get the new auto state.
			if (mGrid.ActiveSlot != null)
			{
				mGrid.ActiveSlot = null;
			}
			else
			{
				mGrid.ActiveSlotID = 0; //default choice
			}

			_trySetNextChoice();

			updateSlotChoiceSelection(true);
		}

		/// <summary>
		/// With refreshProviderChoice set, a NextChoice above 1 is reset to 0 and slot 0 is
		/// selected, while 0 and 1 are kept; onAutoChanged then gets true exactly when there is no
		/// grid or no active slot, so it must be assigned before the first call.
		/// </summary>
		public void updateSlotChoiceSelection(bool refreshProviderChoice)
		{
			if (refreshProviderChoice)
			{
				if (_provider.NextChoice > 1)
				{
					_provider.NextChoice = 0;
					mGrid.ActiveSlotID = 0;
				}
			}

			onAutoChanged((mGrid == null || mGrid.ActiveSlot == null));
		}

		//-------------------------------------------------------------
		//
		// P r o v i d e r   l i s t e n e r s 
		//
		//-------------------------------------------------------------

		void decisionSend()
		{
			// The sent ability is recorded first so UpdateSlotStates already counts it as used and
			// marks its slot Extinct at once, with no delay.
			_setUsedChoice();
			UpdateSlotStates(0f);

			//reset active slot tooltip if changed by autoBattle
			updateSlotChoiceSelection(true);
		}

		void choicesUpdated()
		{
			// Here states change with a 2.0 delay, unlike the 0 used on send and in OnUpdate.
			UpdateSlotStates(2.0f);

			updateActions();
		}

		void _setUsedChoice()
		{
			int additionalChoice = -1;
			// Resolves the choice about to be sent; the additional ability id comes back through
			// the ref parameter.
			int nextAbility = _provider.ChoiceId2AbilityProtoId(_provider.NextChoice, ref additionalChoice);

			//get main or additional ability
			int actualChoice = nextAbility;
			// Falls back to the additional choice only when the main id is negative; for example,
			// main -1 with additional 3 resolves choice 3 instead.
			if (actualChoice < 0 && additionalChoice > 0)
				actualChoice = _provider.ChoiceId2AbilityProtoId(additionalChoice, ref additionalChoice);

			if (actualChoice > 0)
				_used.Add(actualChoice);
		}

		//----------


		int _useCount(int abilityProtoId)
		{
			return _used.Count(id => id == abilityProtoId);
		}

		void updateActions()
		{
			// Outside interactive mode the selection is dropped and NextChoice normalised;
			// _trySetNextChoice then returns without changes.
			if (!_provider.IsInteractive)
			{
				if (mGrid != null)
					mGrid.ActiveSlot = null;
				updateSlotChoiceSelection(true);
			}

			_trySetNextChoice();
		}

		protected void _selectAction(BattleAbilitySlot slot)
		{
			// Only Extinct counts as not active, so Ready, AlmostReady and Inactive slots can all
			// be selected.
			bool IsActive = (mGrid.GetState(slot) != BattleActionsGrid.SlotState.Extinct);
			bool PassiveMode = Config.GetValue(ConfigParam.BattleDisableAbilitySelectConstraints, false);

			//show hint
			if (mGrid.ActiveSlot == slot || IsActive == false)
			{
				// A hint appears on a second tap of the selected slot or on any tap of an Extinct
				// slot.
				AbilityHintForm hint = Widget.Spawn<AbilityHintForm>();
				hint.SetHintedPos(ScreenPos);
				Logic.AbstractData slotData = slot.getData();
				if (slotData == null) //empty ability slot
					slotData = GameData.abilityProto(212); //default attack
				hint.Init(slotData);
			}
			
			// The config flag lets Extinct slots be selected too; tapping the slot that is already
			// active changes nothing here.
			if (PassiveMode || IsActive == true)
			{
				if (mGrid.ActiveSlot != slot)
				{
					mGrid.ActiveSlot = slot;
					SoundManager.PlayRandomSound(SoundManager.RndSoundType.ButtonClick);

					// false keeps the provider's NextChoice as it is; _trySetNextChoice below sets
					// it from the new slot.
					updateSlotChoiceSelection(false);

					// переназначим следующий выбор после клика на слот
					_trySetNextChoice();
				}
			}
		}

		//если есть выбранный слот - назначаем его абилку следующей в NextChoice (или 1, если её нет среди вариантов),
		//в противном случае назначаем 0.
		protected void _trySetNextChoice()
		{
			if (!_provider.IsInteractive)
				return;

			if (mGrid != null && mGrid.ActiveSlot != null)
			{
				int choice;
				// The cast relies on the grid being built only from _slots, so every grid slot is
				// a BattleAbilitySlot.
				if (_hasChoiceByAbility((mGrid.ActiveSlot as BattleAbilitySlot).AbilityProtoId, out choice))
					_provider.NextChoice = choice;
				else
					_provider.NextChoice = 1;
			}
			else
			{
				_provider.NextChoice = 0;
			}
		}

		protected bool _hasChoiceByAbility(int abilityProtoId, out int index)
		{
			index = -1;
			if (!_provider.IsInteractive)
				return false;

			// A linear scan that compares only each choice's main ability id, ignoring the
			// additional one; the first matching index wins.
			for (int i = 0; i < _provider.NumChoices; ++i)
			{
				int addAbility = -1;
				int ability = _provider.ChoiceId2AbilityProtoId(i, ref addAbility);

				if (ability == abilityProtoId)
				{
					index = i;
					return true;
				}
			}

			return false;
		}

		public void fillActions()
		{
			if (!_provider.IsInteractive)
				return;

			List<Ability> abilities = null;
			// A first unit that is not a hero leaves the list null, so no slots or grid are
			// created and mGrid stays null.
			UnitSerializer unit = _controller.battleUnitProvider.FirstInTeam(0);
			if (unit is HeroSerializer)
			{
				int hid = (unit as HeroSerializer).Hid;
				// The local player's hero uses its own ability list; any other hero id is looked
				// up in game data and may give nothing.
				if (hid != GameData.hero.id)
				{
					HeroData heroData = GameData.getHero(hid);
					if (heroData != null)
						abilities = heroData.abilities;
				}
				else
					abilities = GameData.hero.abilities;
			}

			_fillAbilities(abilities);

			updateActions();
		}

		void _fillAbilities(List<Ability> abilities)
		{
			if (!_provider.IsInteractive || abilities == null)
				return;

			// Keeps only abilities whose proto exists, is usable by a hero and is not passive.
			abilities = abilities.FindAll(ab =>
			{
				AbilityProto proto = GameData.abilityProto(ab.protoId);
				return proto != null && proto.isHeroUse() && !proto.passive;
			});

			// Starting at -1 adds one leading slot with null data, so four usable abilities give
			// five slots, with the empty one at index 0.
			for (int i = -1; i < abilities.Count; ++i)
			{
				Ability ability = i >= 0 ? abilities[i] : null;
				BattleAbilitySlot slot = new BattleAbilitySlot();
				slot.setData(ability);
				_slots.Add(slot);
			}

			// The row mapper puts slot index i in row i / RowSize, so slot 7 goes in row 1; every
			// slot then gets the same grid reference.
			mGrid = BattleActionsGrid.ConstructAbilities(_slots, id => id / RowSize);
			for (int i = 0; i < _slots.Count; ++i)
				_slots[i].mActionGrid = mGrid;

			Rect rc = mGrid.GridRect;
			Size = rc.Size;

			_animation = Spawn<AbilityAnimsWidget>(w =>
			{
				w.Grid = mGrid;
			});
			_animation.AttachTo(this);
			_animation.Size = rc.Size;
			
			// The animation's view rect is set only after UpdateView has run.
			UpdateView(true);
			_animation.ViewRect = rc;

			InvalidateView();
		}

		public override void OnUpdate(float delta)
		{
			base.OnUpdate(delta);

			// Slot states are recomputed every frame with no delay.
			UpdateSlotStates(0f);
		}

		void UpdateSlotStates(float stateChangeDelay)
		{
			var unit = BattleController.instance.battleProvider.UnitProvider.FirstInTeam(0);
			if (unit == null)
				return;

			BattleUnit hero = BattleController.instance.getUnit(unit.Id);
			if (hero == null)
				return;

			foreach (var slot in _slots)
			{
				// A slot with proto id 0 is shown Ready without any mana or choice check.
				if (slot.AbilityProtoId == 0)
				{
					slot.SetState(BattleActionsGrid.SlotState.Ready, 0f);
					continue;
				}

				slot.RefreshProgress(hero.manaPoints);
				
				int choice;
				var canUse = _hasChoiceByAbility(slot.AbilityProtoId, out choice);
				var usedBefore = _useCount(slot.AbilityProtoId) > 0;
				var isReady = slot.ManaCost <= hero.manaPoints;

				// A used ability gives Extinct. Otherwise an offered, affordable ability gives
				// Ready, one that is not offered but affordable gives AlmostReady, and an
				// unaffordable one gives Inactive. For example, an unused ability costing 30 with
				// 20 mana is Inactive whether offered or not.
				var isActive = usedBefore || (canUse == false && isReady);
				var isInactive = usedBefore == false && false == (canUse && isReady);

				BattleActionsGrid.SlotState state;
				if (isActive)
				{
					state = isInactive
						? BattleActionsGrid.SlotState.AlmostReady
						: BattleActionsGrid.SlotState.Extinct;
				}
				else
				{
					state = isInactive
						? BattleActionsGrid.SlotState.Inactive
						: BattleActionsGrid.SlotState.Ready;
				}

				slot.SetState(state, stateChangeDelay);
			}
		}

		public BattleAbilitySlot GetSlotByShortName(string shortName)
		{
			foreach (var slot in _slots)
			{
				if (slot != null && slot.SlotTypeName == shortName)
					return slot;
			}

			return null;
		}

		BattleAbilitySlot FindSlot()
		{
			// Divides the local touch position by the touch area's size, so 60 of a 120-wide area
			// gives x 0.5, and asks the grid for the slot there; without a grid it returns null.
			BattleActionsGrid.ISlotHandler slot = null;
			if (mGrid != null)
			{
				var pos = _touch.LastTouchPos;
				pos = _touch.ScreenToLocal(pos);

				pos.x /= _touch.Width;
				pos.y /= _touch.Height;
				slot = mGrid.FindSlot(pos);
			}

			return slot as BattleAbilitySlot;
		}

		void OnTapped(TouchAreaWidget w)
		{
			BattleAbilitySlot slot = FindSlot();
			if (slot != null)
				_selectAction(slot);
		}

		void OnLongHold(TouchAreaWidget w)
		{
			// hint window for selected ability
			BattleAbilitySlot slot = FindSlot();
			// Unlike a tap, a long hold on the empty slot shows no hint, since the slot has no
			// data.
			if (slot != null)
			{
				var ability = slot.getData();
				if (ability != null)
				{
					AbilityHintForm hint = null;
					hint = Widget.Spawn<AbilityHintForm>();
					hint.SetHintedPos(w.LastTouchPos);
					hint.SetHintParams(null);
					hint.Init(ability);
				}
			}
		}

		public class AbilityAnimsWidget : AnimationWidget
		{
			private BattleActionsGrid.IBattleActionsGrid mGrid;

			public AbilityAnimsWidget()
			{
			}

			/// <summary>
			/// Uses the grid's animation object when Grid is set, which the Spawn initializer in
			/// _fillAbilities does; otherwise it falls back to the empty_shape animation.
			/// </summary>
			protected override Animations.AnimationObject CreateAnimationObject()
			{
				if (mGrid != null)
					return mGrid.AnimObject;

				this.Animation = "empty_shape";
				return base.CreateAnimationObject();
			}
			
			public BattleActionsGrid.IBattleActionsGrid Grid
			{
				set { mGrid = value; }
			}
		}
	}
}
