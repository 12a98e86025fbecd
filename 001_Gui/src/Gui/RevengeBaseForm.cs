/*
 * Base dialog for picking group members to join a revenge battle. On construction it collects the
 * fixed "friend_slot_N" fella slots and subscribes to GPU resource updates, scroll bar moves, the
 * revenge button and server time ticks. It then calls _updateTime once with the current server
 * time. Subclasses spawn member slots through SpawnSlot, then call _createMembersPanel before
 * _fillMembersSlots and _initScroll, which lay the slots out in rows of five inside a vertically
 * scrolling view. Virtual hooks let a subclass order the slots, refresh fella slots, react to
 * clicks and redraw portraits.
 */
using System;
using System.Collections.Generic;

using Graphics;
using Common;
using Logic;

namespace Gui
{

public abstract class RevengeBaseForm : DialogForm
{
	/// <summary>
	/// Default for _maxFellasCount, which sets how many friend_slot_N widgets are looked up and, in
	/// subclasses, caps how many members can be chosen.
	/// </summary>
	protected const int MAX_FELLAS_COUNT_DEFAULT = 3;
	
	[BindWidget("scrollable_area")]
	protected Widget _scrollableArea;
	[BindWidget("slots_scroll")]
	protected ScrollBarWidget _scrollBarWidget;
	
	[BindWidget("hero_slot")]
	protected HeroSlotWidget _hero;
	[BindWidget("enemy_slot")]
	protected HeroSlotWidget _enemy;
	
	[BindWidget("button_revenge")]
	protected ButtonWidget _revengeBtn;

	protected ScrollView _scrollView;
	protected StackWidget _scrollableStack;
		
	/// <summary>
	/// _slots holds every spawned member slot in spawn order, and _fellas holds the fixed slots
	/// found by name in index order.
	/// </summary>
	protected List<HeroSlotWidget> _slots = new List<HeroSlotWidget>();
	protected List<HeroSlotWidget> _fellas = new List<HeroSlotWidget>();
	
	protected int _maxFellasCount = MAX_FELLAS_COUNT_DEFAULT;
	
	protected RevengeBaseForm()
	{
	}
	
	protected virtual IEnumerable<HeroSlotWidget> _getSlotsQuery()
	{
		return _slots;
	}
	
	protected virtual void _updateFellasSlots()
	{
	}
	
	protected virtual void _updateTime(DateTime serverTime)
	{
	}
	
	protected virtual void _onFellaClick(HeroSlotWidget slot)
	{
	}
	
	protected virtual void _onMemberClick(HeroSlotWidget slot)
	{
	}
	
	protected override void _OnConstructed()
	{
		base._OnConstructed();
		
		_initFellasSlots();
		
		GameCore.Instance.onGPUResourcesUpdated += onGPUResourcesUpdated;
		_scrollBarWidget.moved += _scrollMoved;
		
		_revengeBtn.pressed += _onRevenge;
		
		LogicSession.serverTimeEvent += _updateTime;
		// Runs the time hook once straight away, so the slots show current state before the first
		// tick.
		_updateTime(GameCore.LogicSession.serverTime);
	}
	
	protected override void _OnDestroy()
	{
		base._OnDestroy();
		
		GameCore.Instance.onGPUResourcesUpdated -= onGPUResourcesUpdated;
		LogicSession.serverTimeEvent -= _updateTime;
		_dataNotifier.RemoveDataListeners();
	}
	
	/// <summary>
	/// Must run before _fillMembersSlots, which fills _scrollableStack. Vertical scrolling starts
	/// enabled, and _fillMembersSlots later decides whether it stays on.
	/// </summary>
	protected void _createMembersPanel()
	{
		_scrollView = _scrollableArea.SpawnChild<ScrollView>();
		_scrollView.Size = _scrollableArea.Size;
		
		_scrollableStack = _scrollView.SpawnChild<StackWidget>();
		_scrollableStack.Axis = StackWidget.StackAxis.Y;
		_scrollableStack.Spacing = 2;
		_scrollableStack.AutoResize = true;
		
		_scrollView.EnableScrollAxis(false, true);
	}
	
	protected void _initFellasSlots()
	{
		for (int i = 0; i < _maxFellasCount; ++i)
		{
			// Names are 1-based, so the default of 3 looks for friend_slot_1 to friend_slot_3.
			// Missing or wrongly typed slots are skipped, which can leave _fellas shorter than
			// _maxFellasCount.
			var slot = FindDescendantByName("friend_slot_" + (i + 1)) as HeroSlotWidget;
			if (slot != null)
			{
				_fellas.Add(slot);
				slot.pressed += _onFellaClick;
			}
		}
	}
	
