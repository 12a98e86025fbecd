/*
 * Handles quest replies for four subcommands. List and finish replies replace the quest set
 * through parseTaskQuests. Start updates one quest and can immediately send a finish for it;
 * cancel removes the quest and requests the list again. Start, finish and cancel log statistics
 * events. Failures are logged, shown to the user, and then passed to the base handler.
 */
using System;
using UnityEngine;
using Network;
using Logic.ProtocolModels;

namespace Logic
{
    public class TaskQuestHandler : AbstractHandler
    {
        public const string LIST = "list";
        public const string START = "start";
        public const string FINISH = "finish";
        public const string CANCEL = "cancel";

        public TaskQuestHandler(NetworkClient client)
            : base(client)
        {
            _registerHandler(LIST, handleQuestList);
            _registerHandler(START, handleStartQuest);
            _registerHandler(FINISH, handleFinishQuest);
            _registerHandler(CANCEL, handleCancelQuest);
        }

        void handleQuestList(NetworkEventResponse evt)
        {
            TaskQuestListResponseProtocolModel model = evt.GetModel<TaskQuestListResponseProtocolModel>();
            if (model != null)
            {
                GameData.parseTaskQuests(model.quests, true);
            }
        }

        void handleStartQuest(NetworkEventResponse evt)
        {
            TaskQuestStartResponseProtocolModel model = evt.GetModel<TaskQuestStartResponseProtocolModel>();
            if (model != null)
            {
                // Quest-specific work runs only for a positive quest id. The list refreshes below
                // still run without one.
                if (model.quest != null && model.quest.questId > 0)
                {
                    TaskQuestData quest = GameData.getTaskQuest(model.quest.questId);
                    if (quest != null)
                    {
                        // The quest is updated only if it is already in GameData; an unknown id
                        // skips the parse and the auto-finish.
                        quest.parse(model, true);
                        // A quest whose max is 0 sends "aquest.finish" for itself right after
                        // starting.
                        if (quest.max == 0)
                        {
                            TaskQuestFinishRequestProtocolModel modelFinish = new TaskQuestFinishRequestProtocolModel();
                            modelFinish.id = model.quest.questId;
                            GameCore.NetworkClient.SendQuery("aquest.finish", modelFinish, true, 15);
                        }
                    }

                    Gui.TutorialForm.UpdateTaskQuestState();

                    Statistics.GlobalLogEvent.fireEvent("questStart", Statistics.FlurryStatistics.makeParamList("questId", model.quest.questId.ToString()));

                    // Only quest id 113 triggers the ad event and shows a Unity ad on start.
                    if (model.quest.questId == 113)
                    {
                        Statistics.GlobalLogEvent.fireEvent("unityAdQuestAccept");
                        UnityAd.Show();
                    }
                }

                // The flags are compared with `== true`, so both null and false skip the matching
                // list request.
                if (model.textQuests == true)
                {
                    GameCore.NetworkClient.SendQuery("tquest.list", null, true, 15);
                }

                if (model.battleQuests == true)
                {
                    GameCore.NetworkClient.SendQuery("bquest.list", null, true, 15);
                }
            }
        }

        void handleFinishQuest(NetworkEventResponse evt)
        {
            TaskQuestFinishResponseProtocolModel model = evt.GetModel<TaskQuestFinishResponseProtocolModel>();
            if (model != null)
            {
                if (model.reward != null)
                {
                    // The reward effect is shown before the quest list is replaced.
                    RewardData reward = new RewardData();
                    reward.parse(model.reward, false);
                    Gui.RewardEffectsForm.ShowRewardEffects().SetReward(reward);
                }

                GameData.parseTaskQuests(model.quests, true);

                // Logged after the list is replaced and whenever the model is present, even when
                // there is no reward.
                Statistics.GlobalLogEvent.fireEvent("questFinish", Statistics.FlurryStatistics.makeParamList("questId", model.questId.ToString()));
            }
        }

        void handleCancelQuest(NetworkEventResponse evt)
        {
            TaskQuestCancelResponseProtocolModel model = evt.GetModel<TaskQuestCancelResponseProtocolModel>();
            // A reply without a positive quest id is ignored entirely.
            if (model != null && model.questId > 0)
            {
                GameData.removeTaskQuest(model.questId);

                // The next quest time is updated only when the reply gives a positive value.
                if (model.nextRefreshTime > 0)
                {
                    QuestManager.instance.nextQuestTime = model.nextRefreshTime;
                }

                Gui.TutorialForm.UpdateTaskQuestState();

                // Sent through the client given to the constructor to refill the quest list after
                // the removal.
                _client.SendQuery("aquest.list", null, true, 15);

                Statistics.GlobalLogEvent.fireEvent("questCancel", Statistics.FlurryStatistics.makeParamList("questId", model.questId.ToString()));
            }
        }

        public override bool handleFail(string cmd, string subCmd, NetworkEventResponse evt)
        {
            // A null event or missing error model leaves the logged message empty. The error is
            // shown before the base handler runs, and the base result is returned.
            ErrorResponseProtocolModel error = evt != null ? evt.GetModel<ErrorResponseProtocolModel>() : null;
            string message = error != null ? error.ToString() : String.Empty;
            Log.w("TaskQuestHandler.handleFail: "+message+", cmd: "+cmd+"/"+subCmd);

            showError(evt);
            return base.handleFail(cmd, subCmd, evt);
        }
    }
}
