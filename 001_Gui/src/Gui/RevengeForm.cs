/*
 * Revenge dialog where the player picks up to _maxFellasCount group members to join a revenge
 * against one enemy hero. show reuses an open form or spawns one, then _initShow reads cost
 * settings, fills the hero and enemy slots, and builds a member slot for each other group member.
 * Chosen members are kept in _revenge in pick order. Each pick or removal refreshes the fella
 * slots, locks the unpicked slots when the list is full and recomputes the stars-plus-energy price
 * on the button. Pressing the button sends the chosen ids and costs to
 * BattleHandler.simple_revenge, and the form closes only if that call returns true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Graphics;
using Animations;
using Common;
using Logic;
using Event = Logic.Event;
using Units;

namespace Gui
{

public class RevengeForm : RevengeBaseForm
{
	/// <summary>
	/// Chosen members in pick order; the member at index i is shown in _fellas[i].
	/// </summary>
	private List<Logic.Group.GroupMemberData> _revenge = new List<Logic.Group.GroupMemberData>();
	/// <summary>
	/// Portraits keyed by hero id and drawn once in _prepareSnapshot. Slots receive clones, and
	/// these originals are destroyed in _OnDestroy.
	/// </summary>
	private Dictionary<int, GeometrySnapshot> _portraits = new Dictionary<int, GeometrySnapshot>();
	
	private int revengeHeroId;
	private bool? ignoreShield;
	private int? revengeBattleId;
	private bool? revengeForBestRobbery;
	
	private int _starsCostBase;
	private int _starsCostAdd;
	
	private int _energyCostBase;
	private int _energyCostAdd;
	
	public RevengeForm()
	{
	}
	
	protected override void _ConstructHierarchy()
	{
		base._ConstructHierarchy();
		ApplyProto("RevengeForm");
	}
	
	public static RevengeForm Get()
	{
		return Query(form => form is RevengeForm) as RevengeForm;
	}
	
	static internal RevengeForm show(int enemyId, bool? ignoreShield, int? revengeBattleId, bool? revengeForBestRobbery = null)
	{
		var form = Get();

		if (form == null)
			form = Spawn<RevengeForm>();
	
		form._initShow(enemyId, ignoreShield, revengeBattleId, revengeForBestRobbery);
		return form;
	}
	
	protected override void _OnDestroy()
	{
		base._OnDestroy();
		
		foreach (var p in _portraits)
		{
			p.Value.Destroy();
		}
		_portraits.Clear();
	}

	void _initShow(int enemyId, bool? ignoreShield, int? revengeBattleId, bool? revengeForBestRobbery)
	{
		// Config values, with defaults of 80 stars plus 20 per extra member and 1 energy plus 1
		// per extra member.
		_starsCostBase = Config.GetValue(ConfigParam.RE_START_PRICE, 80);
		_starsCostAdd = Config.GetValue(ConfigParam.RE_START_KOEF, 20);
		
		_energyCostBase = Config.GetValue(ConfigParam.RE_ENERGY_COST, 1);
		_energyCostAdd = Config.GetValue(ConfigParam.RE_ENERGY_KOEF, 1);
		
		// The player's own hero is shown as primary, without gray or flip, and with no group
		// member.
		_initSlotData(_hero as RevengeHeroSlotWidget, GameData.hero, null, false, false, true);
		
		revengeHeroId = enemyId;
		this.ignoreShield = ignoreShield;
		this.revengeBattleId = revengeBattleId;
		this.revengeForBestRobbery = revengeForBestRobbery;
		
		_initEnemySlot(revengeHeroId);
		
		if (GameData.heroGroup != null && GameData.heroGroup.members.Count > 0)
		{
			foreach (var member in GameData.heroGroup.members)
			{
				// Skips null entries, the player and the enemy, so neither can be picked as a
				// member.
				if (member != null && member.id != GameData.hero.id && member.id != revengeHeroId)
				{
					_createMemberSlot(member);
					_addDataListener(member);
				}
			}
			
			// Panel, layout and scroll range are built only when the group has members. Otherwise
			// _scrollView stays null and the base scroll handlers do nothing.
			_createMembersPanel();
			_fillMembersSlots();
			_initScroll();
		}
		
		// With nothing chosen, this shows a price of 0 and disables the button.
		_updateRevengePrice();
	}
	
	void _createMemberSlot(Logic.Group.GroupMemberData member)
	{
		var slot = SpawnSlot<RevengeHeroSlotWidget>();
		// The hero data may not be loaded yet. The callback redraws the portrait once it loads
		// and, if this member is already chosen, refills its fella slot as well.
		var hero = GameData.getHero(member.id, evt => 
		{
			var heroData = evt.owner as HeroData;
			_setSlotPortrait(slot, heroData, true, false);
			_tryFixFella(slot, heroData);
			return true;
		}, true, false, true);
		
		slot.initData(hero, member, false);
		// Draws now only if the data is already loaded; _setSlotPortrait skips it otherwise.
		_setSlotPortrait(slot, hero, true, false);
	}
	
	void _initEnemySlot(int enemyId)
	{
		var enemySlot = _enemy as RevengeHeroSlotWidget;
		var enemyHero = GameData.getHero(enemyId, evt =>
		{
			var hero = evt.owner as HeroData;
			enemySlot.initData(hero, null, true);
			_setSlotPortrait(enemySlot, hero, false, true);
			return true;
		}, true);
		// Until the enemy's data arrives, the slot shows empty labels.
		if (!enemyHero.isInited())
		{
			enemySlot.DummyInit();
		}
	}
	
	/// <summary>
	/// Finds the fella slot whose position in _revenge holds this slot's member and refills it with
	/// the newly loaded hero.
	/// </summary>
	void _tryFixFella(RevengeHeroSlotWidget slot, HeroData hero)
	{
		var member = slot.groupMember;
		
		for (int idx = 0; idx < _fellas.Count; ++idx)
		{
			Logic.Group.GroupMemberData memberInSlot = null;
			if (_revenge.Count > idx)
			{
				memberInSlot = _revenge[idx];
			}
			
			if (member == memberInSlot) {
				_initSlotData(_fellas[idx] as RevengeHeroSlotWidget, hero, member, false, false, false);
			}
		}
	}
	
	void _initSlotData(RevengeHeroSlotWidget slot, HeroData hero, Logic.Group.GroupMemberData groupMember, bool needGray, bool flip, bool isPrimary)
	{
		slot.initData(hero, groupMember, isPrimary);
		_setSlotPortrait(slot, hero, needGray, flip);
	}
	
	void _setSlotPortrait(RevengeHeroSlotWidget slot, HeroData hero, bool needGray, bool flip)
	{
		// Heroes that are not loaded are skipped; the getHero callbacks call this again once their
		// data arrives.
		if (hero.isInited())
		{
			_prepareSnapshot(hero, flip);
			_setSlotHeroPortrait(slot, needGray);
		}
	}
	
	void _prepareSnapshot(HeroData hero, bool flip)
	{
		// Draws at most one portrait per hero id, so the flip value of the first call wins. If no
		// unit data is found, nothing is stored, and the later lookup fails and logs an error.
		if (!_portraits.ContainsKey(hero.id))
		{
			var unit = HeroPortraitWidgetBase.GetUnitData(hero);
			if (unit != null)
			{
				var portrait = HeroPortraitHelper.DrawHeroPortrait(HeroPortraitWidget.portraitSize, unit, flip);
				_portraits.Add(hero.id, portrait);
			}
		}
	}
	
	/// <summary>
	/// Null slots, slots of another type and slots without hero data are skipped silently; only a
	/// missing portrait is logged.
	/// </summary>
	protected override void _setSlotHeroPortrait(HeroSlotWidget slot, bool needGray)
	{
		if (slot == null)
		{
			return;
		}
		
		var revengeSlot = slot as RevengeHeroSlotWidget;
		if (revengeSlot == null || revengeSlot.heroData == null)
		{
			return;
		}
		
		var hero = revengeSlot.heroData;
		if (!_setSlotHeroPortrait(slot, _portraits, hero.id, needGray))
		{
			Debug.LogError("Hero portrait not inited: " + hero.name);
		}
	}

	/// <summary>
	/// Toggles the clicked member in or out of the chosen list, testing membership by id.
	/// </summary>
	protected override void _onMemberClick(HeroSlotWidget slot)
	{
		if (slot == null)
		{
			return;
		}
		
		var revengeSlot = slot as RevengeHeroSlotWidget;
		var member = revengeSlot.groupMember;
		if (_inRevengeVector(member))
		{
			_removeFromRevenge(member);
		}
		else
		{
			_addToRevenge(member);
		}
	}
	
	bool _inRevengeVector(Logic.Group.GroupMemberData member)
	{
		return _revenge.FindIndex(item => item.id == member.id) >= 0;
	}
	
	protected virtual void _addToRevenge(Logic.Group.GroupMemberData member)
	{
		// Ignored for a null member or when the list already holds _maxFellasCount. Otherwise the
		// slot is marked selected and the fella slots, locks and price are refreshed.
		if (member != null && _revenge.Count < _maxFellasCount)
		{
			_revenge.Add(member);
			_setSlotActive(member, true);
			_updateFellasSlots();
		}
	}
	
	void _removeFromRevenge(Logic.Group.GroupMemberData member)
	{
		if (member == null)
		{
			return;
		}
		
		_revenge.Remove(member);
		_setSlotActive(member, false);
		_updateFellasSlots();
	}
	
	void _setSlotActive(Logic.Group.GroupMemberData member, bool value)
	{
		if (member == null)
		{
			return;
		}
		
		// Matches slots by group member reference; a member with no slot is ignored.
		var slot = _slots.Find(item => (item as RevengeHeroSlotWidget).groupMember == member);
		if (slot != null)
		{
			slot.Selected = value;
		}
	}

	protected override void _updateFellasSlots()
	{
		// Each fella slot shows the chosen member at its index or is set empty, so removing a
		// member shifts the later picks one slot to the left.
		for (int idx = 0; idx < _fellas.Count; ++idx)
		{
			Logic.Group.GroupMemberData member = null;
			if (_revenge.Count > idx)
			{
				member = _revenge[idx];
			}

			if (member != null)
			{
				var fellaSlot = _fellas[idx] as RevengeHeroSlotWidget;
				_initSlotData(fellaSlot, GameData.getHero(member.id), member, false, false, false); 
			}
			else
			{
				_fellas[idx].setEmpty();
			}
		}
		
		// Unchosen slots are locked exactly when the list is full; setLocked itself ignores
		// members who are not ready for revenge.
		var revengeFull = _revenge.Count == _maxFellasCount;
		for (int idx = 0; idx < _slots.Count; ++idx)
		{
			var slot = _slots[idx] as RevengeHeroSlotWidget;
			if (slot != null && slot.heroData != null)
			{
				var member = _revenge.Find(item => item.id == slot.heroData.id);
				if (member == null)
				{
					slot.setLocked(revengeFull);
				}
			}
		}
		
		_updateRevengePrice();
	}

	protected override IEnumerable<HeroSlotWidget> _getSlotsQuery()
	{
		// The second sort is the main key: members ready for revenge come first, then higher l
		// within each group, because the later stable sort keeps the earlier order only among
		// ties. The query is lazy and is evaluated when _fillMembersSlots iterates it.
		return _slots
		.OrderByDescending(slot => (slot as RevengeHeroSlotWidget).groupMember.l)
		.OrderByDescending(slot => (slot as RevengeHeroSlotWidget).groupMember.isReadyForRevenge(GameCore.LogicSession.serverTimeL));
	}
	
	/// <summary>
	/// Clicking a fella slot removes that slot's member from the chosen list.
	/// </summary>
	protected override void _onFellaClick(HeroSlotWidget slot)
	{
		if (slot != null)
		{
			var revengeSlot = slot as RevengeHeroSlotWidget;
			var member = revengeSlot.groupMember;
			_removeFromRevenge(member);
		}
	}
	
	void _updateRevengePrice()
	{
		var starsCost = 0;
		var energyCost = 0;
		if (_revenge.Count > 0)
		{
			// One member costs the base, and each extra member adds the increment. With the
			// defaults, three members cost 80 + 20*2 = 120 stars and 1 + 1*2 = 3 energy.
			starsCost = _starsCostBase + _starsCostAdd * (_revenge.Count - 1);
			energyCost = _energyCostBase + _energyCostAdd * (_revenge.Count - 1);
		}
		
		string priceStr = starsCost + GameRender.GetCurrencyIcon(GameRender.CurrencyType.STARS, GameRender.IconSize.BIG)
			+ "+" + energyCost + GameRender.GetCurrencyIcon(GameRender.CurrencyType.ENERGY, GameRender.IconSize.BIG);
			
		_revengeBtn.Format(priceStr);
		_revengeBtn.SetState(_revenge.Count > 0 ? ButtonWidget.State.Normal : ButtonWidget.State.Disabled);
	}
	
	protected override void _updateTime(DateTime serverTime)
	{
		// Refreshes each member slot's timer first, then drops chosen members whose revenge is not
		// ready.
		foreach (var slot in _slots)
		{
			(slot as RevengeHeroSlotWidget).updateTime();
		}

		// idx advances only when nothing was removed, because a removal shifts the next member
		// into idx.
		for (int idx = 0; idx < _revenge.Count; )
		{
			var member = _revenge[idx];
			if (!member.isReadyForRevenge(GameCore.LogicSession.serverTimeL))
			{
				_removeFromRevenge(member);
			}
			else
			{
				idx += 1;
			}
		}
	}
	
	bool _onMemberChange(Event evt)
	{
		// Ignores events that arrive while the form is not in the Constructed state.
		if (GetAge() != Age.Constructed)
		{
			return false;
		}
		
		var member = evt.owner as Logic.Group.GroupMemberData;
		if (member != null)
		{
			// Rebuilds the layout, because readiness and l set the sort order, then reapplies the
			// timers and removals.
			_fillMembersSlots();
			_updateTime(GameCore.LogicSession.serverTime);
		}
		
		return false;
	}
	
	void _addDataListener(Logic.Group.GroupMemberData memberData)
	{
		if (memberData == null)
		{
			return;
		}
		_dataNotifier.addDataToListen(memberData, _onMemberChange, false);
	}

	protected override void _onRevenge(ButtonWidget btn)
	{
		if (_revenge.Count == 0)
		{
			return;
		}
		
		var revengeIds = new List<int>(_revenge.Count);
		for (var i = 0; i < _revenge.Count; ++i)
		{
			revengeIds.Add(_revenge[i].id);
		}
		// Same formula as _updateRevengePrice, so the request matches the price on the button.
		var starsCost = _starsCostBase + _starsCostAdd * (_revenge.Count - 1);
		var energyCost = _energyCostBase + _energyCostAdd * (_revenge.Count - 1);
		
		var simpleRevengeCalled = BattleHandler.simple_revenge(revengeHeroId, revengeIds, energyCost, starsCost, this.ignoreShield
			, this.revengeBattleId, this.revengeForBestRobbery);
		// If the call returns false, the form stays open with the selection unchanged.
		if (simpleRevengeCalled) 
		{
			// An open war form drops its data listeners and waits for the battle before this form
			// closes.
			var war = WarForm.Get();
			if (war != null)
			{
				war.RemoveDataListeners();
				war.waitToStartBattle();
			}
			base._onRevenge(btn);
		}
	}
}

}
