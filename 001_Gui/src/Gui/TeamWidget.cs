/*
 * Shows one team slot of a concert in a scrollable list: its subgroup number, readiness, member
 * portraits and a join or leave button. Init reads the TeamItemData, decides whether the slot is
 * new (no members), full, or holds the current hero. It then picks the layout for the concert's
 * team size and attaches the shared snapshots from GroupSnapshotsHolder to each occupied place.
 * ButtonHandler turns those flags into a concert.add or concert.deq query. Clear detaches the
 * snapshots from every place before the base clear, and _OnDestroy calls Clear.
 */
using Common;
using Logic;
using Logic.ProtocolModels;

using static GameCore;

namespace Gui
{
	public class TeamWidget : ScrollableItemWidget
	{
		[BindWidget("label_number")]
		TextWidget _lbl_number;
		[BindWidget("label_status")]
		TextWidget _lbl_status;
		[BindWidget("image_check")]
		ImageWidget _img_check;
		[BindWidget("button_enter")]
		ButtonWidget _btn_enter;

		[BindWidget("switch_state")]
		SwitchWidget _switch_state;
		[BindWidget("switch_players_normal")]
		SwitchWidget _switch_players_normal;
		[BindWidget("switch_players_empty")]
		SwitchWidget _switch_players_empty;

		Widget _players_look;
		int _players_count;
		TeamItemData _team_item_data;
		
		bool _is_new;
		bool _is_full;
		bool _is_yours;

		// ------------------------------------------------------------------------
		// interface methods
		// ------------------------------------------------------------------------
		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			ApplyProto("Concerts/TeamWidget");
		}
		
		protected override void _OnConstructed()
		{
			base._OnConstructed();
			_img_check.Visible = false;
			_switch_state.Switch("normal");
			_switch_players_normal.Switch("four");
			_btn_enter.pressed += ButtonHandler;
		}

		protected override void _OnDestroy()
		{
			Clear();
			base._OnDestroy();
		}

		public override void Init (ScrollableItemData data, bool fullShow)
		{
			base.Init (data, fullShow);
			_is_new = false;
			_is_yours = false;
			_team_item_data = data as TeamItemData;
			ConcertTeamData team_data = _team_item_data.team_data();
			ConcertData concert_data = _team_item_data.concert_data ();

			int players_count = (team_data == null) ? 0 : team_data.team.Length;
			// A missing team counts as 0 members; with 3 members and a team size of 4, the slot is
			// not full.
			_is_full = players_count >= concert_data.proto.team;

			//init data
			if(team_data != null && team_data.team.Length > 0)
			{
				_switch_state.Switch("normal");
				_img_check.Visible = _is_full;
				_lbl_number.Text = TextManager.Singleton.GetText("TEAM_SUBGROUP") + " "+ team_data.gsub;
				_lbl_status.Text = TextManager.Singleton.GetText(_is_full?"TEAM_STATUS_READY":"TEAM_STATUS_NOT_FULL");
				_players_count = team_data.team.Length;
				// The layout follows the concert's team size rather than the member count, so a
				// 4-seat team with 2 members shows four places and fills places 0 and 1.
				InitTeamSize(concert_data.proto.team, false);
				for(int i = 0; i < _players_count; i++)
				{
					InitHeroLook(team_data.team[i], i);
					if(team_data.team[i] == GameData.hero.id)
						_is_yours = true;
				}
			}
			else
			{
				_switch_state.Switch("empty");
				_lbl_number.Text = TextManager.Singleton.GetText("TEAM_NEW_SUBGROUP");
				_lbl_status.Text = TextManager.Singleton.GetText("TEAM_STATUS_NOT_FULL");
				InitTeamSize(concert_data.proto.team, true);
				_is_new = true;
			}

			if(_is_yours)
			{
				_btn_enter.SetState(ButtonWidget.State.Normal);
				_btn_enter.Text = TextManager.Singleton.GetText("TEAM_LEAVE");
			}
			else
			{
				// A slot that is not yours can only be joined while it has room.
				_btn_enter.SetState(_is_full?ButtonWidget.State.Disabled:ButtonWidget.State.Normal);
				_btn_enter.Text = TextManager.Singleton.GetText("TEAM_JOIN");
			}

			// UpdateTickets runs last and can override the button state chosen above.
			UpdateTickets(concert_data);
		}

