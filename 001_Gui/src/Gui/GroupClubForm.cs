/*
 * Shows the group clubs as a horizontally scrolling row of slots, with a scroll bar kept in step
 * with it. On construction it links the bar and the list so each moves the other, sends
 * gclub.list, and fills the list from the non-promo clubs already in GameData. It also listens for
 * cooldown changes and server time ticks. Promo clubs enter the list later through
 * _handleCooldowns once they have a cooldown, and leave it through _handleRemovePromo. On destroy
 * it tears down the list, drops the cooldown handlers and the time subscription, then clears the
 * club notifications.
 */
using System.Collections.Generic;

using Common;
using static GameCore;
using GameUtils;
using Logic;
using Logic.Group;

namespace Gui
{	
    public sealed class GroupClubForm : MainForm
    {			
	    protected override void _ConstructHierarchy()
	    {
		    base._ConstructHierarchy();
		    ApplyProto("GroupClubForm");
	    }
		
	    protected override void _OnConstructed()
	    {
		    base._OnConstructed();
				
            if (_scrollBarWidget != null)
            {
                // The bar and the list each pass their position to the other through the two
                // handlers in the EVENTS region.
                _scrollBarWidget.moved += new System.Action<ScrollBarWidget>(_scrollBarWidget_moved);
            }
            if (_scrollList != null)
            {
                _scrollList.moved += new System.Action<GroupClubScrollableList>(_scrollList_moved);
            }
            
            // The info button opens the rules form for the club rules type, whose name is passed
            // as a string.
            _infoBtn.pressed += (w) =>{
            	Widget.Spawn<RulesFormBase>(RulesFormBase.RulesFormType.Club.ToString());
            };
				
            Audio.SoundManager.PlayAmbientSound(Audio.SoundManager.AmbientType.Club);
            _initData();

	    	// Subscribed after _initData, so every tick finds the list already filled with slots.
	    	Logic.LogicSession.serverTimeEvent += LogicSession_serverTimeEvent;
	    	
	    	_adsLabel.Format(string.Empty);
	    }
		
	    protected override void _OnDestroy()
	    {
	    	// Clear runs first so the scroll view and its slots are destroyed while the form still
	    	// holds them. clearHandlers then drops the listeners added in _initData, and removing
	    	// the static serverTimeEvent handler stops ticks from reaching this destroyed form.
	    	Clear();
	    	GameData.clubCooldowns.clearHandlers();
	    	Logic.LogicSession.serverTimeEvent -= LogicSession_serverTimeEvent;
		    base._OnDestroy();
	    }
		
	    protected override void _OnDestroyed()
		{
			// All three club notifications are cleared once the form is gone, whatever the player
			// did in it.
			GameData.notificationData.clearNotification("group_clubs");
			GameData.notificationData.clearNotification("time_club");
			GameData.notificationData.clearNotification("group_clubs_premium");
		    base._OnDestroyed();
		}
		
	    protected override void _updateHero(HeroData hero)
	    {
		    base._updateHero(hero);
		    // Refreshes the ad currency display in _adsStack whenever the hero data changes.
		    AdsPanelWidget.SetupHeroAdsCurrencies(_adsStack, hero);
	    }
	    
	    /// <summary>
	    /// On each server tick every slot recomputes its state, timers and buttons.
	    /// </summary>
	    private void LogicSession_serverTimeEvent(System.DateTime time)
		{
	    	if (_scrollList != null)
				_scrollList.update(GameCore.LogicSession.serverTimeL);
		}
	    
	    /// <summary>
	    /// Destroys the scroll view, so the next SetItems builds a fresh one, and collapses the bar
	    /// range to zero.
	    /// </summary>
	    private void Clear()
	    {
	    	if (_scrollList != null)
				_scrollList.Clear();
				
			if (_scrollBarWidget != null)
			{
				_scrollBarWidget.SetRange(0, 0);
			}
	    }
	    
	    #region EVENTS
		private void _scrollBarWidget_moved(ScrollBarWidget bar) 
		{
			if (_scrollList != null)
            {
                float x = bar.ScrollPos;                
                // Only x is used because the list scrolls horizontally. raiseEvent is false here,
                // matching SetPos(x, false) in the reverse handler.
                _scrollList.SetScrollPos(new Geom2d.Vector(x, 0f), false);
			}
		}
		
		private void _scrollList_moved(GroupClubScrollableList list) 
		{
			if (_scrollBarWidget != null)
			{
				float x = _scrollList.GetScrollPos().x;
				_scrollBarWidget.SetPos(x, false);
			}
		}
		#endregion
	
	
		/// <summary>
		/// Restoring from history spawns a new form rather than reusing this instance; the delegate
		/// reports success with true.
		/// </summary>
		protected override History.RestoreAction Store()
        {
			return new History.RestoreAction(delegate()
				{
					Spawn();
					return true;
				}
			);        	
        }

