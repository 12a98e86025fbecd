/*
 * Full-screen, main-layer roulette screen built from the "Roulette/RouletteForm" proto. It exposes
 * the rocket wheel, the prize pockets, the spin and super-prize buttons and a torn-coin counter to
 * outside logic. Callers push state in through properties and setters. RocketAngle and
 * RocketIgnition forward to the bound RouletteAnimation, SetPrizes fills pockets by their position
 * tag, SetSpinPrice labels the spin button, and the Add…Handler methods subscribe actions to
 * button presses. The form's History restore action is whatever the caller stored in
 * RestoreAction.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Logic;


namespace Gui.Roulette
{
    public sealed class RouletteForm : MainForm
    {
        public RouletteForm() { }

        public float RocketAngle {
            get {
                // Reads 0 when the proto has no "Roulette" widget.
                float angle = 0f;
                if( Roulette != null ) {
                    angle = Roulette.Angle;
                }
                return angle;
            }
            set {
                // The angle is only forwarded once the animation widget has finished construction,
                // because its setter looks up symbols in the loaded animation.
                if( Roulette != null && Roulette.GetAge() == Age.Constructed ) {
                    Roulette.Angle = value;
                }
            }
        }
        
        public bool RocketIgnition {
            get {
                bool enabled = false;
                if( Roulette != null ) {
                    enabled = Roulette.Ignition;
                }
                return enabled;
            }
            set {
                // Uses the widget's implicit bool conversion as the presence test.
                if( Roulette ) {
                    Roulette.Ignition = value;
                }
            }
        }

        public bool EnableSpinButton {
            get {
                // Enabled means any state other than Disabled; the getter returns false when the
                // button is absent.
                bool flag = false;
                if (SpinButton != null)
                {   flag = (SpinButton.GetState() != ButtonWidget.State.Disabled);   
                }
                return flag;
            }
            set {
                if (SpinButton)
                {   ButtonWidget.State state =  SpinButton.GetState();
                    // The state only changes when it crosses the Disabled boundary, so enabling an
                    // already enabled button leaves a pressed or other non-disabled state intact.
                    if (value)
                    {
                        if (state == ButtonWidget.State.Disabled)
                        {   SpinButton.SetState(ButtonWidget.State.Normal);
                        }
                    }
                    else
                    {
                        if (state != ButtonWidget.State.Disabled)
                        {   SpinButton.SetState(ButtonWidget.State.Disabled);
                        }
                    }
                }
            }
        }

        public History.RestoreAction RestoreAction { get; set; }

        protected sealed override History.RestoreAction Store()
        {
            // History receives the value assigned from outside, which is null if nothing was set.
            return RestoreAction;
        }
        
        public void SetPrizes(List<RoulettePocketData> PrizeList)
        {
            // A null list clears every RoulettePocket child; non-pocket children are skipped by
            // the as-cast.
            if (PrizeList == null)
            {
                for (LinkedListNode<Widget> child = Pockets.FirstChild; child != null; child = child.Next)
                {
                    RoulettePocket pocket = child.Value as RoulettePocket;
                    pocket?.DisplayPrize(null);
                }
            } else {
                foreach( RoulettePocketData data in PrizeList ) {
                    // Each prize finds its pocket by using its position as a tag, e.g. pos 3 looks
                    // up tag "3". Pockets not listed keep their previous prize.
                    string tag = data.pos.ToString();
                    RoulettePocket pocket = ( RoulettePocket )Pockets.FindChildByTag( tag );
                    if( pocket == null ) {
                        Log.e("Faield to find prize pocket by tag \"{0}\"", tag);
                    } else {
                        List<GameRender.RewardEffectDesc> effects =
                            GameRender.GetEffectsDesc(data.reward, GameRender.IconSize.HUGE, true);
                        if (effects == null || effects.Count < 1)
                        {
                            Log.e("Failed to parse reward");
                        }
                        else
                        {
                            // Only the first effect of the reward, with HUGE icons, is shown in
                            // the pocket. A missing pocket or an empty effect list is logged, and
                            // that prize is skipped.
                            pocket.DisplayPrize(effects[0]);
                        }
                    }
                }    
            }           
        }
        
        public void SetSpinPrice(int Price, bool forReal)
        {
            // forReal selects the ruby icon next to the price; otherwise the token icon is used.
            SpinButton.Format(Price, GameRender.GetCurrencyIcon( forReal
                ? GameRender.CurrencyType.RUBY : GameRender.CurrencyType.TOKEN ));
        }
        
        public void AddSpinButtonHandler(Action Handler)
        {
            // Each call adds another subscription, so after repeated calls one press runs every
            // registered action. The button argument is dropped.
            SpinButton.pressed += (ButtonWidget Button) => { Handler(); };
        }

        public void AddSuperPrizeInfoButtonHandler(Action Handler)
        {
            SuperPrizeInfoButton.pressed += (ButtonWidget Button) => { Handler(); };
        }

        protected override void _Construct()
        {
            base._Construct();
            Layer = Layer.Main;
            AutoSize = WidgetAutoSize.Fill;
            WantTouches = true;
            ConsumeTouches = true;
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            ApplyProto("Roulette/RouletteForm");
        }

        protected override void _OnDestroyed()
        {
            base._OnDestroyed();
            // Leaving the roulette clears its "roulette" notification.
            GameData.notificationData.clearNotification("roulette");
        }

        public override void OnUpdateData()
        {
            base.OnUpdateData();
            // Shows the hero's mechRewardCoins with the mech-point currency icon.
            TornCountLabel.Format(GameData.hero.mechRewardCoins, GameRender.GetCurrencyIcon(GameRender.CurrencyType.MECHPOINT));
        }
        
        /// <summary>
        /// These fields are filled from the widgets of the same names in the applied proto.
        /// </summary>
        [BindWidget("Roulette")]
        private RouletteAnimation Roulette;
        [BindWidget("Pockets")]
        private Widget Pockets;
        [BindWidget("SuperPrizeInfoButton")]
        private ButtonWidget SuperPrizeInfoButton;
        [BindWidget("TornCountLabel")]
        private TextWidget TornCountLabel;
        [BindWidget("SpinButton")]
        private ButtonWidget SpinButton;
    }
}
