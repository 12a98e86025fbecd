/*
 * Shows a group's member list as a sortable, scrollable table and keeps it in step with server
 * data. update copies the group's members into row items, hands them to the member stack and
 * reapplies the current sort, so a chosen column survives each refresh. Each sort header label is
 * registered once per sort type; pressing one flips the direction and redraws every header so only
 * the active column shows an arrow. Switching to the tab asks the server for full group info or,
 * when a member request isn't due, for online statuses, which are applied through
 * parseMemberStatuses.
 */
using UnityEngine;
using Logic.ProtocolModels;
using System.Collections.Generic;
using Logic;
using Gui;
using Logic.Group;
using Common;

namespace Gui
{
    [TypeName("group_members")]
    public sealed class GroupTabMembersWdget : Widget, Group.IGroupTab
    {
        /// <summary>
        /// Sort type ids that MemberScrollableStackWidget.SortMembers switches on; SORT_SEX has no
        /// header label in this tab.
        /// </summary>
        public const int SORT_NAME = 1;
        public const int SORT_RANK = 2;
        public const int SORT_LEVEL = 3;
        public const int SORT_RATING = 4;
        public const int SORT_SEX = 5;
        public const int SORT_STATUS = 6;
        public const int SORT_VIP = 7;
        public const int SORT_INFLUENCE = 8;
        public const int SORT_BONUS = 9;
        public const int SORT_ORDER = 10;
        public const int SORT_TITLE = 11;

        /// <summary>
        /// The two directions are distinct bit values, but the code only compares them for equality
        /// and never combines them.
        /// </summary>
        public const int SORT_DIRECTION_DESC = (1 << 0);
        public const int SORT_DIRECTION_ASC = (1 << 1);

        [BindWidget("check_sort_pos")]
        private SortCheckLabelWidget _check_sort_pos;

        [BindWidget("check_sort_name")]
        private SortCheckLabelWidget _check_sort_name;

        [BindWidget("check_sort_title")]
        private SortCheckLabelWidget _check_sort_title;

        [BindWidget("check_sort_vip")]
        private SortCheckLabelWidget _check_sort_vip;

        [BindWidget("check_sort_rank")]
        private SortCheckLabelWidget _check_sort_rank;

        [BindWidget("check_sort_level")]
        private SortCheckLabelWidget _check_sort_level;

        [BindWidget("check_sort_rating")]
        private SortCheckLabelWidget _check_sort_rating;

        [BindWidget("check_sort_influence")]
        private SortCheckLabelWidget _check_sort_influence;

        [BindWidget("check_sort_bonus")]
        private SortCheckLabelWidget _check_sort_bonus;

        [BindWidget("check_sort_status")]
        private SortCheckLabelWidget _check_sort_status;

        [BindWidget("memberstack")]
        private MemberScrollableStackWidget _memberStack;

        [BindWidget("memberarea")]
        private ScrollAreaWidget _memberArea;

        [BindWidget("memberbar")]
        private ScrollBarWidget _memberBar;

        [BindWidget("label_members")]
        private TextWidget _lblMembers;

        [BindWidget("button_members_policy")]
        private ButtonWidget _btnMembersPolicy;

        /// <summary>
        /// These defaults are overwritten in _OnConstructed, which starts the tab on SORT_ORDER
        /// descending.
        /// </summary>
        private int _sortType = SORT_RATING;
        private int _sortOrder = SORT_DIRECTION_DESC;
        private GroupData _currentGroup;
        /// <summary>
        /// Maps each sort type to its header label; _initSortCheck fills it and _setCheckSortState
        /// walks it to show one arrow and hide the rest.
        /// </summary>
        private Dictionary<int, SortCheckLabelWidget> _sortLabels;

        public GroupTabMembersWdget()
        {}

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            ApplyProto("Group/GroupTabMembersWidget");
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();

            // The sort state is set before the headers are wired, and the arrows are not drawn
            // until the first _sortMembers, which update triggers.
            _initSortState(SORT_ORDER, SORT_DIRECTION_DESC);
            
            _initSortCheck(_check_sort_pos, SORT_ORDER);
            _initSortCheck(_check_sort_name, SORT_NAME);
            _initSortCheck(_check_sort_title, SORT_TITLE);
            _initSortCheck(_check_sort_vip, SORT_VIP);
            _initSortCheck(_check_sort_rank, SORT_RANK);
            _initSortCheck(_check_sort_level, SORT_LEVEL);
            _initSortCheck(_check_sort_rating, SORT_RATING);
            _initSortCheck(_check_sort_influence, SORT_INFLUENCE);
            _initSortCheck(_check_sort_bonus, SORT_BONUS);
            _initSortCheck(_check_sort_status, SORT_STATUS);

            _memberStack.SetArea(_memberArea);
            _memberStack.SetScroll(_memberBar);

            _btnMembersPolicy.pressed += _onMembersPolicyPressed;
        }

        private void _onMembersPolicyPressed(ButtonWidget button)
        {
            Spawn<RulesFormBase>(RulesFormBase.RulesFormType.Members.ToString());
        }

