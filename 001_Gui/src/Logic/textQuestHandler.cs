/*
 * Handles text quest replies for four subcommands. A list reply is parsed into GameData together
 * with the next time and next region. Start, finish and cancel replies all do the same thing: they
 * ask GameData to regenerate quests on the server and have the map request its quests again.
 * Failures open the stamina shop for lack of energy and show the error otherwise, then defer to
 * the base handler.
 */
using UnityEngine;
using Network;

using ProtoModels = Logic.ProtocolModels;
using Gui.Map;

namespace Logic
{
    public class TextQuestHandler: AbstractHandler
    {
        public const string LIST = "list";
        public const string START = "start";
        public const string FINISH = "finish";
        public const string CANCEL = "cancel";
        
	    public TextQuestHandler(NetworkClient client)
            : base(client)
        {
		    _registerHandler( LIST, _handleQuestList );
		    _registerHandler( START, _handleStartQuest );
		    _registerHandler( FINISH, _handleFinishQuest );
            _registerHandler(CANCEL, _handleCancelQuest);
	    }
		
	    /// <summary>
	    /// A null model leaves the cached text quests unchanged.
	    /// </summary>
	    void _handleQuestList(NetworkEventResponse evt) {
            ProtoModels.TextQuestListResponseProtocolModel model = evt.GetModel<ProtoModels.TextQuestListResponseProtocolModel>();
            if (model != null)
            {
                GameData.parseTextQuests(model.quests, model.nextTime, model.nextRegion);
            }
	    }

        void _handleStartQuest(NetworkEventResponse evt) 
        {
            // The reply payload is not read. Any change is picked up by the regeneration and map
            // requests.
            GameData.tryRegenQuestsOnServer();
            MapForm.RequestQuestsFromServer(false, true, true);
	    }

        void _handleFinishQuest(NetworkEventResponse evt) 
        {
            GameData.tryRegenQuestsOnServer();
            MapForm.RequestQuestsFromServer(false, true, true);
        }

        void _handleCancelQuest(NetworkEventResponse evt)
        {
            GameData.tryRegenQuestsOnServer();
            MapForm.RequestQuestsFromServer(false, true, true);
        }

        /// <summary>
        /// The code defaults to SUCCESS when none can be read. Lack of energy opens the stamina
        /// shop and resets the hero's update flags instead of showing an error; the base result is
        /// returned in both cases.
        /// </summary>
        public override bool handleFail(string cmd, string subCmd, NetworkEventResponse evt)
        {
            eErrors code = getErrorCode(evt, eErrors.SUCCESS);
            switch (code)
            {
                case eErrors.TEXT_QUEST_INSUFFICIENT_ENERGY:
                    Gui.Widget.Spawn<Gui.StaminaShopForm>();
                    GameData.storedHeroData.resetUpdateFlags();
                    break;
                default:
                    showError(evt);
                    break;
            }

            return base.handleFail(cmd, subCmd, evt);
	    }
    }
}
