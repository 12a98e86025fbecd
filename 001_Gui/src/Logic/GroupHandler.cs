/*
 * Handles the server's replies to group subcommands and applies them to shared GameData state (the
 * hero, the hero's group, cached groups, notifications) and to the group forms. The constructor
 * maps each subcommand to a success handler, and three subcommands also get their own failure
 * handler. Other failures go to handleFail. Joining and leaving pass through the static
 * addHeroToGroup and removeHeroFromGroup, which keep the hero's group fields, the group cache and
 * the open group window in step. Most handlers touch Gui.GroupForm only when an instance exists,
 * so a reply that arrives while the window is closed updates data only.
 */
using System;

using Logic.Group;
using Logic.ProtocolModels;

using Common;

namespace Logic
{
    public class GroupHandler : AbstractHandler
    {
        /// <summary>
        /// Subcommand names used as keys for the registrations in the constructor.
        /// </summary>
        public const string CHECK_NAME = "check";
        public const string CREATE = "create";
        public const string MODIFY = "modify";
        public const string EXTEND = "extend";
        public const string DELETE = "delete";
        public const string INFO = "info";
        public const string REMOVE_MEMBER = "remove";
        public const string GROUP_LEAVE = "leave";
        public const string GROUP_SWAP_LEADER = "leader";
        public const string ADD_JOIN_REQUEST = "join";
        public const string APPROVE_JOIN_REQUEST = "app_join";
        public const string REVOKE_JOIN_REQUEST = "cancel_join";
        public const string LIST_REQUEST = "req_list";
        public const string LIST_NEW_REQUEST = "rqn_list";
        public const string LIST_EVENTS = "ev";
        public const string LIST_MESSAGES = "bb";
        public const string CREATE_MESSAGE = "bb_msg";
        public const string COMMENT_MESSAGE = "bb_c_msg";
        public const string CREATE_RANK = "new_rank";
        public const string CHANGE_RANK = "chg_rank";
        public const string REMOVE_RANK = "rem_rank";
        public const string LIST_RANKS = "lst_rank";
        public const string GET_MY_RANK = "get_rank";
        public const string SET_RANK = "set_rank";
        public const string WAR_STATUS = "wst";

        public GroupHandler(Network.NetworkClient client) : base(client)
        {
            _registerHandler(CHECK_NAME, _handleCheckName);
            _registerHandler(CREATE, _handleCreate);
            _registerHandler(MODIFY, _handleModify);
            _registerHandler(EXTEND, _handleExtend);
            _registerHandler(DELETE, _handleDelete);
            _registerHandler(INFO, _handleInfo);
            _registerHandler(LIST_EVENTS, _handleEventsList);
            _registerHandler(LIST_MESSAGES, _handleMessageList);
            _registerHandler(CREATE_MESSAGE, _handleCreateMessage);
            _registerHandler(COMMENT_MESSAGE, _handleCommentMessage);
            _registerHandler(APPROVE_JOIN_REQUEST, _handleJoinApprove);
            _registerHandler(REVOKE_JOIN_REQUEST, _handleJoinRevoke);
            _registerHandler(LIST_NEW_REQUEST, _handleNewRequestList);
            _registerHandler(REMOVE_MEMBER, _handleRemoveMember);
            _registerHandler(GROUP_LEAVE, _handleLeaveGroup);
            _registerHandler(GROUP_SWAP_LEADER, _handleChangeLeader);
            _registerHandler(CREATE_RANK, _handleCreateRank);
            _registerHandler(CHANGE_RANK, _handleChangeRank);
            _registerHandler(REMOVE_RANK, _handleRemoveRank);
            _registerHandler(LIST_RANKS, _handleListRanks);
            _registerHandler(SET_RANK, _handleSetRank);
            _registerHandler(WAR_STATUS, _handleWarStatus);

            // Per-subcommand failure handlers; besides the response they receive the error message
            // and the parsed error code.
            _registerFailHandler(CHECK_NAME, _handleCheckNameFail);
            _registerFailHandler(APPROVE_JOIN_REQUEST, _handleApproveJoinFail);
            _registerFailHandler(REVOKE_JOIN_REQUEST, _handleApproveRevokeFail);
        }

