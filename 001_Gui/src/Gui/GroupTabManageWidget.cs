/*
 * Lets the hero manage their group: edit rank policies, page through join requests, extend the
 * group, and leave or delete it. It listens to the hero's group data, which drives the rank combo,
 * the leave button and the extend button. It also listens to the selected rank, which drives the
 * policy checkboxes. Both listeners are removed in _OnDestroy. The checkboxes edit _policyMask,
 * where checkbox N owns bit N, and Apply is shown only while that mask differs from the selected
 * rank's stored policy. Join requests are fetched one page at a time by _sendRequest.
 * parseJoinRequests draws them into a stack inside a reused ScrollView whose position is kept in
 * step with the scroll bar in both directions.
 */
namespace Gui
{
    using Gui.Group;
    using System;
    using System.Collections.Generic;
    using Common;
    using static GameCore;
    using Logic;
    using Logic.Group;
    using Logic.ProtocolModels;

    [TypeName("group_manage")]
    public sealed class GroupTabManageWidget : Widget, IGroupTab
    {
	    /// <summary>
	    /// Put into the request field when the rank list should be loaded too. Only OnSwitchIn asks
	    /// for it.
	    /// </summary>
	    public const string NEED_LOAD_RANKS = "nlrks";

	    /// <summary>
	    /// Join requests per page. It is used both for the page count and for the skip offset.
	    /// </summary>
	    private const int PAGE_SIZE = 6;

	    [BindWidget("combo_ranks")]
	    private ComboBoxWidget _comboRanks;
	    [BindWidget("button_add_rank")]
	    private ButtonWidget _btnAddRank;
	    [BindWidget("button_delete_rank")]
	    private ButtonWidget _btnDeleteRank;
	    [BindWidget("button_apply_rank")]
	    private ButtonWidget _btnApply;	

	    [BindWidget("check_policy1")]
	    private CheckBoxWidget _checkPolicy1;
	    [BindWidget("check_policy2")]
	    private CheckBoxWidget _checkPolicy2;
	    [BindWidget("check_policy3")]
	    private CheckBoxWidget _checkPolicy3;
	    [BindWidget("check_policy4")]
	    private CheckBoxWidget _checkPolicy4;
	    [BindWidget("check_policy5")]
	    private CheckBoxWidget _checkPolicy5;
	    [BindWidget("check_policy6")]
	    private CheckBoxWidget _checkPolicy6;
	    [BindWidget("check_policy7")]
	    private CheckBoxWidget _checkPolicy7;
	    [BindWidget("check_policy8")]
	    private CheckBoxWidget _checkPolicy8;
	    [BindWidget("check_policy9")]
	    private CheckBoxWidget _checkPolicy9;

	    [BindWidget("label_join_title")]
	    private TextWidget _lblJoinCount;
	    [BindWidget("joinarea")]
	    private Widget _scrollableArea;
	    [BindWidget("joinbar")]
	    private ScrollBarWidget _scrollBarWidget;
	    [BindWidget("join_empty_label")]
	    private TextWidget _emptyLabel;
	

        [BindWidget("button_extend")]
	    private ButtonWidget _btnExtend;	
	    [BindWidget("button_leave")]
	    private ButtonWidget _btnLeave;
	
	    [BindWidget("managepages")]
	    private PagesWidget _managePages;

        private ScrollView _scrollView;
        private StackWidget _scrollableStack;

        /// <summary>
        /// The count shown in the title. It is set from the total passed to parseJoinRequests and
        /// decremented locally when a request is removed.
        /// </summary>
        private int _totalRequests;
        /// <summary>
        /// The policy bits being edited. They may differ from the selected rank's stored policy
        /// until Apply sends them.
        /// </summary>
        private int _policyMask;
        /// <summary>
        /// Indexed by bit number. Slot 0 is null, so checkbox N maps directly to bit N.
        /// </summary>
        private CheckBoxWidget[] _policies;

        private GroupRankData _curRank;

