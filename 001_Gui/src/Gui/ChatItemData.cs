using Chat;

namespace Gui
{
	/// <summary>
	/// One line of the chat window: the message and how it is shown (a
	/// ChatMessageContextMenu.TextType); messages made by the client itself are system lines.
	/// </summary>
	public class ChatItemData : ScrollableItemData
	{
		public readonly ChatMessage message;
		public readonly uint type;

		public ChatItemData(ChatMessage message) : this(message, (uint)ChatMessageContextMenu.TextType.System)
		{
		}

		public ChatItemData(ChatMessage message, uint type)
		{
			this.message = message;
			this.type = type;
		}
	}
}
