/*
 * Handles mail responses: the mail list, a confirmation for a sent message, and the list, pop and
 * count of important mail. The important-mail count is kept in GameData.importantMailCount and is
 * written by three handlers. Each of those handlers then calls StudioForm.InvalidateForm so an
 * open studio form redraws. Loading the regular mail list ends with a mail.imc count query, whose
 * answer feeds _handleImportantCount. Any failure shows an error before the base failure handling
 * runs.
 */
using Logic.ProtocolModels;

namespace Logic
{
	public class MailHandler : AbstractHandler
	{
		//Команды
		public const string LIST = "mails";
		public const string NEW_MESSAGE = "mmsg";
		public const string LIST_IMPORTANT_MAIL = "iml";
		public const string POP_IMPORTANT_MAIL = "imp";
		public const string COUNT_IMPORTANT_MAIL = "imc";

		//********************************************************************
		// Создать обработчик протокола
		//********************************************************************
		public MailHandler(Network.NetworkClient client)
			: base(client)
		{
			_registerHandler(LIST, _handleMailList);
			_registerHandler(NEW_MESSAGE, _handleNewMessage);
			_registerHandler(LIST_IMPORTANT_MAIL, _handleImportantList);
			_registerHandler(POP_IMPORTANT_MAIL, _handleImportantPop);
			_registerHandler(COUNT_IMPORTANT_MAIL, _handleImportantCount);

			_registerFailHandler(NEW_MESSAGE, _handleNewMessageFail);
		}

		//********************************************************************
		// Обработать список писем
		//********************************************************************
		private void _handleMailList(NetworkEventResponse evt)
		{
			var command = evt.GetModel<MailListResponseProtocolModel>();
			if (command != null)
			{
				GameData.initMailList(command.messages, command.total, command.lastTimeMailRead);
			}

			// Sent even when the list model is missing, so the important-mail count is refreshed
			// after every list response.
			GameCore.NetworkClient.SendQuery("mail.imc", null);
		}

		//********************************************************************
		// Отправили новое сообщение
		//********************************************************************
		private void _handleNewMessage(NetworkEventResponse evt)
		{
			Gui.MessageForm.Success("MAIL_SEND_SUCCES", "MAIL_SEND_SUCCES_TITLE");
		}

		private void _handleImportantList(NetworkEventResponse evt)
		{
			var command = evt.GetModel<MailListImportantResponseProtocolModel>();
			if (command != null)
			{
				GameData.initImportantMailList(command.messages);
				// The count comes from the response, not from the number of messages in the list.
				GameData.importantMailCount = command.count;
				//вдруг открыта форма, которая подписана 
				Gui.StudioForm.InvalidateForm();
			}
		}
		
		private void _handleImportantPop(NetworkEventResponse evt)
		{
			// Decrements locally without reading the response, so the count follows each pop until
			// the next count or list response overwrites it.
			GameData.importantMailCount--;
			Gui.StudioForm.InvalidateForm();
		}

		private void _handleImportantCount(NetworkEventResponse evt)
		{
			var command = evt.GetModel<MailCountImportantResponseProtocolModel>();
			if (command != null)
			{
				// Sound and notification fire only when the count grew. With a stored 2, a
				// received 3 rings the bell, while a received 2 or 1 is only stored.
				if (command.total > GameData.importantMailCount)
				{
					// Проигрывание звука колокольчика
					Audio.SoundManager.PlaySoundCoroutine("mail_message");

					GameData.notificationData.sendNotification("mail");
				}
				GameData.importantMailCount = command.total;
				//вдруг открыта форма, которая подписана 
				Gui.StudioForm.InvalidateForm();
			}
		}

		private void _handleNewMessageFail(NetworkEventResponse evt, string msg, eErrors code)
		{
		}

		public override bool handleFail(string cmd, string subCmd, NetworkEventResponse evt)
		{
			// The error is shown for every failed command; then the base class result is returned
			// unchanged.
			showError(evt);
			return base.handleFail(cmd, subCmd, evt);
		}
	}
}