	    private GroupPolicy _policy;
	    private  bool canJoinMembers;
        private bool canCancelRequests;

        /// <summary>
        /// The setter only stores a page for OnSwitchIn to restore, while the getter reads the live
        /// pager. Setting a value and then reading it back can return a different number.
        /// </summary>
        private int _savedPage;
        public int CurrentPage
        {
            get{ return this._managePages.CurrentPage;}
            set{ _savedPage = value;}
        }

        /// <summary>
        /// The stored position is applied by _initScroll after the list is rebuilt. _onPageChange
        /// resets it to 0, while the getter always reports the live bar position.
        /// </summary>
        private float _savedScrollPos;
        public float PageScrollPos
        {
            get { return this._scrollBarWidget.ScrollPos; }
            set { _savedScrollPos = value; }
        }
	
        public GroupTabManageWidget()
        { }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            this.ApplyProto("Group/GroupTabManageWidget");
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();

            // Run once before any group-change event arrives, so the extend button is correct from
            // the first frame.
            this._setGroupExtendState(GameData.heroGroup);
            GameData.heroGroup.addEventListener(GameDataEvents.GROUP_CHANGE, this._onGroupDataChange);

            this._comboRanks.changed += this._comboRanks_changed;
            this._btnAddRank.pressed += this._btnAddRank_pressed;
            this._btnDeleteRank.pressed += this._btnDeleteRank_pressed;
            this._btnApply.pressed += this._btnApply_pressed;

            this._checkPolicy1.pressed += this._checkPolicy_pressed;
            this._checkPolicy2.pressed += this._checkPolicy_pressed;
            this._checkPolicy3.pressed += this._checkPolicy_pressed;
            this._checkPolicy4.pressed += this._checkPolicy_pressed;
            this._checkPolicy5.pressed += this._checkPolicy_pressed;
            this._checkPolicy6.pressed += this._checkPolicy_pressed;
            this._checkPolicy7.pressed += this._checkPolicy_pressed;
            this._checkPolicy8.pressed += this._checkPolicy_pressed;
            this._checkPolicy9.pressed += this._checkPolicy_pressed;

            // The null at index 0 makes Array.IndexOf return the bit number directly. For example,
            // _checkPolicy3 sits at index 3 and owns bit 1 << 3 = 8.
            var policies = new CheckBoxWidget[] {
                null,
                this._checkPolicy1,
                this._checkPolicy2,
                this._checkPolicy3,
                this._checkPolicy4,
                this._checkPolicy5,
                this._checkPolicy6,
                this._checkPolicy7,
                this._checkPolicy8,
                this._checkPolicy9 };
            this._policies = policies;
            
            this._btnExtend.pressed += this._btnExtend_pressed;
            this._btnLeave.pressed += this._btnLeave_pressed;

		    _managePages.Resize(1);
		    _managePages.changed += this._managePages_changed;

            _scrollBarWidget.moved += this._scrollMoved;
        }

        protected override void _OnDestroy()
        {
            // Unsubscribe so that neither the group data nor the last selected rank calls back
            // into this widget after it is destroyed.
            GameData.heroGroup.removeEventListener(GameDataEvents.GROUP_CHANGE, this._onGroupDataChange);

            if (this._curRank != null)
            {
                this._curRank.removeEventListener(GameDataEvents.GROUP_CHANGE, this._onRankChange);
                this._curRank = null;
            }

		    this._policy = null;

            // Both references are cleared, so any later parseJoinRequests call would spawn a new
            // view and stack.
            if (_scrollView != null)
            {
                _scrollView.Destroy();
		        _scrollView = null;
                _scrollableStack = null;
            }

            _scrollBarWidget.moved -= this._scrollMoved;

            base._OnDestroy();
        }

        void _checkPolicy_pressed(CheckBoxWidget checkWidget)
        {
            this._onPolicyChange(checkWidget);
        }

        void _managePages_changed(PagesWidget pagesWidget)
        {
            this._onPageChange();
        }

