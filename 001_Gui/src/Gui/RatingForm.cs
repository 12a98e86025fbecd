/*
 * Shows a paged leaderboard: RatingContainer turns its type, time and style buttons, search box
 * and pager into requests to the server. _sendRequest sends "rate.find" when a search string is
 * set, and otherwise sends "rate.list" with parameters from _buildRequestParams.
 * RatingForm.parseList hands each result page to the visible tab's parseRaiting, which rebuilds
 * the rows, resizes the pager and picks a row to select. RatingForm hosts a personal tab and a
 * group tab and keeps their filters matched through filterChanged. Its static fields let Spawn
 * preset the tab, war mode and saved state that _OnConstructed reads when a new form is built.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

using Logic;
using Common;
using Audio;
using static Gui.History;
using Logic.ProtocolModels;
using static GameCore;

namespace Gui
{
	public class RatingContainer : Widget
	{
		/// <summary>
		/// Type codes are read straight from the type button tags in _OnTypeBtn and sent as the
		/// request type; _setRatingType maps them to the score column label.
		/// </summary>
		public const string TYPE_HEROES_FAME = "hf";
		public const string TYPE_HEROES_LOOT = "hl";
		public const string TYPE_HEROES_WINS = "hw";
		public const string TYPE_HEROES_ELO = "he";
		public const string TYPE_HEROES_MINIGAME = "hg";
		public const string TYPE_HEROES_COINS = "hc";
		
		public const string TYPE_GROUPS_FAME = "gf";
		public const string TYPE_GROUPS_ELO = "ge";

		/// <summary>
		/// Member names must match the style button tags exactly, because _OnStyleBtn uses
		/// Enum.Parse on the tag and the buttons are set back with ToString(); the numeric value is
		/// sent as classId.
		/// </summary>
		public enum StyleTypes {
			style_all = 0,
			style_rock = 1,
			style_meloman,
			style_urban,
			style_glamour
		}
		
		/// <summary>
		/// parseRaiting keeps the pager open-ended only when a full page of this many rows came
		/// back.
		/// </summary>
		protected const int PAGE_SIZE = 50;
		protected const int MAX_SEARCH_COUNT = 100;
		
		/// <summary>
		/// These strings are both the date button tags and the time value of list requests.
		/// </summary>
		public const string TIME_ALL = "all";
		public const string TIME_WEEK = "week";
		public const string TIME_TODAY = "today";

		[BindWidget("type_btns")]
		protected ButtonGroupWidget _typeBtns = null;
		
		[BindWidget("label_sort_score")]
		protected TextWidget _labelScore = null;
		
		[BindWidget("date_btns")]
		protected ButtonGroupWidget _dateBtns = null;
		
		[BindWidget("editbox_send")]
		protected EditBoxWidget _editWidget = null;

		[BindWidget("style_btns")]
		protected ButtonGroupWidget _styleBtns = null;
		
		[BindWidget("pages")]
		protected PagesWidget _pages = null;

		[BindWidget("button_search")]
		protected ButtonWidget _searchButton = null;
		
		[BindWidget("rstack")]
		protected RatingScrollStack _stackWidget;
		
		[BindWidget("rarea")]
		protected ScrollAreaWidget _scrollArea;
		
		[BindWidget("rscrollbar")]
		protected ScrollBarWidget _scrollBarWidget;
		
		[BindWidget("label_empty")]
		protected TextWidget _labelEmpty = null;	
		
		/// <summary>
		/// The same size is given to the stack and to every row built in parseRaiting.
		/// </summary>
		[BindAttribute("item_size")]
		protected Geom2d.Size _itemSize = Geom2d.Size.Empty;
		
		protected List<RatingItemData> _itemData = new List<RatingItemData>();
		
		/// <summary>
		/// _curType is the type reported for saved state, while _ratingType is what requests carry;
		/// _selectRating sets both to the same value.
		/// </summary>
		protected string _curType = null;		
		protected string _curTime = TIME_TODAY;
		
		protected string _ratingType = null;
		protected string _defaultRatingType = TYPE_HEROES_FAME;
		
		protected string _searchString = String.Empty;
		
		protected StyleTypes _curStyle = StyleTypes.style_all;
		
		/// <summary>
		/// Nothing shown here changes the level; it is only sent as levelId and copied into
		/// FilterData.
		/// </summary>
		protected int _curLevel = 0;
		
		/// <summary>
		/// Zero-based page; requests and parseRaiting convert to and from the server's one-based
		/// numbers.
		/// </summary>
		protected int _curPage = 0;
		
		public string CurrTime { get { return _curTime; } }
		
		public string CurrType { get { return _curType; } }
		
		public StyleTypes CurrStyle { get { return _curStyle; } }
		
		public int CurrLevel { get { return _curLevel; } }
		
		public string SearchString { get { return _searchString; } }
		
		public int CurrPage { get { return _curPage; } }
		
		/// <summary>
		/// Filter values that one tab passes to the other through filterChanged.
		/// </summary>
		public struct FilterData
		{
			public StyleTypes style;
			public string time;
			public int level;
		}

		/// <summary>
		/// Raised only by SelectStyle and SelectTime after a value has actually changed.
		/// UpdateFilters does not raise it, so tabs that update each other do not loop.
		/// </summary>
		public event Action<FilterData> filterChanged;
		
		/// <summary>
		/// Optional widgets get their handlers only when present, but the stack widget is
		/// configured without a null check and must exist.
		/// </summary>
		protected override void _OnConstructed ()
		{
			base._OnConstructed ();

			if( !IsNull(_pages) )
			{
				_pages.Unlimited = true;
				_pages.changed += _OnPageChange;
			}
			
			if( !IsNull(_searchButton) )
			{
				_searchButton.pressed += _OnSearchButton;
			}
			
			if( !IsNull(_editWidget) )
			{
				_editWidget.ClearBtn.pressed += _OnBackToList;
			}

			if( !IsNull(_dateBtns) )
			{
				_dateBtns.pressed += _OnDateBtns;
			}

			if( !IsNull(_styleBtns) )
			{
				_styleBtns.pressed += _OnStyleBtn;
			}

			if( !IsNull(_typeBtns) )
			{
				_typeBtns.pressed += _OnTypeBtn;
			}
			
			_stackWidget.SetItemSize( _itemSize );
			_stackWidget.SetArea( _scrollArea );
			_stackWidget.SetScroll( _scrollBarWidget );
			
			_stackWidget.selected += _OnSelectedElement;
		}

		/// <summary>
		/// -1 means no remembered row. Each action that changes the list resets it, so parseRaiting
		/// falls back to the player's own row or the first row. A restored state sets it so that
		/// the same row is selected again.
		/// </summary>
		public int SelectedDataId { get; protected set; }

		void _OnSelectedElement(RatingItemData data)
		{
			SelectedDataId = data.Id;
			
			ShowInfo( data );
		}

		void _OnTypeBtn(ButtonWidget btn)
		{
			// Current filters are kept (resetFilters is false), but _requestRating with no state
			// clears the search text.
			string newType = btn.Tag;
			SelectedDataId = -1;
			
			_selectRating( newType, false);
		}
		
		void _OnStyleBtn(ButtonWidget btn)
		{
			// Enum.Parse throws if the tag is not the exact name of a StyleTypes member.
			StyleTypes newType = (StyleTypes)Enum.Parse(typeof(StyleTypes), btn.Tag);
			
			SelectStyle( newType );
		}
		
		/// <summary>
		/// Does nothing when the style is unchanged; otherwise it notifies the other tab and
		/// requests the first page again.
		/// </summary>
		public void SelectStyle( StyleTypes type )
		{
			if (_curStyle != type)
			{
				_curStyle = type;

				_filterChangedInvoke();

				SelectedDataId = -1;
				_sendRequest( true, 0 );
			}
		}

		void _OnDateBtns(ButtonWidget btn)
		{
			string newTime = btn.Tag;
			
			SelectTime( newTime );
		}
		
		/// <summary>
		/// Same pattern as SelectStyle: no request when the time value is unchanged.
		/// </summary>
		public void SelectTime( string date )
		{
			if (_curTime != date)
			{
				_curTime = date;
				
				_filterChangedInvoke();

				SelectedDataId = -1;
				_sendRequest( true, 0 );
			}
		}
		
		/// <summary>
		/// The edit box clear button leaves search mode and requests the unfiltered list from its
		/// start.
		/// </summary>
		void _OnBackToList( ButtonWidget btn )
		{
			_editWidget.EditWidget.Text = String.Empty;
			_searchString = String.Empty;
			btn.Visible = false;
			
			SelectedDataId = -1;			
			_sendRequest( true, 0 );			
		}

		void _OnSearchButton(ButtonWidget btn)
		{
			if( ! IsNull(_editWidget) )
			{
				// The search string is stored even when empty, so pressing search on an empty box
				// drops the search without sending a request.
				_searchString = _editWidget.EditWidget.Text;
			
				if( !String.IsNullOrEmpty( _searchString ) )
				{
					SelectedDataId = -1;
					// With a search string set, _sendRequest ignores the first flag; page 0 is
					// sent as page 1.
					_sendRequest( false, 0 );
				}
			}
		}

		protected void _filterChangedInvoke()
		{
			if (this.filterChanged != null)
				this.filterChanged (new FilterData () {
					level = _curLevel,
					style = _curStyle,
					time = _curTime
				});
		}
		
		protected override void _OnDestroy ()
		{
			base._OnDestroy ();
			
			// Drops all subscribers so that a destroyed tab no longer holds the form's handler.
			filterChanged = null;
		}

		/// <summary>
		/// Copies style and time and presses the matching buttons without raising filterChanged or
		/// sending a request; the level in the data is not applied.
		/// </summary>
		public virtual void UpdateFilters( FilterData data )
		{
			_curStyle = data.style;
			_curTime = data.time;
			
			_styleBtns.PressedButtonTag = _curStyle.ToString ();
			_dateBtns.PressedButtonTag = _curTime;			
		}
		
		void _OnPageChange(PagesWidget w)
		{
			// The pager reports a zero-based page, which _sendRequest passes on as one-based.
			int newPage = w.CurrentPage;
			
			SelectedDataId = -1;
			_sendRequest (false, newPage);
		}
		
		public void ResetRating( bool resetFilters, bool isWar, RatingFormSavedState state )
		{
			// Reloads the type whose button is pressed now; war mode always switches to the group
			// ELO rating instead.
			string type = _typeBtns.PressedButtonTag;
			
			if( isWar )
				type = TYPE_GROUPS_ELO;
			
			_selectRating( type, resetFilters, state );
		}
		
		void _selectRating( string type, bool resetFilters )
		{
			_selectRating( type, resetFilters, null );
		}

		/// <summary>
		/// A saved state's Type overrides the type argument. A null or empty type skips everything,
		/// even when the state carries a type of its own.
		/// </summary>
		void _selectRating( string type, bool resetFilters, RatingFormSavedState state )
		{
			if( ! string.IsNullOrEmpty( type ) )
			{
				SelectedDataId = (state == null) ? -1 : state.Id;
				
				_typeBtns.PressedButtonTag = (state == null) ? type : state.Type;
				_setRatingType( (state == null) ? type : state.Type );
				
				_requestRating( resetFilters, state );
				
				_curType = (state == null) ? type : state.Type;
			}
		}
		
		/// <summary>
		/// Restores or clears the search box first, then the filters, then sends the request.
		/// resetFilters wins over the state's filters; with no state and no reset, the current
		/// filters stay. A null state starts from the first page, and a state resumes its saved
		/// page.
		/// </summary>
		protected virtual void _requestRating( bool resetFilters, RatingFormSavedState state )
		{
			if( !IsNull(_editWidget) )
			{
				if( state == null )
				{
					_editWidget.EditWidget.Text = String.Empty;
					_editWidget.ClearBtn.Visible = false;
				}
				else
				{
					_editWidget.EditWidget.Text = state.SearchString;
					_editWidget.ClearBtn.Visible = !string.IsNullOrEmpty(state.SearchString);
				}
			}
			
			_searchString = (state == null) ? String.Empty : state.SearchString;

			if (resetFilters)
			{
				_curStyle = StyleTypes.style_all;
				_styleBtns.PressedButtonTag = _curStyle.ToString();
				
				_curTime = TIME_TODAY;
				_dateBtns.PressedButtonTag = _curTime;
			}
			else if (state != null)
			{			
				_curStyle = state.StyleType;
				_styleBtns.PressedButtonTag = _curStyle.ToString ();
								
				_curTime = state.Time;
				_dateBtns.PressedButtonTag = _curTime;
			}

			if( state == null )
			{
				_sendRequest( true, 0 );
			}
			else
			{
				_sendRequest( false, state.Page );
			}
		}

		/// <summary>
		/// Moves the pager to the page and records it before sending. The search branch sends only
		/// type, one-based page and name, so time, style and level do not narrow a search.
		/// </summary>
		protected void _sendRequest( bool first, int page )
		{
			if ( _pages != null )
				_pages.SetPage (page, false);
			
			_curPage = page;
			
			if( !String.IsNullOrEmpty(_searchString) )
			{
				var data = new RatingFindRequestProtocolModel() 
				{
					type = _ratingType,
					page = page + 1,
					name = _searchString
				};
				
				GameCore.NetworkClient.SendQuery( "rate.find", data);
			}
			else
			{
				var data = _buildRequestParams( first, page );
				GameCore.NetworkClient.SendQuery( "rate.list", data);
			}
		}
		
		/// <summary>
		/// first sends page 0 whatever the page argument; otherwise the zero-based page is raised
		/// by one, e.g. page 2 is sent as 3.
		/// </summary>
		protected virtual RatingListRequestProtocolModel _buildRequestParams( bool first, int page )
		{
			var data = new RatingListRequestProtocolModel()
			{
				type = _ratingType,
				time = _curTime,
				page = first ? 0 : page + 1,
				classId = (int)_curStyle,
				levelId = _curLevel 
			};
			
			return data;
		}

		void _setRatingType(string type)
		{
			_ratingType = type;
			
			// Date buttons are hidden for both ELO types, so the time filter stays at its last
			// value but cannot be changed there.
			_dateBtns.Visible = _ratingType != TYPE_HEROES_ELO && _ratingType != TYPE_GROUPS_ELO;
			
			string tooltipLabel;
			
			switch( _ratingType )
			{
				case TYPE_HEROES_FAME:
					tooltipLabel = "RATING_SCORE_FAME_LABEL";
					break;				
					
				case TYPE_HEROES_LOOT:
					tooltipLabel = "RATING_SCORE_LOOT_LABEL";
					break;				
					
				case TYPE_HEROES_WINS:
					tooltipLabel = "RATING_SCORE_WINS_LABEL";
					break;				
				
				case TYPE_HEROES_ELO:
					tooltipLabel = "RATING_SCORE_ELO_LABEL";
					break;				

				case TYPE_HEROES_COINS:
					tooltipLabel = "RATING_SCORE_WCOINS_LABEL";
					break;	
					
				case TYPE_HEROES_MINIGAME:
					tooltipLabel = "RATING_SCORE_MUSBOX_LABEL";
					break;
				
				case TYPE_GROUPS_FAME:
					tooltipLabel = "RATING_SCORE_GROUP_FAME_LABEL";
					break;
					
				case TYPE_GROUPS_ELO:
					tooltipLabel = "RATING_SCORE_GROUP_ELO_LABEL";
					break;
					
				// Unknown types show the fame label.
				default:
					tooltipLabel = "RATING_SCORE_FAME_LABEL";
					break;
			}
			
			// The key is translated, and the label is overwritten only when the translation is
			// non-empty.
			tooltipLabel = TextManager.Singleton.ParseAndFormat( tooltipLabel );
			
			if( !IsNull(_labelScore) && !string.IsNullOrEmpty(tooltipLabel) )
				_labelScore.Text = tooltipLabel;
		}
		
		/// <summary>
		/// page is one-based here, since the pager is set to page - 1. pages = max(totalPages,
		/// page) keeps the current page in range, e.g. totalPages 0 and page 1 give a pager of 1.
		/// </summary>
		public void parseRaiting(List<RatingDataProtocolModel> ratings, int page, int totalPages, int total)
		{
			_itemData.Clear();
			
			// A null list is treated as empty, so the empty label is shown and no row is selected.
			if (ratings == null)
				ratings = new List<RatingDataProtocolModel>();

			int pages = Math.Max(totalPages, page);
			
			if (_pages != null)
			{
				_pages.Resize (pages);
				_pages.Unlimited = (ratings.Count >= PAGE_SIZE);
				_pages.SetPage (page-1, false);
				
				_curPage = page - 1;
			}
			
			if ( ratings == null || ratings.Count == 0 )
			{
				_labelEmpty.Visible = true;
			}
			else
			{
				_labelEmpty.Visible = false;
			}
			
			// Rows alternate frame 0 and 1 for striping; RatingItemWidget uses frame 2 for the
			// selected row.
			uint frame = 0;
			RatingItemData toSelectItem = null;			
			RatingItemData mySlotItem = null;
			RatingItemData firstItemData = null;
			
			foreach(var r in ratings)
			{
				RatingItemData itemData = new RatingItemData( r );
				
				// The >= 0 check stops rows with the default Id -1 from matching when nothing is
				// remembered.
				if ( SelectedDataId >= 0 && SelectedDataId == itemData.Id )
				{
					toSelectItem = itemData;
				}

				if( IsMySlot(itemData) )
				{
					mySlotItem = itemData;
				}
				
				if( firstItemData == null )
				{
					firstItemData = itemData;
				}

				itemData.ImageFrameId = frame;
				
				frame = (frame + 1) % 2;

				itemData.SetCurSize(_itemSize);
				_itemData.Add(itemData);
			}
					
			_stackWidget.SetItems(_itemData);
			
			// Selection order: remembered row, centered; else the player's own row, centered; else
			// the first row at the top if its Id > 0; else ShowInfo(null) clears the details.
			if( toSelectItem != null)
			{
				_stackWidget.SelectItem( toSelectItem );
				_stackWidget.ShowItem( toSelectItem, StackWidget.StackAlign.Center);
			}
			else if (mySlotItem != null) 
			{
				_stackWidget.SelectItem( mySlotItem );
				_stackWidget.ShowItem( mySlotItem, StackWidget.StackAlign.Center);
			}
			else if (firstItemData != null && _itemData [0] != null && _itemData [0].Id > 0) 
			{
				_stackWidget.SelectItem( firstItemData );
				_stackWidget.ShowItem( firstItemData, StackWidget.StackAlign.Head);
			}
			else
			{
				ShowInfo( null );
			}

			// _editWidget is used here without the null check applied elsewhere.
			if( !string.IsNullOrEmpty(_searchString) )
			{
				_editWidget.ClearBtn.Visible = true;
			}
			else
			{
				_editWidget.ClearBtn.Visible = false;
			}
		}
		
		/// <summary>
		/// The base version finds no own row; subclasses decide which row belongs to the player.
		/// </summary>
		protected virtual bool IsMySlot( RatingItemData data )
		{
			return false;
		}
		
		/// <summary>
		/// Called with the selected row, or with null when nothing is selected; it does nothing in
		/// the base class.
		/// </summary>
		protected virtual void ShowInfo( RatingItemData data )
		{
						
		}
	}
	
	/// <summary>
	/// Snapshot built by RatingForm.Store. Page is zero-based and Id is a row Id, or -1 when
	/// nothing was selected.
	/// </summary>
	public class RatingFormSavedState
	{
		public string Time = null;
		public string Type = null;
		public RatingContainer.StyleTypes StyleType = RatingContainer.StyleTypes.style_all;
		public string SearchString = null;
		public int Page = 0;
		public int Level = 0;
		public int Id = 0;
	}

	public class RatingForm : MainForm
	{
		public enum RatingContentPage
		{
			Personal, 
			Group
		}

		/// <summary>
		/// Static so that the value outlives the form; Spawn sets it before the form is built and
		/// _OnConstructed reads it.
		/// </summary>
		private static RatingContentPage _currContentPage = RatingContentPage.Personal;

        [BindWidget("switch_content")] private SwitchWidget _contentSwitch = null;
        [BindWidget("rating_tabs_buttons")] private ButtonGroupWidget _contentTabs = null;
        
		[BindWidget("personal_tab")] private RatingTabSingle _heroTab = null;
        [BindWidget("group_tab")] private RatingTabGroup _groupTab = null;

		public static bool isWarFind = false;
		
		private static RatingFormSavedState _savedState = null;
		
		#region Construction
		
		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			
			ApplyProto("RatingForm");
		}
		
		protected override void _OnConstructed ()
		{
			base._OnConstructed ();

			foreach( var btn in _contentTabs.Buttons)
				btn.pressed += _OnTabButtonPressed;
            
			// Both tabs share one handler, so a filter change in either tab is copied into both.
			_heroTab.filterChanged += _OnFilterChanged;
			_groupTab.filterChanged += _OnFilterChanged;
			
			SoundManager.PlayAmbientSound(SoundManager.AmbientType.Map);
			
			if( _currContentPage == RatingContentPage.Personal )
				_heroTab.ShowHero();
			else
				_groupTab.ShowGroup();
			
			// Saved filters go into both tabs before SelectTab. SelectTab then gets resetRating
			// false, so _requestRating applies the state's filters instead of resetting them.
			if( _savedState != null )
			{
				RatingContainer.FilterData fData = new RatingContainer.FilterData();
				fData.level = _savedState.Level;
				fData.style = _savedState.StyleType;
				fData.time = _savedState.Time;
				
				_groupTab.UpdateFilters( fData );
				_heroTab.UpdateFilters( fData );
			}
			
			SelectTab( _currContentPage, _savedState == null, isWarFind, _savedState );
		}
        
		public void _OnFilterChanged( RatingContainer.FilterData data )
		{
			_groupTab.UpdateFilters( data );			
			_heroTab.UpdateFilters( data );
		}
		
		private RatingContainer _getTab( RatingContentPage page )
		{
			if( page == RatingContentPage.Personal )
				return _heroTab;
			
			return _groupTab;
		}

		private void _OnTabButtonPressed(ButtonWidget button)
		{	
			// The tab tag is parsed ignoring case.
			RatingContentPage page = (RatingContentPage)Enum.Parse(typeof(RatingContentPage), button.Tag, true);

			SelectTab ( page, false );
		}
		
		public void SelectTab(RatingContentPage tab, bool resetRating)
		{
			SelectTab( tab, resetRating, false, null );
		}

		/// <summary>
		/// The Group branch runs while the "rating_exchange_2" flag is unset. It pushes the hero's
		/// class style and the week filter, each of which may send its own request, and then sets
		/// the "rating_exchange_1" flag.
		/// </summary>
		public void SelectTab(RatingContentPage tab, bool resetRating, bool isWar, RatingFormSavedState state)
		{
			_currContentPage = tab;
			
			_contentSwitch.Switch(tab.ToString());
			_contentTabs.PressedButtonTag = tab.ToString( );
			
			RatingContainer container = _getTab(_currContentPage);
			container.ResetRating( resetRating, isWar, state );
			
			if( _currContentPage == RatingContentPage.Group )
			{
				if( ! GameData.hero.checkConversionFlag(Logic.Tutorial.getConversionIdByName("rating_exchange_2"))  )
				{
					container.SelectStyle( (RatingContainer.StyleTypes)GameData.heroClass.style );
					container.SelectTime( RatingContainer.TIME_WEEK );
					
					GameData.hero.setConversionFlag(Logic.Tutorial.getConversionIdByName("rating_exchange_1"), true);
				}
			}
		}
		
		#endregion
		
		/// <summary>
		/// Results always go to the tab shown now.
		/// </summary>
		public void parseList(List<RatingDataProtocolModel> ratings, int page, int totalPages, int total)
		{
			RatingContainer container = _getTab(_currContentPage);
			
			container.parseRaiting( ratings, page, totalPages, total );
		}
		
		#region History
		
		/// <summary>
		/// Copies values into locals at store time, so the restore lambda reproduces this tab and
		/// state. The local called resetRating holds isWarFind and is passed as Spawn's isWar
		/// argument.
		/// </summary>
		protected override History.RestoreAction Store()
		{
			RatingFormSavedState state = new RatingFormSavedState();
			
			RatingContainer container = _getTab(_currContentPage);
			
			state.Time = container.CurrTime;
			state.SearchString = container.SearchString;
			state.StyleType = container.CurrStyle;
			state.Type = container.CurrType;
			state.Level = container.CurrLevel;
			state.Page = container.CurrPage;
			state.Id = container.SelectedDataId;
			
			RatingContentPage currPage = _currContentPage;
			bool resetRating = isWarFind;
			
			return new RestoreAction( () => {
				Spawn( currPage, resetRating, state );
				return true;
			} );
		}
		
		#endregion
		
		public static RatingForm Get()
		{
			// Looks up an existing RatingForm, or null if there is none.
			return Form.Query( form => form is RatingForm) as RatingForm;
		}
		
		public static RatingForm Spawn(RatingContentPage page)
		{
			return Spawn( page, false, null );
		}

		public static RatingForm Spawn(RatingContentPage page, bool isWar)
		{
			return Spawn( page, isWar, null );
		}
		
		/// <summary>
		/// Destroys any existing form so only one exists, then sets the statics that the new form's
		/// _OnConstructed reads.
		/// </summary>
		public static RatingForm Spawn(RatingContentPage page, bool isWar, RatingFormSavedState savedState)
		{
			RatingForm form = Get();
			
			if( form != null)
				form.Destroy();

			_currContentPage = page;
			isWarFind = isWar;
			_savedState = savedState;
			
			return Widget.Spawn<RatingForm>();
		}
	}
}