        void _handleCreate(NetworkEventResponse evt)
        {
            GroupCreateResponseProtocolModel m = evt.GetModel<GroupCreateResponseProtocolModel>();

            if (m != null)
            {
                // The hero's group object is captured before addHeroToGroup parses the reply into
                // it. _group.id therefore already holds the new group's id when the emblem is
                // parsed and the window is spawned.
                Group.GroupData _group = GameData.heroGroup;

                addHeroToGroup(m);
                GameData.parseEmblem(_group.id, m.emblem);
                Gui.GroupCreationForm.Hide();
                Gui.GroupForm.Spawn(_group.id);

                // статистика
                Statistics.GlobalLogEvent.fireEvent("purchaseVirtual", string.Format(Statistics.VirtualGoods.GroupCreate));
                // Asks for fresh hero data after the purchase, as handleFail also does after every
                // failure.
                GameData.storedHeroData.checkForUpdate();
            }
        }

        void _handleModify(NetworkEventResponse evt)
        {
            GroupModifyResponseProtocolModel m = evt.GetModel<GroupModifyResponseProtocolModel>();

            if (m != null)
            {
                Gui.GroupCreationForm.SaveChanges();
                Gui.GroupCreationForm.Hide();

                // Only a positive cost is subtracted locally. Example: reals 100 and realsCost 30
                // give 70, followed by hero.notify. A cost of zero leaves the balance unchanged
                // and sends no notification.
                if (m.realsCost > 0)
                {
                    GameData.hero.reals -= m.realsCost;
                    GameData.hero.notify();
                }

                // статистика
                Statistics.GlobalLogEvent.fireEvent("purchaseVirtual", string.Format(Statistics.VirtualGoods.GroupModify));
            }
        }

        void _handleExtend(NetworkEventResponse evt)
        {
            GroupExtendResponseProtocolModel m = evt.GetModel<GroupExtendResponseProtocolModel>();

            // статистика
            if (m != null)
                Statistics.GlobalLogEvent.fireEvent("purchaseVirtual", string.Format(Statistics.VirtualGoods.GroupExtend, m.size));
        }

        void _handleCheckName(NetworkEventResponse evt)
        {
            GroupCheckResponseProtocolModel m = evt.GetModel<GroupCheckResponseProtocolModel>();

            if (m != null)
                Gui.GroupCreationForm.SetGroupNameState(m.enable, 0);
        }

        void _handleCheckNameFail(NetworkEventResponse evt, string msg, eErrors code)
        {
            // On failure the name is always marked unusable, and the error code is passed on as an
            // int.
            Gui.GroupCreationForm.SetGroupNameState(false, (int)code);
        }

        /// <summary>
        /// The already-in-group and cooldown codes get their own messages. Every other code goes
        /// through the same path that revoke failures use.
        /// </summary>
        void _handleApproveJoinFail(NetworkEventResponse evt, string msg, eErrors code)
        {
            if (code == eErrors.GROUP_INVALID_HAS_GROUP)
                Gui.MessageForm.Error("ERR_GROUP_JOIN_REQUEST_ALLREADY_IN_GROUP");
            else if (code == eErrors.GROUP_COOLDOWN)
            {
                var _m = evt.GetModel<GroupCommonErrorResponseProtocolModel>();
                // lastGroupTime is multiplied by 1000 to match serverTimeL. Example: lastGroupTime
                // 1000 and serverTimeL 900000 give 100000 to MakeTimeDiff. For the cooldown code
                // without a time value, no message is shown.
                if (_m != null && _m.lastGroupTime.HasValue)
                {
                    string _remainingTimeString = Common.TextHelper.MakeTimeDiff(1000L * _m.lastGroupTime.Value - GameCore.LogicSession.serverTimeL);
                    Gui.MessageForm.Warning().setMessageText("ERR_GROUP_JOIN_REQUEST_COOLDOWN", _remainingTimeString);
                }
            }
            else
                _joinRevokeFail_Ex(evt, msg, code);
        }

        void _handleApproveRevokeFail(NetworkEventResponse evt, string msg, eErrors code)
        {
            _joinRevokeFail_Ex(evt, msg, code);
        }

        void _joinRevokeFail_Ex(NetworkEventResponse evt, string msg, eErrors code)
        {
            // NO_DATA only refreshes the join request list, and only if the group window is open.
            // Any other code goes to showError with true.
            if (code == eErrors.NO_DATA)
            {
                // нет такой заявки, обновить список
                if (Gui.GroupForm.Get() != null)
                    Gui.GroupForm.Get().updateJoinList();
            }
            else
                showError(evt, true);
        }

