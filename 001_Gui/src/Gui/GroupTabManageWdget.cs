/*
 * Runs a group's administration tab: a rank selector with policy checkboxes that edit a rank's bit
 * mask, a paged list of join requests, and buttons to extend, leave or delete the group. The hero
 * group's PARAM_CHANGED event refills the rank combo and the leave and extend buttons. OnSwitchIn
 * and page changes send "group.rqn_list" queries, and parseJoinRequests fills the list from a page
 * of requests and a total. Choosing a rank copies its policy into _policyMask and subscribes to
 * that rank; toggling checkboxes edits the mask, and Apply shows only while the mask differs from
 * the stored policy. Permissions from setPolicy decide which rank controls are enabled and what
 * each request row offers.
 */
using Common;
using static GameCore;
using Geom2d;
using Logic;
using Logic.Group;
using System;
using System.Collections.Generic;

namespace Gui
{
    [TypeName("group_manage")]
    public sealed class GroupTabManageWdget  : Widget, Group.IGroupTab
    {
        /// <summary>
        /// Put into the request field of the list query only when OnSwitchIn calls _sendRequest
        /// with needLoadRanks true.
        /// </summary>
        public const string NEED_LOAD_RANKS = "nlrks";

        /// <summary>
        /// Requests per page: the page count is the total divided by this, rounded up, and a page's
        /// skip offset is the page number times this.
        /// </summary>
        const int PAGE_SIZE = 6;

        [BindWidget("combo_ranks")]
        ComboBoxWidget _comboRanks;

        [BindWidget("button_add_rank")]
        ButtonWidget _btnAddRank;

        [BindWidget("button_delete_rank")]
        ButtonWidget _btnDeleteRank;

        [BindWidget("button_apply_rank")]
        ButtonWidget _btnApply;

        [BindWidget("check_policy2")]
        CheckBoxWidget _checkPolicy2;

        [BindWidget("check_policy3")]
        CheckBoxWidget _checkPolicy3;

        [BindWidget("check_policy4")]
        CheckBoxWidget _checkPolicy4;

        [BindWidget("check_policy5")]
        CheckBoxWidget _checkPolicy5;

        [BindWidget("check_policy6")]
        CheckBoxWidget _checkPolicy6;

        [BindWidget("check_policy7")]
        CheckBoxWidget _checkPolicy7;

        [BindWidget("check_policy8")]
        CheckBoxWidget _checkPolicy8;

        [BindWidget("check_policy9")]
        CheckBoxWidget _checkPolicy9;

        [BindWidget("label_join_title")]
        TextWidget _lblJoinCount;

        [BindWidget("joinarea")]
        Widget _scrollableArea;

        /// <summary>
        /// Created by the first parseJoinRequests call, reused afterwards, and destroyed in
        /// _OnDestroy.
        /// </summary>
        ScrollView _scrollView;

        /// <summary>
        /// Vertical stack with one JoinItemWidget per request, attached under _scrollView.
        /// </summary>
        StackWidget _scrollableStack;

        [BindWidget("joinbar")]
        ScrollBarWidget _scrollBarWidget;

        [BindWidget("join_empty_label")]
        TextWidget _emptyLabel;

        [BindWidget("button_extend")]
        ButtonWidget _btnExtend;

        [BindWidget("button_leave")]
        ButtonWidget _btnLeave;

        [BindWidget("managepages")]
        PagesWidget _managePages;

        /// <summary>
        /// Set from the server total and lowered by one on each local removal, so the label can
        /// differ from the server until the next list reply.
        /// </summary>
        int _totalRequests;
        /// <summary>
        /// Locally edited policy bits for the selected rank; Apply sends this value and is shown
        /// only while it differs from the rank's stored policy.
        /// </summary>
        int _policyMask;
        /// <summary>
        /// A box's index in this array is the bit it controls; slots 0 and 1 are null, so bits 0
        /// and 1 are never edited here and keep whatever the rank's policy held.
        /// </summary>
        CheckBoxWidget[] _policies;

        /// <summary>
        /// Rank whose PARAM_CHANGED listener is attached; it is detached when the selection changes
        /// and on destroy.
        /// </summary>
        GroupRankData _curRank;
        GroupPolicy _policy;

        /// <summary>
        /// Copied from the policy in setPolicy and passed to each JoinItemData built afterwards;
        /// rows built earlier keep the values they were given.
        /// </summary>
        bool canJoinMembers = false;
        bool canCancelRequests = false;
        

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();

