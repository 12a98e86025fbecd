using System;
using Chat;
using Geom2d;

namespace Gui
{
	/// <summary>
	/// Actions on another player's chat line: write to them privately or publicly, watch the
	/// battle it links, complain about it or put the sender on the black list. Any tap outside a
	/// button closes it.
	/// </summary>
	public sealed class ChatMessageContextMenu : Form
	{
		public enum TextType
		{
			Default = 0,
			Own = 1,
			Enemy = 2,
			Warning = 3,
			System = 4,
			Notification = 5
		}

		[BindWidget("menu_anchor")]
		private AnchorWidget _anchor;

		[BindWidget("button_private")]
		private ButtonWidget _privateButton;

		[BindWidget("button_public")]
		private ButtonWidget _publicButton;

		[BindWidget("button_battle")]
		private ButtonWidget _battleButton;

		[BindWidget("button_complain")]
		private ButtonWidget _complainButton;

		[BindWidget("button_blacklist")]
		private ButtonWidget _blackListButton;

		private ChatMessage _message;
		private bool _beginTouchRecieved;

		public ChatMessageContextMenu()
		{
			_layer = Gui.Layer.Dialog;
			_autoSize = WidgetAutoSize.Fill;
			_consumeTouches = false;
		}

		/// <summary>
		/// Lines of the player himself and lines the client wrote have no actions.
		/// </summary>
		public static ChatMessageContextMenu Show(ChatItemData item, Vector screenPos)
		{
			var type = (TextType)item.type;
			var model = item.message.model;
			if (type == TextType.Own || type == TextType.System || type == TextType.Warning || model.senderId.GetValueOrDefault() == 0)
				return null;

			var menu = Widget.Spawn<ChatMessageContextMenu>();
			menu._Init(item.message, screenPos);
			return menu;
		}

		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			ApplyProto("Chat/ChatMessageContextMenu");
		}

		protected override void _OnConstructed()
		{
			base._OnConstructed();
			_Subscribe(_privateButton, () => { if (ChatForm.instance != null) ChatForm.instance.InsertPrivateTo(_message.model.sender); });
			_Subscribe(_publicButton, () => { if (ChatForm.instance != null) ChatForm.instance.InsertPublicTo(_message.model.sender); });
			_Subscribe(_battleButton, () => { if (ChatForm.instance != null) ChatForm.instance.ShowBattle(_message.getBattleId()); });
			_Subscribe(_complainButton, () => GameCore.ChatClient.SendComplain(_message.model.messageId.GetValueOrDefault()));
			_Subscribe(_blackListButton, () => GameCore.ChatClient.AddPlayerToBlackList(_message.model.sender));
		}

		private void _Subscribe(ButtonWidget button, Action action)
		{
			if (button != null)
				button.pressed += b =>
				{
					action();
					Destroy();
				};
		}

		private void _Init(ChatMessage message, Vector screenPos)
		{
			_message = message;
			if (_anchor != null)
				_anchor.Position = ScreenToLocal(screenPos);
			if (_battleButton != null)
				_battleButton.Visible = message.isBattle();
			if (_complainButton != null)
				_complainButton.Visible = message.model.messageId.HasValue && !GameCore.ChatClient.isCurrentRoomComplained();
		}

		public override void HandleTouch(Touch touch)
		{
			base.HandleTouch(touch);
			if (touch.type == TouchType.Begin)
				_beginTouchRecieved = true;
			// The touch that opened the menu does not close it; the next tap does.
			if (_beginTouchRecieved && touch.type == TouchType.End)
				Destroy();
		}
	}
}
