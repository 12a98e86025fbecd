/*
 * Keeps the friends and enemies lists in GameData in step with server responses. List responses
 * pass their entries to GameData together with the skip offset and the total. Add and remove
 * responses change one entry, using either the entry itself or a hero id. Each handler ignores a
 * missing model. handleFail shows the error for every failure, passing a skip flag set only for
 * error code 1210, then returns the base class result.
 */
using Logic.ProtocolModels;

namespace Logic
{
	public class NotesHandler : AbstractHandler
	{
		// Команды
		public const string FRIENDS = "friends";
		public const string ENEMIES = "enemies";
		public const string ADD_FRIEND = "addf";
		public const string ADD_ENEMY = "adde";
		public const string REM_FRIEND = "remf";
		public const string REM_ENEMY = "reme";

		public NotesHandler(Network.NetworkClient client)
			: base(client)
		{
			_registerHandler(FRIENDS, _handleFriends);
			_registerHandler(ENEMIES, _handleEnemies);
			_registerHandler(ADD_FRIEND, _handleAddFriend);
			_registerHandler(ADD_ENEMY, _handleAddEnemy);
			_registerHandler(REM_FRIEND, _handleRemoveFriend);
			_registerHandler(REM_ENEMY, _handleRemoveEnemy);
		}

		private void _handleFriends(NetworkEventResponse evt)
		{
			// Проверка данных
			var command = evt.GetModel<NoteListFriendsResponseProtocolModel>();
			if (command != null)
			{
				// skip and total are passed through unchanged with the entries.
				GameData.initFriendsList(command.messages,
										command.skip,
										command.total);
			}
		}

		private void _handleEnemies(NetworkEventResponse evt)
		{
			// Проверка данных
			var command = evt.GetModel<NoteListEnemiesResponseProtocolModel>();
			if (command != null)
			{
				GameData.initEnemiesList(command.messages,
										command.skip,
										command.total);
			}
		}

		private void _handleAddFriend(NetworkEventResponse evt)
		{
			// Проверка данных
			var command = evt.GetModel<NoteAddFriendResponseProtocolModel>();
			if (command != null)
			{
				GameData.addFriend(command.friend);
			}
		}

		private void _handleAddEnemy(NetworkEventResponse evt)
		{
			// Проверка данных
			var command = evt.GetModel<NoteAddEnemyResponseProtocolModel>();
			if (command != null)
			{
				GameData.addEnemy(command.enemy);
			}
		}

		private void _handleRemoveFriend(NetworkEventResponse evt)
		{
			// Проверка данных
			var command = evt.GetModel<NoteRemoveFriendResponseProtocolModel>();
			if (command != null)
			{
				GameData.removeFriend(command.friendHeroId);
			}
		}

		private void _handleRemoveEnemy(NetworkEventResponse evt)
		{
			// Проверка данных
			var command = evt.GetModel<NoteRemoveEnemyResponseProtocolModel>();
			if (command != null)
			{
				GameData.removeEnemy(command.enemyHeroId);
			}
		}

		public override bool handleFail(string cmd, string subCmd, NetworkEventResponse evt)
		{
			bool skipMessage = false;

			// A null event, or a model with any code other than 1210, leaves skipMessage false.
			if (evt != null)
			{
				// Проверка данных
				var command = evt.GetModel<ErrorResponseProtocolModel>();
				// Only error code 1210 sets skipMessage.
				skipMessage = command != null && 1210 == command.errorCode;
			}

			showError(evt, skipMessage);

			// base.handleFail runs after the error display, and its result is returned unchanged.
			return base.handleFail(cmd, subCmd, evt);
		}
	}
}
