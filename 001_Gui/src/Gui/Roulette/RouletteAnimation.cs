/*
 * Drives the "roulette" animation as a wheel set from code rather than by playback. Angle rotates
 * the rocket pointer, selects the matching slot label on the wheel and tilts the lock between
 * slots. Ignition switches the nozzle between its start and finish labels. RouletSize scales the
 * whole animation, and OnUpdateView recentres it on the rocket.
 */
using System;
using Animations;
using UnityEngine;

namespace Gui.Roulette {
[TypeName]
public class RouletteAnimation : AnimationWidget {

    public RouletteAnimation() { }

    protected override void _OnConstructed() {
        
        // Animation must be set before base construction loads it. The root is stopped afterwards,
        // so the wheel only moves when Angle is set.
        Animation = "roulette";
        base._OnConstructed();
        AnimObject.StopRoot();
    }

    [BindAttribute("RouletSize")] public float RouletSize
    {
        get { return mScale; }
        set {
            if (mScale != value)
            {   mScale = value;
                // Invalidating reruns OnUpdateView, which applies the new scale as Zoom and
                // repositions the animation.
                InvalidateView();
            }
        }
    }
    
    public float Angle {
        get {
            return mAngle;
        }
        set {
            if( mAngle != value ) {
                mAngle = value;
                var rocket = AnimObject.FindChild( new SearchPath( "rocket", 1 ) );
                var modifier = rocket.CurTransformModifier as TransformChangeModifier;
                // Transform modifiers are created once and reused on later angle changes.
                if( modifier == null ) {
                    modifier = new TransformChangeModifier( Matrix2D.identity );
                    rocket.CurTransformModifier = modifier;
                }
                modifier.Transform = Matrix2D.Rotate( mAngle );

                // Maps the angle to the nearest of 20 slots, numbered 1 to 20. For π/2: 20·0.25 =
                // 5, plus 0.5 truncates to 5, and %20 gives 5, so the label is "slot_6". A full
                // turn of 2π gives 20, which becomes 0 and then "slot_1".
                int nextSlot = ( int )( mAngle * 20 / ( 2.0 * Math.PI ) + .5 ) % 20 + 1;

                AnimObject.FindChild(new SearchPath("roulette", 1)).CurLabel = "slot_"+nextSlot;

                var lockSymbol = rocket.GetChild( "lock" );
                modifier = lockSymbol.CurTransformModifier as TransformChangeModifier;
                if( modifier == null ) {
                    modifier = new TransformChangeModifier( Matrix2D.identity );
                    lockSymbol.CurTransformModifier = modifier;
                } 
                    
                // k is the fractional slot position, so the lock turns up to 0.3 radians backwards
                // between slots and snaps back at each slot. A position of 5.4 slots gives k = 0.4
                // and a rotation of -0.12.
                float k = mAngle * 20 / ( float )( 2.0 * Math.PI );
                k = k - ( int )k;
                modifier.Transform = Matrix2D.Rotate( -0.3f * k );
            }
        }
    }
    public bool Ignition
    {
        get {
            return mIgnitionState;
        }
        set {
            if( value != mIgnitionState ) {
                mIgnitionState = value;
                var nozzle = AnimObject.FindChild( new SearchPath( "rocket.nozzle", 1 ) );
                if( nozzle != null ) {
                    if( mIgnitionState ) {
                        nozzle.CurLabel = "start";
                        nozzle.Play(1, true);
                    } else {
                        nozzle.CurLabel = "finish";
                    }
                }

            }
        }
    }

    public override void OnUpdateView()
    {
        base.OnUpdateView();

        ISymbol rouletteSymbol = AnimObject.FindChild(new SearchPath("rocket"));
        if (rouletteSymbol != null)
        {
            // Offsets the animation so the rocket's scaled origin lands on the widget's centre.
            this.AnimationPosition = -rouletteSymbol.Transform.ExtractTranslate*mScale + LocalRect.Center;
            Zoom = mScale;
        }
    }

    private float mAngle;
    private bool mIgnitionState = false;
    private float mScale = 1.0f;
}
}
