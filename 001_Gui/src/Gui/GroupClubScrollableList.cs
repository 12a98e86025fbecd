/*
 * Hosts the club slots in a horizontally scrolling view that is created on demand. SetItems builds
 * a scroll view holding an X-axis stack of GroupClubSlotWidget children sized by _itemSize.
 * AppendItems and _reattachChilds reorder that stack, while findSlot and update walk its children.
 * The scroll view's moved event is relayed as this widget's own moved event. The scroll getters
 * and setters forward to the view, falling back to Vector.Empty or doing nothing when no view
 * exists.
 */
using UnityEngine;
using Logic;
using Logic.Group;
using Common;

namespace Gui
{
    [TypeName("group_club_scroll_list")]
	public class GroupClubScrollableList : Widget
	{	
		public GroupClubScrollableList() {}
		
		#region EVENTS
		public event System.Action<GroupClubScrollableList> moved;
		
		private void _raiseMovedEvent() 
		{
			if (moved != null) 
				moved(this);
		} 
		#endregion
		
		/// <summary>
		/// After Clear, findSlot returns null and update does nothing until SetItems runs again.
		/// </summary>
		public void Clear()
		{
			if (_scrollView != null)	
			{
				_scrollView.Destroy();
				_scrollView = null;
			}	
		}
		
		/// <summary>
		/// The scroll view is made once and matches this widget's Rect, but every call adds another
		/// stack. Callers therefore Clear first when replacing the items, since findSlot, update
		/// and _reattachChilds read only the scroll view's first child.
		/// </summary>
		public void SetItems(System.Collections.Generic.List<GroupClubProto> items)
		{		
			if (_scrollView == null)
			{
				_scrollView = SpawnChild<ScrollView>();
				_scrollView.moved += (ScrollView w) =>  _raiseMovedEvent();
				_scrollView.Rect = Rect;
			}
			
			StackWidget stack = Widget.Spawn<StackWidget>();		
			stack.Axis = StackWidget.StackAxis.X;		
			stack.Size = _itemSize;
			// The stack sits at (50, 50) inside the view and grows with AutoResize as slots are
			// attached.
			stack.Position = new Geom2d.Vector(50f, 50f);
			stack.AutoResize = true;
			stack.AttachTo(_scrollView);
			
			for (int i = 0; i < items.Count; i++)
			{
				GroupClubSlotWidget slot = Widget.Spawn<GroupClubSlotWidget>();
				slot.Size = _itemSize;
				slot.AttachTo(stack);
				slot.Init(items[i]);
			}
			
			// The stack is laid out before the scroll view so the view measures the final stack
			// size. Scrolling is enabled on x only.
			stack.UpdateView(true);
			_scrollView.UpdateView(true);
			_scrollView.EnableScrollAxis(true, false);

		}
		
		
		/// <summary>
		/// Centres the slot of the hero's current club in the view; a hero clubId of 0 is treated
		/// as no club and nothing moves.
		/// </summary>
		public void ScrollToActiveClub()
		{
			if (GameData.hero.clubId == 0)
				return;
			
			if (_scrollView == null)
				return;
			
			StackWidget stack = _scrollView.FindChildByType<StackWidget>();
			if (stack == null)
				return;
			
			GroupClubSlotWidget slot = null;
			
			for (int i = 0; i < stack.ChildCount; i++)
			{
				if (stack.ChildList[i] is GroupClubSlotWidget)
				{
					GroupClubSlotWidget s = (stack.ChildList[i] as GroupClubSlotWidget);
					if (s.clubId() == GameData.hero.clubId)
					{
						slot = s;
						break;
					}		
				}						
			}
			
			if (slot != null)
			{
				// Example: effect x 700, view width 1000 and effect width 630 give 700 - (1000 -
				// 630) / 2 = 515. The negated -515 is clamped between the range's x and 0, so with
				// a range x of -400 the view scrolls to -400.
				float offset = slot.GetSlotEffect().Position.x - (_scrollView.Size.width - slot.GetSlotEffect().Size.width) / 2f;				
				offset = Mathf.Clamp(-offset, _scrollView.GetScrollRange().x, 0);
				_scrollView.SetScrollPos(new Geom2d.Vector(offset, 0));
			}
		}
		
		
		#region PROPERTIES
		public void SetScrollPos(Geom2d.Vector vector, bool raiseEvent)
		{
			if (_scrollView != null)			
				_scrollView.SetScrollPos(vector, raiseEvent);
		}
		
