/*
 * Wraps the shared "weapons" animation and shows one weapon type, chosen by a frame label. While
 * the animation is instantiated, symbols directly under the root are filtered by whether their
 * layer is active at that label's frame. The effect children are hidden after construction.
 * Position and rotation can be driven by TweenEngine through an accessor that works on an
 * ObjectModifier wrapper.
 */
using UnityEngine;
using TweenEngine;

namespace Animations
{
    public class WeaponObject : AnimationObject
    {
        private static string[] mWeaponEffectsNames = new string[]
        {
            "petKiller",
            "hit",
            "hit2"
        };

        private float mRotation;
        private string mWeaponTypeName = string.Empty;
        private Matrix2D mTransform = Matrix2D.identity;

        public WeaponObject()
        {
        }

        public string TypeName
        {
            get
            {
                return mWeaponTypeName;
            }
        }

        public override bool Deconstruct()
        {
            mWeaponTypeName = string.Empty;
            return base.Deconstruct();
        }

        public void Construct(string typeName)
        {
            if (IsConstructed)
            {
                Deconstruct();
            }

            int labelPos = -1;

            // The filter runs for each symbol. The first symbol directly under the root looks up
            // the typeName label, and labelPos caches the result, with -2 marking a missing label.
            // When the label exists, each such symbol returns whether its layer is active at that
            // frame; all other symbols, and every symbol when the label is missing, return true.
            var newAnim = AniManager.Instantiate("weapons", delegate(ISymbol symbol) 
                {
                    if (symbol.Parent != null && symbol.Parent.Parent == null)
                    {
                        if (labelPos == -1 && !symbol.Parent.Labels.TryToFind(typeName, out labelPos))
                        {
                            labelPos = -2;
                        }

                        if (labelPos >= 0)
                        {
                            return symbol.GetLayer.IsActiveFrame(labelPos);
                        }
                    }

                    return true;
                });

            if (newAnim != null)
            {
                mAnimation = newAnim;
                mWeaponTypeName = typeName;
                // Shows the chosen weapon by jumping to its label.
                mAnimation.GoToFrame(typeName);

                for (int i = 0, n = mWeaponEffectsNames.Length; i < n; ++i)
                {
                    var effName = mWeaponEffectsNames[i];
                    var sp = new SearchPath(effName, 1);
                    var effSymbol = mAnimation.FindChild(sp);
                    if (effSymbol != null)
                    {
                        // Effect symbols start hidden while their playback is set up.
                        effSymbol.Visible = false;
                        effSymbol.Play(0, true);
                    }
                }
            }
        }

        public Matrix2D TransformModification
        {
            get
            {
                return mTransform;
            }
            // Both setters rebuild the same modifier, the translation times the rotation, so
            // changing one keeps the other. Values set before Construct are not applied until the
            // next set.
            set
            {
                mTransform = value;
                if (mAnimation != null)
                {
                    mAnimation.Root.CurTransformModifier = new TransformChangeModifier(mTransform.Mult(Matrix2D.Rotate(mRotation)));
                }
            }
        }

        public float RotationModification
        {
            get
            {
                return mRotation;
            }
            set
            {
                mRotation = value;
                if (mAnimation != null)
                {
                    mAnimation.Root.CurTransformModifier = new TransformChangeModifier(mTransform.Mult(Matrix2D.Rotate(mRotation)));
                }
            }
        }

        /// <summary>
        /// A wrapper that serves as the tween target for a weapon.
        /// </summary>
        public class ObjectModifier
        {
            public WeaponObject weapon;

            public ObjectModifier(WeaponObject weapon)
            {
                this.weapon = weapon;
            }
        }

        public class TweenAccessor : TweenAccessor<ObjectModifier>
        {
            private static bool mRegistrated = false;

            public enum TweenType
            {
                POSITION = 1,
                ROTATION = 2
            };

            /// <summary>
            /// The static flag makes registration happen only once, however often this is called.
            /// </summary>
            public static void Registrate()
            {
                if (!mRegistrated)
                {
                    Tween.RegisterAccessor(typeof(ObjectModifier), new TweenAccessor());
                    mRegistrated = true;
                }
            }

            /// <summary>
            /// POSITION reports X and Y, which is 2 values; ROTATION reports 1 value; any other
            /// type reports 0.
            /// </summary>
            public override int GetValues(ObjectModifier target, int tweenType, float[] returnValues)
            {
                switch (tweenType)
                {
                    case (int)TweenType.POSITION:
                        returnValues[0] = target.weapon.X;
                        returnValues[1] = target.weapon.Y;
                        return 2;

                    case (int)TweenType.ROTATION:
                        returnValues[0] = target.weapon.RotationModification;
                        return 1;
                }

                return 0;
            }

            /// <summary>
            /// Unknown tween types are ignored.
            /// </summary>
            public override void SetValues(ObjectModifier target, int tweenType, float[] newValues)
            {
                switch (tweenType)
                {
                    case (int)TweenType.POSITION:
                        target.weapon.X = newValues[0];
                        target.weapon.Y = newValues[1];
                        break;

                    case (int)TweenType.ROTATION:
                        target.weapon.RotationModification = newValues[0];
                        break;
                }
            }
        }
    }
}