            ApplyProto("Group/GroupTabManageWidget");
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();

            // The listener added next reacts only to later changes, so the current extend state is
            // applied once here.
            _setGroupExtendState(Logic.GameData.heroGroup);
            Logic.GameData.heroGroup.addEventListener(GameEvent.PARAM_CHANGED, _onGroupDataChange);

            _comboRanks.changed += _comboRanks_changed;
            _btnAddRank.pressed += _btnAddRank_pressed;
            _btnDeleteRank.pressed += _btnDeleteRank_pressed;
            _btnApply.pressed += _btnApply_pressed;

            _checkPolicy2.pressed += _checkPolicy_pressed;
            _checkPolicy3.pressed += _checkPolicy_pressed;
            _checkPolicy4.pressed += _checkPolicy_pressed;
            _checkPolicy5.pressed += _checkPolicy_pressed;
            _checkPolicy6.pressed += _checkPolicy_pressed;
            _checkPolicy7.pressed += _checkPolicy_pressed;
            _checkPolicy8.pressed += _checkPolicy_pressed;
            _checkPolicy9.pressed += _checkPolicy_pressed;

            // _onPolicyChange finds a box by its position in this array, so the order must keep
            // boxes 2 to 9 at indices 2 to 9.
            _policies = new CheckBoxWidget[] { null, null, _checkPolicy2, _checkPolicy3, _checkPolicy4, _checkPolicy5, _checkPolicy6, _checkPolicy7, _checkPolicy8, _checkPolicy9 };

            _btnExtend.pressed += _btnExtend_pressed;
            _btnLeave.pressed += _btnLeave_pressed;
            // One page until the first list reply resizes the pager.
            _managePages.Resize(1);
            _managePages.changed += _managePages_changed;

            _scrollBarWidget.moved += _scrollMoved;
        }

        void _checkPolicy_pressed(CheckBoxWidget checkWidget)
        {
            _onPolicyChange(checkWidget);
        }

        void _managePages_changed(PagesWidget pagesWidget)
        {
            _onPageChange();
        }

        protected override void _OnDestroy()
        {
            // Listeners on the shared group and rank objects are removed so those objects stop
            // calling back into this destroyed widget.
            Logic.GameData.heroGroup.removeEventListener(GameEvent.PARAM_CHANGED, _onGroupDataChange);
            if (_curRank != null)
            {
                _curRank.removeEventListener(GameEvent.PARAM_CHANGED, _onRankChange);
                _curRank = null;
            }
            _policy = null;

            if (_scrollView != null)
            {
                _scrollView.Destroy();
                _scrollView = null;
                _scrollableStack = null;
            }

            _scrollBarWidget.moved -= _scrollMoved;
            base._OnDestroy();
        }

        /// <summary>
        /// memJoin and memDel take effect for rows built by later parseJoinRequests calls; the rank
        /// controls are re-evaluated at once.
        /// </summary>
        public void setPolicy(GroupPolicy policy)
        {
            canJoinMembers = policy.memJoin;
            canCancelRequests = policy.memDel;

            _policy = policy;

            _updateRankButtons();
        }

        /// <summary>
        /// Acts only when a GroupForm exists and its group is the viewer's; otherwise the controls
        /// keep their last state. Editing is allowed for a leader or with rankModify. Checkboxes
        /// and Delete also need a combo rank that exists and has a non-zero id, while Add needs
        /// only the permission.
        /// </summary>
        void _updateRankButtons()
        {
            if (GroupForm.Get() == null)
                return;

            var grp = GroupForm.Get().group();
            if (grp != null && grp.isYours())
            {
                GroupRankData newRank = grp.ranks != null ? grp.ranks.Find(rank => { return rank.id == _comboRanks.Value; }) : null;
                bool changeRank = (_policy != null && _policy.rankModify) || grp.isLeader();
                // Counts to 10 to cover every slot of _policies; the null slots 0 and 1 are
                // skipped.
                for (int i = 0; i < 10; i++)
                {
                    if (i < _policies.Length && _policies[i] != null)
                    {
                        _policies[i].SetState(changeRank && newRank != null && newRank.id != 0 ? Widget.State.Normal : Widget.State.Disabled);
                    }
                }
                _btnDeleteRank.SetState(changeRank && newRank != null && newRank.id != 0 ? Widget.State.Normal : Widget.State.Disabled);
                _btnAddRank.SetState(changeRank ? Widget.State.Normal : Widget.State.Disabled);
            }
        }

