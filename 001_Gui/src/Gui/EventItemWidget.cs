/*
 * A list row for one group event. Init alternates dark and light backgrounds by the odd flag,
 * shows the event time as local hours and minutes, shows the text from buildMsg, and shows win or
 * lose icons. The go button appears only for events with a positive battle id, and pressing it
 * loads that battle from the server.
 */
using Geom2d;
using Common;
using Logic.Group;
using Logic;

namespace Gui
{
	public class EventItemWidget : ScrollableItemWidget
	{
		[BindWidget("bg_dark")]
		private ImageWidget _imageBgDark;
		[BindWidget("bg_light")]
		private ImageWidget _imageBgLight;
		[BindWidget("label_time")]
		private TextWidget _labelTime;
		[BindWidget("label_event")]
		private TextWidget _labelEvent;
		[BindWidget("btn_go")]
		private ButtonWidget _btnGo;
		[BindWidget("icon_win")]
		private ImageWidget _iconWin;
		[BindWidget("icon_lose")]
		private ImageWidget _iconLose;
		
		public EventItemWidget() : base() { }

		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			this.ApplyProto("EventItemWidget");
		}

		protected override void _OnConstructed()
		{
			base._OnConstructed();
			
			_btnGo.pressed += _btnGo_pressed;
		}
		
		public override void Init(ScrollableItemData data, bool fullShow)
		{
			base.Init(data, fullShow);
			
			EventItemData eventData = _data as EventItemData;
			if (eventData != null)
			{
				_imageBgDark.Visible = !eventData.odd;
				_imageBgLight.Visible = eventData.odd;

				// tm is Unix time converted to the device's local zone; only hour and minute are
				// shown, so rows from different days look alike.
				var dt = LogicSession.UnixTimeToDateTime(eventData.data.tm).ToLocalTime();
				_labelTime.Text = TextHelper.MakeTime(dt.Hour, dt.Minute);

				_labelEvent.Text = eventData.data.buildMsg();
				_btnGo.Visible = eventData.data.getBattleId() > 0;

				_iconWin.Visible = eventData.data.isWin();
				_iconLose.Visible = eventData.data.isLose();
			}
		}
		
		public override void OnSelect()
		{
			var memberData = _data as EventItemData;
			if (memberData != null)
			{
			}
		}

		private void _btnGo_pressed(ButtonWidget button)
		{
			var eventData = _data as EventItemData;
			// The battle id is checked again on press, so an event without a battle never starts a
			// load.
			if (eventData != null
			    && eventData.data.getBattleId() > 0)
			{
				BattleHandler.getBattleFromServer(eventData.data.getBattleId());
			}
		}
	}
	
	public class EventItemData : ScrollableItemData
	{
		public GroupEventData data;
		/// <summary>
		/// Chooses the row background: true shows the light image and false the dark one, giving
		/// stripes when set on alternate rows.
		/// </summary>
		public bool odd;
		
		public EventItemData(GroupEventData data, bool odd)
		{
			this.data = data;
			this.odd = odd;
		}
	}
}
