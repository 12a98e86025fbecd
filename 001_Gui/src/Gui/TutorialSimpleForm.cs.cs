/*
 * Shows a tutorial message box over a fill on the tutorial layer and moves the tutorial on after a
 * tap. Spawn builds the message box in _init and then appends the caller's next and endUp
 * handlers. The box's own callbacks invoke them later, and a plain tap on the form reaches _next
 * through HandleTouch and HandleGesture. Context parameters the box asks for are resolved by
 * Logic.Tutorial for the form's hero data and snap name.
 */
using System;
using Logic;
using Logic.ProtocolModels;
using Common;

namespace Gui
{
	public sealed class TutorialSimpleForm : HeroForm
	{
		/// <summary>
		/// Owned by this form; _init destroys any earlier box before spawning a new one.
		/// </summary>
		private TutorialMessageBoxWidget _messageBox;

        [BindWidget("fill")]
        private FillWidget _fill;

        /// <summary>
        /// Created on the first _init and kept across later ones.
        /// </summary>
        private Magnifier _magnifierController;

        /// <summary>
        /// Both are multicast and stay empty until Spawn adds the caller's handlers after _init.
        /// </summary>
        private Action<Form> _next;
        private Action<Form> _endUp;

        /// <summary>
        /// Set when a touch begins, cleared by movement, and read once per gesture.
        /// </summary>
        private bool _isTapGesture;

        public TutorialSimpleForm()
		{
            // Fixed in the constructor: the tutorial layer, and touches left unconsumed by this
            // form.
            _layer = Layer.Tutorial;
            _consumeTouches = false;
		}

        public static TutorialSimpleForm Spawn(string hint, string snapName, bool buttonEndUp, int x, int y, Action<Form> next, Action<Form> endUp)
        {
            TutorialSimpleForm form = Widget.Spawn<TutorialSimpleForm>();
            form._init(hint, snapName, buttonEndUp, x, y);

            form._next += next;
            form._endUp += endUp;

            return form;            
        }

        public static TutorialSimpleForm Spawn(string snapName, bool buttonEndUp, int x, int y, Action<Form> next, Action<Form> endUp)
        {
            // Same as the full overload with a null hint.
            return Spawn(null, snapName, buttonEndUp, x, y, next, endUp);
        }

        public CheckBoxWidget.Status getCheckBoxStatus()
        {
            return _messageBox.getCheckBoxStatus();
        }

        /// <summary>
        /// A form counts as alive until its destruction starts, while IsFormDestroyed is true only
        /// once destruction has finished.
        /// </summary>
        static bool IsFormAlive(Form form)
        {
            return form.GetAge() != Widget.Age.Destroying && form.GetAge() != Widget.Age.Destroyed;
        }

        static bool IsFormDestroyed(Form form)
        {
            return form.GetAge() == Widget.Age.Destroyed;
        }

		protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            ApplyProto("TutorialSimpleForm");
        }
	
        public override void HandleTouch(global::Touch touch)
        {
            base.HandleTouch(touch);

            switch (touch.type)
            {
                case global::TouchType.Begin:
                    // Only a touch that starts with zero extent can become a tap.
                    _isTapGesture = touch.extent == 0.0f;
                    break;
                case global::TouchType.Move:
                // Any movement or a broken touch cancels the tap.
                case global::TouchType.Break:
                    _isTapGesture = false;
                    break;
            }
        }

        public override void HandleGesture()
        {
            base.HandleGesture();

            // Fires at most once per gesture, since the flag is cleared right after.
            if (_isTapGesture)
            {
                _HandleTap();
            }

            _isTapGesture = false;
        }

        void _HandleTap()
        {
            _next(this);
        }

        private void _init(string hint, string snapName, bool buttonEndUp, int x, int y)
        {
            if (_messageBox != null)
            {
                _messageBox.Destroy();
            }
            // The box gets the hint, snap name and hero class; its next and end callbacks read
            // this form's handlers when they fire, so handlers added in Spawn after _init still
            // run.
            _messageBox = TutorialMessageBoxWidget.Spawn(hint, snapName, true, buttonEndUp, delegate(string theName, ref string theValue, ref bool theResult)
                                                                                            {
                                                                    Logic.Tutorial.OnContextParam(_heroData, -1, snapName, theName, ref theValue, ref theResult);
                                                                }, 
                                                                this._heroData.classID, delegate()
                                                                                        {
                                                                            _next(this);
                                                                        },
                                                                        delegate()
                                                                        {
                                                                            _endUp(this);
                                                                        }
                                                                     );

            _messageBox.AttachTo(this);
            _messageBox.Visible = true;
            _fill.Visible = true;
            
            if (_magnifierController == null)
            {
                _magnifierController = this.SpawnChild<Magnifier>();
            }

            // Zero means centred: a nonzero x pins the box there with no horizontal anchor, so x =
            // 0 can't pin it to the left edge; y works the same way vertically.
            if (x != 0)
            {
                _messageBox.X = x;
                _messageBox.HorzAnchor = WidgetHorzAnchor.None;
            }
            else
            {
                _messageBox.HorzAnchor = WidgetHorzAnchor.Center;
            }

            if (y != 0)
            {
                _messageBox.Y = y;
                _messageBox.VertAnchor = WidgetVertAnchor.None;
            }
            else
            {
                _messageBox.VertAnchor = WidgetVertAnchor.Center;
            }
        }
	}
}