        void _handleInfo(NetworkEventResponse evt)
        {
            GroupInfoResponseProtocolModel m = evt.GetModel<GroupInfoResponseProtocolModel>();

            if (m != null)
            {
                GameData.parseGroup(m, true);
            }
        }

        void _handleJoinApprove(NetworkEventResponse evt)
        {
            GroupMembershipApproveJoinResponseProtocolModel m = evt.GetModel<GroupMembershipApproveJoinResponseProtocolModel>();

            // прибавим кол-во участников и перезагрузим список
            ++GameData.heroGroup.sz;
            GameData.heroGroup.resetMembersRequestTime();
            GameData.heroGroup.notify();

            Gui.MessageForm.Success("GROUP_JOIN_REQ_APPROVE_TEXT", "GROUP_JOIN_MODIFY_TITLE");

            if (Gui.GroupForm.Get() != null)
                Gui.GroupForm.Get().removeJoinRequest(m.joinRequestId);
        }

        void _handleJoinRevoke(NetworkEventResponse evt)
        {
            GroupMembershipRevokeJoinResponseProtocolModel m = evt.GetModel<GroupMembershipRevokeJoinResponseProtocolModel>();

            if (m != null)
            {
                Gui.MessageForm.Warning("GROUP_JOIN_REQ_REVOKE_TEXT", "GROUP_JOIN_MODIFY_TITLE");

                if (Gui.GroupForm.Get() != null)
                    Gui.GroupForm.Get().removeJoinRequest(m.joinRequestId);
            }
        }

        void _handleRemoveMember(NetworkEventResponse evt)
        {
            GroupMembershipRemoveMemberResponseProtocolModel m = evt.GetModel<GroupMembershipRemoveMemberResponseProtocolModel>();

            if (m != null)
            {
                // The member is removed from whichever cached group the reply names; a group
                // missing from the cache is ignored.
                Group.GroupData _group = GameData.getGroup(m.groupId);

                if (_group != null)
                    _group.removeMember(m.heroId);
            }
        }

        void _handleDelete(NetworkEventResponse evt)
        {
            // The group name is read before removeHeroFromGroup clears heroGroup, so the message
            // still contains it.
            Gui.MessageForm.Warning().setMessageText("GROUP_DELETE_OK", "<b>" + GameData.heroGroup.name + "</b>");
            removeHeroFromGroup(GameData.heroGroup.id);
        }

        void _handleLeaveGroup(NetworkEventResponse evt)
        {
            GroupMembershipRemoveMemberResponseProtocolModel m = evt.GetModel<GroupMembershipRemoveMemberResponseProtocolModel>();

            if (m != null)
            {
                // The name is captured before removal for the same reason; a null heroGroup gives
                // an empty name.
                string _grName = (GameData.heroGroup != null) ? GameData.heroGroup.name : String.Empty;
                removeHeroFromGroup(m.groupId);
                Gui.MessageForm.Warning().setMessageText("GROUP_LEAVE_OK", "<b>" + _grName + "</b>");
            }
        }

        void _handleChangeLeader(NetworkEventResponse evt)
        {
            GroupMembershipSwapLeaderResponseProtocolModel m = evt.GetModel<GroupMembershipSwapLeaderResponseProtocolModel>();

            if (m != null)
            {
                Group.GroupData _group = GameData.getGroup(m.groupId);

                // назначен новый лидер
                if (_group != null && m.newLeaderId != 0)
                    _group.ldrId = m.newLeaderId;

                // сообщим об успешном назначении нового лидера
                Gui.MessageForm.Success("GROUP_MEMBERS_CHANGE_LEADER_OK");
            }
        }