        /// <summary>
        /// Registers a header label under a sort type and hooks its press. A second label for a
        /// type already used is logged and left unhooked, so pressing it never changes the sort.
        /// </summary>
        private void _initSortCheck(SortCheckLabelWidget _checkSort, int sortType)
        {
            if (_sortLabels == null)
            {
                _sortLabels = new Dictionary<int, SortCheckLabelWidget>();
            }

            if (_sortLabels.ContainsKey(sortType))
            {
                Log.e("Sort type already exist");
                return;
            }

            _sortLabels.Add(sortType, _checkSort);

            int type = sortType;
            // A header showing Desc switches to ascending; any other status, Asc or Hide, switches
            // to descending, so a newly chosen column always starts descending.
            _checkSort.pressed += delegate(ButtonWidget btn) {
                SortCheckLabelWidget.CheckStatus status = _checkSort.status;
                _setSortDirection(type, status == SortCheckLabelWidget.CheckStatus.Desc ? SORT_DIRECTION_ASC : SORT_DIRECTION_DESC);
            };
        }

        private void _initSortState(int sortType, int sortOrder)
        {
            _sortType = sortType;
            _sortOrder = sortOrder;
        }

        /// <summary>
        /// Stores the new state and re-sorts at once; _initSortState alone changes the fields
        /// without touching the list or the headers.
        /// </summary>
        private void _setSortDirection(int sortType, int sortOrder)
        {
            _initSortState(sortType, sortOrder);
            _sortMembers();
        }

        private void _sortMembers()
        {
            _setCheckSortState();
            _memberStack.SortMembers(_sortType, _sortOrder);
        }

        /// <summary>
        /// Example: with _sortType SORT_LEVEL and DESC, the level label is set to Desc and every
        /// other registered label to Hide.
        /// </summary>
        private void _setCheckSortState()
        {
            foreach(KeyValuePair<int, SortCheckLabelWidget> check in _sortLabels)
            {
                SortCheckLabelWidget label = check.Value;
                bool isCurrentSort = check.Key == _sortType;

                if (isCurrentSort)
                {
                    label.status = (_sortOrder == SORT_DIRECTION_DESC)
                        ? SortCheckLabelWidget.CheckStatus.Desc
                        : SortCheckLabelWidget.CheckStatus.Asc;
                }
                else
                {
                    label.status = SortCheckLabelWidget.CheckStatus.Hide;
                }
            }
        }

        public void setPolicy(GroupPolicy policy)
        {}

        /// <summary>
        /// Rebuilds the rows from the group snapshot and reapplies the stored sort. group.sz and
        /// group.szm are the format arguments for GROUP_MEMBERS_LABEL. Null entries are skipped,
        /// and a null or empty members list yields an empty table.
        /// </summary>
        public void update(GroupData group)
        {
            _currentGroup = group;

            _lblMembers.Text = TextManager.Singleton.ParseAndFormat("GROUP_MEMBERS_LABEL", group.sz, group.szm);

            var list = group.members;
            var members = new List<MemberItemData>();

            if (list != null && list.Count > 0)
            {
                for (var i = 0; i < list.Count; i++)
                {
                    var g = list[i];

                    if (g != null)
                    {
                        // When the member is also a known hero, its acc flag is written into the
                        // member model itself, so the VIP sort sees it; members with no hero keep
                        // their existing vip value.
                        var hero = GameData.heroes.Get(g.id) as HeroData;

                        if (hero != null)
                        {
                            g.vip = hero.acc;
                        }

                        members.Add(new MemberItemData(g, group));
                    }
                }
            }

            _memberStack.SetMembers(members);
            _sortMembers();
        }

        /// <summary>
        /// Indexes the statuses by member id, so if an id appears twice the later entry wins.
        /// </summary>
        public void parseMemberStatuses(List<OnlineStatusProtocolModel> statuses)
        {
            Dictionary<int, OnlineStatus> onlineStatuses = new Dictionary<int, OnlineStatus>();

            foreach (OnlineStatusProtocolModel statusModel in statuses)
            {
                OnlineStatus status = new OnlineStatus();
                status.parse(statusModel);
                onlineStatuses[status.id] = status;
            }

            _memberStack.UpdateStatuses(onlineStatuses);
        }

        /// <summary>
        /// Does nothing until update has supplied a group. When members are due, the request time
        /// is recorded before the query asking for info, members, ranks and titles is sent;
        /// otherwise only online statuses are requested.
        /// </summary>
        private void _updateGroupInfo()
        {
            if (_currentGroup != null)
            {
                if (_currentGroup.needRequestMembers())
                {
                    _currentGroup.updateMembersRequestTime();

                    GroupInfoRequestProtocolModel request = new GroupInfoRequestProtocolModel();
                    request.id = _currentGroup.id;
                    request.info = true;
                    request.members = true;
                    request.ranks = true;
                    request.titles = true;

                    // Details are requested only while no member list has arrived.
                    if (_currentGroup.members == null)
                    {
                        request.details = true;
                    }

                    GameCore.NetworkClient.SendQuery("group.info", request, true);
                }
                else
                {
                    _currentGroup.requestOnlineStatuses();
                }
            }
        }

        public void OnSwitchIn()
        {
            _updateGroupInfo();
        }

        public void OnSwitchOut()
        {
        }
    }
}