        public void setPolicy(GroupPolicy policy)
        {
            this.canJoinMembers = policy.memJoin;
            this.canCancelRequests = policy.memDel;
            _policy = policy;
            this._updateRankButtons();
        }

        void _updateRankButtons()
        {
            // With no group form open, the buttons keep their current state.
            if (GroupForm.Get() == null)
            {
                return;
            }

            GroupData group = GroupForm.Get().group();
            if (group != null && group.isYours())
            {
                GroupRankData rankData = group.ranks != null 
                                       ? group.ranks.Find(rank => rank.id == _comboRanks.Value) : null;

                // Editing is allowed when the policy grants rankModify or the hero is the leader.
                // && binds tighter than ||, so a null policy still lets a leader edit.
                bool state = (_policy != null && _policy.rankModify || group.isLeader());
                for (int i = 0; i < 10; ++i)
                {
                    if (i < _policies.Length && this._policies[i] != null)
                    {
                        // The checkboxes and the delete button need the editing right plus a
                        // selected rank whose id is not 0. Add-rank needs only the right. The null
                        // slot 0 is skipped.
                        _policies[i].SetState(state && rankData != null && rankData.id != 0
                                            ? CheckBoxWidget.State.Normal
                                            : CheckBoxWidget.State.Disabled);
                    }
                }

                this._btnDeleteRank.SetState(state && rankData != null && rankData.id != 0
                                                ? ButtonWidget.State.Normal
                                                : ButtonWidget.State.Disabled);

                this._btnAddRank.SetState(state
				                ? ButtonWidget.State.Normal
				                : ButtonWidget.State.Disabled);
            }
        }

        void sortRequests(List<JoinItemData> items)
        {
	        // Orders by higher level first, then by larger tm. Levels 5 and 3 put 5 first. With
	        // equal levels, tm 200 comes before tm 100.
	        items.Sort(delegate(JoinItemData x, JoinItemData y)
	        {
		        if (x.data.level > y.data.level)
		        { return -1; }
		        else if (x.data.level == y.data.level)
		        {
			        if (x.data.tm > y.data.tm)
			        { return -1; }
			        else if (x.data.tm == y.data.tm)
			        { return 0; }
			        else
			        { return 1; }
		        }
		        else
		        { return 1; }
	        });
        }

        public void parseJoinRequests(List<GroupJoinRequestProtocolModel> requests, int total)
        {
            _totalRequests = total;
            // A total of 13 gives 2 full pages with remainder 1, so 3 pages. A total of 0 gives 0
            // pages.
            int TotalPages = total / PAGE_SIZE;
            if (total % PAGE_SIZE != 0)
            { TotalPages++; }

            _managePages.Resize(TotalPages);

	        List<JoinItemData> joinItemsData = new List<JoinItemData>();

            if (requests != null)
            {
                foreach (GroupJoinRequestProtocolModel data in requests)
                {
                    GroupJoinReqData grdata = new GroupJoinReqData();
                    grdata.parse(data, false);
    				
                    joinItemsData.Add(new JoinItemData(grdata, this.canJoinMembers, this.canCancelRequests));
                }
            }

            // сортируем по level desc, tm desc
	        sortRequests(joinItemsData);

            _emptyLabel.Visible = (joinItemsData.Count == 0);
            // The scroll view and stack are created on the first call and reused afterwards. Their
            // size, axis, spacing and scroll settings are reapplied on every call.
            if (_scrollView == null)
            {
                _scrollView = _scrollableArea.SpawnChild<ScrollView>();
            }
            _scrollView.Size = _scrollableArea.Size;
            if (_scrollableStack == null)
            {
                _scrollableStack = Spawn<StackWidget>();
            }
            _scrollableStack.Axis = StackWidget.StackAxis.Y;
            _scrollableStack.Spacing = 2;
            _scrollableStack.AutoResize = true;
            _scrollView.EnableScrollAxis(false, true);

            _scrollableStack.AttachTo(this._scrollView);

            // Fill first, then _initScroll, so the scroll range is read from the filled view. The
            // count is updated with a delta of 0, which only redraws the title.
            this._fillRequestsSlots(joinItemsData);
            this._initScroll();
            this._updateRequestCount(0);
        }

