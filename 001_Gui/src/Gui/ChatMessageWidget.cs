/*
 * Renders one chat item as a single formatted line and sizes the item to fit. Init builds the
 * text, measures it at the widget's width, and stores that size in the item data and the label.
 * The touch area, when bound, opens the message's context menu at the tap position.
 */
using System;
using Chat;
using Common;
using Geom2d;

namespace Gui
{
	/// <summary>
	/// One chat line: time, sender and text, coloured by the kind of line. Its height follows its
	/// text. Tapping another player's line opens the actions for it.
	/// </summary>
	[TypeName("chat_message")]
	public class ChatMessageWidget : ScrollableItemWidget
	{
		[BindWidget("label_text")]
		private TextWidget _text;

		[BindWidget("touch_area")]
		private TouchAreaWidget _touch;

		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			ApplyProto("Chat/ChatMessageWidget");
		}

		protected override void _OnConstructed()
		{
			base._OnConstructed();
			if (_touch != null)
				_touch.tapped += area => _ShowMenu(area.LastTouchPos);
		}

		public override void OnSelect()
		{
		}

		public override void Init(ScrollableItemData data, bool fullShow)
		{
			base.Init(data, fullShow);

			var item = data as ChatItemData;
			if (item == null || _text == null)
				return;

			_text.Text = _BuildText(item);
			// The item is sized to the full width and the measured text height, so lines of
			// different lengths get different heights.
			float height = _text.GetActualSize(Width).Height;
			item.SetCurSize(new Size(Width, height));
			_text.Height = height;
		}

		private static string _BuildText(ChatItemData item)
		{
			var model = item.message.model;
			string time = string.Empty;
			// sent is multiplied by 1000 before UnixTimeToDateTime, converted to local time and
			// shown as hours and minutes, for example "[14:05] ".
			if (model.sent.HasValue)
				time = "[" + Logic.LogicSession.UnixTimeToDateTime(model.sent.Value * 1000.0).ToLocalTime().ToString("HH:mm") + "] ";

			string sender = model.sender ?? string.Empty;
			// A non-public message with a receiver name shows as "sender > receiver".
			if (model.publicMessage == false && !string.IsNullOrEmpty(model.toName))
				sender += " > " + model.toName;

			// Battle messages show a localized link text in place of their own text.
			string text = item.message.isBattle()
				? TextManager.Singleton.GetText("CHAT_BATTLE_LINK")
				: model.message;

			string line = time + FormattedText.getBold(sender) + ": " + text;
			// The item type picks the colour. System and Warning share grey, and any other type
			// stays uncoloured.
			switch ((ChatMessageContextMenu.TextType)item.type)
			{
				case ChatMessageContextMenu.TextType.Own:
					return FormattedText.getColored(line, ChatForm.PLAYER_TEAM_COLOR);
				case ChatMessageContextMenu.TextType.Enemy:
					return FormattedText.getColored(line, ChatForm.ENEMY_TEAM_COLOR);
				case ChatMessageContextMenu.TextType.Notification:
					return FormattedText.getColored(line, ChatForm.BATTLE_LINK_COLOR);
				case ChatMessageContextMenu.TextType.System:
				case ChatMessageContextMenu.TextType.Warning:
					return FormattedText.getColored(line, ChatForm.GREY_CHAT_COLOR);
				default:
					return line;
			}
		}

		private void _ShowMenu(Vector screenPos)
		{
			var item = _data as ChatItemData;
			if (item != null)
				ChatMessageContextMenu.Show(item, screenPos);
		}
	}
}
