/*
 * A modal form for naming a new group rank. It appears and closes with the kick-in and kick-out
 * effects. OK sends a group.new_rank query with the typed name and a fixed policy value when the
 * name is not empty, then closes either way. Show is the entry point that spawns it.
 */
using UnityEngine;
using System;
using Logic.ProtocolModels;


namespace Gui
{
    public sealed class NewRankForm : Form, IFancyForm
    {
        #region Widgets

        [BindWidget("editbox_rank")] private EditBoxWidget _editRank = null;

        [BindWidget("button_close")] private ButtonWidget _btnClose = null;
        [BindWidget("button_ok")] private ButtonWidget _btnOk = null;

        #endregion
        
        //конструктор!!! много смысла не несет, окно создается в статической функции
        public NewRankForm() : base()
        {
        }


        /// <summary>
        /// The appear effect wraps Fx_KickIn and passes the caller's callback straight through.
        /// </summary>
        Action<Action> IFancyForm.CreateAppearEffect()
        {
            Action<Action> effect = (Action callback) =>
            {
                Fx_KickIn(callback);
            };

            return effect;
        }

        /// <summary>
        /// The conceal effect wraps Fx_KickOut in the same way.
        /// </summary>
        Action<Action> IFancyForm.CreateConcealEffect()
        {
            Action<Action> effect = (Action callback) =>
            {
                Fx_KickOut(callback);
            };
            return effect;
        }
        

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            ApplyProto("Group/NewRankForm");
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();


            _btnClose.pressed += _btnClose_pressed;
            _btnOk.pressed += _btnOk_pressed;

            
        }

        private void _btnClose_pressed(ButtonWidget obj)
        {
            Destroy();
        }


        private void _btnOk_pressed(ButtonWidget button)
        {
            string rankName = _editRank.EditWidget.Text;
                // An empty name sends nothing, but the form still closes below.
                if (!String.IsNullOrEmpty(rankName))
                {
                    var newRankRequest = new GroupCreateRankRequestProtocolModel();
                    newRankRequest.name = rankName;
                    newRankRequest.policy = 3;
                    GameCore.NetworkClient.SendQuery("group.new_rank", newRankRequest);
                }
        
                Destroy();
    
        }


        /// <summary>
        /// Needs no data, so the form is spawned without a setup callback.
        /// </summary>
        public static void Show() 
        {
            Widget.Spawn<NewRankForm>();
        }

       
    }
}