        void _fillRequestsSlots(List<JoinItemData> items)
        {
            // The previous page's item widgets are destroyed before the new page's items are
            // added.
            _scrollableStack.DestroyChilds();
		
            foreach (JoinItemData item in items)
            {
                var itemWidget = Spawn<JoinItemWidget>();
                itemWidget.Init(item);
                itemWidget.AttachTo(_scrollableStack);
                // The stack widens to the widest item seen so far. It never shrinks here.
                _scrollableStack.Width = Math.Max(_scrollableStack.Width, itemWidget.Width);
            }
            _scrollableStack.UpdateView(true);
            _scrollView.UpdateView(true);
        }

        void _initScroll()
        {
            Geom2d.Vector scrollRange = _scrollView.GetScrollRange();
            _scrollBarWidget.SetRange(0, scrollRange.y);
            _scrollBarWidget.SetPos(_savedScrollPos);
        }

        public void updateJoinList()
        {
            this._sendRequest(_managePages.CurrentPage, false);
        }

        public void removeJoinRequest(int id)
        {
            // Take a snapshot of the children so that destroying one inside the loop does not
            // change the collection being walked.
            var childs = new List<Widget>();
		    foreach (Widget w in _scrollableStack.ChildList)
		    {
			    childs.Add(w);
		    }
            for (int i = 0; i < childs.Count; ++i)
            {
                 JoinItemWidget joinItem = childs[i] as JoinItemWidget;
                 if (joinItem != null)
                 {
                     JoinItemData joinItemData = joinItem.GetData();
                     if (joinItemData != null && joinItemData.data != null && joinItemData.data.id == id)
                     {
                         joinItem.Destroy();
                         _scrollableStack.UpdateView(true);
                         _scrollView.UpdateView(true);

                         // Если ушей последний - уменьшаем количество страниц
                         if (_managePages.CurrentPage > 0 && childs.Count == 1)
                         {
                             // childs.Count is the count before removal, so 1 means the page just
                             // became empty. On page 0, or when other requests remain, the same
                             // page is fetched again instead.
                             _managePages.SetPage(_managePages.CurrentPage - 1,true);
                         }
                         else
                         {
                             this.updateJoinList();
                         }

                         break;
                     }
                 }
            }
            // The title count drops by one after the scan, for example from 7 to 6.
            this._updateRequestCount(-1);
        }

        public override void OnUpdate(float delta)
        {
            base.OnUpdate(delta);
            // Each frame the bar follows the view's position, while _scrollMoved pushes bar drags
            // back into the view.
            this._updateScrollBar();
        }

        void _updateRequestCount(int dCount)
        {
            _totalRequests += dCount;
            // A delta of 0 only redraws the label with the current total.
            _lblJoinCount.Text = TextManager.Singleton.ParseAndFormat("GROUP_JOIN_REQ_COUNT", _totalRequests);
        }

        bool _onGroupDataChange(Event evt)
        {
            // If the owner is not GroupData, the combo and the leave button are left alone.
            // _setGroupExtendState then gets null and disables the extend button.
            GroupData group = evt.owner as GroupData;
            if (group != null)
            {
                List<ComboBoxItemData> ranksItems = null;
                if (group.ranks != null && group.ranks.Count > 0)
                {
			        ranksItems = new List<ComboBoxItemData>();
                    foreach (GroupRankData data in group.ranks)
                    {
				        // rankid=0 - это "просто член группы", его в combo не включаем
				        if (data.id != 0)
				        {
					        ranksItems.Add(new ComboBoxItemData(data.name, data.id));
				        }
			        }	
                }
                // ranksItems stays null when the group has no ranks.
                _comboRanks.SetItems(ranksItems);

                // кнопка удалить группу только для leader
                _btnLeave.Visible = group.isYours();
                // Leaders see the remove text, while other members of their own group see the
                // leave text.
                _btnLeave.TextId = group.isLeader() ? "GROUP_REMOVE" : "GROUP_LEAVE";  
            }

            _setGroupExtendState(group);
            return false;
        }

