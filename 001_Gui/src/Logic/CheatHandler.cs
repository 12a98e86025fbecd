/*
 * Turns replies to cheat sub-commands into client-side refreshes. Depending on the sub-command, it
 * re-queries the map and hints, concert data or the quest lists, logs the hero out and reconnects,
 * or zeroes a cached reward time. Info and tote replies are dumped as JSON to the Unity log and to
 * the chat form's debug output. The constructor binds each sub-command key to a handler through
 * the base class. SendCheat is the outgoing side: it wraps a cheat string into a "cheat.eval"
 * request.
 */
using System;
using UnityEngine;

using Network;
using Common;
using Logic;
using LitJson;
using Logic.ProtocolModels;
using Gui;

namespace Logic
{
    public class CheatHandler : AbstractHandler
    {
        public const string SUB_UNLOAD_OFFLINE = "unoff";
		public const string SUB_GIVE_TICKETS = "gvtk";
        public const string SUB_RESET_QUESTS = "rbq";
        public const string SUB_RESET_TEXT_QUESTS = "rtq";
        public const string SUB_LIST_MYGROUP_CONCERT_MEMBERS = "clist_mgm";
        public const string SUB_REGISTER_ON_CONCERT_MYGROUP_MEMBERS = "creg_mgm";
        public const string SUB_UNREGISTER_ON_CONCERT_MYGROUP_MEMBERS = "cunreg_mgm";
        public const string SUB_ATTACK_REGIONS = "ackrgn";
        public const string SUB_CHANGE_REGIONS = "change_regions";
        public const string SUB_ATTACK_REGION = "ackrgn2";
        public const string SUB_DROP_REGIONS = "drprgn";
        public const string SUB_REGISTER_ON_CONCERT = "creg";
        public const string SUB_UNREGISTER_ON_CONCERT = "cunreg";
        public const string SUB_UNREGISTER_HERO = "unreg";
        public const string SUB_RESET_TUTORIAL = "rtt";
        public const string SUB_SET_TUTORIAL_FLAG = "settf";
        public const string SUB_SET_TUTORIAL = "setts";
        public const string SUB_SHOW_INFO = "info";
        public const string SUB_RESET_BEST_REWARD = "rbr";
        public const string SUB_TOTE_INFO = "tote";

        public CheatHandler(NetworkClient client) : base(client)
        {
            // Keys that need the same refresh share a handler: both attack keys go to
            // handleAttackRegion, the change and drop keys go to handleUpdateRegions, and the
            // concert register and unregister keys go to handleUpdateConcertList.
            _registerHandler(SUB_SHOW_INFO, _handleInfo);
            _registerHandler(SUB_UNLOAD_OFFLINE, handleUnloadOffline);
			_registerHandler(SUB_GIVE_TICKETS, handleUpdateConcertTickets);
            _registerHandler(SUB_LIST_MYGROUP_CONCERT_MEMBERS, handleListMyGroupConcertMembers);
            _registerHandler(SUB_REGISTER_ON_CONCERT_MYGROUP_MEMBERS, handleRegMembers);
            _registerHandler(SUB_UNREGISTER_ON_CONCERT_MYGROUP_MEMBERS, handleUnregMembers);
            _registerHandler(SUB_RESET_QUESTS, handleResetQuests);
            _registerHandler(SUB_RESET_TEXT_QUESTS, handleResetTextQuests);
            _registerHandler(SUB_REGISTER_ON_CONCERT, handleUpdateConcertList);
            _registerHandler(SUB_UNREGISTER_ON_CONCERT, handleUpdateConcertList);
            _registerHandler(SUB_UNREGISTER_HERO, handleHeroUnreg);
            _registerHandler(SUB_ATTACK_REGIONS, handleAttackRegion);
            _registerHandler(SUB_ATTACK_REGION, handleAttackRegion);
            _registerHandler(SUB_CHANGE_REGIONS, handleUpdateRegions);
            _registerHandler(SUB_DROP_REGIONS, handleUpdateRegions);
            _registerHandler(SUB_RESET_TUTORIAL, handleResetTutorial);
            _registerHandler(SUB_RESET_BEST_REWARD, handleResetBestReward);
            _registerHandler(SUB_TOTE_INFO, _handleToteInfo);
        }

        /// <summary>
        /// A JsonData payload containing "totes" is serialized and logged, and a JsonData payload
        /// without that key is ignored. A payload that is missing or not JsonData triggers a fresh
        /// tote request through ToteHandler instead.
        /// </summary>
        private void _handleToteInfo(NetworkEventResponse evt)
        {
            JsonData data = evt.rawDataObj as JsonData;
            if (data != null)
            {
                if (data.Contains("totes"))
                {
                    string json = JsonMapper.ToJson(data);
                    Debug.LogWarning(json);
                    // When no ChatForm instance exists, the Unity log line is the only output.
                    if (Gui.ChatForm.instance != null)
                    {
                        Gui.ChatForm.instance._LogDebugMessage(json);
                    }
                }
            }
            else
            {
                // запрос на получение информации о тотах
                ToteHandler.requestTotes();
            }
        }

