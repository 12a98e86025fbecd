/*
 * Handles training replies for seven subcommands. Apply and rollback both request "get.tryCnt",
 * clear every master's cached program, and refresh the training form if it is open. The programs
 * reply fills masters' programs and the form's costs. Look and refresh replace one master's
 * program and animate the form; change switches the current master. Several replies log
 * "purchaseVirtual" statistics events. Only change has its own fail handler; other failures go
 * through the handleFail override.
 */
using System;
using UnityEngine;
using Network;
using ProtoModel = Logic.ProtocolModels;
using System.Collections.Generic;

namespace Logic
{
    public class TrainHandler : AbstractHandler
    {
        public const string APPLY = "apply";
        public const string ROLLBACK = "rollback";

        public const string GET = "get";

        public const string PROGRAMS = "programs";
        public const string LOOK = "look";
        public const string REFRESH = "refresh";
        public const string CHANGE = "change";
        
        public TrainHandler(NetworkClient client)
            : base(client)
        {
            _registerHandler(APPLY, handleApply);
            _registerHandler(ROLLBACK, handleRollback);
            _registerHandler(GET, handleGet);

            _registerHandler(PROGRAMS, handlePrograms);
            _registerHandler(LOOK, handleLook);
            _registerHandler(REFRESH, handleRefresh);
            _registerHandler(CHANGE, handleChange);
            
            _registerFailHandler(CHANGE, handleChangeFail);
        }

        /// <summary>
        /// The error code defaults to SUCCESS when none can be read. The generic error is shown
        /// only when the base call returns false and the code is not CLUB_LIMIT. Returns true in
        /// every case.
        /// </summary>
        public override bool handleFail(string cmd, string subCmd, NetworkEventResponse evt)
        {
            eErrors code = getErrorCode(evt, eErrors.SUCCESS);
            if (!base.handleFail(cmd, subCmd, evt) && code != eErrors.CLUB_LIMIT)
            {
                showError(code);
            }
            return true;
        }

        private void handleApply(NetworkEventResponse evt)
        {
            // Sent before the model is read, so the try count is refreshed even when the reply has
            // no model.
            GameCore.NetworkClient.SendQuery("get.tryCnt");

            ProtoModel.TrainHeroApplyResponseProtocolModel model = evt.GetModel<ProtoModel.TrainHeroApplyResponseProtocolModel>();            
            if (model != null)
            {
                // masterId is nullable, and nothing below runs when it is absent.
                if(model.masterId != null)
                {
                    GameData.currentMasterID = model.masterId.GetValueOrDefault();

                    Gui.TrainingResultForm.MaterData = GameData.getMaster(GameData.currentMasterID);
                    Gui.Widget.Spawn<Gui.TrainingResultForm>();

                    // Every master's program is cleared, not only the trained master's, so no
                    // cached program outlives the applied training.
                    foreach(KeyValuePair<int, MasterData> kvp in GameData.getMasters())
                    {
                        kvp.Value.program = null;
                    }

                    Gui.TrainingForm form = Gui.TrainingForm.Get();
                    if(form != null)
                    {
                        form.UpdateFormState();
                    }
                }
            }
        }

        /// <summary>
        /// A null model or a missing levelUps field yields an empty list. The rollback form is
        /// spawned in every case.
        /// </summary>
        private void handleGet(NetworkEventResponse evt)
        {
            ProtoModel.TrainHeroGetResponseProtocolModel model = evt.GetModel<ProtoModel.TrainHeroGetResponseProtocolModel>();            
            List<TrainProgramData> data = new List<TrainProgramData>();
            if (model != null && model.levelUps != null)
            {
                foreach(ProtoModel.LevelUpProtocolModel pm in model.levelUps)
                {
                    TrainProgramData lup = new TrainProgramData();
                    lup.parse(pm);
                    data.Add(lup);
                }
            }

            Gui.TrainingRollbackForm.TrainingProgramsData = data;
            Gui.Widget.Spawn<Gui.TrainingRollbackForm>();
        }

        private void handleRollback(NetworkEventResponse evt)
        {
            // Unlike apply, rollback does not read the reply: the try count is refreshed and all
            // programs are cleared unconditionally.
            GameCore.NetworkClient.SendQuery("get.tryCnt");

            foreach(KeyValuePair<int, MasterData> kvp in GameData.getMasters())
            {
                kvp.Value.program = null;
            }

            Gui.TrainingForm form = Gui.TrainingForm.Get();
            if(form != null)
            {
                form.UpdateFormState();
            }

            // The pending rollback purchase count is logged once and then reset to 0, so a later
            // rollback logs nothing unless the count is set again.
            if (Statistics.VirtualGoods.TrainRollbackToBuy > 0)
            {
                Statistics.GlobalLogEvent.fireEvent("purchaseVirtual", string.Format(Statistics.VirtualGoods.TrainRollback, Statistics.VirtualGoods.TrainRollbackToBuy));
                Statistics.VirtualGoods.TrainRollbackToBuy = 0;
            }
        }