        void _setGroupExtendState(GroupData data)
        {
            bool enabled = false;
            if (data != null)
            {
                enabled = data.isExtendable();
            }
            _btnExtend.SetState(enabled ? ButtonWidget.State.Normal : ButtonWidget.State.Disabled);
            // When disabled, an empty string is passed instead, so getExtendCost is only called on
            // non-null data.
            _btnExtend.Text = TextManager.Singleton.ParseAndFormat("GROUP_EXTEND_LABEL", enabled ? data.getExtendCost() : string.Empty);
        }

        void _comboRanks_changed(ComboBoxWidget combo)
        {
            GroupData group = GroupForm.Get().group();
            if (combo == null || group == null)
            {
                return;
            }

		    // Search by the combo value, which holds a rank id as set in _onGroupDataChange.
		    GroupRankData rankData = group.ranks.Find(rank => rank.id == combo.Value);
            // Drop the old subscription, so only the selected rank drives _onRankChange.
            if (this._curRank != null && this._curRank != rankData)
            {
                this._curRank.removeEventListener(GameDataEvents.GROUP_CHANGE, this._onRankChange);
                this._curRank = null;
            }
            
            if (rankData != null)
            {
                // The checkboxes are loaded from the rank's stored policy before subscribing to
                // it.
                this._setPolicyMask(rankData.policy);
                this._curRank = rankData;
                this._curRank.addEventListener(GameDataEvents.GROUP_CHANGE, this._onRankChange);
            }
            
            _updateRankButtons();
        }

        bool _onRankChange(Event evt)
        {
            if (this._curRank != null)
            {
                this._setPolicyMask(this._curRank.policy);
            }

            // Right after _setPolicyMask the mask matches the stored policy, so Apply is hidden
            // unless the two differ.
            this._btnApply.Visible = (this._curRank != null && this._curRank.policy != this._policyMask);

            return false;
        }

        void _setPolicyMask(int mask)
        {
            this._policyMask = mask;

            // Bit i maps to checkbox i. A mask of 10 (binary 1010) checks boxes 1 and 3 and
            // unchecks the others, and bit 0 has no checkbox. Each box is then passed to
            // _onPolicyChange, which rewrites its bit from the checked state and refreshes Apply.
            for (int i = 0; i < 10; i++)
            {
                if (i < _policies.Length && this._policies[i] != null)
                {
                    this._policies[i].SetStatus((mask & (1 << i)) != 0
                                                ? CheckBoxWidget.Status.Checked
							                    : CheckBoxWidget.Status.Unchecked);
                     this._onPolicyChange(this._policies[i]);
                }
            }
        }

        void _onPageChange()
	    {
            // A new page starts scrolled to the top.
            this._savedScrollPos = 0;
		    int page = this._managePages.CurrentPage;
		    _sendRequest(page, false);	
        }
        
        void _onPolicyChange(CheckBoxWidget checkPolicy)
        {
            // Widgets not in _policies give -1 and are ignored. bit & 31 keeps the shift inside an
            // int's 32 bits.
            var index = Array.IndexOf(_policies, checkPolicy);
            if (index >= 0)
            {
                int bit = index;
                bool check = (checkPolicy.GetStatus() == CheckBoxWidget.Status.Checked);
			    if (check)
			    {
				    _policyMask |= (1 << (bit & 31));
			    }
			    else
			    {
				    _policyMask &= ~(1 << (bit & 31));
			    }
			
			    // Compare with the stored policy of the rank currently chosen in the combo.
			    GroupData group = GroupForm.Get().group();
			    GroupRankData rankData = group.ranks != null 
									    ? group.ranks.Find(rank => rank.id == _comboRanks.Value) 
									    : null;
			    this._btnApply.Visible = (rankData != null && rankData.policy != this._policyMask);
		    }
	    }