        /// <summary>
        /// Rebuilds the visible page from a server reply. Page count is total rounded up: total 13
        /// gives 13 / 6 = 2, remainder 1, so 3 pages; total 0 gives 0 pages. A null list counts as
        /// empty and shows the empty label.
        /// </summary>
        public void parseJoinRequests(List<Logic.ProtocolModels.GroupJoinRequestProtocolModel> requests, int total)
        {
            _totalRequests = total;
            int count = total / PAGE_SIZE;
            if (total % PAGE_SIZE != 0)
                count++;
            _managePages.Resize(count);

            var items = new List<JoinItemData>();
            if (requests != null)
            {
                foreach (var req in requests)
                {
                    var gdata = new GroupJoinReqData();
                    gdata.parse(req);
                    items.Add(new JoinItemData(gdata, canJoinMembers, canCancelRequests));
                }
            }
            _emptyLabel.Visible = items.Count == 0;

            // The view and stack are made once; the stack is reattached and reconfigured on every
            // call.
            if (_scrollView == null)
                _scrollView = _scrollableArea.SpawnChild<ScrollView>();
            _scrollView.Size = _scrollableArea.Size;
            if (_scrollableStack == null)
                _scrollableStack = Spawn<StackWidget>();
            _scrollableStack.Axis = StackWidget.StackAxis.Y;
            _scrollableStack.Spacing = 2.0f;
            _scrollableStack.AutoResize = true;
            _scrollView.EnableScrollAxis(false, true);
            _scrollableStack.AttachTo(_scrollView);

            // Rows must be laid out before _initScroll reads the scroll range; passing 0 only
            // refreshes the label with the new total.
            _fillRequestsSlots(items);
            _initScroll();
            _updateRequestCount(0);
        }

        /// <summary>
        /// Destroys the previous rows, then adds one per item. The stack width grows to the widest
        /// row and is never reduced here.
        /// </summary>
        void _fillRequestsSlots(List<JoinItemData> items)
        {
            _scrollableStack.DestroyChilds();

            foreach (var item in items)
            {
                var req = Widget.Spawn<JoinItemWidget>();
                req.Init(item);
                req.AttachTo(_scrollableStack);

                _scrollableStack.Width = Math.Max(_scrollableStack.Width, req.Width);
            }

            _scrollableStack.UpdateView(true);
            _scrollView.UpdateView(true);
        }

        /// <summary>
        /// Sets the bar's span to the view's vertical scroll range and moves it to the top, so it
        /// must run after the rows are rebuilt.
        /// </summary>
        void _initScroll()
        {
            var range = _scrollView.GetScrollRange();
            _scrollBarWidget.SetRange(0.0f, range.y);
            _scrollBarWidget.SetPos(0.0f);
        }

        public void updateJoinList()
        {
            _sendRequest(_managePages.CurrentPage, false);
        }

        /// <summary>
        /// Destroys the row whose request id matches, refreshes the layout and queries the current
        /// page again. Children are copied into a separate list first, so the loop does not walk
        /// the live child list while a child is destroyed. The count drops by one even when no row
        /// matched.
        /// </summary>
        public void removeJoinRequest(int id)
        {
            List<Widget> childs = new List<Widget>();
            foreach (var child in _scrollableStack.ChildList)
                childs.Add(child);
            for (int i = 0; i < childs.Count; i++)
            {
                var reqWidget = childs[i] as JoinItemWidget;
                if (reqWidget != null)
                {
                    var data = reqWidget.GetData();
                    if (data != null && data.data != null && data.data.id == id)
                    {
                        reqWidget.Destroy();

                        _scrollableStack.UpdateView(true);
                        _scrollView.UpdateView(true);

                        _sendRequest(_managePages.CurrentPage, false);

                        break;
                    }
                }
            }

            _updateRequestCount(-1);
        }

        /// <summary>
        /// Runs every frame, so the bar follows scrolling done on the view itself.
        /// </summary>
        public override void OnUpdate(float delta)
        {
            base.OnUpdate(delta);

            _updateScrollBar();
        }