        public static GroupClubForm Spawn()
        {
            return Widget.Spawn<GroupClubForm>();
        }		
        
	    private GroupClubSlotWidget _findSlot(int clubId)
	    {
	    	if (_scrollList != null)
				return _scrollList.findSlot(clubId);
			return null;
	    }
	     
	    private void _initData()
	    {            
			// The query is sent, but the list is filled at once from the clubs already in
			// GameData, with promo clubs left out here.
			GameCore.NetworkClient.SendQuery("gclub.list");
                        
            _items.Clear();
            
            foreach (var club in GameData.getGroupClubs())
            {
            	if (!club.Value.promo)
                    _items.Add(club.Value);
            }
            
            // Items must be set before the bar range is read, because GetScrollRange returns
            // Vector.Empty while no scroll view exists. The bar then starts at 0, and
            // ScrollToActiveClub moves the list to the hero's club.
            UpdateView();
            _scrollList.SetItems(_items);                        

            if (_scrollBarWidget != null)
			{
				Geom2d.Vector range = _scrollList.GetScrollRange();
				_scrollBarWidget.SetRange(0, range.x);
				_scrollBarWidget.SetPosForce(0);
			}         
            
			_scrollList.ScrollToActiveClub();
			
			// Cooldown updates go to _handleCooldowns and PROMO_CLUB_AVAILABLE goes to
			// _handleRemovePromo. clearHandlers in _OnDestroy removes both.
			AddDataToListen(GameData.clubCooldowns, _handleCooldowns);
            
            GameData.clubCooldowns.addEventListener(GameEvent.PROMO_CLUB_AVAILABLE, _handleRemovePromo);
			
		}

        /// <summary>
        /// Removes every promo club from _items and rebuilds the list. Clear must come before
        /// SetItems, because SetItems adds a new stack to an existing scroll view and slot lookups
        /// read only the first one.
        /// </summary>
        private bool _handleRemovePromo(Event evt)
		{
			Log.e("_handleRemovePromo");
			
			if (_items != null)
				_items.RemoveAll(itm => itm.promo);
			
			if (_scrollList != null)
			{
				_scrollList.Clear();
				_scrollList.SetItems(_items);
			}
			
			return false;
		}
                
		/// <summary>
		/// For each known club, an existing slot takes the new cooldown and refreshes. A promo club
		/// without a slot is added only when it has a cooldown: it goes to the front of _items, and
		/// AppendItems reuses existing slots and spawns one for it. The new slot gets its cooldown
		/// before Init so Init can add the cooldown's price icons. On later calls that club already
		/// has a slot, so it is never inserted twice.
		/// </summary>
		private bool _handleCooldowns(Event evt)
		{
			ClubCooldownsList list = evt.owner as ClubCooldownsList;
            foreach (var club in GameData.getGroupClubs())
            {
                GroupClubSlotWidget slot = _findSlot(club.Value.id);
                ClubCooldown cooldown = list.find(club.Value.id);
                if (slot != null)
                {
                	slot.setCooldown(cooldown, true);                	
                } else
                {
                    if (club.Value.promo && cooldown != null)
                    {
                    	_items.Insert(0, club.Value);
                    	
                    	_scrollList.AppendItems(_items);
                    	
                    	GroupClubSlotWidget newSlot = _findSlot(club.Value.id);
                    	newSlot.setCooldown(cooldown, false);
                    	newSlot.Init(club.Value);
                    	
                    	// The stack has just grown by one slot, so the bar range is recomputed and
                    	// reset to the start before scrolling to the active club.
                    	if (_scrollBarWidget != null)
						{
							Geom2d.Vector range = _scrollList.GetScrollRange();
							_scrollBarWidget.SetRange(0, range.x);
							_scrollBarWidget.SetPosForce(0);
						}         
            
						_scrollList.ScrollToActiveClub();
                    }
                }
                
            }            
			return false;
		}
		
		
		[Gui.BindWidget("scroll_list")]
	    private GroupClubScrollableList _scrollList;
	    
	    [Gui.BindWidget("scrollbar")]
	    private Gui.ScrollBarWidget _scrollBarWidget;
	    
	    [Gui.BindWidget("ads")]
	    private StackWidget _adsStack;
	    
	    [Gui.BindWidget("ads_label")]
	    private TextWidget _adsLabel;
	    
	    [Gui.BindWidget("button_info")]
	    private Gui.ButtonWidget _infoBtn;
	    
	    /// <summary>
	    /// Clubs in display order; promo clubs are inserted at index 0.
	    /// </summary>
	    private List<GroupClubProto> _items = new List<GroupClubProto>();
    }
}