        void _btnAddRank_pressed(ButtonWidget button)
        {
            NewRankForm.Show();
        }

        void _btnDeleteRank_pressed(ButtonWidget button)
        {
            GroupData group = GroupForm.Get().group();
            GroupRankData rankData = group.ranks != null 
                                   ? group.ranks.Find(rank => rank.id == _comboRanks.Value) 
                                   : null;

            if (rankData != null)
            {
                MessageForm.Warning()
                            .setMessageText("GROUP_RANK_DELETE_QUESTION", rankData.name)
                            .setTitleText("GROUP_RANK_DELETE_TITLE")
                            .setAction(this._handleDelete, "GROUP_RANK_DELETE_LABEL");
            }
        }

        /// <summary>
        /// The rank is looked up again from the combo when the dialog answers. If the selection
        /// changed while the dialog was open, the newly selected rank is removed.
        /// </summary>
        void _handleDelete(bool result)
        {
            if (result)
            {
                GroupData group = GroupForm.Get().group();
                GroupRankData rankData = group.ranks != null 
                                       ? group.ranks.Find(rank => rank.id == _comboRanks.Value) 
                                       : null;

                if (rankData != null)
                {
                    var request = new GroupRemoveRankRequestProtocolModel();
                    request.rank = rankData.id;

                    NetworkClient.SendQuery("group.rem_rank", request, true, 15);
                }
            }
        }

        void _btnLeave_pressed(ButtonWidget button)
        {
            GroupData group = GroupForm.Get().group();
            if (group != null && group.isYours())
            {
                var member = group.findMember(GameData.hero.id);
                // A member who cannot be found counts as having no cooldown. The flag only picks
                // which leave message is shown.
                bool cooldown = member != null ? member.checkGroupCooldown(GameCore.LogicSession.serverTimeL) : false;
                // Leaders get the delete-group dialog instead of the leave dialog.
                if (group.isLeader())
                {
                    MessageForm.Warning()
                                .setMessageText("GROUP_MEMBER_DELETE_GROUP_TEXT", FormattedText.getBold(group.name))
                                .setTitleText("GROUP_REMOVE_TITLE")
                                .setAction(this._handleRemoveGroup, "GROUP_REMOVE");
                }
                else
                {
                    MessageForm.Warning()
                                .setMessageText(cooldown ? "GROUP_MEMBER_LEAVE2_TEXT" : "GROUP_MEMBER_LEAVE1_TEXT")
                                .setAction(this._handleLeave, "GROUP_LEAVE");
                }
            }
        }
        
        void _handleLeave(bool result)
        {
            if (result)
            {
                NetworkClient.SendQuery("group.leave", null, true, 15);
            }
        }

        void _handleRemoveGroup(bool result)
        {
            GroupData group = GroupForm.Get().group();
            if (group != null && result)
            {
                // Groups with more than one member get a second confirmation. Otherwise the delete
                // is sent straight away.
                if (group.members != null && group.members.Count > 1)
                {
                    // в не пустой группе подтвердим удаление
                    MessageForm.Warning("GROUP_ACCEPT_REMOVE_QUESTION", "GROUP_REMOVE_TITLE", this._handleAcceptRemoveGroup, "GROUP_REMOVE");
                }
                else
                {
                    // в пустой нет смысла
                    this._handleAcceptRemoveGroup(true);
                }
            }
        }

        void _handleAcceptRemoveGroup(bool result)
        {
            if (result)
            {
                 NetworkClient.SendQuery("group.delete", null, true, 15);
            }
        }