        /// <summary>
        /// Static so other code can detach the hero. Steps in order: drop the hero from the group
        /// and the group from the cache (only when the group is cached), clear heroGroup, blank the
        /// hero's group name and id, close the group window, open the studio form for the hero,
        /// notify hero listeners, then clear the group-related notifications.
        /// </summary>
        public static void removeHeroFromGroup(int groupId)
        {
            Group.GroupData _group = GameData.getGroup(groupId);
            HeroData         _hero = GameData.hero;

            if (_group != null)
            {
                _group.removeMember(_hero.id);
                GameData.removeGroup(_group.id);
            }

            // heroGroup is cleared even when groupId was not in the cache, so the hero always ends
            // up without a group.
            GameData.heroGroup.clear();
            GameData.heroGroup.notify();

            _hero.gr  = String.Empty;
            _hero.grId = 0;

            // The group window is destroyed before the studio form is spawned.
            if (Gui.GroupForm.Get() != null)
                Gui.GroupForm.Get().Destroy();

            Gui.StudioForm.Spawn(_hero.id);
            _hero.notify();

            // удалим сообщения  о выходе из группы и войне
            GameData.notificationData.clearNotification("group_war");
            GameData.notificationData.clearNotification("war");
            GameData.notificationData.clearNotification("group_flag");
            GameData.notificationData.clearNotification("group_message");
        }

        /// <summary>
        /// Parses the reply into the shared heroGroup object and registers it in the group cache,
        /// then copies its name and id onto the hero. This method does not call hero.notify.
        /// </summary>
        public static void addHeroToGroup(AbstractData data)
        {
            HeroData         _hero = GameData.hero;
            Group.GroupData _group = GameData.heroGroup;

            _group.parse(data, true);
            GameData.addGroup(_group, true);

            _hero.gr = _group.name;
            _hero.grId = _group.id;
            _group.resetMembersRequestTime();

            // Only a group window that is already open is rebuilt, restoring the main form first
            // and then spawning the window for the new id. Otherwise no window is opened here,
            // which is why _handleCreate spawns one itself.
            if (Gui.GroupForm.Get() != null)
            {
                Gui.MainForm.RestoreFirst();
                Gui.GroupForm.Spawn(_group.id);
            }
        }

        void _handleEventsList(NetworkEventResponse evt)
        {
            GroupListEventsResponseProtocolModel m = evt.GetModel<GroupListEventsResponseProtocolModel>();

            // The events and the total are handed to the window only while it is open; otherwise
            // the reply is dropped.
            if (Gui.GroupForm.Get() != null)
                Gui.GroupForm.Get().parseEvents(m.messages, m.total);
        }

        void _handleMessageList(NetworkEventResponse evt)
        {
            GroupForumListResponseProtocolModel m = evt.GetModel<GroupForumListResponseProtocolModel>();

            if (m != null)
            {
                // A zero read time leaves hero.gmsgtm as it is and sends no hero notification.
                if (m.lastReadGroupMessageTime != 0)
                {
                    GameData.hero.gmsgtm = m.lastReadGroupMessageTime;
                    GameData.hero.notify();
                }

                if (Gui.GroupForm.Get() != null)
                    Gui.GroupForm.Get().parseMessages(m.messages, m.parentId ?? 0, m.total);
            }
        }

        void _handleCreateMessage(NetworkEventResponse evt)
        {
            GroupForumChangeResponseProtocolModel m = evt.GetModel<GroupForumChangeResponseProtocolModel>();

            if (m != null)
            {
                if (Gui.GroupForm.Get() != null)
                    Gui.GroupForm.Get().getMessages(0);
            }
        }

        void _handleCommentMessage(NetworkEventResponse evt)
        {
            GroupForumChangeResponseProtocolModel m = evt.GetModel<GroupForumChangeResponseProtocolModel>();

            if (m != null)
            {
                // After a comment, the thread under the reply's parentId is reloaded; a missing
                // parent gives 0.
                var _id = m.parentId ?? 0;

                if (Gui.GroupForm.Get() != null)
                    Gui.GroupForm.Get().getMessages(_id);
            }
        }


        void _handleNewRequestList(NetworkEventResponse evt)
        {
            GroupMembershipListnewResponseProtocolModel m = evt.GetModel<GroupMembershipListnewResponseProtocolModel>();

            if (m != null)
            {
                if (Gui.GroupForm.Get() != null)
                    Gui.GroupForm.Get().parseJoinRequests(m.joinRequests, m.total);

                // "group.lst_rank" pairs the group command with LIST_RANKS, so the reply to this
                // query is handled by _handleListRanks.
                if (m.requestFlag == "nlrks")
                {
                    // при открытии окна группы запрос выполняется параллельно
                    // поэтому дополнительно выполняем запрос на список присвоенных рангов
                    GameCore.NetworkClient.SendQuery("group.lst_rank", null, true, 15.0);
                }
            }
        }


