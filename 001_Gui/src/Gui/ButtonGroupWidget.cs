/*
 * Makes child buttons act as a single-selection group: a press stores the button's tag as the
 * pressed tag and raises the group event. The state update then redraws every button. Buttons join
 * and leave the group through the child-added and child-removed hooks. Locking touch stops all of
 * them from receiving touches.
 */
using System.Collections.Generic; 

 
namespace Gui
{
	[TypeName("button_group")]
	public sealed class ButtonGroupWidget : AnchorWidget
	{ 
		[BindAttribute("pressed_button")]
		private string _pressedButton;

		private List<ButtonWidget> _buttons = new List<ButtonWidget>();
		
		
		//  when set, buttons in the group stop receiving touches
		private bool _lockTouch = false;
		
		public ButtonGroupWidget() { }

		public event System.Action<ButtonWidget> pressed;

		public string PressedButtonTag
		{
			get { return _pressedButton; }
			set
			{
				if ( value != _pressedButton)
				{
					_pressedButton = value;
					InvalidateState();
				}
			}
		}

		public List<ButtonWidget> Buttons { get { return _buttons; } }

		protected override void _OnConstructed()
		{
			base._OnConstructed();
		}

		protected override void _OnDestroy()
		{
			base._OnDestroy();
			_buttons.Clear();
			pressed = null;
		}

		public override void OnChildAdded(Widget child)
		{
			if (child is ButtonWidget)
			{
				ButtonWidget button = (ButtonWidget)child;
				button.pressed += _HandleButtonPress;
				_buttons.Add(button);
			}
		}

		public override void OnChildRemoved(Widget child)
		{
			if (child is ButtonWidget)
			{
				ButtonWidget button = (ButtonWidget)child;
				button.pressed -= _HandleButtonPress;
				_buttons.Remove(button);
			}
		}

		public override void OnUpdateState()
		{
			base.OnUpdateState();

			foreach (ButtonWidget button in _buttons)
			{
				// Buttons are matched by Tag, so every button sharing the pressed tag, including a
				// null tag when none is set, is shown as pressed. Pressed takes precedence over
				// Disabled.
				bool isPressed = (button.Tag == _pressedButton);
				bool isDisabled = (button.GetState() == ButtonWidget.State.Disabled);

				button.SetState( isPressed ? ButtonWidget.State.Pressed :
						isDisabled ? ButtonWidget.State.Disabled : 
						ButtonWidget.State.Normal);
				
				// The pressed button stops taking touches, so pressing it again cannot re-fire;
				// when the group is locked, no button takes touches.
				button.WantTouches = !_lockTouch && !isPressed;
			}
		}

		void _HandleButtonPress(ButtonWidget pressedButton)
		{
			PressedButtonTag	 = pressedButton.Tag;
			_RaisePressedEvent(pressedButton);
		}

		void _RaisePressedEvent(ButtonWidget pressedButton)
		{
			if (pressed != null)
			{
				pressed(pressedButton);
			}
		}

		public void setLockTouch(bool state)
		{
			_lockTouch = state;
			InvalidateState();
		}
	}
}
