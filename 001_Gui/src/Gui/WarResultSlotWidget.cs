/*
 * One row in a list of past wars. It shows the war's local date and time, both group names as
 * links, and a win or loss icon. The names and the icon are worked out from the point of view of
 * the group set by SetGroupId. The button opens the full war view for that war's id.
 */
using Common;
using Logic;
using System;
using Logic.Group;

namespace Gui {

    [TypeName("war_result")]
    public class WarResultSlotWidget : Widget {
        [BindWidget("image_bg_dark")]
        private ImageWidget _imgDark;
        [BindWidget("image_bg_light")]
        private ImageWidget _imgLight;
        [BindWidget("label_date")]
        private TextWidget _lblDate;
        [BindWidget("label_time")]
        private TextWidget _lblTime;
        [BindWidget("label_group_names")]
        private HintedTextWidget _lblGroupNames;
        [BindWidget("icon_lose")]
        private ImageWidget _iconLose;
        [BindWidget("icon_win")]
        private ImageWidget _iconWin;
        [BindWidget("button_show")]
        private ButtonWidget _btnShow;

        /// <summary>
        /// Id of the group whose side the row shows. InitData reads it, so SetGroupId has to be
        /// called first; until then it is 0.
        /// </summary>
        private Int32 _grId;

        private ShortWarInfoData _shortWarInfo;

        public WarResultSlotWidget() { }

        protected override void _ConstructHierarchy() {
            base._ConstructHierarchy();
            ApplyProto("Group/WarResultSlotWidget");
        }

        protected override void _OnConstructed() {
            base._OnConstructed();

            _btnShow.pressed += _onShowResult;
        }

        public void InitData(ShortWarInfoData shortWarInfo, Boolean isLight) {
            // The caller picks the light or dark background, for example to alternate rows.
            _shortWarInfo = shortWarInfo;
            _imgDark.Visible = !isLight;
            _imgLight.Visible = isLight;

            // tm is multiplied by 1000 before conversion, then shown in the device's local time
            // zone.
            DateTime time = LogicSession.UnixTimeToDateTime(shortWarInfo.tm * 1000d).ToLocalTime();
            _lblDate.Text = TextHelper.formatDate(time, "dd.MM.yyyy");
            _lblTime.Text = TextHelper.MakeTime(time.Hour, time.Minute, 0);

            String gName = FormattedText.getBold(shortWarInfo.atn);
            String aName = FormattedText.getBold(shortWarInfo.dfn);

            String gLink;
            String aLink;
            // Any id other than the attacker's id is treated as the defender side.
            Boolean isAttacker = shortWarInfo.atid == _grId;
            // The first link always names the viewing group and the second its opponent. If the
            // viewing group defended, the defender's name and id come first.
            if (isAttacker) {
                gLink = Strings.BuildGroupLink(gName, shortWarInfo.atid);
                aLink = Strings.BuildGroupLink(aName, shortWarInfo.dfid);
            } else {
                gLink = Strings.BuildGroupLink(aName, shortWarInfo.dfid);
                aLink = Strings.BuildGroupLink(gName, shortWarInfo.atid);
            }

            _lblGroupNames.Text = TextManager.Singleton.ParseAndFormat("GROUP_SHORT_WAR_RESULT", gLink, aLink);

            // A win needs the result code to match the viewing group's side. An attacker with a
            // DefenderWin result shows the loss icon.
            Boolean isWin = isAttacker && shortWarInfo.rs == (Int32)WarStatus.AttackerWin || 
                           !isAttacker && shortWarInfo.rs == (Int32)WarStatus.DefenderWin;
            _iconLose.Visible = !isWin;
            _iconWin.Visible = isWin;
        }

        public void SetGroupId(Int32 id) {
            _grId = id;
        }

        private void _onShowResult(ButtonWidget button) {
            if (_shortWarInfo != null) {
                WarForm.show(_shortWarInfo.id);
            }
        }
    }
}
