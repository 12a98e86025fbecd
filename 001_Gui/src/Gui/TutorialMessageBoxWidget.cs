/*
 * Builds the tutorial speech box from a prototype name and fills it in _Init: the text id is
 * "TUTORIAL_" plus the snap name with the resolver as context, and the hero switch shows the child
 * tagged with the class id. The next and end buttons call the stored actions, which are dropped on
 * destroy.
 */
using System;
using Common;

namespace Gui
{
	/// <summary>
	/// The tutorial's speech box: the hero of the player's class and the text of the snap
	/// ("TUTORIAL_" + snap name), with a button to go on and, when asked for, one to end the
	/// tutorial. The prototype is "TutorialMessageBox" plus a variant such as "WithCheckBox".
	/// </summary>
	public sealed class TutorialMessageBoxWidget : AnchorWidget
	{
		private const string PROTO = "TutorialMessageBox";

		[BindWidget("label_text")]
		private TextWidget _text;

		[BindWidget("hero")]
		private SwitchWidget _hero;

		[BindWidget("button_next")]
		private ButtonWidget _nextButton;

		[BindWidget("button_end")]
		private ButtonWidget _endButton;

		[BindWidget("checkbox")]
		private CheckBoxWidget _checkBox;

		private Action _next;
		private Action _endUp;

		public static TutorialMessageBoxWidget Spawn(Logic.Tutorial.SnapData snap, ContextKeyResolver resolver, int classId, Action onClose)
		{
			// The snap overload shows the next button, hides the end button and makes onClose the
			// next action, so the next button calls onClose.
			var widget = Widget.Spawn<TutorialMessageBoxWidget>(PROTO);
			widget._Init(snap.name, true, false, resolver, classId, onClose, null);
			return widget;
		}

		public static TutorialMessageBoxWidget Spawn(string hint, string snapName, bool showNext, bool buttonEndUp, ContextKeyResolver resolver, int classId, Action next, Action endUp)
		{
			var widget = Widget.Spawn<TutorialMessageBoxWidget>(PROTO + hint);
			widget._Init(snapName, showNext, buttonEndUp, resolver, classId, next, endUp);
			return widget;
		}

		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			ApplyProto(Hint);
		}

		protected override void _OnConstructed()
		{
			base._OnConstructed();
			if (_nextButton != null)
				_nextButton.pressed += b => { if (_next != null) _next(); };
			if (_endButton != null)
				_endButton.pressed += b => { if (_endUp != null) _endUp(); };
		}

		protected override void _OnDestroy()
		{
			_next = null;
			_endUp = null;
			base._OnDestroy();
		}

		private void _Init(string snapName, bool showNext, bool buttonEndUp, ContextKeyResolver resolver, int classId, Action next, Action endUp)
		{
			_next = next;
			_endUp = endUp;
			if (_text != null)
			{
				_text.Context = resolver;
				_text.TextId = "TUTORIAL_" + snapName;
			}
			if (_hero != null)
				_hero.Switch(classId.ToString());
			if (_nextButton != null)
				_nextButton.Visible = showNext && next != null;
			if (_endButton != null)
				_endButton.Visible = buttonEndUp;
		}

		public CheckBoxWidget.Status getCheckBoxStatus()
		{
			// A prototype without a checkbox reads as unchecked.
			return _checkBox != null ? _checkBox.GetStatus() : CheckBoxWidget.Status.Unchecked;
		}
	}
}