        /// <summary>
        /// Adds dCount to the total and rewrites the label: 0 only refreshes it, and -1 records a
        /// removal.
        /// </summary>
        void _updateRequestCount(int dCount)
        {
            _totalRequests += dCount;
            _lblJoinCount.Text = TextManager.Singleton.ParseAndFormat("GROUP_JOIN_REQ_COUNT", _totalRequests);
        }

        /// <summary>
        /// Rank id 0 is left out of the combo, and with no ranks the combo gets null. If the owner
        /// is not a GroupData, the combo and leave button are left as they are, and the extend
        /// button is disabled.
        /// </summary>
        bool _onGroupDataChange(Event evt)
        {
            var grp = evt.owner as GroupData;
            if (grp != null)
            {
                List<ComboBoxItemData> items = null;
                if (grp.ranks != null && grp.ranks.Count > 0)
                {
                    items = new List<ComboBoxItemData>();
                    foreach (var rank in grp.ranks)
                    {
                        if (rank.id == 0)
                            continue;
                        items.Add(new ComboBoxItemData(rank.name, rank.id, true, string.Empty, true));
                    }
                }
                _comboRanks.SetItems(items);

                _btnLeave.Visible = grp.isYours();
                // Leaders see the remove label and other members the leave label, the same split
                // _btnLeave_pressed uses.
                _btnLeave.TextId = grp.isLeader() ? "GROUP_REMOVE" : "GROUP_LEAVE";
            }

            _setGroupExtendState(grp);
            return false;
        }

        void _setGroupExtendState(GroupData data)
        {
            bool extendable = false;
            if (data != null)
            {
                extendable = data.isExtendable();
            }
            _btnExtend.SetState(extendable ? Widget.State.Normal : Widget.State.Disabled);
            // The cost appears only when the group can be extended; otherwise the label is
            // formatted with an empty string.
            _btnExtend.Text = TextManager.Singleton.ParseAndFormat("GROUP_EXTEND_LABEL", extendable ? data.getExtendCost(true) : string.Empty);
        }

        /// <summary>
        /// Moves the listener from the old rank to the new one and loads the new rank's policy,
        /// dropping unapplied checkbox edits. When no rank matches, _curRank ends up null and the
        /// checkboxes keep their last state.
        /// </summary>
        void _comboRanks_changed(ComboBoxWidget combo)
        {
            var grp = GroupForm.Get().group();
            if (combo == null || grp == null)
                return;

            GroupRankData newSel = grp.ranks != null ? grp.ranks.Find(rank => { return rank.id == combo.Value; }) : null;
            if (_curRank != null && _curRank != newSel)
            {
                _curRank.removeEventListener(GameEvent.PARAM_CHANGED, _onRankChange);
                _curRank = null;
            }

            if (newSel != null)
            {
                _setPolicyMask(newSel.policy);
                _curRank = newSel;
                _curRank.addEventListener(GameEvent.PARAM_CHANGED, _onRankChange);
            }

            _updateRankButtons();
        }

        /// <summary>
        /// Reloading the mask from the rank's updated policy drops local edits; afterwards the mask
        /// equals the policy, so Apply ends up hidden.
        /// </summary>
        bool _onRankChange(Event evt)
        {
            if (_curRank != null)
                _setPolicyMask(_curRank.policy);

            _btnApply.Visible = _curRank != null && _curRank.policy != _policyMask;
            return false;
        }

        /// <summary>
        /// Stores the whole mask, then ticks each box from its bit: mask 20 (binary 10100) ticks
        /// boxes 2 and 4. Each box passes through _onPolicyChange to recompute Apply. The bits it
        /// rewrites already match, so bits 0, 1 and those above 9 stay as given.
        /// </summary>
        void _setPolicyMask(int mask)
        {
            _policyMask = mask;
            for (int i = 0; i < 10; i++)
            {
                if (i < _policies.Length && _policies[i] != null)
                {
                    _policies[i].SetStatus((mask & (1 << i)) != 0 ? CheckBoxWidget.Status.Checked : CheckBoxWidget.Status.Normal);
                    _onPolicyChange(_policies[i]);
                }
            }
        }

        void _onPageChange()
        {
            int page = _managePages.CurrentPage;
            _sendRequest(page, false);
        }

