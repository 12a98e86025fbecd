/*
 * Handles the server's replies to the club subcommands and keeps the shared club cooldown list in
 * GameData current. The list, unlock and start replies each carry a cooldown list, which
 * _parseCooldowns rebuilds in place and then announces with notify. The reward reply instead
 * clears the hero's club id and time, notifies cooldown listeners and opens the prize form with
 * the club's short name. handleFail shows a plain warning when an unlock is refused because an
 * earlier club is still locked, and otherwise hands the error to the base handler or to a generic
 * error message.
 */
using System.Collections.Generic;

using Logic.ProtocolModels;

namespace Logic
{
    public class GroupClubHandler : AbstractHandler
    {
        /// <summary>
        /// Subcommand names used as keys when the handlers are registered; handleFail also compares
        /// subCmd against SUB_UNLOCK.
        /// </summary>
        public const string SUB_LIST = "list";
        public const string SUB_UNLOCK = "unlock";
        public const string SUB_START = "start";
        public const string SUB_REWARD = "reward";

        public GroupClubHandler(Network.NetworkClient client) : base(client)
        {
            _registerHandler(SUB_LIST, _handleList);
            _registerHandler(SUB_UNLOCK, _handleUnlock);
            _registerHandler(SUB_START, _handleStart);
            _registerHandler(SUB_REWARD, _handleReward);
        }

        /// <summary>
        /// Reuses the same GameData list object, creating it only when it is null and clearing it
        /// otherwise, then refills it from the reply. A null input leaves the old entries in place
        /// and sends no notification. An empty input clears the list and still notifies.
        /// </summary>
        void _parseCooldowns(List<ClubCooldownProtocolModel> list)
        {
            if (list == null)
                return;

            if (GameData.clubCooldowns.list == null)
                GameData.clubCooldowns.list = new List<Group.ClubCooldown>();
            else
                GameData.clubCooldowns.list.Clear();

            foreach (ClubCooldownProtocolModel m in list)
            {
                Group.ClubCooldown _coldown = new Group.ClubCooldown();
                _coldown.parse(m);
                GameData.clubCooldowns.list.Add(_coldown);
            }

            GameData.clubCooldowns.notify();
        }

        void _handleList(NetworkEventResponse evt)
        {
            GroupClubListResponseProtocolModel m = evt.GetModel<GroupClubListResponseProtocolModel>();

            if (m != null)
                _parseCooldowns(m.list);
        }

        void _handleUnlock(NetworkEventResponse evt)
        {
            GroupClubUnlockResponseProtocolModel m = evt.GetModel<GroupClubUnlockResponseProtocolModel>();

            if (m != null)
                _parseCooldowns(m.list);
        }

        void _handleStart(NetworkEventResponse evt)
        {
            GroupClubStartResponseProtocolModel m = evt.GetModel<GroupClubStartResponseProtocolModel>();

            if (m != null)
                _parseCooldowns(m.list);
        }

        void _handleReward(NetworkEventResponse evt)
        {
            GroupClubRewardResponseProtocolModel m = evt.GetModel<GroupClubRewardResponseProtocolModel>();

            if (m != null)
            {
                // If no club prototype is found for the id, the name passed to the prize form is
                // null.
                Group.GroupClubProto _proto = GameData.getGroupClub(m.clubId);
                string _clubName = (_proto != null) ? _proto.shortName : null;

                // закрываем клуб
                GameData.hero.clubId = 0;
                GameData.hero.clubtm = 0;
                // Only the hero's club fields changed above, yet cooldown listeners are notified
                // as well.
                GameData.clubCooldowns.notify();

                // награда
                RewardData _reward = new RewardData();
                _reward.parse(m.prize, false);
                Gui.PresentForm.showForClub(_reward, _clubName);
            }
        }

        // обработка ошибок
        public override bool handleFail(string cmd, string subCmd, NetworkEventResponse evt)
        {
            // SUCCESS is the fallback when no error code can be read, so such a failure never
            // takes the unlock warning branch.
            Logic.eErrors _code = this.getErrorCode(evt, eErrors.SUCCESS);
            string _tag = Common.Strings.GetErrorTag(_code);

            // The need-unlock-previous code gets a plain warning only for the unlock subcommand.
            // Any other case tries the base handler first and shows a generic error only if the
            // base handler declines. The method returns true in every case.
            if (_code == eErrors.GROUP_CLUB_NEED_UNLOCK_PREVIOUS && subCmd == SUB_UNLOCK)
                Gui.MessageForm.Warning(_tag);
            else if (!base.handleFail(cmd, subCmd, evt))
                this.showError(evt);

            return true;
        }
    }
}
