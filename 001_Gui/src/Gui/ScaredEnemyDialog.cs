/*
 * Dialog for a scared search hero that shows the hero's portrait and a description and reports
 * through Closed whether the player chose to attack. The portrait alternates between a stand
 * animation and a talk animation. TalkTimer grows on every update, commands attached to the
 * portrait's "anims" symbol set TargetAction, and CheckAnimation switches animations whenever the
 * target differs from the current one.
 */
using System;
using Common;
using Animations;
using Logic;
using Logic.ProtocolModels;
using UnityEngine;


namespace Gui
{
    public sealed class ScaredEnemyDialog : DialogForm
    {
        [BindWidget("HeroPortrait")]
        
        private HeroWidget HeroPortrait;
        
        [BindWidget("AttackButton")]
        private ButtonWidget AttackButton;
        
        [BindWidget("DescriptionLabel")]
        private TextWidget DescriptionLabel;


        public ScaredEnemyDialog()
        {
        }
        
        /// <summary>
        /// Raised once on destroy: true only after the attack button, false for any other close.
        /// </summary>
        public event Action<bool> Closed;

        public Logic.SearchHero Hero
        {
            get {
                return __Hero;
            }
            set {
                if( value != __Hero ) {
                    __Hero = value;
                }
            }
        }

        private static readonly string ActionSymbolName = "anims";
        private static SearchPath ActionSymbolPath {
            get { return new SearchPath( ActionSymbolName, 1 ); }
        }
        
        

        enum HeroAction
        {
            Stand,
            Talk
        }

        float TalkTimer = 0;
        HeroAction CurrentAction = HeroAction.Stand;
        HeroAction TargetAction = HeroAction.Stand;
        Logic.SearchHero __Hero;
        bool DialogResult;

        protected override void _Construct()
        {
            base._Construct();
            AutoSize = WidgetAutoSize.Fill;
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            ApplyProto("ScaredEnemyDialog");
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();
            // Stand is set at construction, so the talk countdown runs from the first update.
            SetStandAnimation();
            AttackButton.pressed += HandleAttackButtonPress;
        }
        

        protected override void _OnDestroy()
        {
            base._OnDestroy();
            if (Closed != null)
            {
                // Closed is cleared after the call so it fires only once.
                Closed(DialogResult);
                Closed = null;
            }
        }


        public override void OnUpdateData()
        {
            base.OnUpdateData();
            if (Hero != null)
            {
                // The hero's name fills both the first and the third format arguments.
                DescriptionLabel.Format(Hero.name, Hero.cvrd, Hero.name);
                UpdateHeroPortrait();
            }  
        }

        public override void OnUpdate(float Delta)
        {
            base.OnUpdate(Delta);
            TalkTimer += Delta;
            CheckAnimation();
        }

        void HandleAttackButtonPress(ButtonWidget Button)
        {
            DialogResult = true;
            Destroy();   
        }

        void UpdateHeroPortrait()
        {
            // The shared customizer is reset before unpacking so that data from a previous unit
            // does not carry over. The portrait is updated only if unpacking succeeds.
            GameRender.customizer.reset();
            if( GameRender.customizer.unpackUnit( Hero ) ) {
                HeroPortrait.unitData = GameRender.customizer.unitData;
                HeroPortrait.updateUnitData( true );
                HeroPortrait.UpdateView( true );

                // The view is fitted to the bounding box of the "anims" child.
                HeroPortrait.ViewRect = HeroPortrait.HeroObject.GetChildBBox( ActionSymbolName );
            }

        }

        private void CheckAnimation()
        {

            // Commands only change TargetAction; the actual switch happens here on the next
            // update.
            if( TargetAction != CurrentAction) {
                if (TargetAction == HeroAction.Stand)
                {
                    SetStandAnimation();
                }
                else if (TargetAction == HeroAction.Talk)
                {
                    SetTalkAnimation();
                }
            }
        }

        private void SetStandAnimation()
        {

            HeroPortrait.Action = "stand";
            // The command returns true only once the timer reaches 3 seconds, after requesting the
            // talk animation.
            CommandRTDelegate.SymbolAction action = (ISymbol S) => {
                if( TalkTimer >= 3 ) {
                    TargetAction = HeroAction.Talk;
                    return true;
                } 
                return false;
            };

            // The same command is attached to every label of the "anims" symbol.
            foreach(var l in HeroPortrait.AnimObject.FindChild(ActionSymbolPath).Labels.ListAll) {
                int lbl = l.first;
                HeroPortrait.AnimObject.AttachCommand(ActionSymbolPath, lbl, new CommandRTDelegate(action));
            }
            
            CurrentAction = HeroAction.Stand;
        }

        private void SetTalkAnimation()
        {

            HeroPortrait.Action = "talk_yes";

            // When this command runs, TalkTimer restarts and stand is requested, so the portrait
            // stands for at least 3 seconds before talking again.
            HeroPortrait.AnimObject.AttachCommand(ActionSymbolPath, -1, new CommandRTDelegate( ( ISymbol S ) => {
                    TalkTimer = 0;
                    TargetAction = HeroAction.Stand;
                    return true;
                } ));
            CurrentAction = HeroAction.Talk;

        }
    }
    
    


}