        /// <summary>
        /// The box's array position is its bit; ticking _checkPolicy4 ORs in 1 &lt;&lt; 4 = 16. The
        /// &amp; 0x1F keeps the shift within 0 to 31. Boxes not in the array are ignored.
        /// </summary>
        void _onPolicyChange(CheckBoxWidget checkPolicy)
        {
            int idx = Array.IndexOf(_policies, checkPolicy);
            if (idx >= 0)
            {
                int real_idx = idx;
                bool set = checkPolicy.GetStatus() == CheckBoxWidget.Status.Checked;
                if (set)
                    _policyMask |= 1 << (real_idx & 0x1F);
                else
                    _policyMask &= ~(1 << (real_idx & 0x1F));

                GroupData grp = GroupForm.Get().group();
                GroupRankData newSel = grp.ranks != null ? grp.ranks.Find(rank => { return rank.id == _comboRanks.Value; }) : null;
                _btnApply.Visible = newSel != null && newSel.policy != _policyMask;
            }
        }

        void _btnAddRank_pressed(ButtonWidget button)
        {
            NewRankForm.Show();
        }

        void _btnDeleteRank_pressed(ButtonWidget button)
        {
            GroupData grp = GroupForm.Get().group();
            GroupRankData newSel = grp.ranks != null ? grp.ranks.Find(rank => { return rank.id == _comboRanks.Value; }) : null;
            // No dialog opens when no rank matches the combo value.
            if (newSel != null)
                MessageForm.Warning().setMessageText("GROUP_RANK_DELETE_QUESTION", newSel.name).setTitleText("GROUP_RANK_DELETE_TITLE").setAction(_handleDelete, "GROUP_RANK_DELETE_LABEL");
        }

        /// <summary>
        /// The rank is looked up again when the dialog closes, so the request targets whatever rank
        /// the combo shows then. A request is sent only if the dialog was confirmed and a rank
        /// matches.
        /// </summary>
        void _handleDelete(bool result)
        {
            if (result)
            {
                GroupData grp = GroupForm.Get().group();
                GroupRankData newSel = grp.ranks != null ? grp.ranks.Find(rank => { return rank.id == _comboRanks.Value; }) : null;
                if (newSel != null)
                {
                    var data = new Logic.ProtocolModels.GroupRemoveRankRequestProtocolModel();
                    data.rank = newSel.id;
                    NetworkClient.SendQuery("group.rem_rank", Logic.PropertyBinder.writeDataModel_Json(data), true, 15d);
                }
            }
        }

        /// <summary>
        /// Leaders are offered deleting the group and other members leaving it. A member's message
        /// changes when checkGroupCooldown is true at the current server time; a hero not found
        /// among the members counts as no cooldown.
        /// </summary>
        void _btnLeave_pressed(ButtonWidget button)
        {
            GroupData grp = GroupForm.Get().group();
            if (grp != null && grp.isYours())
            {
                GroupMemberData member = grp.findMember(GameData.hero.id);
                bool cooldown = member != null ? member.checkGroupCooldown(GameCore.LogicSession.serverTimeL) : false;
                if (grp.isLeader())
                {
                    MessageForm.Warning().setMessageText("GROUP_MEMBER_DELETE_GROUP_TEXT", FormattedText.getBold(grp.name)).setTitleText("GROUP_REMOVE_TITLE").setAction(_handleRemoveGroup, "GROUP_REMOVE");
                }
                else
                {
                    MessageForm.Warning().setMessageText(cooldown ? "GROUP_MEMBER_LEAVE2_TEXT" : "GROUP_MEMBER_LEAVE1_TEXT").setAction(_handleLeave, "GROUP_LEAVE");
                }
            }
        }

        void _handleLeave(bool result)
        {
            if (result)
                NetworkClient.SendQuery("group.leave", null, true, 15d);
        }

        /// <summary>
        /// With more than one member a second confirmation is needed before "group.delete" is sent;
        /// a leader alone in the group skips it.
        /// </summary>
        void _handleRemoveGroup(bool result)
        {
            GroupData grp = GroupForm.Get().group();
            if (grp != null && result)
            {
                if (grp.members != null && grp.members.Count > 1)
                    MessageForm.Warning("GROUP_ACCEPT_REMOVE_QUESTION", "GROUP_REMOVE_TITLE", _handleAcceptRemoveGroup, "GROUP_REMOVE");
                else
                    _handleAcceptRemoveGroup(true);
            }
        }

        void _handleAcceptRemoveGroup(bool result)
        {
            if (result)
                NetworkClient.SendQuery("group.delete", null, true, 15d);
        }

