/*
 * Shows one group's profile and routes the group's network data to its tabs. Spawn reuses or
 * creates the single GroupForm, binds it to a group id and switches to a tab. Binding subscribes
 * to BECAME_DIRTY on the GroupData and its policy and sends a "group.info" query. Each later
 * change reruns _updateGroup or _updatePolicy, which refresh the labels, emblem, scrollable
 * description, join button and any tabs built so far. Tabs are created lazily by string tag, and
 * Store captures the group, tab and manage page so history can respawn the form. GroupInfoWidget
 * shows a compact emblem and a linked name that opens GroupForm, and GroupNewForm offers create or
 * join, each gated by hero level.
 */
using System;
using System.Collections.Generic;
using static GameCore;
using Common;
using Logic;
using Logic.Group;

namespace Gui
{
	public sealed class GroupForm : MainForm
	{
        /// <summary>
        /// Tab indices used by Spawn, _switchTab and Store; _num2tag and _tag2num map them to and
        /// from the widget tags, with unknown values falling back to the info tab.
        /// </summary>
        public const int TAB_INFO = 0;
        public const int TAB_BILLBOARD = 1;
        public const int TAB_EVENTS = 2;
        public const int TAB_MEMBERS = 3;
        public const int TAB_WAR = 4;
        public const int TAB_MANAGE = 5;

		/// <summary>
		/// Values stored in _btnJoinData that decide what the shared join button does when pressed.
		/// </summary>
		private const int BTN_JOIN = 1;
        private const int BTN_MODIFY_DESC = 2;
        /// <summary>
        /// Static so it carries across form instances: Spawn sets it when it consumes
        /// RatingForm.isWarFind, and _updateGroup clears it and calls checkData on the war tab the
        /// first time that tab exists during a refresh.
        /// </summary>
        private static bool _isWarFind = false;
		[BindWidget("image_icon_class")] private ImageWidget _iconClass;
        [BindWidget("place")] private Widget _widgetPlace;
		[BindWidget("label_group_name_caption")] private TextWidget _lblGroupName;
		[BindWidget("label_rating")] private TextWidget _lblRating;
		[BindWidget("label_glory")] private TextWidget _lblFame;
		[BindWidget("label_concerts")] private TextWidget _lblConcerts;
        [BindWidget("button_tabs")] private ButtonGroupWidget _btnTabs;
        [BindWidget("button_messages")] private ButtonWidget _btnMessages;
        [BindWidget("button_events")] private ButtonWidget _btnEvents;
        [BindWidget("button_manage")] private ButtonWidget _btnManage;
		[BindWidget("switch_tabs")] private SwitchWidget _switchTabs;
        [BindWidget("group_place")] private Widget _widgetGroupPlace;
        [BindWidget("button_join")] private ButtonWidget _btnJoin;
        [BindWidget("scroll_group_description")] private ScrollBarWidget  _scrollBarWidget;
        [BindWidget("scroll_area_group_description")] private ScrollAreaWidget _scrollAreaWidget;
        [BindWidget("label_description")] private TextWidget _lblDescription;
        [BindWidget("label_description_empty")] private TextWidget _lblDescriptionEmpty;

        /// <summary>
        /// Size of the emblem snapshot drawn in _updateEmblem.
        /// </summary>
        public static Geom2d.Size snapshotSize = new Geom2d.Size(250f, 250f);
        /// <summary>
        /// Snapshot size passed to the heroes helper when _updateGroup hands it the member list.
        /// </summary>
        private static Geom2d.Size _groupImage_snapshotSize = new Geom2d.Size(726f, 786f);

        /// <summary>
        /// Each tab widget stays null until _createTab first runs for its tag, so refresh code
        /// checks for null before pushing data into it.
        /// </summary>
        private GroupTabMessagesWidget _tabMessages = null;
        private GroupTabEventsWdget _tabEvents = null; 
        private GroupTabMembersWdget _tabMembers = null; 
        private GroupTabWarWdget _tabWar = null; 
        private GroupTabManageWidget _tabManage = null; 

        /// <summary>
        /// Holds BTN_JOIN or BTN_MODIFY_DESC once _updateJoinButton has run; while it is still 0, a
        /// press matches neither branch and does nothing.
        /// </summary>
        private int _btnJoinData = 0;
        private GeometrySnapshot _imgEmblem = null;
		private bool _isYours = false;
        /// <summary>
        /// Set by _setGroupId even for ids of 0 or below, while _curGroup is only filled for
        /// positive ids.
        /// </summary>
        private int _curGroupId = 0;
        private GroupData _curGroup = null;
        private GroupOfHeroesHelper _groupOfHeroesHelper;
        /// <summary>
        /// Tag of the active tab, read by Store; while it is null, _tag2num yields TAB_INFO.
        /// </summary>
        private string _currTab = null;