        private void _handleInfo(NetworkEventResponse evt)
        {
            JsonData data = evt.rawDataObj as JsonData;
            // The as-cast yields null both for a missing payload and for a non-JSON one; in either
            // case only the chat notice is shown and nothing reaches the Unity log.
            if (data == null)
            {
                if (Gui.ChatForm.instance != null)
                {
                    Gui.ChatForm.instance._LogDebugMessage("Hero info not available while using binary protocol");
                }
                return;
            }

            var message = "Hero info:\n" + JsonMapper.ToJson(data);
            Debug.LogWarning(message);
            if (Gui.ChatForm.instance != null)
            {
                Gui.ChatForm.instance._LogDebugMessage(message);
            }
        }

        private void handleResetTutorial(NetworkEventResponse evt)
        {
        }
        
        /// <summary>
        /// The reply payload is not read; the map is re-queried with only the top flag set,
        /// followed by a hints query.
        /// </summary>
        private void handleAttackRegion(NetworkEventResponse evt)
        {
            GetMapRequestProtocolModel request = new GetMapRequestProtocolModel();
            request.top = (true) as bool?;
            _client.SendQuery("map.map", request);
            
            _client.SendQuery("get.hints");
        }
        
        private void handleUpdateRegions(NetworkEventResponse evt)
        {
            // A reply that does not parse into the change-regions model skips all work, including
            // the map and hints queries.
            var protoModels = evt.GetModel<CheatMapChangeRegionsResponseProtocolModel>();
            if (protoModels != null)
            {
                var heroGroup = GameData.heroGroup;
                // Group state is reset only when the changed region is the group's own map; the
                // mapid != 0 test keeps a reply with regionId 0 from matching a group whose mapid
                // is also 0.
                if (heroGroup!=null && heroGroup.mapid != 0 && protoModels.regionId==heroGroup.mapid)
                {
                    heroGroup.resetRegionFlag();
                    heroGroup.resetMembersRequestTime();
                }

                // Unlike handleAttackRegion, this map query also sets the bonuses flag.
                GetMapRequestProtocolModel request = new GetMapRequestProtocolModel();
                request.top = (true) as bool?;
                request.bonuses = (true) as bool?;
                _client.SendQuery("map.map", request);
                
                _client.SendQuery("get.hints");
            }
        }

        private void handleUnloadOffline(NetworkEventResponse evt)
        {
        }

		private void handleUpdateConcertTickets(NetworkEventResponse evt)
		{
            ItemProtocolModel item = evt.GetModel<ItemProtocolModel>();
            // An item with id 0 is treated as absent. When parseItem returns an item, the
            // inventory is refreshed, listeners get INVENTORY_CHANGED and the new item is
            // highlighted.
            if (item != null && item.id != 0)
            {
				Item tmp = GameData.parseItem(GameData.hero.id, item, true);
                if (tmp != null)
                {
                    HeroInventory.updateSelfInventory();
                    GameData.hero.notify(NotifyEventType.INVENTORY_CHANGED);
                    HeroInventory.highlightItemAll(tmp);
                }
            }
			
			// The forced concert refresh is sent whether or not an item arrived.
			ConcertHandler.sendRequest(0, true);
		}

        private void handleUpdateConcertList(NetworkEventResponse evt)
        {
            ConcertHandler.sendRequest(0, true);
        }

        private void handleHeroUnreg(NetworkEventResponse evt)
        {
            // The three calls run in this fixed order: Logout, then Reconnect, then the static
            // GameCore call.
            GameCore.Instance.Logout();
            GameCore.Instance.Reconnect();
            GameCore.HeroUnregFix();
        }
        
        private void handleListMyGroupConcertMembers(NetworkEventResponse evt)
        {
        }

        private void handleResetQuests(NetworkEventResponse evt)
        {
            // Sets force to true and sends bquest.list with the same true, 15 arguments used by
            // the other list queries in these handlers; handleResetTextQuests repeats this for
            // tquest.list.
            BattleQuestListRequestProtocolModel request = new BattleQuestListRequestProtocolModel();
            request.force = (true) as bool?;
            _client.SendQuery("bquest.list", request, true, 15);
        }

        private void handleResetTextQuests(NetworkEventResponse evt)
        {
            TextQuestListRequestProtocolModel request = new TextQuestListRequestProtocolModel();
            request.force = (true) as bool?;
            _client.SendQuery("tquest.list", request, true, 15);
        }


        private void handleUnregMembers(NetworkEventResponse evt)
        {
        }

        private void handleRegMembers(NetworkEventResponse evt)
        {
        }

        private void handleResetBestReward(NetworkEventResponse evt)
        {
            // The reply payload is ignored; only this static on SharingRewardForm is cleared to 0.
            SharingRewardForm.lastTimeBestReward = 0;
        }

        public override bool handle(string cmd, string subCmd, NetworkEventResponse evt)
        {
            if(base.handle(cmd, subCmd, evt))
            {
                return true;
            }
	
            return false;
        }


        public override bool handleFail(string cmd, string subCmd, NetworkEventResponse evt)
        {
            // The error is shown before the base class handles the failure, and the base result is
            // returned unchanged.
            showError(evt);
            return base.handleFail(cmd,subCmd,evt);
        }
		
		public static void SendCheat(string cheat)
		{
			// Does nothing when GameCore has no network client; otherwise the text is prefixed, so
			// SendCheat("info") sends eval "/cheat info".
			if(GameCore.NetworkClient != null) {
				GameCore.NetworkClient.Send("cheat.eval", new CheatEvalRequestProtocolModel {
					eval = "/cheat " + cheat
				});
			}
		}
    }
}
