/*
 * Handles totalizator replies for five subcommands and provides static helpers that send the
 * matching "tote.*" queries. ShowTotalizator and showTote compare a tote's getFakeBattleTime()
 * with the current server time in seconds to choose between the start form (still open) and the
 * results form. They use the ToteData cached in GameData and send a query only when the cached
 * tote lacks the part that form needs. The reply handlers merge each piece into the cached
 * ToteData, stamp lastToteUpdateTime, and call notify() only if some parse reported a change.
 * Every failure shows the same "unavailable" message.
 */
using System;
using UnityEngine;
using Network;
using Logic.ProtocolModels;

namespace Logic
{
    public class ToteHandler : AbstractHandler
    {
        /// <summary>
        /// Set by ShowTotalizator when the current tote's time has already passed. The next "act"
        /// reply then opens the refreshed current tote. It is static so that the static helpers and
        /// the handler instance share it.
        /// </summary>
        private static bool _needShowCurrrentTote = false;

        public const string TOTE_ACTIVE = "act";
        public const string TOTE_INFO = "info";
        public const string TOTE_RESULT = "result";
        public const string TOTE_STATUS = "status";
        public const string TOTE_SET_STAKES = "setsts";

        public ToteHandler(NetworkClient client)
            : base(client)
        {
            _registerHandler(TOTE_ACTIVE, _handleActive);
            _registerHandler(TOTE_INFO, _handleInfo);
            _registerHandler(TOTE_RESULT, _handleResult);
            _registerHandler(TOTE_STATUS, _handleStatus);
            _registerHandler(TOTE_SET_STAKES, _handleSetStakes);
            
            _registerFailHandler(TOTE_ACTIVE, _handleFail);
            _registerFailHandler(TOTE_INFO, _handleFail);
            _registerFailHandler(TOTE_RESULT, _handleFail);
            _registerFailHandler(TOTE_STATUS, _handleFail);
            _registerFailHandler(TOTE_SET_STAKES, _handleFail);
        }

        public static void requestTotes()
        {
            // Has no payload. The reply reaches _handleActive, which rebuilds the tote list.
            GameCore.NetworkClient.SendQuery("tote.act");
        }

        /// <summary>
        /// With a cached tote, its own time decides and `active` is ignored. Only when nothing is
        /// cached does `active` decide. Example: serverTimeL 1700000000500 gives time 1700000000. A
        /// tote whose fake battle time is 1700000060 is still open, so the start form opens if hr
        /// is loaded; otherwise tote.info is queried.
        /// </summary>
        public static void showTote(int toteId, bool active = false)
        {
            ToteData tote = GameData.getTote(toteId);
            // Dividing by 1000 puts the server time on the same scale as getFakeBattleTime() for
            // the comparison.
            int time = (int)(GameCore.LogicSession.serverTimeL / 1000);
            if((tote != null ? tote.getFakeBattleTime() > time : active))
            {
                // hr being present means the start-form data is already cached. Otherwise the
                // tote.info reply opens the form in _handleInfo.
                if(tote != null && tote.hr != null)
                {
                    Gui.TotalizatorStartForm.Spawn(tote);
                }
                else
                {
                    requestToteInfo(toteId);
                }
            }
            else
            {
                // pc being present means results are already cached. Otherwise the tote.result
                // reply opens the form in _handleResult.
                if(tote != null && tote.pc != null)
                {
                    Gui.TotalizatorResultsForm.Spawn(tote);
                }
                else
                {
                    requestToteResult(toteId);
                }
            }
        }

        /// <summary>
        /// If the current tote is still open, it is shown directly. If its time has passed, the
        /// cached entry may be stale, so the list is refetched first and _handleActive completes
        /// the display.
        /// </summary>
        public static void ShowTotalizator()
        {
            if(GameData.getCurrentTote() == null)
            {
                Gui.MessageForm.Wait("TOTALIZATOR_UNAVAILABLE_NOW");
            }
            else
            {
                int time = (int)(GameCore.LogicSession.serverTimeL / 1000);
                if(GameData.getCurrentTote().getFakeBattleTime() > time)
                {
                    showTote(GameData.getCurrentTote().id, true);
                }
                else
                {
                    _needShowCurrrentTote = true;
                    requestTotes();
                }
            }
        }

        /// <summary>
        /// The reply is handled by _handleInfo, which opens the start form or shows the unavailable
        /// message.
        /// </summary>
        public static void requestToteInfo(int toteId)
        {
            GameCore.NetworkClient.SendQuery("tote.info",
                new ToteRequestProtocolModel() {id = toteId},
                true, 15
            );
        }

        /// <summary>
        /// The reply is handled by _handleStatus, which only refreshes a tote that is already
        /// cached and never opens a form.
        /// </summary>
        public static void requestToteStatus(int toteId)
        {
            GameCore.NetworkClient.SendQuery("tote.status",
                new ToteRequestProtocolModel() {id = toteId},
                true, 15
            );
        }
        
        /// <summary>
        /// The reply is handled by _handleResult, which opens the results form when pc is
        /// non-empty.
        /// </summary>
        public static void requestToteResult(int toteId)
        {
            GameCore.NetworkClient.SendQuery("tote.result",
                new ToteRequestProtocolModel() {id = toteId},
                true, 15
            );
        }

