using System.Collections.Generic;

namespace Gui
{
	/// <summary>
	/// The chat window's list of lines. New lines are added at the end, and the list keeps to the
	/// newest line when asked to.
	/// </summary>
	[TypeName("chat_stack")]
	public class ChatStackWidget : ScrollableStackWidget<ChatMessageWidget, ChatItemData>
	{
		public void AddMessage(ChatItemData item, bool showLast)
		{
			if (_items == null)
			{
				SetItems(new List<ChatItemData>());
			}
			_items.Add(item);
			InvalidateData();
			if (showLast)
				ShowLast();
		}

		public void RemoveMessage(int messageId)
		{
			_Remove(item => item.message.model.messageId == messageId);
		}

		/// <summary>
		/// Removes every line the sender wrote.
		/// </summary>
		public void RemoveMessageSet(string sender)
		{
			_Remove(item => item.message.model.sender == sender);
		}

		private void _Remove(System.Predicate<ChatItemData> match)
		{
			if (_items != null && _items.RemoveAll(match) > 0)
				InvalidateData();
		}
	}
}
