/*
 * Builds a group's war crowd widget: a picture of up to five of its members, plus its score label
 * and crown icon. `init` stores the group's war info and fills the group info child. It then sorts
 * a copy of the members by elo and renders them into one multi-portrait snapshot attached to the
 * crowd place. The snapshot is owned by this widget, replaced on each `init` and released on
 * destroy. `updateScores` and `showCrown` are called separately to drive the score label and
 * crown.
 */
using System;
using System.Collections.Generic;
using Animations;
using Geom2d;
using Logic;

namespace Gui
{
    [TypeName("war_crowd")]
    public partial class WarCrowdWidget : Widget
    {
        [BindWidget("crowd_place")]
        private Widget _widgetCrowdPlace;

        [BindWidget("groupInfo")]
        private GroupInfoWidget _groupInfo;

        [BindWidget("crowd_score")]
        private TextWidget _lblScore;

        [BindWidget("crowd_crown")]
        private ImageWidget _iconCrown;

        private GeometrySnapshot _groupImage_snapshot = null;
        private GroupWarInfoData _groupWarInfo = null;
        private bool _groupImage_flip;

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            ApplyProto("Group/WarCrowdWidget" + Hint);
            // A hint containing "Right" mirrors the crowd picture, so the right-hand crowd faces
            // the other way.
            _groupImage_flip = Hint.Contains("Right");
        }

        protected override void _OnDestroy()
        {
            // Detach before Destroy so the snapshot leaves the crowd place before it is freed.
            if (_groupImage_snapshot != null)
            {
                _groupImage_snapshot.Detach();
                _groupImage_snapshot.Destroy();
                _groupImage_snapshot = null;
            }
            base._OnDestroy();
        }

        /// <summary>
        /// The caller's list is copied, so sorting and trimming never change it. For eight members,
        /// the five with the highest elo are kept, in descending order.
        /// </summary>
        public void init(GroupWarInfoData groupWarInfo, List<GroupWarMemberData> members)
        {
            _groupWarInfo = groupWarInfo;

            // The group info child is bound optionally, so it is skipped when the proto lacks it.
            if (_groupInfo != null)
                _groupInfo.init(_groupWarInfo.name, _groupWarInfo);

            List<GroupWarMemberData> members1 = new List<GroupWarMemberData>(members);
            members1.Sort(_compareWarMembers);
            if (members1.Count > 5)
                members1.RemoveRange(5, members1.Count - 5);

            _groupImage_setMembersLooks(members1);
        }

        /// <summary>
        /// Walks the members from last to first, so the highest-elo member is added to the snapshot
        /// lists last, while index i still picks that member's own position, height and colour.
        /// </summary>
        private void _groupImage_setMembersLooks(List<GroupWarMemberData> warMembers)
        {
            List<Units.UnitData> unitSnapshots = new List<Units.UnitData>();
            List<Geom2d.Vector> positions = new List<Vector>();
            List<float> heights = new List<float>();
            List<ColorTransform> colorTransforms = new List<ColorTransform>();
            Units.UnitCustomizer customizer = GameRender.customizer;
            Geom2d.Vector position;
            float height;
            UnityEngine.Color color;
            for (int i = warMembers.Count - 1; i >= 0; i--)
            {
                // The shared customizer is reused for every member: unpack, take its unit data,
                // then reset so the next member starts clean.
                customizer.unpackUnit(warMembers[i]);
                unitSnapshots.Add(customizer.unitData);
                customizer.reset();

                _groupImage_getPositionHeightColor(i, out position, out height, out color);

                positions.Add(position);
                heights.Add(height);
                // The member's colour is paired with an all-zero second colour in each colour
                // transform.
                colorTransforms.Add(new Animations.ColorTransform(color, new UnityEngine.Color(0, 0, 0, 0)));
            }

            // Any earlier snapshot is released before drawing, so repeated `init` calls leave only
            // one picture attached.
            if (_groupImage_snapshot != null)
            {
                _groupImage_snapshot.Detach();
                _groupImage_snapshot.Destroy();
                _groupImage_snapshot = null;
            }
            _groupImage_snapshot = HumanPhotographer.Instance.DrawMultiPortrait(_widgetCrowdPlace.Size, "stand", (string)null, unitSnapshots, (List<string>)null, (human, id) => human.GetChildBBox("anims"), positions, heights, colorTransforms, _groupImage_flip);
            _groupImage_snapshot.AttachTo(_widgetCrowdPlace);
        }

        private int _compareWarMembers(GroupWarMemberData member1, GroupWarMemberData member2)
        {
            // Arguments are swapped so the sort is by elo descending; for elo 1200 and 1500, the
            // 1500 member comes first.
            return member2.elo.CompareTo(member1.elo);
        }

        public void updateScores(int score, int status)
        {
            // Does nothing before `init`. The score is shown and written only while the war status
            // is RUN; otherwise the label is hidden and keeps its old text.
            if (_groupWarInfo != null)
            {
                _lblScore.Visible = status == (int)eWarStatus.RUN;

                if (status == (int)eWarStatus.RUN)
                    _lblScore.Text = score.ToString();
            }
        }

        public void showCrown(bool value)
        {
            _iconCrown.Visible = value;
        }
    }
}
