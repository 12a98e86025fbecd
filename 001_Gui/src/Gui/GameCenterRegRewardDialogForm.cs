/*
 * Shows a reward dialog for account linking. The static factories spawn the form, fill its title,
 * its two message parts and its OK button from text ids, and render the reward list. Pressing
 * either button reports true for OK or false for close through dialogResultAction, then destroys
 * the form. Callers therefore subscribe to that event on the returned instance.
 */
using System;

namespace Gui
{
	// диалог выводит награду в случае привязки аккаунта 
	public class GameCenterRegRewardDialogForm : DialogForm
	{
		#region Fields
		[BindWidget("button_close")]
		private ButtonWidget _closeBtn;
		[BindWidget("button_ok")]
		private ButtonWidget _okBtn;
		[BindWidget("label_title")]
		private TextWidget _titleTxt;
		[BindWidget("label_message_p1")]
		private TextWidget _messageTxt1;
		[BindWidget("label_message_p2")]
		private TextWidget _messageTxt2;
		[BindWidget("label_reward")]
		private TextWidget _rewardTxt;

		/// <summary>
		/// Set to null in _OnDestroy, so handlers are dropped together with the form.
		/// </summary>
		public event Action<bool> dialogResultAction;
		#endregion Fields

		#region Widget methods

		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			ApplyProto("GameCenterRegRewardDialogForm");
		}

		/// <summary>
		/// rewards goes straight to setRewardText, so it must follow its amount/currency pair
		/// layout.
		/// </summary>
		public static GameCenterRegRewardDialogForm ShowDefault(params object[] rewards)
		{
			var form = Widget.Spawn<GameCenterRegRewardDialogForm>();

			form.setOKText("GC_REWARD_OK_BTN");
			form.setTitleText("GC_REWARD_DIALOG_TITLE");
			form.setMessagePart1Text("GC_REWARD_DIALOG_MESSAGE1");
			form.setMessagePart2Text("GC_REWARD_DIALOG_MESSAGE2");
			form.setRewardText(rewards);
			return form;
		}

		public static GameCenterRegRewardDialogForm ShowCustom(bool isFacebook, params object[] rewards)
		{
			var form = Widget.Spawn<GameCenterRegRewardDialogForm>();

			form.setOKText("GC_REWARD_OK_BTN");

			// A false flag selects the _GP keys; only the title and the first message differ from
			// ShowDefault.
			if (isFacebook)
			{
				form.setTitleText("GC_REWARD_DIALOG_TITLE_FB");
				form.setMessagePart1Text("GC_REWARD_DIALOG_MESSAGE1_FB");
			}
			else
			{
				form.setTitleText("GC_REWARD_DIALOG_TITLE_GP");
				form.setMessagePart1Text("GC_REWARD_DIALOG_MESSAGE1_GP");
			}
			form.setMessagePart2Text("GC_REWARD_DIALOG_MESSAGE2");
			form.setRewardText(rewards);
			return form;
		}

		/// <summary>
		/// Вызывается после внутреннего создания формы.
		/// </summary>
		protected override void _OnConstructed()
		{
			base._OnConstructed();

			// подписываемся на события
			_closeBtn.pressed += _OnBtbPress;
			_okBtn.pressed += _OnBtbPress;
		}


		/// <summary>
		/// Вызывается при уничтожении формы.
		/// </summary>
		protected override void _OnDestroy()
		{
			dialogResultAction = null;
			base._OnDestroy();
		}


		public void setTitleText(string textId, params object[] args)
		{
			// A null or empty textId leaves the widget unchanged, so args alone cannot reformat
			// it; the other set*Text methods use the same guard.
			if (!String.IsNullOrEmpty(textId))
			{
				this._titleTxt.TextId = textId;
				this._titleTxt.Format(args);
			}
		}

		public void setRewardText(params object[] args)
		{
			// args are read as pairs of amount and currency type, and the type must be a boxed int
			// for the unboxing cast. Null or an odd count leaves the previous text untouched.
			// Example: (100, 2, 50, 3) gives "100 " plus icon 2, then a space, "50 " and icon 3.
			if ((null != args) && (args.Length % 2 == 0))
			{
				_rewardTxt.Text = string.Empty;
				for (int i = 0; i < args.Length; i += 2)
				{
					// Only entries after the first get a leading space, so the text never starts
					// with a separator.
					if (!string.IsNullOrEmpty(_rewardTxt.Text))
					{
						_rewardTxt.Text += " ";
					}

					_rewardTxt.Text += args[i] + " ";
					_rewardTxt.Text += Logic.GameRender.GetCurrencyIcon((Logic.GameRender.CurrencyType)(int)args[i + 1], Logic.GameRender.IconSize.MEDIUM);
				}
			}
		}

		public void setMessagePart1Text(string textId, params object[] args)
		{
			if (!String.IsNullOrEmpty(textId))
			{
				this._messageTxt1.TextId = textId;
				this._messageTxt1.Format(args);
			}
		}

		public void setMessagePart2Text(string textId, params object[] args)
		{
			if (!String.IsNullOrEmpty(textId))
			{
				this._messageTxt2.TextId = textId;
				this._messageTxt2.Format(args);
			}
		}

		public void setOKText(string textId, params object[] args)
		{
			if (!String.IsNullOrEmpty(textId))
			{
				this._okBtn.TextId = textId;
				this._okBtn.Format(args);
			}
		}

		void _OnBtbPress(ButtonWidget button)
		{
			if (dialogResultAction != null)
			{
				// The close button reports false and the OK button true; the form is destroyed
				// even when nobody subscribed.
				dialogResultAction(button == this._okBtn);
			}

			this.Destroy();
		}
		#endregion Widget Event Handlers
	}
}