        /// <summary>
        /// Sends the edited mask for the combo's rank only when it differs from the stored policy,
        /// the same condition that shows Apply.
        /// </summary>
        void _btnApply_pressed(ButtonWidget button)
        {
            var grp = GroupForm.Get().group();
            if (grp.ranks != null)
            {
                GroupRankData sel = grp.ranks.Find(rank => { return rank.id == _comboRanks.Value; });
                if (sel != null && sel.policy != _policyMask)
                {
                    var data = new Logic.ProtocolModels.GroupChangeRankRequestProtocolModel();
                    data.rank = sel.id;
                    data.policy = _policyMask;
                    NetworkClient.SendQuery("group.chg_rank", Logic.PropertyBinder.writeDataModel_Json(data), true, 10d);
                }
            }
        }

        /// <summary>
        /// Stars are checked first, then reals, against the group's prices, and a purchase form
        /// opens when the hero has too little. With enough of both, a cost in reals opens a dialog
        /// showing the hero's ruby balance, and otherwise a plain warning opens; both confirmations
        /// lead to _handleExtend.
        /// </summary>
        void _btnExtend_pressed(ButtonWidget button)
        {
            GroupData grp = GroupForm.Get().group();
            if (grp != null && grp.isExtendable())
            {
                if (GameData.hero.stars < grp.stars)
                    MessageForm.BuyStars("GROUP_EXTEND_NO_STARS");
                else if (GameData.hero.reals < grp.reals)
                    MessageForm.BuyReals("GROUP_EXTEND_NO_REALS");
                else if (grp.reals > 0)
                {
                    MessageForm_CurrencyBalance msg = MessageForm_CurrencyBalance.Show(string.Empty, "GROUP_EXTEND_TITLE", "LABEL_BUY", null) as MessageForm_CurrencyBalance;
                    msg.setMessageText("GROUP_EXTEND_QUESTION", grp.szm + 5, grp.getExtendCost(false));
                    msg.setCurrencyText("YOU_HAVE_CURRENCY", GameRender.getCost(GameData.hero.reals, GameRender.CurrencyType.RUBY, GameRender.IconSize.MEDIUM));
                    msg.setAction(_handleExtend, "GROUP_EXTEND_LABEL", grp.getExtendCost(true));
                }
                else
                {
                    MessageForm.Warning().setMessageText("GROUP_EXTEND_QUESTION", grp.szm + 5, grp.getExtendCost(false)).setTitleText("GROUP_EXTEND_TITLE").setAction(_handleExtend, "GROUP_EXTEND_LABEL", grp.getExtendCost(true));
                }
            }
        }

        void _handleExtend(bool res)
        {
            if (res)
                NetworkClient.SendQuery("group.extend", null, true);
        }

        /// <summary>
        /// Moves the pager to the page and asks for the slice starting at PAGE_SIZE * page: page 2
        /// gives skip 12.
        /// </summary>
        void _sendRequest(int page, bool needLoadRanks)
        {
            _managePages.SetPage(page, false);
            var data = new Logic.ProtocolModels.GroupMembershipListNewRequestProtocolModel();
            data.skip = PAGE_SIZE * page;
            if (needLoadRanks)
                data.request = NEED_LOAD_RANKS;
            NetworkClient.SendQuery("group.rqn_list", Logic.PropertyBinder.writeDataModel_Json(data), true, 15d);
        }

        /// <summary>
        /// Each time the tab is shown, it returns to the first page and requests it with the rank
        /// flag; nothing is sent while _managePages is unbound.
        /// </summary>
        public void OnSwitchIn()
        {
            if (_managePages != null)
            {
                _managePages.SetPage(0, false);
                _sendRequest(0, true);
            }
        }

        public void OnSwitchOut()
        {
        }

        void _updateScrollBar()
        {
            if (_scrollView != null)
                _scrollBarWidget.ScrollPos = _scrollView.GetScrollPos().y;
        }

        /// <summary>
        /// Moves the view only vertically; x stays 0 because parseJoinRequests enables only the
        /// vertical scroll axis.
        /// </summary>
        void _scrollMoved(ScrollBarWidget sc)
        {
            if (_scrollView != null)
                _scrollView.SetScrollPos(new Vector(0.0f, sc.ScrollPos));
        }
    }
}