		public override void Clear ()
		{
			//clear snapshots
			if(_team_item_data != null && _players_look != null)
			{
				// Every place up to the team size is detached, empty ones included, and each one's
				// background image is shown again.
				int size = _team_item_data.concert_data().proto.team;
				for(int i = 0; i < size; i++)
				{
					DetachSnapshot(i);
				}
			}
	
			base.Clear ();
		}

		// ------------------------------------------------------------------------
		// private methods
		// ------------------------------------------------------------------------
		void ButtonHandler(ButtonWidget button)
		{
			if (button == _btn_enter)
			{
				// The flags are checked in order: a new slot sends concert.add without a team id;
				// your own team sends concert.deq; any other team that is not full sends
				// concert.add with its team id. A full team that is not yours sends nothing.
				if(_is_new)
				{
					ConcertEnqueueRequestProtocolModel model = new ConcertEnqueueRequestProtocolModel();
					model.concertId = _team_item_data.concert_data().id;
					GameCore.NetworkClient.SendQuery("concert.add", model);
				}
				else if(_is_yours)
				{
					ConcertEnqueueRequestProtocolModel model = new ConcertEnqueueRequestProtocolModel();
					model.concertId = _team_item_data.concert_data().id;
					GameCore.NetworkClient.SendQuery("concert.deq", model);
				}
				else if(!_is_full)
				{
					ConcertEnqueueRequestProtocolModel model = new ConcertEnqueueRequestProtocolModel();
					model.concertId = _team_item_data.concert_data().id;
					model.teamId = _team_item_data.team_data().tid;
					GameCore.NetworkClient.SendQuery("concert.add", model);
				}
			}
		}

		public override void OnSelect() {}
		
		void InitTeamSize(int count, bool is_empty)
		{
			// For a team size other than 2, 3 or 4, an error is logged and the empty name is still
			// passed to Switch.
			string name = string.Empty;
			switch(count)
			{
				case 2:name = "two";break;
				case 3:name = "three";break;
				case 4:name = "four";break;
				default:
					Log.e("[TeamWidget::InitPlayersCount] invalid players count : "+count);
				break;
			}

			if(is_empty)
			{
				_switch_players_empty.Switch(name);
			}
			else
			{
				_switch_players_normal.Switch(name);
				// _players_look is only set for the filled layout, and Clear and InitHeroLook look
				// up the place widgets under it.
				_players_look = _switch_players_normal.FindChildByName(name);
			}
		}

		void UpdateTickets(ConcertData data)
		{
			int tickets = GameData.hero.getAvailableTicketsCount();

			if(_is_yours)
			{
				_btn_enter.SetState(ButtonWidget.State.Normal);
			}
			else if(_is_new)
			{
				// A new slot is enabled only when the hero has at least one available ticket and
				// the concert's pst is "av".
				bool has_ticket = (tickets > 0 && data.pst == "av");
				_btn_enter.SetState(has_ticket?ButtonWidget.State.Normal:ButtonWidget.State.Disabled);
			}
			else
			{
				// For another team's slot, a pst of "reg" disables the button; otherwise the state
				// set in Init stays.
				if(data.pst == "reg")
				{
					_btn_enter.SetState(ButtonWidget.State.Disabled);
				}
			}
		}

		void InitHeroLook(int hero_id, int place)
		{
			// Place index n maps to the children "image_player_n" and "player_n". The background
			// is hidden even when no snapshot exists for the hero.
			Widget back  = _players_look.FindChildByName("image_player_"+place);
			back.Visible = false;
			Widget look  = _players_look.FindChildByName("player_"+place);
			GeometrySnapshot snapshot_geom = GroupSnapshotsHolder.instance().GetSnapshot(hero_id);
			if(snapshot_geom != null)
			{
				// The snapshot is sized to 1.25 times its place and centered on it. Earlier
				// children are detached first so the place holds only this snapshot.
				snapshot_geom.Size = look.Size * 1.25f;
				look.DetachChilds();
				snapshot_geom.VertAnchor = WidgetVertAnchor.Center;
				snapshot_geom.HorzAnchor = WidgetHorzAnchor.Center;
				snapshot_geom.AttachTo(look);
			}
		}

		void DetachSnapshot(int place)
		{
			Widget back  = _players_look.FindChildByName("image_player_"+place);
			back.Visible = true;
			Widget look  = _players_look.FindChildByName("player_"+place);
			look.DetachChilds();
		}
	}
}