		public GroupForm()
		{
		}

        protected override void _ConstructHierarchy()
		{
            base._ConstructHierarchy();
			ApplyProto("Group/GroupForm");
		}

        protected override void _OnConstructed()
		{
            base._OnConstructed();

			// Tab buttons carry the same tag strings that _createTab and the switch widget use.
			_btnTabs.pressed += _btnTabs_pressed;
			_btnJoin.pressed += _btnJoin_pressed;
            // Scroll area and scroll bar are kept in step both ways: moving the area sets the bar,
            // and moving the bar sets the area and shifts the description label.
            _scrollAreaWidget.moved += _OnScrollAreaMoved;
            _scrollBarWidget.moved += _OnScrollBarMoved;
            Audio.SoundManager.PlayAmbientSound(Audio.SoundManager.AmbientType.Map);

            _groupOfHeroesHelper = new GroupOfHeroesHelper(_widgetGroupPlace);
		}

        void _OnScrollBarMoved(ScrollBarWidget widget)
        {
            _OnScroll(widget.ScrollPos);
        }

        void _OnScrollAreaMoved(ScrollAreaWidget widget)
        {
            // Comparing positions means the bar is set only when it has drifted from the area.
            if (widget != null && _scrollBarWidget.ScrollPos != widget.ScrollPos)
            {
                _scrollBarWidget.SetPos((widget).ScrollPos);
            }
        }

        /// <summary>
        /// Applies a bar position to the area if it differs, then offsets the label by the area's
        /// resulting position.
        /// </summary>
        private void _OnScroll(float scPos)
        {
            if (_scrollAreaWidget.ScrollPos != scPos)
            {
                _scrollAreaWidget.SetPos(scPos);
            }
            _ShiftItems(_scrollAreaWidget.ScrollPos);
        }

        /// <summary>
        /// Maps a scroll position to a vertical label offset. Example: label 500 high in a 200 high
        /// area gives diff 300; with a range of 0..500, posY is 0.6, so scPos 250 moves the label
        /// to Y -150. A label that fits the area is left where it is.
        /// </summary>
        private void _ShiftItems(float scPos)
        {
            float diff = _lblDescription.Size.Height - _scrollAreaWidget.Size.Height;
            if (diff < 0) 
            {
                return;
            }

            float posY = diff / (_scrollAreaWidget.MaxScrollPos - _scrollAreaWidget.MinScrollPos);

            float shift = posY * scPos;
            _lblDescription.Position = new Geom2d.Vector(_lblDescription.Position.x, -shift);
        }

        /// <summary>
        /// Resizes the label to its rendered text height and sets both scroll widgets to the range
        /// 0..height. The bar is shown only when the text is taller than the area, and the label is
        /// then placed for the bar's current position.
        /// </summary>
        void _initScrollArea()
        {
            Geom2d.Size textSize = _lblDescription.GetActualSize();
            _lblDescription.Height = textSize.Height;
            _lblDescription.Y = 0;

            _scrollAreaWidget.ScrollLength = textSize.Height;
            _scrollAreaWidget.SetRange(0, _scrollAreaWidget.ScrollLength);
            _scrollAreaWidget.SetPos(0);

            _scrollBarWidget.SetRange(0, _scrollAreaWidget.ScrollLength);
            _scrollBarWidget.Visible = _lblDescription.Height > _scrollAreaWidget.Height;

            _OnScroll(_scrollBarWidget.ScrollPos);
        }

        protected override void _OnDestroying()
        {
            // Listeners are removed before base teardown so that later BECAME_DIRTY events on the
            // cached GroupData no longer reach this form.
            if (_groupOfHeroesHelper != null)
            {
                _groupOfHeroesHelper.Dispose();
            }
            if (_curGroup != null)
			{
				_curGroup.removeEventListener(Logic.GameEvent.BECAME_DIRTY, _onGroupChange);
				_curGroup.policy.removeEventListener(Logic.GameEvent.BECAME_DIRTY, _onPolicyChange);
			}
			base._OnDestroying();
		}

		protected override void _OnDestroyed()
		{
            // Clears the "group_message" notification once the form is gone.
            Logic.GameData.notificationData.clearNotification("group_message");
			base._OnDestroyed();
		}

