/*
 * Builds the title bar of a group war form: group info, a war points bar and leader markers.
 * `init` fills group info and points from the war info and ignores null. Leader state is stored by
 * `setLeader` and applied by `_updateLeader`, which also runs at construction. With the default
 * false flags, the crown and leader label therefore start hidden.
 */
using Gui;
namespace Gui
{
    [TypeName("war_form_title")]
    public class WarFormTitleWidget: Widget
    {
        [BindWidget("groupInfo")]
        GroupInfoWidget _groupInfo;

        [BindWidget("warPoints")]
        WarPointsBarWidget _warPointsBar;

        [BindWidget("crown")]
        ImageWidget _iconCrown;

        [BindWidget("leader_label")]
        TextWidget _leaderLabel;

        Logic.GroupWarInfoData _groupWarInfo;
        bool _isLeader;
        bool _showLeaderLabel;
        public WarFormTitleWidget(){}

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            ApplyProto("Group/War/WarFormTitleWidget" + Hint);
        }
        protected override void _OnConstructed()
        {
            base._OnConstructed();
            _updateLeader();
        }
        internal void init(Logic.GroupWarInfoData groupInfo)
        {
            _groupWarInfo = groupInfo;
            if (_groupWarInfo != null)
            {
                if (_groupInfo != null)
                    _groupInfo.init(_groupWarInfo.name, _groupWarInfo);
                // The war points bar receives the group's coins against their maximum.
                setWarPointsValue(_groupWarInfo.coins, _groupWarInfo.coinsMax);
            }
        }
        public void setWarPointsValue(int curValue, int maxValue)
        {
            if (_warPointsBar != null)
                _warPointsBar.setWarPointsValue(curValue, maxValue);
        }
        public void setLeader(bool isLeader, bool showLeaderLabel)
        {
            _isLeader = isLeader;
            _showLeaderLabel = showLeaderLabel;
            _updateLeader();
        }
        private void _updateLeader()
        {
            // The label shows only for a leader when the caller also asks for it; the crown needs
            // only leadership.
            _leaderLabel.Visible = _isLeader && _showLeaderLabel;
            _iconCrown.Visible = _isLeader;
        }
        /// <summary>
        /// Sets the crown directly, bypassing leader state; the next `setLeader` call overwrites
        /// it.
        /// </summary>
        public void showCrown(bool value)
        {
            _iconCrown.Visible = value;
        }
    }
}