        /// <summary>
        /// Shared by all five subcommands, so each kind of failure looks the same to the user.
        /// </summary>
        private void _handleFail(NetworkEventResponse evt, String msg, eErrors code)
        {
            Gui.MessageForm.Wait("TOTALIZATOR_UNAVAILABLE_NOW");
        }

        private void _handleActive(NetworkEventResponse evt)
        {
            ToteActiveResponseProtocolModel model = evt.GetModel<ToteActiveResponseProtocolModel>();
            if (model != null)
            {
                // Replaces the cached tote list before the pending-show flag is checked, so
                // getCurrentTote() below sees the new data.
                GameData.initToteList(model.totes);

                if(_needShowCurrrentTote)
                {
                    _needShowCurrrentTote = false;
                    // Cleared before showing; the refetched current tote is shown directly, so a
                    // tote still past its time opens its results rather than requesting again.
                    if(GameData.getCurrentTote() == null)
                    {
                        Gui.MessageForm.Wait("TOTALIZATOR_UNAVAILABLE_NOW");
                    }
                    else
                    {
                        showTote(GameData.getCurrentTote().id, false);
                    }
                }
            }
        }

        /// <summary>
        /// An unknown id gets a new ToteData added to GameData before it is filled. Info, status
        /// and the whole model are each parsed, and `|=` always evaluates its right side, so all
        /// three parts are merged even after an earlier one reports a change.
        /// </summary>
        private void _handleInfo(NetworkEventResponse evt)
        {
            ToteInfoResponseProtocolModel model = evt.GetModel<ToteInfoResponseProtocolModel>();
            if (model != null && model.info != null)
            {
                ToteData tote = GameData.getTote(model.info.id);
                if(tote == null)
                {
                    tote = new ToteData();
                    GameData.addTote(tote);
                }

                bool needNotify = tote.parse(model.info);

                needNotify |= tote.parse(model.status);
                needNotify |= tote.parse(model);

                tote.lastToteUpdateTime = GameCore.LogicSession.serverTimeL;

                if(needNotify)
                {
                    tote.notify();
                }

                // Rechecks the time after merging, so a tote that closed while the query was
                // pending shows the unavailable message instead of the start form.
                int time = (int)(GameCore.LogicSession.serverTimeL / 1000);
                if(tote.getFakeBattleTime() > time)
                {
                    Gui.TotalizatorStartForm.Spawn(tote);
                }
                else
                {
                    Gui.MessageForm.Wait("TOTALIZATOR_UNAVAILABLE_NOW");
                }
            }
            else
            {
                Gui.MessageForm.Wait("TOTALIZATOR_UNAVAILABLE_NOW");
            }
        }

        /// <summary>
        /// Merges the reply the same way as _handleInfo, then reads the reward from the JSON in
        /// rewardData. The results form opens only when pc has at least one entry; otherwise the
        /// unavailable message is shown.
        /// </summary>
        private void _handleResult(NetworkEventResponse evt)
        {
            ToteResultResponseProtocolModel model = evt.GetModel<ToteResultResponseProtocolModel>();
            if (model != null && model.info != null)
            {
                ToteData tote = GameData.getTote(model.info.id);
                if(tote == null)
                {
                    tote = new ToteData();
                    GameData.addTote(tote);
                }

                bool needNotify = tote.parse(model.info);

                needNotify |= tote.parse(model.status);
                needNotify |= tote.parse(model);

                tote.lastToteUpdateTime = GameCore.LogicSession.serverTimeL;
                
                if(needNotify)
                {
                    tote.notify();
                }

                tote.reward = PropertyBinder.readDataModel_Json<ToteRewardProtocolModel>(model.rewardData.getJsonData());
                if(tote.pc != null && tote.pc.Count > 0)
                {
                    Gui.TotalizatorResultsForm.Spawn(tote);
                }
                else
                {
                    Gui.MessageForm.Wait("TOTALIZATOR_UNAVAILABLE_NOW");
                }
            }
            else
            {
                Gui.MessageForm.Wait("TOTALIZATOR_UNAVAILABLE_NOW");
            }
        }

        /// <summary>
        /// Status for a tote that is not cached is ignored. No tote is created and no form is
        /// shown.
        /// </summary>
        private void _handleStatus(NetworkEventResponse evt)
        {
            ToteStatusResponseProtocolModel model = evt.GetModel<ToteStatusResponseProtocolModel>();
            if (model != null && model.status != null)
            {
                ToteData tote = GameData.getTote(model.id);
                if(tote != null)
                {
                    bool needNotify = tote.parse(model.status);

                    tote.lastToteUpdateTime = GameCore.LogicSession.serverTimeL;

                    if(needNotify)
                    {
                        tote.notify();
                    }
                }
            }
        }

        /// <summary>
        /// Requires status and stakes to both be present, and only updates a tote that is already
        /// cached. The whole model is parsed before its status.
        /// </summary>
        private void _handleSetStakes(NetworkEventResponse evt)
        {
            ToteSetStakesResponseProtocolModel model = evt.GetModel<ToteSetStakesResponseProtocolModel>();
            if (model != null && model.status != null && model.stakes != null)
            {
                ToteData tote = GameData.getTote(model.id);
                if(tote != null)
                {
                    bool needNotify = tote.parse(model);

                    needNotify |= tote.parse(model.status);

                    tote.lastToteUpdateTime = GameCore.LogicSession.serverTimeL;

                    if(needNotify)
                    {
                        tote.notify();
                    }

                }
            }
        }
    }
}
