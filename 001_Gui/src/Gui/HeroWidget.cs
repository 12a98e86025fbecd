/*
 * A widget that plays a human character animation, plus a pool that reuses such widgets by sex.
 * The widget's image counts as ready only after unit data has equipped the figure. The bound
 * action and valid_actions strings decide which animations are built, and ConstructAnimation
 * passes the valid list to the human object before aligning it vertically by its bounding box.
 * updateUnitData applies the stored unit data to the animation object, marks it equipped and can
 * redraw it. The pool attaches reused or newly spawned widgets to one parent and detaches them
 * when they are freed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Gui
{
    [TypeName("hero")]
    public class HeroWidget : AnimationWidget
    {
        public enum HeroAlign
        {
            NONE = -1,
            TOP,
            CENTER,
            BOTTOM,
        }
        
        public Units.UnitData unitData { get; set; }
        private HeroAlign align = HeroAlign.NONE;
        bool mIsEquiped;
        
        public Animations.Human HeroObject
        {
            get { return mAnimation as Animations.Human; }
        }
		
		#region Binding
		
		[Bind("silent")]
		public bool isSilent
		{
		    // Reads false while no animation object exists, but the setter creates one first so
		    // the value is not lost.
		    get { return HeroObject != null ? HeroObject.IsSilent : false;  }
			set
			{
				InitAnimationObject();
				if (HeroObject != null)
					HeroObject.IsSilent = value;
			}
		}
		
        [Bind("align")]
        public HeroAlign Align
        {
            set { align = value; }
        }
        
		string[] _validAnims;

        [Bind("action")]
        public string Action
        {
            set
            {
                InitAnimationObject();

				string anim = string.Empty;

				// Without a valid_actions list, the first action assigned becomes the only valid
				// one. With a list, any action outside it becomes an empty string; for example,
				// list "stand,walk" and action "run" set Action to "".
				if (_validAnims == null)
				{
					_validAnims = new string[1];
					_validAnims[0] = value;
					anim = value;
				}
				else
				{
					foreach (var a in _validAnims)
						if (a == value)
					{
						anim = value;
						break;
					}
				}

				HeroObject.Action = anim;
            }
        }

        public string Weapon
        {
            get { return HeroObject != null ? HeroObject.Weapon : string.Empty; }
            set { if(HeroObject != null && HeroObject.Weapon != value)HeroObject.Weapon = value; }
        }

		[Bind("valid_actions")]
		public string ValidAction
        {
            set
            {
                if (value != null)
                {
                    // For example, "stand,walk" becomes {"stand", "walk"}.
                    _validAnims = value.Split(',');
                }
            }
        }
		
		#endregion

		public override void DrawAnimation()
		{
			base.DrawAnimation();
			// Until unit data has been applied, each draw marks the image invalid, so an
			// unequipped figure is never treated as a finished image.
			if (!mIsEquiped)
				mIsImageValid = false;
		}

		protected override bool IsImageReady
		{
			get
			{
				return base.IsImageReady && mIsEquiped;
			}
		}

        public void updateUnitData(bool redrawAnimation)
        {
            if (unitData == null) return;
            
            // Both unit data and an animation object are needed; otherwise nothing is applied and
            // the widget stays unequipped.
            if (HeroObject == null) return;
            
            unitData.updateUnitData(HeroObject);
            mIsEquiped = true;
            
            if (redrawAnimation) DrawAnimation();
        }
        
        void AdjustPosition(HeroAlign align)
        {
            if (HeroObject != null)
            {
                var bbox = HeroObject.GetChildBBox(string.Empty);
                // The box is scaled by zoom so it matches the displayed figure. For example, TOP
                // with Height 200 and a scaled pt00.y of -30 sets Y to 70, while CENTER shifts the
                // current Y by the box centre instead of setting it.
                bbox.pt00 = bbox.pt00 * HeroObject.Zoom;
                bbox.pt11 = bbox.pt11 * HeroObject.Zoom;
                switch (align)
                {
                    case HeroAlign.TOP:
                        HeroObject.Y = Height * 0.5f + bbox.pt00.y;
                        break;
                    case HeroAlign.BOTTOM:
                        HeroObject.Y = -Height * 0.5f + bbox.pt11.y;
                        break;
                    case HeroAlign.CENTER:
                        HeroObject.Y += bbox.Center.y;
                        break;
                    default:
                        break;
                }
            }
            this.align = align;
        }

        protected override Animations.AnimationObject CreateAnimationObject()
        {
            return new Animations.Human();
        }

        protected override void ConstructAnimation()
        {
			base.ConstructAnimation();
            HeroObject.Construct(_validAnims);
            AdjustPosition(align);
        }
    }

    /// <summary>
    /// Entries are matched by sex and a used flag; freed widgets stay in the list detached, so the
    /// next request for that sex reuses one instead of spawning a new widget.
    /// </summary>
    public class HeroWidgetPool
    {
        private class PoolData
        {
            public int sex;
            public bool used;
            public HeroWidget widget;
        }
        List<PoolData> _list = new List<PoolData>();
        Widget _parent;
        
        public void SetParent(Widget parent)
        {
            _parent = parent;
            
        }

        public void FreeAllUsed()
        {
            for (int i = 0; i < _list.Count; i++)
            {
                if (_list[i].used)
                {
                    _list[i].used = false;
                    _list[i].widget.Detach();
                }
            }
        }
        public HeroWidget GetWidget(int sex)
        {
            for (int i = 0; i < _list.Count; i++)
            {
                if (_list[i].sex == sex && !_list[i].used)
                {
                    _list[i].used = true;
                    _list[i].widget.AttachTo(_parent);
                    return _list[i].widget;
                }
            }

            PoolData data = new PoolData();
            data.sex = sex;
            data.used = true;
            data.widget = Widget.Spawn<HeroWidget>(
                (HeroWidget hw) =>
                   {
                        // New widgets get "stand" as their only valid action, so any later Action
                        // other than "stand" resolves to an empty string.
                        hw.ValidAction = "stand";
                   });

            data.widget.AttachTo(_parent);
            _list.Add(data);
            return data.widget;
        }
        
        public void Clear()
        {
            for (int i = 0; i < _list.Count; i++)
            {
                // Destroys every widget, used or free; afterwards the pool is empty and new
                // requests spawn fresh widgets.
                _list[i].widget.Destroy();
            }
            _list.Clear();
        }
    }
}