        private void handlePrograms(NetworkEventResponse evt)
        {
            ProtoModel.TrainHeroProgramsResponseProtocolModel model = evt.GetModel<ProtoModel.TrainHeroProgramsResponseProtocolModel>();            
            if (model == null)
            {
                return;
            }

            // Each entry's master is looked up by id and gets its program rebuilt from that entry.
            if (model.trains != null)
            {
                foreach (ProtoModel.HeroLevelUpDataProtocolModel train in model.trains)
                {
                    MasterData data = GameData.getMaster(train.masterId);
                    data.initProgram(train);
                }
            }

            // Each cost is copied to the form only when it is positive, so a zero in the reply
            // keeps the form's previous value.
            if (model.changeCost > 0)
            {
                Gui.TrainingForm form = Gui.TrainingForm.Get();
                if (form != null)
                {
                    form.ChangeCost = model.changeCost;
                }
            }
            if (model.lookCost > 0)
            {
                Gui.TrainingForm form = Gui.TrainingForm.Get();
                if (form != null)
                {
                    form.LookCost = model.lookCost;
                }
            }
            if (model.refreshCost > 0)
            {
                Gui.TrainingForm form = Gui.TrainingForm.Get();
                if (form != null)
                {
                    form.RefreshCost = model.refreshCost;
                }
            }
            // A positive masterId also becomes the current master and is selected on the form
            // before the final state refresh.
            if (model.masterId > 0)
            {
                GameData.currentMasterID = model.masterId;
                Gui.TrainingForm form = Gui.TrainingForm.Get();
                if (form != null)
                {
                    form.SelectMaster(model.masterId);
                }
            }

            Gui.TrainingForm form2 = Gui.TrainingForm.Get();
            if (form2 != null)
            {
                form2.UpdateFormState();
            }
        }

        /// <summary>
        /// Replaces one master's program. A purchase is logged only when the looked-at master is
        /// not the current one. IsAnimating is set before UpdateFormState and AnimateAbilities.
        /// </summary>
        private void handleLook(NetworkEventResponse evt)
        {
            ProtoModel.TrainHeroLookResponseProtocolModel model = evt.GetModel<ProtoModel.TrainHeroLookResponseProtocolModel>();
            if (model != null)
            {
                MasterData master = GameData.getMaster(model.levelUpData.masterId);
                if (master != null)
                {
                    master.initProgram(model.levelUpData);
                    if (GameData.currentMasterID != master.id)
                    {
                        Statistics.GlobalLogEvent.fireEvent("purchaseVirtual", string.Format(Statistics.VirtualGoods.TrainLook, master.id));
                    }
                }

                Gui.TrainingForm form = Gui.TrainingForm.Get();
                if (form != null)
                {
                    form.IsAnimating = true;
                    form.UpdateFormState();
                    form.AnimateAbilities();
                }
            }
        }

        /// <summary>
        /// Reads the same model type as look. Unlike look, it logs the refresh purchase whenever
        /// the master is found, whether or not it is current.
        /// </summary>
        private void handleRefresh(NetworkEventResponse evt)
        {
            ProtoModel.TrainHeroLookResponseProtocolModel model = evt.GetModel<ProtoModel.TrainHeroLookResponseProtocolModel>();
            if (model != null)
            {
                MasterData master = GameData.getMaster(model.levelUpData.masterId);
                if (master != null)
                {
                    master.initProgram(model.levelUpData);
                    Statistics.GlobalLogEvent.fireEvent("purchaseVirtual", string.Format(Statistics.VirtualGoods.TrainRefresh));
                }

                Gui.TrainingForm form = Gui.TrainingForm.Get();
                if (form != null)
                {
                    form.IsAnimating = true;
                    form.UpdateFormState();
                    form.AnimateAbilities();
                }
            }
        }
        
        private void handleChange(NetworkEventResponse evt)
        {
            ProtoModel.TrainHeroChangeResponseProtocolModel model = evt.GetModel<ProtoModel.TrainHeroChangeResponseProtocolModel>();
            if (model != null)
            {
                // A missing masterId becomes 0 through GetValueOrDefault. The purchase event below
                // then logs that value.
                GameData.currentMasterID = model.masterId.GetValueOrDefault();
                Gui.TrainingForm form = Gui.TrainingForm.Get();
                if (form != null)
                {
                    form.UpdateFormState();
                }
                Statistics.GlobalLogEvent.fireEvent("purchaseVirtual", string.Format(Statistics.VirtualGoods.TrainChange, GameData.currentMasterID));
            }
        }

        private void handleChangeFail(NetworkEventResponse evt, String msg, eErrors code)
        {
            // Lack of the premium currency opens the buy prompt. Every other code gets the
            // standard error dialog.
            if (code == eErrors.UPDATE_NOT_ENOUGH_REALS)
            {
                Gui.MessageForm.BuyReals(Common.Strings.GetErrorTag(eErrors.UPDATE_NOT_ENOUGH_REALS));
            }
            else
            {
                Gui.MessageForm.ErrorByCode(code);
            }
        }
    }
}