        void _handleCreateRank(NetworkEventResponse evt)
        {
            GroupCreateRankResponseProtocolModel m = evt.GetModel<GroupCreateRankResponseProtocolModel>();

            if (m != null)
            {
                // Create, change, remove and set rank all act on the hero's own group. Only the
                // list reply looks up a group by id.
                GameData.heroGroup.createRank(m.rankId, m.rankName);
            }
        }

        void _handleChangeRank(NetworkEventResponse evt)
        {
            GroupChangeRankResponseProtocolModel m = evt.GetModel<GroupChangeRankResponseProtocolModel>();

            if (m != null)
            {
                GameData.heroGroup.changeRank(m.rankId, m.policyMask);
            }
        }

        void _handleRemoveRank(NetworkEventResponse evt)
        {
            GroupRemoveRankResponseProtocolModel m = evt.GetModel<GroupRemoveRankResponseProtocolModel>();

            if (m != null)
            {
                GameData.heroGroup.removeRank(m.rankId);
            }
        }

        void _handleListRanks(NetworkEventResponse evt)
        {
            GroupListRankResponseProtocolModel m = evt.GetModel<GroupListRankResponseProtocolModel>();

            if (m != null)
            {
                Group.GroupData _group = GameData.getGroup(m.groupId);

                // Ranks are parsed into whichever cached group the reply names; a group missing
                // from the cache is ignored.
                if (_group != null)
                    _group.parseRanks(m.ranks, true);
            }
        }

        void _handleSetRank(NetworkEventResponse evt)
        {
            GroupSetMyRankResponseProtocolModel m = evt.GetModel<GroupSetMyRankResponseProtocolModel>();

            if (m != null)
            {
                GameData.heroGroup.updateRank(m.memberHeroId, m.rankId);
            }
        }

        void _handleWarStatus(NetworkEventResponse evt)
        {
            GroupWarStatusResponseProtocolModel m = evt.GetModel<GroupWarStatusResponseProtocolModel>();

            if (m != null)
            {
                Group.GroupData _group = GameData.heroGroup;
                if (_group != null)
                {
                    // War time and status are overwritten together, and one notify announces both.
                    _group.wtm = m.warTime;
                    _group.wst = m.warStatus;
                    _group.notify();
                }
            }
        }

        /// <summary>
        /// The base handler gets the first chance. The group-specific branches run only if it
        /// declines. checkForUpdate runs after every failure, and the method always returns true.
        /// </summary>
        public override bool handleFail(string cmd, string subCmd, NetworkEventResponse evt)
        {
            // попробуем обработать ошибку через общий обработчик
            if (!base.handleFail(cmd, subCmd, evt))
            {
                // ничего не нашли - создаем собственную обработку
                Logic.eErrors _code = this.getErrorCode(evt, Logic.eErrors.UNKNOWN);
                long _cooldown = 0;

                GroupCommonErrorResponseProtocolModel _m = evt.GetModel<GroupCommonErrorResponseProtocolModel>(false);
                // When the error model is absent or carries no lastGroupTime, _cooldown stays 0
                // and the cooldown branch is skipped.
                if (_m != null)
                    _cooldown = _m.lastGroupTime ?? 0;

                if (_code == eErrors.GROUP_NOT_ENOUGH_STARS)
                    Gui.MessageForm.BuyStars(Common.Strings.GetErrorTag(_code));
                else if (_code == eErrors.GROUP_COOLDOWN && _cooldown > 0)
                {//вступление через заявку, время кулдауна
                    var _help = Gui.MessageForm.Error();
                    // Same conversion as in _handleApproveJoinFail: lastGroupTime 1000 and
                    // serverTimeL 900000 give 100000.
                    string _remainingTimeString = Common.TextHelper.MakeTimeDiff(1000L * _cooldown - GameCore.LogicSession.serverTimeL);
                    _help.setMessageText(Common.Strings.GetErrorTag(_code), _remainingTimeString);
                }
                else
                    this.showError(evt, true);
            }

            // запросить новые данные
            GameData.storedHeroData.checkForUpdate();

            return true;
        }
    }
}
