/*
 * Shows a group's event log as a paged, scrollable list that can be filtered by event type and by
 * day. Tab presses, pager changes, getEvents and OnSwitchIn all go through _sendRequest. It moves
 * the pager to the target page and sends a group.ev query carrying the skip offset and both filter
 * values. parseEvents takes a list of events with a total count, resizes the pager and refills the
 * stack. The two filter fields keep their values between requests, so paging keeps the chosen type
 * and day.
 */
namespace Gui
{
    using System.Collections.Generic;
    using static GameCore;
    using Logic;
    using Logic.Group;
    using Logic.ProtocolModels;

    [TypeName("group_events")]
    public sealed class GroupTabEventsWdget : Widget, Gui.Group.IGroupTab
    {
	    [BindWidget("event_type_tabs")]
	    private ButtonGroupWidget _eventTypeTabs;
        [BindWidget("eventstack")]
	    private EventScrollableStackWidget _eventStack;
        [BindWidget("eventarea")]
	    private ScrollAreaWidget _eventArea;
        [BindWidget("eventbar")]
	    private ScrollBarWidget _eventBar;
        [BindWidget("event_empty_label")]
	    private TextWidget _event_emptyLabel;
	    [BindWidget("event_time_tabs")]
	    private ButtonGroupWidget _eventTimeTabs;
	    [BindWidget("eventpages")]
	    private PagesWidget _eventPages;

	    /// <summary>
	    /// Rows per page. It is used both to turn the total into a page count and to turn a page
	    /// index into a skip offset.
	    /// </summary>
	    private const int PAGE_SIZE = 13;

	    /// <summary>
	    /// The type and time filters sent with every request. Both start at 1 and change only when
	    /// a tab with a known tag is pressed.
	    /// </summary>
	    private sbyte _events_typeFilter = 1;
	    private sbyte _events_timeFilter = 1; 

        public GroupTabEventsWdget()
        {
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            this.ApplyProto("Group/GroupTabEventsWidget");
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();
		
		    _eventTypeTabs.pressed += this._eventTypeTabs_pressed;
		
		    _eventStack.SetArea(_eventArea);
		    _eventStack.SetScroll(_eventBar);		
		
		    _eventTimeTabs.pressed += this._eventTimeTabs_pressed;
		    // The pager starts with one page until parseEvents supplies a real total.
		    _eventPages.Resize(1);
		    _eventPages.changed += this._eventPages_changed;
        }

        public void setPolicy(GroupPolicy policy)
        { }

        public void update(GroupData group)
        { }

        public void parseEvents(List<GroupEventProtocolModel> events, int total)
        {
		    // Ceiling division: a total of 27 gives 2 full pages with remainder 1, so 3 pages. A
		    // total of 0 gives 0 pages.
		    int TotalPages = total / PAGE_SIZE;
            if (total % PAGE_SIZE != 0)
            { TotalPages++; }

            _eventPages.Resize(TotalPages);
		
		    List<EventItemData> eventItemsData = new List<EventItemData>();

            if (events != null)
            {
                for (int i = 0; i < events.Count; i++)
                {
                    GroupEventProtocolModel data = events[i];
		
				    GroupEventData groupEventData = new GroupEventData();
                    groupEventData.parse(data, false);
    				
                    // The flag is true for odd indices (1, 3, 5...), so it is set on every second
                    // row of the page.
                    eventItemsData.Add(new EventItemData(groupEventData, i % 2 == 1));
                }
            }
            // The empty label is shown both when events is null and when it is an empty list.
            _event_emptyLabel.Visible = (eventItemsData.Count == 0);
            _eventStack.SetItems(eventItemsData);
            _eventStack.ShowFirst();
        }

        void _eventPages_changed(PagesWidget pages)
        {
            _sendRequest(pages.CurrentPage);
        }

        public void getEvents()
        {
            _sendRequest(_eventPages.CurrentPage);
        }

        void _sendRequest(int page)
        {
            // The pager is synced before sending, so a filter change that asks for page 0 also
            // moves the pager back to the first page.
            _eventPages.SetPage(page, false);
            
            var request = new GroupListEventsRequestProtocolModel();
            // Page index to offset: page 2 skips 26 events.
            request.skip = page * PAGE_SIZE;
            request.type = this._events_typeFilter;
            request.time = this._events_timeFilter;

            NetworkClient.SendQuery("group.ev", request, true, 30);
	    }

        void _eventTypeTabs_pressed(ButtonWidget button)
	    {
		    // An unknown tag leaves the filter unchanged but still resends. Every tab press
		    // restarts at page 0 because the filtered result set changes.
		    switch(_eventTypeTabs.PressedButtonTag)
		    {
		    case "fights":
			    _events_typeFilter = 1;
			    break;
		    case "mediafights":
			    _events_typeFilter = 2;
			    break;
		    case "misc":
			    _events_typeFilter = 4;
			    break;
            default:
                break;
		    }
		    this._sendRequest(0);
	    }

        void _eventTimeTabs_pressed(ButtonWidget button)
	    {
		    switch(_eventTimeTabs.PressedButtonTag)
		    {
		    case "today":
			    _events_timeFilter = 1;
			    break;
		    case "yesterday":
			    _events_timeFilter = 2;
			    break;
		    case "day_before_yesterday":
			    _events_timeFilter = 4;
			    break;
            default:
                break;
		    }
		    this._sendRequest(0);
	    }

        public void OnSwitchIn()
        {
            // The current page is fetched again each time the tab is shown, so the list does not
            // keep data from an earlier visit.
            getEvents();
        }

        public void OnSwitchOut()
        { }
    }


    [TypeName("event_stack")]
    public class EventScrollableStackWidget : ScrollableStackWidget<EventItemWidget, EventItemData>
    { }

}
