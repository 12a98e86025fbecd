using System;

namespace Gui
{
	/// <summary>
	/// Question with an OK and a Cancel button: the answer goes to dialogResultAction, and onClose
	/// runs whenever the dialog goes away. Closing it by the close button, a tap beside it or
	/// Escape counts as Cancel unless setCloseAsCancel(false) was called.
	/// </summary>
	public class ConfirmDialogForm : DialogForm
	{
		[BindWidget("label_title")]
		private TextWidget _titleLabel;

		[BindWidget("label_text")]
		private TextWidget _messageLabel;

		[BindWidget("button_ok")]
		private ButtonWidget _okButton;

		[BindWidget("button_cancel")]
		private ButtonWidget _cancelButton;

		[BindWidget("button_close")]
		private ButtonWidget _closeButton;

		public event Action<bool> dialogResultAction;
		public event Action onClose;

		private bool _closeAsCancel = true;

		public ConfirmDialogForm()
		{
			_formType = Form.Type.Modal;
		}

		public static ConfirmDialogForm Show()
		{
			return Widget.Spawn<ConfirmDialogForm>();
		}

		protected override void _Construct()
		{
			base._Construct();
			Layer = Gui.Layer.Message;
		}

		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			ApplyProto("ConfirmDialogForm");
		}

		protected override void _OnConstructed()
		{
			base._OnConstructed();

			if (_okButton != null)
				_okButton.pressed += button => _Answer(true);
			if (_cancelButton != null)
				_cancelButton.pressed += button => _Answer(false);
			if (_closeButton != null)
				_closeButton.pressed += button => OnEscape();
		}

		protected override void _OnDestroy()
		{
			dialogResultAction = null;
			if (onClose != null)
			{
				Action close = onClose;
				onClose = null;
				close();
			}
			base._OnDestroy();
		}

		protected override void OnEscape()
		{
			if (_closeAsCancel)
				_Answer(false);
			else
				Destroy();
		}

		private void _Answer(bool result)
		{
			Action<bool> action = dialogResultAction;
			dialogResultAction = null;
			// The answer comes before onClose, which runs as the dialog is torn down.
			if (action != null)
				action(result);
			Destroy();
		}

		public void setTitleText(string textId, params object[] args)
		{
			_SetText(_titleLabel, textId, args);
		}

		public void setMessageText(string textId, params object[] args)
		{
			_SetText(_messageLabel, textId, args);
		}

		public void setOKText(string textId, params object[] args)
		{
			_SetText(_okButton, textId, args);
		}

		public void setCancelText(string textId, params object[] args)
		{
			_SetText(_cancelButton, textId, args);
		}

		public void setCloseAsCancel(bool closeAsCancel)
		{
			_closeAsCancel = closeAsCancel;
		}

		private static void _SetText(TextWidget label, string textId, object[] args)
		{
			if (label != null && !string.IsNullOrEmpty(textId))
			{
				label.TextId = textId;
				label.Format(args);
			}
		}
	}
}
