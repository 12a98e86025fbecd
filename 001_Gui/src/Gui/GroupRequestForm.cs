/*
 * A dialog that lists a group's teams for one concert. Show spawns it, stores the concert, sets
 * the group name label from the hero's data, and initializes GroupSnapshotsHolder with the hero's
 * group. _OnDestroy clears that holder. InitTeams turns the team list into TeamItemData items for
 * the stack and always adds one extra item with a null team at the end.
 */
using System.Collections.Generic;
using Logic;
using UnityEngine;

namespace Gui
{
    public class GroupRequestForm: DialogForm
    {
        [BindWidget("button_close")]
        ButtonWidget       _btn_close;

        [BindWidget("label_groupname")]
        TextWidget         _lbl_group_name;

        [BindWidget("stack")]
        GroupStackWidget   _stack;
        [BindWidget("area")]
        ScrollAreaWidget    _area;
        [BindWidget("scrollbar")]
        ScrollBarWidget     _scrollbar;

        Logic.ConcertData  _concert_data;

        public GroupRequestForm(){}

        /// <summary>
        /// Returns the open form; the "as" cast turns a non-matching result into null.
        /// </summary>
        static public GroupRequestForm instance()
        {
            return Form.Query((Form form) => form is GroupRequestForm) as GroupRequestForm;
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            ApplyProto("Concerts/GroupRequestForm");
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();
            _btn_close.pressed                += ButtonHandler;

            // The stack is linked to the scroll area and scrollbar once, after the widgets are
            // bound.
            _stack.SetArea(_area);
            _stack.SetScroll(_scrollbar);

        }

        protected override void _OnDestroy()
        {
            // Clears the snapshots filled in Show before the base teardown runs.
            GroupSnapshotsHolder.instance().Clear();

            base._OnDestroy();
        }

        /// <summary>
        /// Returns the concert passed to Show, or null if the form was spawned some other way.
        /// </summary>
        public Logic.ConcertData concert_data()
        {
            return _concert_data;
        }

        public static GroupRequestForm Show(Logic.ConcertData data)
        {
            GroupRequestForm form = Gui.Widget.Spawn<GroupRequestForm>();
            form._concert_data    = data;
            form._lbl_group_name.Format(GameData.hero.gr);

            GroupSnapshotsHolder.instance().Init(GameData.getGroup(GameData.hero.grId));
            return form;
        }

        public void InitTeams(List<Logic.ConcertTeamData> teams)
        {
            List<TeamItemData> items = new List<TeamItemData>();
            // A null or empty list adds no team items.
            if(teams != null && teams.Count > 0)
            {
                for (int i = 0; i < teams.Count; i++)
                {
                    TeamItemData item = new TeamItemData();
                    item.Init(teams[i], _concert_data);

                    items.Add(item);
                }
            }

            // The trailing item is always added, so the stack holds teams.Count + 1 items, or 1
            // when there are no teams.
            TeamItemData last = new TeamItemData();
            last.Init(null, _concert_data);

            items.Add(last);

            _stack.SetItems(items);
        }

        void ButtonHandler(ButtonWidget button)
        {
            if(button == _btn_close)
                Destroy();
        }
    }
}
