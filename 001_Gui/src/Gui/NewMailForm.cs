/*
 * Dialog for writing either a mail to a hero or a group join request. show() closes any open
 * instance, spawns a new form and calls _init, which stores the mode, locks fields as needed and
 * sets character limits. Send trims the fields and sends "mail.mmsg" or "group.join" according to
 * the stored type; the form closes only when a query is sent. While the on-screen keyboard is
 * visible, the dialog is anchored to the top instead of the centre.
 */
using System;
using static GameCore;
using Logic.ProtocolModels;

namespace Gui
{
	public class NewMailForm : Form, IFancyForm
	{
		/// <summary>
		/// Character limits passed to setMaxChars in _init; join requests use the 255 limit for the
		/// message instead of 400.
		/// </summary>
		public const int MAX_SUBJECT_SIZE = 50;
		public const int MAX_ADDRESS_SIZE = 32;
		public const int MAX_MESSAGE_SIZE = 400;
		public const int MAX_JOIN_MESSAGE_SIZE = 255;

		/// <summary>
		/// Stored in _type; on send it selects which request is built.
		/// </summary>
		public const int TYPE_MAIL = 1;
		public const int TYPE_JOIN_REQUEST = 2;

		[BindWidget("editbox_addressee")]
		private EditBoxWidget _editAddressee;

		[BindWidget("editbox_subject")]
		private EditBoxWidget _editSubject;

		[BindWidget("editbox_message")]
		private EditBoxWidget _editMessage;

		[BindWidget("button_close")]
		private ButtonWidget _btnClose;

		[BindWidget("button_send")]
		private ButtonWidget _btnSend;

		[BindWidget("anchor")]
		private AnchorWidget _anchor;

		private int _type;
		/// <summary>
		/// For a join request this holds the group id; for mail, a positive value addresses the
		/// recipient by id instead of by name.
		/// </summary>
		private int _heroId;

		// Methods
		public NewMailForm()
		{

		}

		/// <summary>
		/// The form appears and disappears with the kick-in and kick-out effects, each invoking the
		/// given callback.
		/// </summary>
		Action<Action> IFancyForm.CreateAppearEffect()
		{
			return (callback) => this.Fx_KickIn(callback);
		}

		Action<Action> IFancyForm.CreateConcealEffect()
		{
			return (callback) => this.Fx_KickOut(callback);
		}

		public static NewMailForm Instance()
		{
			return Form.Query((Form form) => form is NewMailForm) as NewMailForm;
		}

		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			this.ApplyProto("Notepad/NewMailForm");
		}

		protected override void _OnConstructed()
		{
			base._OnConstructed();
			this._btnClose.pressed += new Action<ButtonWidget>(this._buttonHandler);
			this._btnSend.pressed += new Action<ButtonWidget>(this._buttonHandler);
		}

		public static void show()
		{
			// Opens an empty mail form with every field editable.
			show(null, null, 0, NewMailForm.TYPE_MAIL);
		}

		public static void show(string heroName, int heroId)
		{
			show(null, heroName, heroId, NewMailForm.TYPE_MAIL);
		}

		public static void show(string subject, string heroName, int heroId, int type)
		{
			NewMailForm form = Instance();
			if (form != null)
			{
				form.Destroy();
			}

			form = Widget.Spawn<NewMailForm>();
			form._init(subject, heroName, heroId, type);
		}

		private void _init(string subject, string heroName, int heroId, int type)
		{
			this._type = type;
			// The addressee box is fixed for join requests and when a named hero with a positive
			// id is given; the subject is fixed for join requests.
			bool flag = !(type == NewMailForm.TYPE_JOIN_REQUEST || (heroName != null && heroId > 0));
			this._editAddressee.setState((flag) ? EditBoxWidget.State.ENABLED : EditBoxWidget.State.DISABLED);
			flag = (type != NewMailForm.TYPE_JOIN_REQUEST);
			this._editSubject.setState((flag) ? EditBoxWidget.State.ENABLED : EditBoxWidget.State.DISABLED);
			this._heroId = heroId;
			if (heroName != null)
			{
				// Prefilled values are kept even when the box stays editable.
				this._editAddressee.EditWidget.Text = heroName;
			}
			if (subject != null)
			{
				this._editSubject.EditWidget.Text = subject;
			}
			this._editAddressee.EditWidget.setMaxChars(NewMailForm.MAX_ADDRESS_SIZE);
			this._editSubject.EditWidget.setMaxChars(NewMailForm.MAX_SUBJECT_SIZE);
			this._editMessage.EditWidget.setMaxChars((this._type == NewMailForm.TYPE_JOIN_REQUEST) ? NewMailForm.MAX_JOIN_MESSAGE_SIZE : NewMailForm.MAX_MESSAGE_SIZE);
		}

		private void _buttonHandler(ButtonWidget button)
		{
			if (button == this._btnClose)
			{
				this.Destroy();
			}
			else if (button == this._btnSend)
			{
				string message = Common.TextHelper.trim(this._editMessage.EditWidget.Text);
				string addressee = Common.TextHelper.trim(this._editAddressee.EditWidget.Text);
				string subject = Common.TextHelper.trim(this._editSubject.EditWidget.Text);
				// The trimmed message must be at least 3 characters long; for example "ok" is
				// rejected with a warning and the form stays open.
				if (message != null && message.Length > 2)
				{
					switch (this._type)
					{
						case NewMailForm.TYPE_JOIN_REQUEST:
							GroupMembershipAddJoinRequestProtocolModel request = new GroupMembershipAddJoinRequestProtocolModel();
							// For join requests the stored id is sent as the group id.
							request.groupId = this._heroId;
							request.message = message;
							NetworkClient.SendQuery("group.join", request);
							this.Destroy();
							break;

						case NewMailForm.TYPE_MAIL:

							// A positive hero id takes priority over the typed name. If the id is
							// not positive and the trimmed addressee is null, nothing is sent and
							// the form stays open.
							if (this._heroId > 0)
							{
								MailSendRequestProtocolModel mail = new MailSendRequestProtocolModel();
								mail.msgBody = message;
								mail.msgHeader = subject;
								mail.recepientHeroId = this._heroId;
								NetworkClient.SendQuery("mail.mmsg", mail);
								this.Destroy();
							}
							else if (addressee != null)
							{
								MailSendRequestProtocolModel mail = new MailSendRequestProtocolModel();
								mail.msgBody = message;
								mail.msgHeader = subject;
								mail.recepientHeroName = addressee;
								NetworkClient.SendQuery("mail.mmsg", mail);
								this.Destroy();
							}
							break;
					}
				}
				else 
				{
					Gui.MessageForm.Warning("MAIL_CREATE_TOO_SHORT", "MAIL_CREATE_TOO_SHORT_TITLE");
				}
			}
		}

		public override void OnFixedUpdate(float delta)
		{
			base.OnFixedUpdate(delta);
			// Checked on every fixed update, so the anchor follows the keyboard as it opens and
			// closes.
			if (UnityEngine.TouchScreenKeyboard.visible)
			{
				this._anchor.VertAnchor = WidgetVertAnchor.Top;
			}
			else
			{
				this._anchor.VertAnchor = WidgetVertAnchor.Center;
			}
		}
	}
}