	protected T SpawnSlot<T>() where T : HeroSlotWidget, new()
	{
		var slot = Spawn<T>();
		_slots.Add(slot);
		slot.pressed += _onMemberClick;
		
		return slot;
	}
	
	protected void _fillMembersSlots()
	{
		foreach (var slot in _slots)
		{
			// Slots are detached before the old rows are destroyed, so they survive and can be
			// attached to the new rows.
			slot.Detach();
		}
		
		_scrollableStack.DestroyChilds();
		var slotsQuery = _getSlotsQuery();
		
		StackWidget currentRow = null;
		int index = -1;
		int slotsInRow = 5;
		foreach (var slot in slotsQuery)
		{
			index += 1;
			// A new row starts every five slots, so 12 slots give rows of 5, 5 and 2.
			if (index % slotsInRow == 0)
			{
				currentRow = Spawn<StackWidget>();
				currentRow.Axis = StackWidget.StackAxis.X;
				currentRow.Spacing = 2;
				currentRow.Height = slot.Height;
				currentRow.Width = _scrollableArea.Width;
				currentRow.UpdateView(true);
				_scrollableStack.Width = Math.Max(_scrollableStack.Width, currentRow.Width);
				currentRow.AttachTo(_scrollableStack);
			}
			
			slot.AttachTo(currentRow);
		}
		
		_scrollableStack.UpdateView(true);
		_scrollView.UpdateView(true);

		// index is the zero-based position of the last slot, so scrolling turns on only at three
		// or more rows. For example, 10 slots give 9/5 = 1 and no scroll, while 11 slots give 10/5
		// = 2 and scroll. With no slots, index is -1 and -1/5 truncates to 0.
		_scrollView.EnableScrollAxis(false, index / slotsInRow > 1);
	}
	
	public override void OnUpdate(float delta)
	{
		base.OnUpdate(delta);
		// Each frame copies the view's vertical position into the bar, so the bar follows drag
		// scrolling; _scrollMoved does the reverse when the bar is moved.
		_updateScrollBar();
	}
	
	protected void _initScroll()
	{
		// Needs _scrollView, so it must follow _createMembersPanel. The bar ranges from 0 to the
		// view's vertical scroll range.
		var range = _scrollView.GetScrollRange();
		_scrollBarWidget.SetRange(0f, range.y);
		_scrollBarWidget.SetPos(0f);
	}

	private void _updateScrollBar()
	{
		if (_scrollView != null)
		{
			_scrollBarWidget.ScrollPos = _scrollView.GetScrollPos().y;
		}
	}

	private void _scrollMoved(ScrollBarWidget sc)
	{
		if (_scrollView != null)
		{
			_scrollView.SetScrollPos(new Geom2d.Vector(0.0f, sc.ScrollPos));
		}
	}

	/// <summary>
	/// Hook a subclass overrides to redraw one slot's portrait; the base version does nothing.
	/// </summary>
	protected virtual void _setSlotHeroPortrait(HeroSlotWidget slot, bool needGray)
	{
	}
	
	/// <summary>
	/// Returns false when there is no map or no entry for heroId. A null entry still counts as
	/// found and gives the slot a null portrait. Otherwise the slot gets a clone of the stored
	/// portrait, plus a gray copy made from its snapshot when needGray is set.
	/// </summary>
	protected bool _setSlotHeroPortrait(HeroSlotWidget slot, Dictionary<int, GeometrySnapshot> portraits, int heroId, bool needGray)
	{
		GeometrySnapshot portrait = null;
		if (portraits == null || !portraits.TryGetValue(heroId, out portrait))
		{
			return false;
		}
		
		GeometrySnapshot grayPortrait = null;
		if (portrait != null && needGray)
		{
			grayPortrait = Spawn<GeometrySnapshot>();
			grayPortrait.Size = portrait.Size;
			Animations.ObjectPhotographer.MakeGray(portrait.Snapshot, grayPortrait);
		}
		
		slot.setPortrait(portrait != null ? portrait.Clone() : null, grayPortrait);
		return true;
	}

	/// <summary>
	/// After GPU resources are updated, it redraws the hero and enemy without gray, refreshes the
	/// fella slots through the hook, and redraws each member slot with gray requested.
	/// </summary>
	protected void onGPUResourcesUpdated()
	{
		_setSlotHeroPortrait(_hero, false);
		_setSlotHeroPortrait(_enemy, false);
		
		_updateFellasSlots();
		
		foreach (var slot in _slots)
		{
			_setSlotHeroPortrait(slot, true);
		}
	}

	/// <summary>
	/// The base revenge action only closes the dialog; subclasses call it after doing their own
	/// work.
	/// </summary>
	protected virtual void _onRevenge(ButtonWidget btn)
	{
		Destroy();
	}
}

}
