/*
 * Shows the player's group flag over one map region. Every socket shares one static notifier and
 * the hero group data, registers for changes when constructed and unregisters when destroyed. On
 * each change the flag animation is spawned as the only child when the group is valid, its flag is
 * current at server time and its map id equals this socket's RegionId. In every other case the
 * children are destroyed.
 */
using Gui;
using Gui.Animation;
using static GameCore;
using Logic;
using Logic.Group;
using Logic.ProtocolModels;
using Common;

namespace Gui.Map
{
    [TypeName("GroupFlagSocket")]
    public sealed class GroupFlagSocket : Widget
    {
        private static readonly string flagPrototype = "Map/GroupFlag";

        private static readonly AbstractDataChangeNotifier dataNotifier = new AbstractDataChangeNotifier();
        /// <summary>
        /// Captured once, when the type initializes, and shared by every socket.
        /// </summary>
        private static readonly GroupData groupData = GameData.heroGroup;

        [BindAttribute("RegionId")]
        private int regionId = 0;


        protected override void _OnConstructed()
        {
            base._OnConstructed();
            dataNotifier.addDataToListen(groupData, HandleGroupDataChange, true);
        }

        protected override void _OnDestroy()
        {
            dataNotifier.removeDataToListen(groupData);
            base._OnDestroy();
        }


        private bool HandleGroupDataChange(Event evt)
        {
            GroupData account = evt.owner as GroupData;
            if (account.id > 0 && account.isFlagActual(global::GameCore.LogicSession.serverTimeL) && regionId == account.mapid)
            {
                // A flag is only spawned when none exists, so repeated notifications do not stack
                // duplicates.
                if (ChildCount == 0)
                {
                    AnimationWidget flag = SpawnChild(flagPrototype).FindChildByName("flag_anim") as AnimationWidget;
                    // The view rect is fitted to the animation's bounding box before it is reset,
                    // so the whole flag is visible.
                    flag.ViewRect = flag.AnimObject.GetChildBBox(string.Empty);
                    flag.ResetAnimation(null);
                }
            }
            else
            {
                DestroyChilds();
            }
            return false;
        }
    }
}
