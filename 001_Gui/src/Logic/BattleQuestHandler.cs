/*
 * Handles the battle quest replies for list, view, bet, cancel and start. Each one parses its
 * model into GameData and, for bet and start, adds question and answer lines to the battle quest
 * dialog. A successful start can launch the quest's battle, either through an open BattleQuestForm
 * or by downloading it through BattleHandler. Failures end the form's wait, then show relax or
 * stamina UI for two error codes and the generic error for the rest.
 */
using Network;

namespace Logic
{
    public class BattleQuestHandler : AbstractHandler
    {

        public const string SUB_QUEST_LIST = "list";
        /// <summary>
        /// SUB_QUEST_VIEW is static rather than const; its value is read when the constructor
        /// registers the handler, so a later change has no effect on that registration.
        /// </summary>
        public static string SUB_QUEST_VIEW = "view";
        public const string SUB_QUEST_BET = "bet";
        public const string SUB_QUEST_CANCEL = "cancel";
        public const string SUB_QUEST_START = "start";

        public BattleQuestHandler(NetworkClient client) : base(client)
        {
            _registerHandler(SUB_QUEST_LIST, handleQuestList);
            _registerHandler(SUB_QUEST_VIEW, handleQuestView);
            _registerHandler(SUB_QUEST_BET, handleQuestBet);
            _registerHandler(SUB_QUEST_CANCEL, handleQuestCancel);
            _registerHandler(SUB_QUEST_START, handleQuestStart);
        }

        private void handleQuestList(NetworkEventResponse evt)
        {
            ProtocolModels.BattleQuestListResponseProtocolModel model = evt.GetModel<ProtocolModels.BattleQuestListResponseProtocolModel>();
            GameData.parseBattleQuests(model.quests, model.nextTime, model.nextQuestClass);
        }

        private void handleQuestView(NetworkEventResponse evt)
        {
            ProtocolModels.BattleQuestViewResponseProtocolModel model = evt.GetModel<ProtocolModels.BattleQuestViewResponseProtocolModel>();
            GameData.UpdateQuest(model, QuestBase.QuestTypes.TYPE_BATTLE, true);
        }

        /// <summary>
        /// The question line is added before the quest update and the answer line after it, so the
        /// dialog shows them in that order.
        /// </summary>
        private void handleQuestBet(NetworkEventResponse evt)
        {
            ProtocolModels.BattleQuestBetResponseProtocolModel model = evt.GetModel<ProtocolModels.BattleQuestBetResponseProtocolModel>();
            if (model != null)
            {
                Gui.BattleQuestForm.addQuestionDialogPhrase(model.questionId);

                GameData.UpdateQuest(model, QuestBase.QuestTypes.TYPE_BATTLE, false);

                Gui.BattleQuestForm.addAnswerDialogPhrase(model.answerId, model.result);
                if (model.result == 3) // Force update
                {
                    GameData.tryRegenQuestsOnServer();
                    Gui.Map.MapForm.RequestQuestsFromServer(true, false, true);
                }
            }
        }

        private void handleQuestCancel(NetworkEventResponse evt)
        {
            Gui.Map.MapForm.RequestQuestsFromServer(true, false, true);
        }

        /// <summary>
        /// Server quest regeneration is asked for before the reply is read, even when the model
        /// turns out to be null.
        /// </summary>
        private void handleQuestStart(NetworkEventResponse evt)
        {
            GameData.tryRegenQuestsOnServer();

            ProtocolModels.BattleQuestStartResponseProtocolModel model = evt.GetModel<ProtocolModels.BattleQuestStartResponseProtocolModel>();
            if (model != null)
            {
                Gui.BattleQuestForm.addQuestionDialogPhrase(model.questionId);

                Gui.BattleQuestForm.addAnswerDialogPhrase(model.answerId, 4);

                if (model.questViewData != null)
                {
                    BattleQuestData quest = GameData.UpdateQuest(model.questViewData, QuestBase.QuestTypes.TYPE_BATTLE, false) as BattleQuestData;
                    // If the quest has no initialised speaker, the first enemy from the view data
                    // is used as one.
                    if (quest.speaker == null || !quest.speaker.isInited())
                    {
                        if (model.questViewData.enemies != null && model.questViewData.enemies.Count > 0)
                        {
                            quest.speaker = BattleQuestData.parseOpponent(null, model.questViewData.enemies[0]);
                        }
                    }

                    Gui.QuestResultScreen.init(quest);
                }
                Gui.Map.MapForm.RequestQuestsFromServer(true, false, true);

                if (model.battleData != null && model.battleData.battleId != 0)
                {
                    // An open quest form takes the battle id. Otherwise the battle is downloaded
                    // directly through the two-argument overload, which attaches no PvP data.
                    if (Gui.BattleQuestForm.Get() is Gui.BattleQuestForm questForm)
                    {
                        questForm.setBattle(model.battleData.battleId);
                    }
                    else
                    {
                        BattleHandler.getBattleFromServer(model.battleData.battleId, model.battleData.first.GetValueOrDefault());
                    }
                }
            }
        }

        /// <summary>
        /// The form's wait always ends first. A relax timeout or low energy opens its own window
        /// and resets the hero update flags, other codes show the error, and every code is then
        /// passed to the base handler.
        /// </summary>
        public override bool handleFail(string cmd, string subCmd, NetworkEventResponse evt)
        {
            eErrors code = getErrorCode(evt);
            Gui.BattleQuestForm.StopWaitingForBattle();

            switch (code)
            {
                case eErrors.BATTLE_QUEST_ATTACK_TIMEOUT:
                    BattleHandler.showRelaxWnd();
                    GameData.storedHeroData.resetUpdateFlags();
                    break;
                case eErrors.BATTLE_QUEST_INSUFFICIENT_ENERGY:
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