		public Geom2d.Vector GetScrollRange()
		{
			if (_scrollView != null)			
				return _scrollView.GetScrollRange();
			return Geom2d.Vector.Empty;
		}
		
		public Geom2d.Vector GetScrollPos()
		{
			if (_scrollView != null)			
				return _scrollView.GetScrollPos();
			return Geom2d.Vector.Empty;
		}
		#endregion
		
		/// <summary>
		/// Builds one slot per item in item order, reusing the slot already shown for that club id
		/// and otherwise spawning a new slot of _itemSize. It then hands both lists to
		/// _reattachChilds.
		/// </summary>
		public void AppendItems(System.Collections.Generic.List<GroupClubProto> items)
		{
			System.Collections.Generic.List<GroupClubSlotWidget> slotList = new System.Collections.Generic.List<GroupClubSlotWidget>();
			for (int i = 0; i < items.Count; i++)
			{
				GroupClubSlotWidget slot = findSlot(items[i].id);
				if (slot == null)
				{
					slot = Widget.Spawn<GroupClubSlotWidget>();
					slot.Size = _itemSize;
				}
				slotList.Add(slot);
			}
			_reattachChilds(slotList, items);
		}
		
		/// <summary>
		/// Detaches every child of the first stack and attaches the slots back in list order,
		/// calling Init again on each, reused ones included. With no scroll view, or an empty one,
		/// nothing is attached.
		/// </summary>
		private void _reattachChilds(System.Collections.Generic.List<GroupClubSlotWidget> slotList, System.Collections.Generic.List<GroupClubProto> items)
		{
			if (_scrollView != null && _scrollView.ChildCount > 0)
			{	
				StackWidget stack = _scrollView.FirstChild.Value as StackWidget;
				stack.DetachChilds();				
				for (int i = 0; i < slotList.Count; i++)
				{
					slotList[i].AttachTo(stack);
					if (i < items.Count)
						slotList[i].Init(items[i]);
				}
				
				stack.UpdateView(true);
				_scrollView.UpdateView(true);
			}
		}
		
		/// <summary>
		/// Passes a time tick to each slot in the first stack; children of other types are skipped.
		/// </summary>
		public void update(long stm)
		{
			if (_scrollView != null && _scrollView.ChildCount > 0)
			{	
				StackWidget stack = _scrollView.FirstChild.Value as StackWidget;
				if (stack != null && stack.ChildCount > 0)
				{
					foreach (Widget w in stack.ChildList)
					{
						GroupClubSlotWidget slot = w as GroupClubSlotWidget;
						if (slot != null)
						{
							slot.update(GameCore.LogicSession.serverTimeL);
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Linear search of the first stack; returns null when there is no view, no stack or no
		/// match.
		/// </summary>
		public GroupClubSlotWidget findSlot(int clubId)
		{
			if (_scrollView != null && _scrollView.ChildCount > 0)
			{	
				StackWidget stack = _scrollView.FirstChild.Value as StackWidget;
				if (stack != null && stack.ChildCount > 0)
				{
					foreach (Widget w in stack.ChildList)
					{
						GroupClubSlotWidget slot = w as GroupClubSlotWidget;
						if (slot != null && slot.clubId() == clubId)
						{
							return slot;
						}
					}
				}
			}
			return null;
		}
		
		/// <summary>
		/// Created by SetItems and destroyed by Clear.
		/// </summary>
		private ScrollView _scrollView = null;
		
		/// <summary>
		/// Size given to the stack and to every slot, bound from the item_size attribute.
		/// </summary>
		[Gui.BindAttribute("item_size")]
		protected Geom2d.Size _itemSize = Geom2d.Size.Empty;
	}
}
