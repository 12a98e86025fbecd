/*
 * Shows the newest chat message as a one-line preview in a bar and lights an icon when a message
 * arrives while the chat form is not active. On construction it registers four chat-client event
 * handlers and seeds the preview from stored history. On destruction it removes the same four
 * handlers. Qualifying message text is handed to the chatFlow widget to animate. The history scan
 * and the public-message path skip battle and notification messages, but private messages are
 * shown without that filter. Pressing the chat button hides the icon and spawns the chat form.
 */
using UnityEngine;
using Chat;
using Logic;
using System.Collections.Generic;

namespace Gui
{
	[TypeName("chat_bar")]
	public sealed class ChatBarWidget : AnchorWidget
	{
		[BindWidget("new_msg")]
		private ImageWidget newMessageIcon;
		
		[BindWidget("button_chat")]
		private ButtonWidget chatButton;

		[BindWidget("chatFlow")]
		private ChatFlowWidget chatFlow;
		
		
		protected override void _ConstructHierarchy () 
		{
			base._ConstructHierarchy ();
			ApplyProto ("Chat/ChatBarWidget");
		}

		
		protected override void _OnConstructed ()
		{					
			base._OnConstructed ();

			chatButton.pressed += HandleChatButtonPress;

			GameCore.ChatClient.dispatcher.addEventListener(Chat.GlobalChatEvents.CHAT_HISTORY, HandleChatHistory);
			GameCore.ChatClient.dispatcher.addEventListener(Chat.GlobalChatEvents.CHAT_MESSAGE_ANY, HandlePublicMessage);
			GameCore.ChatClient.dispatcher.addEventListener(Chat.GlobalChatEvents.CHAT_CLAN_MESSAGE, HandlePublicMessage);
			GameCore.ChatClient.dispatcher.addEventListener(Chat.GlobalChatEvents.CHAT_PRIVATE_MESSAGE, HandlePrivateMessage);

			// Seeds the preview from stored history so the bar is not empty until the next event
			// arrives.
			DisplayLastMessage ();
		}
		

		protected override void _OnDestroy ()
		{
			// Each handler added in _OnConstructed is removed here, so the dispatcher keeps none
			// of this widget's handlers after destruction.
			GameCore.ChatClient.dispatcher.removeEventListener(Chat.GlobalChatEvents.CHAT_HISTORY, HandleChatHistory);
			GameCore.ChatClient.dispatcher.removeEventListener(Chat.GlobalChatEvents.CHAT_PRIVATE_MESSAGE, HandlePrivateMessage);
			GameCore.ChatClient.dispatcher.removeEventListener(Chat.GlobalChatEvents.CHAT_CLAN_MESSAGE, HandlePublicMessage);
			GameCore.ChatClient.dispatcher.removeEventListener(Chat.GlobalChatEvents.CHAT_MESSAGE_ANY, HandlePublicMessage);
			base._OnDestroy ();
		}
		

		private void DisplayMessage(ChatMessage message)
		{
			// A null message or a message without a model is silently skipped.
			if (message != null && message.model != null)
			{
				chatFlow.Enqueue(message.model.message);
			}
		}

		private void DisplayLastMessage()
		{
			ChatClient cc = GameCore.ChatClient;
			if(cc != null)
			{
				List<ChatMessage> history = cc.getHistory();
				if(history != null)
				{
					ChatMessage lastMessage = null;
					
					// The loop condition stops at the first match from the end; with five entries
					// whose last two are battle messages, indices 4 and 3 are skipped and index 2
					// is shown.
					for(int i = history.Count - 1; lastMessage == null && i > -1; i--)
					{
						ChatMessage hm = history[i];
						if(!hm.isBattle() && !hm.isNotification())
						{
							lastMessage = hm;
						}
					}

					if(lastMessage != null)
					{					
				    	DisplayMessage(lastMessage);
					}
				}
			}
		}

		private bool HandleChatHistory(Logic.Event event_)
		{
			Chat.ChatEvent chatEvent = event_ as Chat.ChatEvent;
			if (chatEvent != null)
			{
				// For history events the data is unboxed to an int room id, so only refreshes for
				// the current room touch the preview.
				int roomID = (int)chatEvent.data;

				if (GameCore.ChatClient.isCurrentRoom(roomID))
				{
					DisplayLastMessage();
				}
			}
			
			return false;
		}

		private bool HandlePublicMessage(Logic.Event evt)
		{
			Chat.ChatEvent chatEvent = evt as Chat.ChatEvent;
			if (chatEvent != null)
			{
				ChatMessage chatMessage = chatEvent.data as ChatMessage;
		
				if (!chatMessage.isBattle() && !chatMessage.isNotification())
				{
					DisplayMessage(chatMessage);
				}

				// This check sits outside the filter above, so battle and notification messages
				// still light the icon.
				if(!ChatForm.IsChatActive())
				{
					newMessageIcon.Visible = true;
				}
			}

			return false;
		}


		private bool HandlePrivateMessage (Logic.Event evt)
		{
			Chat.ChatEvent chatEvent = evt as Chat.ChatEvent;

			if (chatEvent != null)
			{
				ChatMessage chatMessage = chatEvent.data as ChatMessage;
		
				// Unlike public messages, private ones skip the battle/notification filter.
				DisplayMessage (chatMessage);

				if(!ChatForm.IsChatActive())
				{
					newMessageIcon.Visible = true;
				}
			}
			
			return false;
		}

		private void HandleChatButtonPress(ButtonWidget button)
		{
			newMessageIcon.Visible = false;

			ChatForm.Spawn();
		}
	}
}