		private void _btnTabs_pressed(ButtonWidget button)
		{
			// The tab is built first so that the switch widget has a child with this tag to
			// activate.
			_createTab(button.Tag);
			_switchTab(button.Tag);
		}

		public GroupData group()
		{
			return _curGroup;
		}

        /// <summary>
        /// Unknown numbers fall back to "info", which matches the fallback in _tag2num.
        /// </summary>
        private static string _num2tag(int num)
        {
            switch (num)
            {
                case TAB_INFO:      return "info";
                case TAB_BILLBOARD: return "messages";
                case TAB_EVENTS:    return "events";
                case TAB_MEMBERS:   return "members";
                case TAB_WAR:       return "war";
                case TAB_MANAGE:    return "manage";
            }
            return "info";
        }

        private static int _tag2num(string tag)
        {
            switch (tag)
            {
                case "info":        return TAB_INFO;
                case "messages":    return TAB_BILLBOARD;
                case "events":      return TAB_EVENTS;
                case "members":     return TAB_MEMBERS;
                case "war":         return TAB_WAR;
                case "manage":      return TAB_MANAGE;
            }
            return TAB_INFO;
        }

        /// <summary>
        /// Spawns a tab widget on first use and attaches it to the switch widget. A new tab
        /// receives the current group data and policy right away because it missed earlier
        /// refreshes, while the manage tab receives only the policy. "info" has no lazily built
        /// widget.
        /// </summary>
        private void _createTab(string tag)
        {
            switch (tag)
            {
                case "info":
                    break;
                case "messages":
                    if (_tabMessages == null)
                    {
                        _tabMessages = Spawn<GroupTabMessagesWidget>();
                        _tabMessages.Tag = tag;
                        if (_curGroup != null)
                        {
                            _tabMessages.update(_curGroup);
                            _tabMessages.setPolicy(_curGroup.policy);
                        }
                        _tabMessages.AttachTo(_switchTabs);
                    }
                    break;
                case "events":
                    if (_tabEvents == null)
                    {
                        _tabEvents = Spawn<GroupTabEventsWdget>();
                        _tabEvents.Tag = tag;
                        if (_curGroup != null)
                        {
                            _tabEvents.update(_curGroup);
                            _tabEvents.setPolicy(_curGroup.policy);
                        }
                        _tabEvents.AttachTo(_switchTabs);
                    }
                    break;
                case "members":
                    if (_tabMembers == null)
                    {
                        _tabMembers = Spawn<GroupTabMembersWdget>();
                        _tabMembers.Tag = tag;
                        if (_curGroup != null)
                        {
                            _tabMembers.update(_curGroup);
                            _tabMembers.setPolicy(_curGroup.policy);
                        }
                        _tabMembers.AttachTo(_switchTabs);
                    }
                    break;
                case "war":
                    if (_tabWar == null)
                    {
                        _tabWar = Spawn<GroupTabWarWdget>();
                        _tabWar.Tag = tag;
                        if (_curGroup != null)
                        {
                            _tabWar.update(_curGroup);
                            _tabWar.setPolicy(_curGroup.policy);
                        }
                        _tabWar.AttachTo(_switchTabs);
                    }
                    break;
                case "manage":
                    if (_tabManage == null)
                    {
                        _tabManage = Spawn<GroupTabManageWidget>();
                        _tabManage.Tag = tag;
                        if (_curGroup != null)
                        {
                            _tabManage.setPolicy(_curGroup.policy);
                        }
                        _tabManage.AttachTo(_switchTabs);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Entry used by Spawn, where no tab button was pressed, so the pressed button tag is set
        /// afterwards to keep the tab bar in line with the shown tab.
        /// </summary>
        private void _switchTab(int tabNum, int page, float scrollPos)
        {
            string sTag = _num2tag(tabNum);
            _createTab(sTag);
            _switchTab(sTag, page, scrollPos);
            _btnTabs.PressedButtonTag = sTag;
        }

        private void _switchTab(string tag)
        {
            _switchTab(tag, 0, 0);
        }

        /// <summary>
        /// Does nothing when the tag is already active, so repeated calls do not reapply page or
        /// scroll. The old tab gets OnSwitchOut before the switch, and the new tab gets OnSwitchIn
        /// after it.
        /// </summary>
        private void _switchTab(string tag, int page, float scrollPos)
        {
            if (_switchTabs.ActiveTag != tag)
            {
                var oldTab = _switchTabs.FirstActiveChild as Group.IGroupTab;
                if (oldTab != null)
                {
                    oldTab.OnSwitchOut();
                }

                _switchTabs.Switch(tag);

                var newTab = _switchTabs.FirstActiveChild as Group.IGroupTab;
                if (newTab != null)
                {
                    // The manage tab receives its restored page and scroll position before
                    // OnSwitchIn runs.
                    if (newTab is GroupTabManageWidget)
                    {
                        (newTab as GroupTabManageWidget).CurrentPage = page;
                        (newTab as GroupTabManageWidget).PageScrollPos = scrollPos;
                    }
                    newTab.OnSwitchIn();
                }
                _currTab = tag;
            }
        }

        /// <summary>
        /// For the player's own group, the button becomes "modify", enabled for the leader or when
        /// the policy grants descChange; for any other group it becomes "join". Without a current
        /// group the button is left as it is.
        /// </summary>
        private void _updateJoinButton()
        {
			if (_curGroup != null)
			{
				_btnJoin.Visible = true;

				if (_isYours)
				{
					_btnJoin.SetState(_curGroup.isLeader() || (_curGroup.policy != null && _curGroup.policy.descChange) ? ButtonWidget.State.Normal : ButtonWidget.State.Disabled);
					_btnJoinData = BTN_MODIFY_DESC;
                    _btnJoin.TextId = "GROUP_MODIFY_LABEL";
				}
				else
				{
					_btnJoin.SetState(ButtonWidget.State.Normal);
					_btnJoinData = BTN_JOIN;
                    _btnJoin.TextId = "GROUP_JOIN_LABEL";
				}
			}
        }

		/// <summary>
		/// Rebinds the form to a group id or refreshes the one already bound. On the same id, it
		/// requests "rate.my" and re-queries "group.info" only for own groups whose members or
		/// ranks are due for a refresh, then returns.
		/// </summary>
		void _setGroupId(int id)
		{
			if (_curGroup != null && _curGroupId > 0 && _curGroupId == id)
			{
				if (_curGroup.isYours())
				{
					NetworkClient.SendQuery("rate.my", null);
				}
				if (_curGroup.isYours())
				{
					if (_curGroup.needRequestMembers() || _curGroup.needRequestRanks())
					{
						var data = new Logic.ProtocolModels.GroupInfoRequestProtocolModel();
						data.id = id;
						data.info = true;
						if (_curGroup.needRequestMembers())
						{
							data.members = true;
							data.titles = true;
							// Full member details are requested only when no member list is
							// cached.
							data.details = _curGroup.members == null;
							_curGroup.updateMembersRequestTime();
						}
						if (_curGroup.needRequestRanks())
						{
							data.rank = true;
							data.ranks = true;
							_curGroup.updateRanksRequestTime();
						}
						data.description = _curGroup.desc == null;

						NetworkClient.SendQuery("group.info", data);
					}
				}
				return;
			}

			// Both the group listener and the policy listener are removed from the old group here.
			if (_curGroup != null)
			{
				_curGroup.removeEventListener(Logic.GameEvent.BECAME_DIRTY, _onGroupChange);
				_curGroup.policy.removeEventListener(Logic.GameEvent.BECAME_DIRTY, _onPolicyChange);
				_curGroup = null;
			}

			// The id is stored before the check, so an id of 0 or below leaves the form with no
			// current group and sends no query.
			_curGroupId = id;
			if (id > 0)
			{
				GroupData group = GameData.getGroup(id);
				// When true, the group was not cached and a blank GroupData with only its id was
				// added to GameData; the UI refresh is then skipped and a member request is
				// forced.
				bool bLastRandomed = false;
				if (group == null)
				{
					group = new GroupData();
					group.id = id;
					GameData.addGroup(group, false);
					bLastRandomed = true;
				}
				// Listeners are attached before the query so that the response, once it marks the
				// group dirty, refreshes this form.
				group.addEventListener(Logic.GameEvent.BECAME_DIRTY, _onGroupChange);
				group.policy.addEventListener(Logic.GameEvent.BECAME_DIRTY, _onPolicyChange);
				// _curGroup is still null here, so the join button update inside _switchMode has
				// no effect; the button is set by the call after the query.
				_switchMode(group.isYours());
				_curGroup = group;

                if (!bLastRandomed)
			    {
				    _updateGroup();
			    }

                var data = new Logic.ProtocolModels.GroupInfoRequestProtocolModel();
				data.id = id;
				data.info = true;
				if (bLastRandomed || _curGroup.needRequestMembers())
				{
					data.members = true;
					data.titles = true;
					data.details = _curGroup.members == null;
					_curGroup.updateMembersRequestTime();
				}
				// Ranks are asked for when they are due, and the player's own rank is added only
				// for the player's own group.
				if (_curGroup.needRequestRanks())
				{
					data.ranks = true;
					if(_curGroup.isYours())
					{
						data.rank = true;
					}
					_curGroup.updateRanksRequestTime();
				}
				// The description is requested only if none is cached yet.
				data.description = _curGroup.desc == null;

				NetworkClient.SendQuery("group.info", data);
                _updateJoinButton();
			}
		}

        /// <summary>
        /// Destroys the previous snapshot, then draws a new one from GameData's emblem entry for
        /// the group, but only once the group reports isInited and an emblem exists.
        /// </summary>
        private void _updateEmblem()
		{
            if (_imgEmblem != null)
			{
				_imgEmblem.Destroy();
				_imgEmblem = null;
			}

			if (_curGroup != null && _curGroup.isInited())
			{
				GroupEmblemData emblemData = GameData.getEmblem(_curGroup.id);
				if (emblemData != null)
				{
					_imgEmblem = Animations.ClanEmblemPhotographer.Instance.DrawImage(snapshotSize, Logic.HeroClassData.getHeroStyleFromLabel(emblemData.cl), emblemData.fr, emblemData.bg, emblemData.frc, emblemData.bgc);
					if (_imgEmblem != null)
					{
                        _imgEmblem.AttachTo(_widgetPlace);
					}
				}
			}
        }

		/// <summary>
		/// Main refresh run on bind and on every BECAME_DIRTY of the group. It ends by refreshing
		/// policy, join button and emblem, in that order.
		/// </summary>
		private void _updateGroup()
		{
			var data = _curGroup;
			if (data == null)
			{
				return;
			}

			if (_lblDescriptionEmpty != null)
			{
				// The scroll bar is hidden while the empty-description label shows;
				// _initScrollArea below may set its visibility again.
				_lblDescriptionEmpty.Visible = string.IsNullOrEmpty(data.desc);
                _scrollBarWidget.Visible = !_lblDescriptionEmpty.Visible;
			}
			if (_lblDescription != null)
			{
				// The trimmed description is written back into the shared GroupData.
				data.desc = Common.TextHelper.trim(data.desc);
				_lblDescription.Visible = !string.IsNullOrEmpty(data.desc);
				_lblDescription.Text = data.desc;
                _initScrollArea();
			}
            if (_iconClass != null)
			{
				// Class id picks the icon frame; values outside these four leave the frame
				// unchanged.
				switch ((Logic.HeroStyle) data.classID)
				{
                    case HeroStyle.Rock:    _iconClass.ImageFrame = 1; break;
                    case HeroStyle.Urban:   _iconClass.ImageFrame = 2; break;
                    case HeroStyle.Club:    _iconClass.ImageFrame = 3; break;
                    case HeroStyle.Karaoke: _iconClass.ImageFrame = 0; break;
				}
			}
			if (_lblGroupName != null)
			{
				_lblGroupName.Text = data.name;
			}
            if (_lblConcerts != null)
			{
				_lblConcerts.Text = Common.TextManager.Singleton.ParseAndFormat("GROUP_LABEL_MEDIAFIGHTS", data.cc);
			}
			if (_lblFame != null)
			{
				var labelValue = Common.TextManager.Singleton.ParseAndFormat("GROUP_LABEL_WAR_RATE", data.warrt);
				// A war rate of 0 or below is shown as "-" in place of the formatted text.
				if (data.warrt <= 0)
					labelValue = "-";

				_lblFame.Text = labelValue;
			}
			if (_lblRating != null)
			{
				_lblRating.Text = Common.TextManager.Singleton.ParseAndFormat("GROUP_LABEL_FAME_RATE", data.rate);
			}

            _groupOfHeroesHelper.SetMembers(_groupImage_snapshotSize, data.members);

            if (_tabEvents != null)
            {
                _tabEvents.update(data);
            }

            if (_tabMembers != null)
            {
                _tabMembers.update(data);
            }

            if (_tabWar != null)
            {
                _tabWar.update(data);
                // A pending war search is consumed once the war tab exists and has received fresh
                // data.
                if (_isWarFind)
                {
                    _isWarFind = false;
                    _tabWar.checkData();
                }
            }

			_updatePolicy();
			_updateJoinButton();
			_updateEmblem();
        }

		/// <summary>
		/// Message, event and manage tab buttons are enabled only for the player's own group.
		/// </summary>
		private void _switchMode(bool yours)
		{
			_isYours = yours;

			ButtonWidget.State state = _isYours ? ButtonWidget.State.Normal : ButtonWidget.State.Disabled;
			_btnMessages.SetState(state);
			_btnEvents.SetState(state);
			_btnManage.SetState(state);

			_updateJoinButton();
		}

		/// <summary>
		/// Pushes the group's policy into every created tab. The final join button state comes from
		/// _updateJoinButton at the end, which reapplies the join or modify choice based on
		/// _isYours.
		/// </summary>
		private void _updatePolicy()
		{
			GroupPolicy policy = _curGroup.policy;
			_btnJoin.Visible = true;
			_btnJoin.SetState(_curGroup.isLeader() || policy.descChange ? ButtonWidget.State.Normal : ButtonWidget.State.Disabled);
			_btnJoinData = BTN_MODIFY_DESC;
            _btnJoin.TextId = "GROUP_MODIFY_LABEL";

            if (_tabMessages != null)
            {
                _tabMessages.setPolicy(policy);
            }

            if (_tabEvents != null)
            {
                _tabEvents.setPolicy(policy);
            }

            if (_tabMembers != null)
            {
                _tabMembers.setPolicy(policy);
            }

            if (_tabWar != null)
            {
                _tabWar.setPolicy(policy);
            }

            if (_tabManage != null)
            {
                _tabManage.setPolicy(policy);
            }

            _updateJoinButton();
		}

		/// <summary>
		/// Any change to the group reruns the full refresh.
		/// </summary>
		private bool _onGroupChange(Logic.Event evnt)
		{
			_updateGroup();
			return false;
		}

		private bool _onPolicyChange(Logic.Event evnt)
		{
			_updatePolicy();
			return false;
		}

		private void _btnJoin_pressed(ButtonWidget button)
		{
			if (_btnJoinData == BTN_JOIN)
			{
                // Joining needs a loaded group with a nonzero id.
                if (_curGroup != null && _curGroup.id != 0)
				{
                    // checkJoin result 1 shows the required class, 2 shows the group warning, and
                    // any other nonzero value shows a generic error.
                    int err = _curGroup.checkJoin(GameData.hero);
                    if (err != 0)
                    {
                        if (err == 1)
                        {
                            var style = Common.TextHelper.makeStyleName(_curGroup.classID, true, true, 1);
                            MessageForm.Warning().setMessageText("GROUP_JOIN_REQ_CLASS_TEXT", style);
                        }
                        else if (err == 2)
                        {
                            MessageForm.Warning("GROUP_JOIN_REQ_GROUP_TEXT");
                        }
                        else
                        {
                            MessageForm.Error("GROUP_JOIN_REQ_UNKNOWN_TEXT");
                        }
                        return;
                    }

                    // Level gate applied after the checkJoin result.
                    if (GameData.hero.lvl < HeroData.GROUP_JOIN_REQUIRED_LEVEL)
                    {
                        var msg = MessageForm.Warning();
                        msg.setMessageText("GROUP_JOIN_REQUIRED_MSG", HeroData.GROUP_JOIN_REQUIRED_LEVEL);
                        return;
                    }
                    // The join request is sent as mail to the group's leader, carrying the group
                    // id.
                    NewMailForm.show(Common.TextManager.Singleton.GetText("GROUP_JOIN_MSG_SUBJECT"), _curGroup.ldr, _curGroup.id, 2);
				}
			}
			else if (_btnJoinData == BTN_MODIFY_DESC)
			{
				GroupCreationForm.Show(GroupCreationForm.CreateMode.MODE_MODIFY, _curGroup);
			}
		}

		/// <summary>
		/// Network handlers call these to forward responses; data arriving for a tab that has not
		/// been built yet is dropped by the null checks.
		/// </summary>
		public void parseJoinRequests(List<Logic.ProtocolModels.GroupJoinRequestProtocolModel> requests, int total)
		{
            if (_tabManage != null)
            {
                _tabManage.parseJoinRequests(requests, total);
            }
		}

		public void parseMemberStatuses(List<Logic.ProtocolModels.OnlineStatusProtocolModel> statuses)
		{
			if (statuses != null)
            {
                if (_tabMembers != null)
                {
                    _tabMembers.parseMemberStatuses(statuses);
                }
			}
		}

		public void parseEvents(List<Logic.ProtocolModels.GroupEventProtocolModel> events, int total)
		{
            if (_tabEvents != null)
            {
                _tabEvents.parseEvents(events, total);
            }
		}

		public void parseMessages(List<Logic.ProtocolModels.GroupMessageProtocolModel> msgs, int parentId, int total)
		{
            if (_tabMessages != null)
            {
                _tabMessages.parseMessages(msgs, parentId, total);
            }
		}

        public void getMessages(int parentId)
        {
            if (_tabMessages != null)
            {
                _tabMessages.getMessages(parentId);
            }
        }

        public void removeReplies(int id)
        {
            _tabMessages.removeReplies(id);
        }

        public void removeReply(int id)
        {
            _tabMessages.removeReply(id);
        }

        public void decReplyCount(int id)
        {
            _tabMessages.decCount(id);
        }

		public void removeJoinRequest(int id)
		{
            _tabManage.removeJoinRequest(id);
		}

		public void updateJoinList()
		{
            _tabManage.updateJoinList();
		}

        /// <summary>
        /// Captures what is needed to rebuild the form from history. Example: manage tab on page 3
        /// scrolled to 120 gives a restore that calls Spawn(groupId, 5, 3, 120), while other tabs
        /// restore with page 0 and scroll 0.
        /// </summary>
        protected override History.RestoreAction Store()
		{
            int groupId = _curGroupId;
            int tabIndex = _tag2num(_currTab);

            int page = 0;
            float scrollPos = 0;

            if (tabIndex == TAB_MANAGE)
            {
                page = _tabManage.CurrentPage;
                scrollPos = _tabManage.PageScrollPos;
            }

            return new History.RestoreAction(() => 
			{
				Spawn(groupId, tabIndex, page, scrollPos);
                return true;
			});
		}

        /// <summary>
        /// Opens the info tab by default.
        /// </summary>
        public static GroupForm Spawn(int groupId)
        {
            return Spawn(groupId, 0);
        }

        public static GroupForm Spawn(int groupId, int tabNum)
        {
            return Spawn(groupId, tabNum, 0, 0);
        }
 
        /// <summary>
        /// Reuses the open GroupForm if there is one. The group id is set before the tab switch so
        /// that a newly built tab gets the group's data. A pending war search from RatingForm is
        /// consumed here and forces the war tab.
        /// </summary>
        public static GroupForm Spawn(int groupId, int tabNum, int page, float scrollPos)
        {
            var instance = Get();
            if (instance == null)
            {
                instance = Spawn<GroupForm>();
            }

            instance._setGroupId(groupId);
            if (RatingForm.isWarFind)
            {
                RatingForm.isWarFind = false;
                _isWarFind = true;
                tabNum = TAB_WAR;
            }

            instance._switchTab(tabNum, page, scrollPos);

            return instance;
        }

		public static GroupForm Get()
        {
			// Finds the open GroupForm among the forms, or returns null.
			return Form.Query((form) => form is GroupForm) as GroupForm;
		}
	}

    [Gui.TypeName("group_info")]
    public class GroupInfoWidget : Widget
    {
        public const int MAX_GROUP_NAME_SIZE = 150;

        [BindWidget("group_emblem_btn")] private ButtonWidget _groupEmblemBtn;
        [BindWidget("group_emblem")] private ImageWidget _groupEmblem;
        [BindWidget("name")] private HintedTextWidget _nameLabel;

        private GeometrySnapshot _imgEmblem;
        private GroupEmblemData _emblemData;
        private int _groupId;
        /// <summary>
        /// Single stored handler, which is invoked with OpenGroup after an emblem press.
        /// </summary>
        private System.Action<HintedTextWidget.HintedAction> _groupNameTapHandler;

        /// <summary>
        /// Add keeps only the first handler; while one is stored, further adds are ignored. Remove
        /// clears the name label's handler whichever handler is removed.
        /// </summary>
        public event System.Action<HintedTextWidget.HintedAction> groupNameTapHandler
        {
            add
            {
                if (_groupNameTapHandler == null)
                {
                    _groupNameTapHandler += value;
                    if (_nameLabel != null)
                    {
                        _nameLabel.SetRaizeHandler(value);
                    }
                }
            }
            remove
            {
                _groupNameTapHandler -= value;
                if (_nameLabel != null)
                {
                    _nameLabel.SetRaizeHandler(null);
                }
            }
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();
            if (_groupEmblemBtn != null)
            {
                _groupEmblemBtn.pressed += _OnEmblem;
            }
        }

        void _raiseHandler()
        {
            if (_groupNameTapHandler != null)
            {
                _groupNameTapHandler(HintedTextWidget.HintedAction.OpenGroup);
            } 
        }

        protected override void _OnDestroy()
        {
            _groupNameTapHandler = null;
            base._OnDestroy();
        }

        /// <summary>
        /// Opens the group form only for a positive group id, then notifies the stored handler.
        /// </summary>
        void _OnEmblem(ButtonWidget w)
        {
            if (_groupId > 0)
            {
                GroupForm.Spawn(_groupId);

                _raiseHandler();
            }
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            // Layout proto is chosen by appending the widget's Hint to the path.
            ApplyProto("Group/GroupInfo/GroupInfo." + Hint);
        }

        /// <summary>
        /// Takes the id and emblem from the war info. The name is wrapped as a group link and
        /// passed to the text helper with the label's width for truncation.
        /// </summary>
        internal void init(string name, Logic.GroupWarInfoData info)
        {
            _emblemData = info.emblem;
            _groupId = info.id;

            if (_nameLabel != null)
            {
                name = Strings.BuildGroupLink(name, _groupId);
                Common.TextHelper.truncateTextToWidth(name, (int)_nameLabel.Width, _nameLabel);
            }

            _updateEmblem();
        }

        /// <summary>
        /// Detaches and destroys the previous snapshot, then draws a new one at the emblem widget's
        /// size when emblem data is set.
        /// </summary>
        private void _updateEmblem()
        {
            if (_imgEmblem != null)
            {
                _imgEmblem.Detach();
                _imgEmblem.Destroy();
                _imgEmblem = null;
            }

            if (_emblemData != null)
            {
                _imgEmblem = Animations.ClanEmblemPhotographer.Instance.DrawImage(_groupEmblem.Size, Logic.HeroClassData.getHeroStyleFromLabel(_emblemData.cl), _emblemData.fr, _emblemData.bg, _emblemData.frc, _emblemData.bgc);
                if (_imgEmblem != null)
                {
                    _imgEmblem.AttachTo(_groupEmblem);
                }
            }
        }
    }

    public sealed class GroupNewForm : MainForm
	{
		[BindWidget("button_create")] private ButtonWidget _buttonCreate;
		[BindWidget("button_join")] private ButtonWidget _buttonJoin;
        /// <summary>
        /// Cleared when leaving for the creation or rating form, so that Store returns no restore
        /// action and this form is not brought back from history.
        /// </summary>
        private bool _allowStore = true;

        public GroupNewForm()
        {
        }
        
        protected override void _ConstructHierarchy()
		{
            base._ConstructHierarchy();
			ApplyProto("Group/GroupNewForm");
		}

		protected override void _OnConstructed()
		{
            base._OnConstructed();

			_buttonCreate.pressed += _buttonCreate_pressed;
			_buttonJoin.pressed += _buttonJoin_pressed;
		}

		private void _buttonCreate_pressed(ButtonWidget button)
		{
			// Creating a group needs the hero to reach GROUP_CREATE_REQUIRED_LEVEL; below it, only
			// a warning is shown.
			if (GameData.hero.lvl < HeroData.GROUP_CREATE_REQUIRED_LEVEL)
			{
				MessageForm.Warning().setMessageText("GROUP_CREATE_REQUIRED_MSG", HeroData.GROUP_CREATE_REQUIRED_LEVEL).setTitleText("GROUP_CREATE_TITLE");
				return;
			}
            _allowStore = false;
            GroupCreationForm.Show(GroupCreationForm.CreateMode.MODE_CREATE, null);
		}

		private void _buttonJoin_pressed(ButtonWidget button)
		{
			if (GameData.hero.lvl < HeroData.GROUP_JOIN_REQUIRED_LEVEL)
			{
				MessageForm.Warning().setMessageText("GROUP_JOIN_REQUIRED_MSG", HeroData.GROUP_JOIN_REQUIRED_LEVEL).setTitleText("LABEL_BAND");
				return;
			}
            _allowStore = false;
			// Joining goes through the group rating page, where a group can be picked.
			RatingForm.Spawn(RatingForm.RatingContentPage.Group);
		}

        public static GroupNewForm Spawn()
        {
            return Spawn<GroupNewForm>();
        }

		protected override History.RestoreAction Store()
		{
            if (!_allowStore)
                return null;
			return new History.RestoreAction(() => 
			{
				Spawn();
                return true;
			});
        }
	}
}