        void _btnApply_pressed(ButtonWidget button)
        {
            GroupData group = GroupForm.Get().group();
            if (group.ranks != null)
            {
                GroupRankData rankData = group.ranks.Find(rank => rank.id == _comboRanks.Value);
                // Nothing is sent when the mask equals the stored policy.
                if (rankData != null && rankData.policy != this._policyMask)
                {
                    var request = new GroupChangeRankRequestProtocolModel();
                    request.rank = rankData.id;
                    request.policy = this._policyMask;

                    NetworkClient.SendQuery("group.chg_rank", request, true, 10);
                }
            }
        }

        void _btnExtend_pressed(ButtonWidget button)
        {
            GroupData group = GroupForm.Get().group();
            if (group != null && group.isExtendable())
            {
                // Stars are checked before reals, and the first shortfall opens the matching
                // purchase prompt.
                if (GameData.hero.stars < group.stars)
                {
                    MessageForm.BuyStars("GROUP_EXTEND_NO_STARS");
                }
                else if (GameData.hero.reals < group.reals)
                {
                    MessageForm.BuyReals("GROUP_EXTEND_NO_REALS");
                }
                else
                {
                     // When the extension costs reals, the dialog also shows the hero's current
                     // reals balance. Otherwise a plain warning asks for confirmation.
                     if (group.reals > 0)
                     {
                        MessageForm_CurrencyBalance messageQuestionForm = MessageForm_CurrencyBalance.Show(string.Empty, "GROUP_EXTEND_TITLE", "LABEL_BUY");
                        messageQuestionForm.setMessageText("GROUP_EXTEND_QUESTION", group.szm + 5, group.getExtendCost(false));
                        messageQuestionForm.setCurrencyText("YOU_HAVE_CURRENCY", GameRender.getCost(GameData.hero.reals, GameRender.CurrencyType.RUBY, GameRender.IconSize.MEDIUM));
                        messageQuestionForm.setAction(this._handleExtend, "GROUP_EXTEND_LABEL", group.getExtendCost());
                     }
                     else
                     {
                         MessageForm.Warning()
                                .setMessageText("GROUP_EXTEND_QUESTION", group.szm + 5, group.getExtendCost(false))
                                .setTitleText("GROUP_EXTEND_TITLE")
                                .setAction(this._handleExtend, "GROUP_EXTEND_LABEL", group.getExtendCost(true)); 
                     }
                }
            }
        }

        void _handleExtend(bool res)
        {
            if (res)
            {
                NetworkClient.SendQuery("group.extend", null, true);
            }
        }

        void _sendRequest(int page, bool needLoadRanks)
        {
            // Sync the pager before sending, so the shown page matches the request.
            _managePages.SetPage(page, false);
		
		    var request = new GroupMembershipListNewRequestProtocolModel();
		    // Page index to offset: page 2 skips 12 requests.
		    request.skip = page * PAGE_SIZE;
            if (needLoadRanks)
            {
		        request.request = NEED_LOAD_RANKS;
            }
		    NetworkClient.SendQuery("group.rqn_list", request, true, 15);
        }




        public void OnSwitchIn()
        {
            if (_managePages != null)
            {
                 // Resizing to _savedPage + 1 keeps the saved index in range before SetPage.
                 // parseJoinRequests later sets the real page count.
                 _managePages.Resize(_savedPage + 1);
                _managePages.SetPage(_savedPage, false);
                this._sendRequest(_savedPage, true);
            }
        }

        public void OnSwitchOut()
        { }
	
        void _updateScrollBar()
        {
            if (this._scrollView != null)
            {
                // The bar tracks only the vertical axis, the one enabled in parseJoinRequests.
                _scrollBarWidget.ScrollPos = (this._scrollView.GetScrollPos().y);
            }
        }

        void _scrollMoved(ScrollBarWidget sc)
        {
            // x stays 0 because horizontal scrolling is disabled.
            if (this._scrollView != null)
                this._scrollView.SetScrollPos(new Geom2d.Vector(0, sc.ScrollPos));
        }
    }
}
