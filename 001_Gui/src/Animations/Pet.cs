/*
 * A Hero variant for pets, built from an animation chosen by type name, with a health bar child
 * animation placed above the pet's "size" box. ShowHpBar shows the bar and sets three countdowns.
 * Update then steps the displayed health toward the new value, holds it, and hides the bar, while
 * SetHp turns a health fraction into a bar frame.
 */
using UnityEngine;

namespace Animations
{
    public class Pet : Hero
    {
        public Pet()
            : base()
        {
        }

        public string Type
        {
            get
            {
                return mTypeName;
            }
            set
            {
                // Changing the type tears the pet down and rebuilds it only if it was constructed
                // before.
                if (mTypeName != value)
                {
                    // deconstruct
                    bool constructed = IsConstructed;
                    Deconstruct();

                    mTypeName = value;

                    if (constructed)
                    {
                        Construct(false);
                    }
                }
            }
        }

        public override bool IsPet
        {
            get
            {
                return true;
            }
        }

        protected override void OnActionUpdate()
        {
            // Actions jump to the frame labeled with the action name.
            mAnimation.GoToFrame(mActionName);
        }

        public override void Construct(string[] usedAnims)
        {
            mAnimation = AniManager.Instantiate(mTypeName);

            // Falls back to the "Bull_Terrier" animation when the type name gives no valid
            // animation.
            if (!mAnimation.IsValid)
                mAnimation = AniManager.Instantiate("Bull_Terrier");

            mAnimation.Play(1, true);
            mAnimation.Play(0, false);

            base.Construct(usedAnims);

            const string hpBarAniName = "progress_hp_pet";

            mHpBar = AniManager.Instantiate(hpBarAniName);

            mAnimation.AddChildTo(SearchPath.Root, false, mHpBar, true);

            ISymbol symb = mAnimation.FindChild(new SearchPath("size", 1));

            if (symb != null)
            {
                Geom2d.Rect parentBox = symb.GetBounds(true);

                mHpBarRect = mHpBar.Root.GetBounds(true);

                // Centers the bar horizontally on the "size" box and places it at 1.3 times that
                // box's pt00.y.
                Matrix2D translate = Matrix2D.Translate(parentBox.Center.x - mHpBarRect.Center.x, parentBox.pt00.y * 1.3f);

                mHpBar.Root.CurTransformModifier = new Transform2ReplaceModifier(ScaleFlipTransform(), translate);
            }

            SetHp(mRealHp);

            // The bar stays hidden until ShowHpBar is called.
            mHpBar.Root.Visible = false;
        }

        public override bool Deconstruct()
        {
            if (mHpBar != null)
            {
                mHpBar.Clear();
                mHpBar = null;
            }

            return base.Deconstruct();
        }

        public float CurrentHP
        {
            get
            {
                return mLogicHp;
            }
        }

        /// <summary>
        /// Timings are in Update ticks: the bar stays up 36 ticks, waits 6, steps the health over
        /// the middle ticks, and rests for the last 10. The step is the difference divided by 20,
        /// so going from 1.0 to 0.6 steps by -0.02. A repeated call restarts from the health
        /// currently shown.
        /// </summary>
        public void ShowHpBar(float hp)
        {
            const int longTime = 36;
            const int shortTime = 6;
            const int idleTime = 10;

            mTimeTillHpHide = longTime;
            mTimeTillHpChange = shortTime;
            mTimeHpIdle = idleTime;

            mLogicHp = hp;

            mDeltaHp = (mLogicHp - mRealHp) / (mTimeTillHpHide - mTimeTillHpChange - mTimeHpIdle);

            if (mHpBar != null)
            {
                mHpBar.Root.Visible = true;

                // update info
                Transform2ReplaceModifier modifier = mHpBar.Root.CurTransformModifier as Transform2ReplaceModifier;
                if (modifier != null)
                    modifier.Transform1 = ScaleFlipTransform();
            }
        }

        /// <summary>
        /// Scales about the bar's center by the reciprocals of FullScaleX and FullScaleY.
        /// </summary>
        private Matrix2D ScaleFlipTransform()
        {
            Geom2d.Vector center = mHpBarRect.Center;
            return Matrix2D.PivotScale(center.x, center.y, 1.0f / FullScaleX, 1.0f / FullScaleY);
        }

        public override void Update()
        {
            base.Update();

            if (mTimeTillHpChange > 0) --mTimeTillHpChange;
            if (mTimeTillHpHide > 0) --mTimeTillHpHide;

            // Steps only after the short wait ends and while the hide countdown is still at or
            // above the idle time.
            if (mTimeTillHpChange <= 0 && mTimeTillHpHide >= mTimeHpIdle)
            {
                mRealHp += mDeltaHp;
                SetHp(mRealHp);
            }

            if (mTimeTillHpHide == 0)
            {
                // Setting -1 makes this branch run once, because the decrement above only acts on
                // positive values.
                mTimeTillHpHide = -1;

                if (mHpBar != null)
                {
                    mHpBar.Root.Visible = false;
                }
            }
        }

        private void SetHp(float hp)
        {
            if (mHpBar != null)
            {
                // Clamping below 1 keeps the frame between 1 and TotalFrames: with 100 frames, a
                // health of 0.5 gives frame 51 and a health of 1 gives frame 100.
                float chp = Mathf.Clamp(hp, 0, 0.999f);

                mHpBar.Root.CurrentFrame = 1 + (int)(mHpBar.Root.TotalFrames * chp);

                Transform2ReplaceModifier modifier = mHpBar.Root.CurTransformModifier as Transform2ReplaceModifier;
                if (modifier != null)
                    modifier.Transform1 = ScaleFlipTransform();
            }
        }

        protected override float InternalScale
        {
            get
            {
                return SCALE;
            }
        }

        private const float SCALE = 1.0f;

        private CAnimation mHpBar;

        private float mDeltaHp;
        private int mTimeHpIdle;

        private string mTypeName = string.Empty;

        private Geom2d.Rect mHpBarRect = Geom2d.Rect.Empty;

        /// <summary>
        /// Health shown on the bar and the latest health passed in, both as fractions, starting at
        /// full.
        /// </summary>
        private float mRealHp = 1.0f;
        private float mLogicHp = 1.0f;

        private int mTimeTillHpHide = -1;
        private int mTimeTillHpChange = -1;
    }
}
