/*
 * Drives the in-game chat window: it binds widgets from the Chat/ChatForm layout, listens to
 * GameCore.ChatClient events, and renders messages for the current room into a message stack.
 * Typed text flows from the edit box or send button through _trySendMessage, which checks a gag
 * timer, then into _sendMessage, which routes it to a debug command, a private send for "/p name:
 * text", or a public send. Room tabs switch the client's current room and reload its history,
 * while public messages for the group or war room arriving during another room only raise tab
 * counters. One live instance is kept in a static field, and client listeners are added on
 * construction and removed on destroy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Common;
using Audio;
using System.Text.RegularExpressions;
using Logic;
using Logic.ProtocolModels;
using Chat;
using Logic.Group;

namespace Gui
{
public class ChatForm : Form, IFancyForm
{
		/// <summary>
		/// Set by Spawn and cleared in _OnDestroying, so at most one form created through Spawn is
		/// live at a time and IsChatActive reflects it.
		/// </summary>
		public static ChatForm instance = null;

		private static bool _enableLinks = true;

		private const int ROOM_COUNT = 4;
		/// <summary>
		/// Matches a slash or backslash, then "p ", a name without colons, a colon, optional
		/// whitespace and text starting with a non-space character. For "/p Bob:  hi there" group 1
		/// is "Bob" and group 2 is "hi there".
		/// </summary>
		private const string regPrivate = "^[\\\\/]{1}p ([^:]+):\\s*(\\S+[\\s\\S]*)$";

		public const uint GREY_CHAT_COLOR   = 0x888888;
		public const uint BATTLE_LINK_COLOR = 0x185278;
		public const uint PLAYER_TEAM_COLOR = 0x6BAACF;
		public const uint ENEMY_TEAM_COLOR  = 0xFD6868;

		private const string CHEAT_CMD       = "cheat";
		private const string CHEAT_ALIAS_CMD = "@";

		/// <summary>
		/// Static, so the sent-message history outlives a destroyed form and is reused by the next
		/// one; it is only filled in the editor.
		/// </summary>
		private static List<string> _sendedMessageHistory = new List<string>();
		private static int          _maxHistoryCount      = 20;
		/// <summary>
		/// -1 means no history entry is selected; _tryAddToHistory resets it on every non-empty
		/// message.
		/// </summary>
		private static int          _currHistPos          = -1;

		[Gui.BindWidget("chat_anchor")]               private AnchorWidget          _chatAnchor;
		[Gui.BindWidget("chat_main")]                 private Widget                _chatMain;				
		[Gui.BindWidget("button_hide")]               private ButtonWidget          _buttonHide;
		[Gui.BindWidget("area_hide")]                 private TouchAreaWidget       _areaHide;
		[Gui.BindWidget("button_tabs")]               private ButtonGroupWidget     _buttonTabs;
		[Gui.BindWidget("button_rglr")]               private ChatTabButton         _buttonRegular;
		[Gui.BindWidget("button_req")]                private ChatTabButton         _buttonRequest;
		[Gui.BindWidget("button_grp")]                private ChatTabButton         _buttonGroup;
		[Gui.BindWidget("button_war")]                private ChatTabButton         _buttonWar;				
		[Gui.BindWidget("button_off")]                private ButtonWidget          _buttonOff;				
		[Gui.BindWidget("msgstack")]                  private ChatStackWidget       _stackMsg;
		[Gui.BindWidget("msgarea")]                   private ScrollAreaWidget      _areaMsg;
		[Gui.BindWidget("msgscroll")]                 private ScrollBarWidget       _scrollMsg;         
		[Gui.BindWidget("image_transparency_up")]     private ImageWidget           _imageHideUp; 
		[Gui.BindWidget("image_transparency_down")]   private ImageWidget           _imageHideDown; 
		[Gui.BindWidget("editbox_send")]              private ChatEditBoxWidget     _editBoxSend;
		[Gui.BindWidget("button_send")]               private ButtonWidget          _buttonSend;
		[Gui.BindWidget("chat_main_consume")]         private Widget                _chatMainConsume;
		/// <summary>
		/// Last applied screen height difference; starting at -1 means the first OnUpdate normally
		/// sets the panel position.
		/// </summary>
		private int     _lastScreenDelta = -1;
		/// <summary>
		/// Spawned by _AddMagnifier and destroyed together with the form in _OnDestroy.
		/// </summary>
		private Magnifier _magnifierController;

		System.Action<System.Action> IFancyForm.CreateAppearEffect()
		{
			// Both effects return a closure that passes the caller's callback on to the kick
			// animation, so whoever shows or hides the form gets the callback through it.
			return callback => 
			{
				Fx_KickIn(0.5f, 1f, callback);
			};
		}
		System.Action<System.Action> IFancyForm.CreateConcealEffect()
		{
			return callback => 
			{
				Fx_KickOut(0.5f, 1f, callback);
			};			
		}

		public static ChatForm Spawn()
		{
			// Creates the form only when none is live; later calls return the same instance until
			// _OnDestroying clears it.
			if (instance == null)
			{
				instance = Widget.Spawn<ChatForm>();
			}
			return instance;
		}

		public static bool IsChatActive()
		{
			return instance != null;
		}

		public ChatForm()
		{
			
		}

		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			// The BindWidget fields are read in _OnConstructed, which needs this layout applied
			// first.
			ApplyProto("Chat/ChatForm");
		}

		protected override	void _OnConstructed()
		{
			// Each listener added below is removed in _OnDestroy with the same handler; keep both
			// lists in step when adding or dropping an event.
			base._OnConstructed();

			// Subscribe chat events
			GameCore.ChatClient.dispatcher.addEventListener(GameEvent.CHAT_CONNECTED_ROOM,         _onJoinRoom);
			GameCore.ChatClient.dispatcher.addEventListener(GameEvent.CHAT_ROOM_DISCONNECTED,        _onLeaveRoom);
			GameCore.ChatClient.dispatcher.addEventListener(GameEvent.CHAT_SEND_PUBLIC,    _onPublicMessage);
			GameCore.ChatClient.dispatcher.addEventListener(GameEvent.CHAT_SEND_PRIVATE,   _onPrivateMessage);
			GameCore.ChatClient.dispatcher.addEventListener(GameEvent.CHAT_SYSTEM_MESSAGE,           _onWarningMessage);
			GameCore.ChatClient.dispatcher.addEventListener(GameEvent.CHAT_ERROR,             _onErrorMessage);
			GameCore.ChatClient.dispatcher.addEventListener(GameEvent.CHAT_REMOVE_MESSAGE,    _onRemoveMessage);
			GameCore.ChatClient.dispatcher.addEventListener(GameEvent.CHAT_REMOVE_SET_MESSAGE,_onRemoveSetMessage);
			GameCore.ChatClient.dispatcher.addEventListener(GameEvent.CHAT_HISTORY_CLEARED,       _onHistory);
			GameCore.ChatClient.dispatcher.addEventListener(GameEvent.CHAT_GAG, _onShowGagProgress);
			
			// Init messages panel
			_stackMsg.SetArea(_areaMsg);
			// The stack is wired to its area and scrollbar before _initHistory fills it at the end
			// of this method.
			_stackMsg.SetScroll(_scrollMsg);
			
			// Subscribe widgets events
			_buttonHide.pressed         += _buttonHide_pressed;
			_areaHide.tapped            += _areaHide_tapped;
			_buttonRegular.pressed      += _buttonRegular_pressed;
			_buttonRequest.pressed      += _buttonRequest_pressed;
			_buttonGroup.pressed        += _buttonGroup_pressed;            
			_buttonWar.pressed          += _buttonWar_pressed;              
			_buttonOff.pressed          += _buttonOff_pressed;
			_scrollMsg.moved            += _scrollMsg_moved;
			// Both the edit box's done event and the send button go through _trySendMessage, so
			// the gag check applies to either.
			_editBoxSend.done           += EditWidget_done;
			_buttonSend.pressed         += _buttonSend_pressed;
			
			// Set connected icons
			_buttonRegular.Connected    = GameCore.ChatClient.isRoomConnected(ChatClient.MAIN_ROOM);
			// Tab icons start from the client's current connection state; _onJoinRoom and
			// _onLeaveRoom update them afterwards.
			_buttonRequest.Connected    = GameCore.ChatClient.isRoomConnected(ChatClient.REQUESTS_ROOM);
			_buttonGroup.Connected      = GameCore.ChatClient.isRoomConnected(ChatClient.GROUP_ROOM);
			_buttonWar.Connected        = GameCore.ChatClient.isRoomConnected(ChatClient.WAR_ROOM);

            // check whether war room is availble
            _buttonWar.Visible          = Logic.GameData.heroGroup != null && Logic.GameData.heroGroup.warInfo != null &&
                                          Logic.GameData.heroGroup.warInfo.status == 3;
            
            // The war tab shows only when the hero has a group whose war info has status 3, and
            // the group tab only when the hero's grId is positive. Both are evaluated once, at
            // construction.
            _buttonGroup.Visible        = Logic.GameData.hero.grId > 0;

			// Set active room
			ChatTabButton activeButton = _getUserRoomButton(GameCore.ChatClient.currentRoomId);
			if (activeButton != null)
			{
				_buttonTabs.PressedButtonTag = activeButton.Tag;
			}
			_initHistory(GameCore.ChatClient.getHistory());	
		}	
		
		/// <summary>
		/// Removing the magnifier here keeps the separately spawned widget from outliving the form.
		/// </summary>
		protected override	void _OnDestroy()
		{
			// Unsubscribe chat events
			GameCore.ChatClient.dispatcher.removeEventListener(GameEvent.CHAT_CONNECTED_ROOM,     _onJoinRoom);
			GameCore.ChatClient.dispatcher.removeEventListener(GameEvent.CHAT_ROOM_DISCONNECTED,    _onLeaveRoom);
			GameCore.ChatClient.dispatcher.removeEventListener(GameEvent.CHAT_SEND_PUBLIC,_onPublicMessage);
			GameCore.ChatClient.dispatcher.removeEventListener(GameEvent.CHAT_SEND_PRIVATE,_onPrivateMessage);
			GameCore.ChatClient.dispatcher.removeEventListener(GameEvent.CHAT_SYSTEM_MESSAGE,       _onWarningMessage);
			GameCore.ChatClient.dispatcher.removeEventListener(GameEvent.CHAT_ERROR,         _onErrorMessage);
			GameCore.ChatClient.dispatcher.removeEventListener(GameEvent.CHAT_REMOVE_MESSAGE,_onRemoveMessage);
			GameCore.ChatClient.dispatcher.removeEventListener(GameEvent.CHAT_REMOVE_SET_MESSAGE,_onRemoveSetMessage);
			GameCore.ChatClient.dispatcher.removeEventListener(GameEvent.CHAT_HISTORY_CLEARED,   _onHistory);
			GameCore.ChatClient.dispatcher.removeEventListener(GameEvent.CHAT_GAG, _onShowGagProgress);

			// destroy magnifier controller		
			_RemoveMagnifier();
			
			base._OnDestroy();
		}

		protected override void _OnDestroying()
		{
			base._OnDestroying();
			// Clearing the static reference lets the next Spawn build a fresh form and makes
			// IsChatActive return false.
			instance = null;
		}
			
		public override void OnUpdate(float delta)
		{
			base.OnUpdate(delta);

			// Difference between the actual screen height and the GUI height; it is scaled by
			// AvRatio below before moving the panel.
			int screenDelta = (int)GuiScreenInfo.ActualSize().y - GuiScreenInfo.Height;
			// Repositions only when the difference changes. The panel's y is the anchor height
			// minus the panel height, shifted by the scaled difference: with a 600 anchor, a 400
			// panel and no difference it sits at 200.
			if (screenDelta != _lastScreenDelta) {
				_lastScreenDelta = screenDelta;
				_chatMain.Position = new Geom2d.Vector(0, _chatAnchor.Height - _chatMain.Height - screenDelta / GuiScreenInfo.AvRatio());
			}

			// While the on-screen keyboard is up, the main panel swallows touches and the hide
			// area stops taking them, so a tap outside the panel doesn't destroy the chat during
			// typing.
			_chatMainConsume.ConsumeTouches = TouchScreenKeyboard.visible;
			_areaHide.WantTouches = !TouchScreenKeyboard.visible;
		}
		
		private void		_AddMagnifier()
		{
			// Spawns at most one magnifier; repeated calls keep the existing one.
			if(_magnifierController == null)
			{
				_magnifierController = Widget.Spawn<Magnifier>();
			}
		}

		private void		_RemoveMagnifier()
		{
			if(_magnifierController != null)
			{
				_magnifierController.Destroy();
				// Nulling the field lets _AddMagnifier spawn a new one later and makes a second
				// removal a no-op.
				_magnifierController = null;
			}
		}

		// Widgets ================
		private void _buttonHide_pressed(ButtonWidget button)
		{
			// Hiding destroys the form; Spawn has to create a new one to show the chat again.
			Destroy();	
		}
		
		private void _areaHide_tapped(TouchAreaWidget touchArea)
		{
			Destroy();	
		}

		private void _buttonRegular_pressed(ButtonWidget widget)
		{
			_changeRoom(ChatClient.MAIN_ROOM);
		}

		private void _buttonRequest_pressed(ButtonWidget widget)
		{
			_changeRoom(ChatClient.REQUESTS_ROOM);
		}

		private void _buttonGroup_pressed(ButtonWidget widget)
		{
			// Pressing the group or war tab clears that tab's counter, which _onPublicMessage
			// raises for messages in those rooms while another room is current.
			_buttonGroup.Count = 0;
			_changeRoom(ChatClient.GROUP_ROOM);
		}
		
		private void _buttonWar_pressed(ButtonWidget widget)
		{
			_buttonWar.Count = 0;
			_changeRoom(ChatClient.WAR_ROOM);
		}
			
		private void _buttonOff_pressed(ButtonWidget widget)
		{
			// The form changes nothing itself here; tab icons follow the join or leave events the
			// client dispatches.
			GameCore.ChatClient.changeCurrentRoomState();
		}

		private void _scrollMsg_moved(ScrollBarWidget widget)
		{
			// At the minimum scroll position only the lower fade image shows, at the maximum only
			// the upper one, and anywhere in between both.
			if (widget.ScrollPos == widget.MinScrollPos) 
			{
				_imageHideUp.Visible = false;
				_imageHideDown.Visible = true;
			}
			else if (widget.ScrollPos == widget.MaxScrollPos) 
			{
				_imageHideUp.Visible = true;
				_imageHideDown.Visible = false;				
			}
			else 
			{
				_imageHideUp.Visible = true;
				_imageHideDown.Visible = true;				
			}
		}
		
		private void EditWidget_done(ChatEditBoxWidget widget)
		{
			_trySendMessage();
		}

		private void _buttonSend_pressed(ButtonWidget widget)
		{
			_trySendMessage();
		}
		
		private void _trySendMessage()
		{
			// release focus from any widget inside chat window
			SetFocus(null);

			// check gag timeout
			ChatHeroCarmeInfoProtocolModel carmeInfoModel = GameCore.ChatClient.heroCarmeInfo;
			// The gag blocks sending only in a room the client reports as complained, and only
			// while timeExpireGag, in seconds, lies after the server time, which is kept in
			// milliseconds and divided by 1000. Blocked text stays in the edit box.
			if (GameCore.ChatClient.isCurrentRoomComplained() &&
				carmeInfoModel.timeExpireGag > GameCore.LogicSession.serverTimeL / 1000)
			{
				// show message	
				_showGagProgress();
			}
			else
			{
				_sendMessage();
			}
		}
		
		private void _sendMessage()
		{
			// get text
			string msg = _editBoxSend.GetMsg().Trim();

			// keep sent messages history in editor
			if (Config.Platform.Editor) {
				// In the editor every input is recorded before any checks, so debug commands land
				// in the history too.
				_tryAddToHistory(msg);
			}

			// check cheat command
			if (_processCheatCmd(msg)) {
				// Debug commands, and empty input which _processCheatCmd also reports as handled,
				// clear the box and never reach the chat server.
				_editBoxSend.ClearText();
				return;
			}

			// check hero level
			if (!Config.Platform.Editor && GameData.hero.lvl < HeroData.MIN_CHAT_LEVEL) {
				// Outside the editor, heroes below the minimum chat level get a warning and lose
				// the typed text; the editor skips this check.
				MessageForm.Warning("CHAT_NEED_HERO_LEVEL");
				_editBoxSend.ClearText();
				return;
			}

			// normal send
			if (!string.IsNullOrEmpty(msg))
			{
				// chat command
				if (msg.IndexOf("/") == 0 || msg.IndexOf("\\") == 0)
				{
					// private send                        
					if (Regex.IsMatch(msg, regPrivate))
					{
						// Only slash commands fitting regPrivate are sent; any other text starting
						// with a slash or backslash sends nothing, yet the box is still cleared
						// below.
						Match match = Regex.Match(msg, regPrivate);
						if (match.Groups.Count > 2)
						{
							string name = match.Groups[1].Value;
							// Whitespace in the private text is collapsed, but the name is used
							// exactly as captured: "/p Bob : hi" sends to "Bob " with a trailing
							// space.
							string text = ConstrainUserMessage(match.Groups[2].Value);
							
							GameCore.ChatClient.SendPrivate(name, text);
						}
					}
				}
				// message send
				else
				{                        
					string text = ConstrainUserMessage(msg);
					
					GameCore.ChatClient.SendPublic(text);
				}
				
				// clear text
				_editBoxSend.ClearText();
			}
		}

		// static
		private static string ConstrainUserMessage(string Message)
		{
			// clear spaces
			if (!string.IsNullOrEmpty(Message))
			{										
				// Trims, then collapses every whitespace run, newlines included, into one space: "
				// hi\n\n  there " becomes "hi there". Null or empty input is returned unchanged.
				Message = Message.Trim();
				Message = Regex.Replace(Message, @"\s+", @" ", RegexOptions.Singleline);
			}
			
			// return
			return Message;
		}

		/// <summary>
		/// Returns true when the input was consumed as a debug command or was empty, telling
		/// _sendMessage to stop; false lets the text go on as chat. A command is recognised when
		/// the first word is exactly "cheat" or begins with "@".
		/// </summary>
		private bool _processCheatCmd(string command)
		{
			if (string.IsNullOrEmpty(command)) {
				// Empty input counts as handled, which is how _sendMessage drops an empty send
				// after clearing the box.
				return true;
			}

			bool isCheat = false;
			string cmdName = string.Empty;
			string param = string.Empty;
			// Splits at the first space only: "cheat setprop IntProp 30" gives cmdName "cheat" and
			// param "setprop IntProp 30".
			int first_space = command.IndexOf(" ");
			cmdName = command;
			if (first_space >= 0) {
				cmdName = command.Substring(0, first_space);
				param = command.Substring(first_space + 1);
			}
			// The first word must be the cheat word itself, so "cheaters ..." stays a chat message.
			// param is everything after the first space; with no space it stays empty.
			isCheat = cmdName == CHEAT_CMD;
			if (!isCheat && cmdName.StartsWith(CHEAT_ALIAS_CMD))
			{
				// For the alias, the whole command minus its first character becomes param,
				// trimmed of spaces: "@ i" and "@i" both give "i".
				param = command.Substring(1);
				param = param.Trim(' ');
				isCheat = true;
			}

			if (isCheat) {
				// command_tokyo is the first word of param and cmdArgs the remaining words; the
				// shr and og branches read these, the others compare param directly. Consecutive
				// spaces produce empty entries.
				string[] parts = param.Split(' ');
				string command_tokyo = parts[0];
				string[] cmdArgs = parts.Skip(1).ToArray();

				if (param == "radiostop") {
					Radio.Manager.Stop();
				}
				else
				if (param == "radioinited") {
					Log.e(Radio.Manager.IsInit().ToString());
				}
				else
				if (param == "radiofree") {
					Radio.Manager.Free();
				}
				else
				if(param.StartsWith("showform") || param.StartsWith("sf")) {
					string[] parts2 = param.Split(' ');

					if (parts2 == null || parts2.Length < 2)
					{
						return false;
					}

					string s = parts2[1].Trim();
					
					// Only "wf" or "warfinish", in any letter case, does anything; other names are
					// accepted and ignored.
					switch( s.ToLower() ) {
					case "wf":
					case "warfinish":
						_cheatWarFinish();
						break;
					}
				}
				else if (param == "i") {
					// The summary goes to the log and the chat panel, and "i" is also forwarded to
					// the server as a cheat.
					string summary = GameCore.getSummaryInfo();
					Log.w(summary);
					_LogDebugMessage(summary);
					CheatHandler.SendCheat(param);
				}
				else if(command_tokyo == "shr")
				{	// parameters: 1,2
					// where the params are:
					// 1.1: type [int] (find in social manager) [NEW_SKILL | WON_IN_THE_TOURNAMENT | ACHIEVEMENT]
					// NEW_SKILL: 1.2: skillName [string]
					// WON_IN_THE_TOURNAMENT: 1.2: tournamentNum [string]
					// ACHIEVEMENT: 1.2: progress [int] | 1.3: goal [int] | 1.4: achievementName [int]
					
					SocialPublishData.ShareType type = SocialPublishData.ShareType.FINISHED_THE_TEXT_TASK;
					// for text's sake
					string[] messages = new string[]{ TextManager.Singleton.GetText("TBL_TEXT_QUEST_000002_NAME") };
						
					// The first argument is cast to the share type by its number; with no
					// arguments the default text-task type and the quest text above are used.
					// int.Parse runs before the try block, so a non-numeric type throws out of
					// this method.
					if(cmdArgs.Length > 0)
					{
						type = (SocialPublishData.ShareType)int.Parse(cmdArgs[0]);
					}
					
					try
					{
						switch(type)
						{
						case SocialPublishData.ShareType.NEW_SKILL:
							// Each listed type rebuilds messages from the arguments or from fixed
							// defaults; any other type keeps the quest text.
							messages = (cmdArgs.Length > 1) ? new string[]{cmdArgs[1], cmdArgs[1]} : new string[]{"armor", "armor"};
							if(cmdArgs.Length < 1)
							{
								_LogDebugMessage(string.Format("shared default skill {0}", messages[0]));
							}
							break;
						case SocialPublishData.ShareType.WON_IN_THE_TOURNAMENT:
							messages = (cmdArgs.Length > 1) ? new string[]{cmdArgs[1]} : new string[]{"1"};
							if(cmdArgs.Length < 1)
							{
								_LogDebugMessage(string.Format("shared default tournament {0}", messages[0]));
							}
							break;
						case SocialPublishData.ShareType.ACHIEVEMENT:
							// Needs four arguments, reordered as name, progress, goal: arguments T
							// 5 10 Hero give messages Hero, 5, 10. Fewer than four fall back to
							// the defaults.
							messages = (cmdArgs.Length > 3) ? new string[]{cmdArgs[3], cmdArgs[1], cmdArgs[2]} : new string[]{"achivName", "1", "1"};
							if(cmdArgs.Length < 3)
							{
								_LogDebugMessage(string.Format("shared default achievement {0} {1} {2}", messages[0], messages[1], messages[2]));
							}
							break;
						}
						
						SocialPublishData data = new SocialPublishData(type, messages);
						// Each result callback writes the network id and its success flag into the
						// chat panel.
						SocialApi.PublishToAll(data, delegate(SocialApi.SocialID snId, bool success)
						{
							_LogDebugMessage(string.Format("share result for {0} is {1}", snId.ToString(), success));
						});
					}
					catch(Exception ex)
					{
						// Errors while building or publishing are logged and shown in the panel
						// instead of propagating.
						Log.wtf(ex);
						_LogDebugMessage(string.Format("invalid arguments, exception: {0}, stack: {1}", ex.Message, ex.StackTrace));
					}
				}
				else if(command_tokyo == "og")
				{	// sends an Open Graph achievement message to fb (only if user is logged in); parameters: 1,2
					// where the params are:
					// 1: p [int] (for X/Y) [XX | XX-XX]
					// 2: q [int] (for X/Y) // always 1 if not specified
					// both params also could be of form XX-XX, in this case - send sequence of requests
					FacebookSocialApi fb = SocialApi.InstanceOf<FacebookSocialApi>();
					// Without a Facebook login it reports the failure and still returns true, so
					// the command text is cleared and not sent as chat.
					if(!fb.isLogin)
					{
						_LogDebugMessage("Failed to send open graph, FB is not signed in");
						return isCheat;
					}
					
					// Each argument is a number or an inclusive range A-B. "og 2-4 1-2" sends 2/1,
					// 2/2, 3/1, 3/2, 4/1, 4/2; "og 5" sends 5/1; no arguments sends 1/1. A range
					// whose end is below its start sends nothing.
					int p = 1;
					int q = 1;
					if(cmdArgs.Length > 0)
					{
						int p_begin = 0;
						int p_end = 0;
						if(cmdArgs[0].Contains('-'))
						{
							string[] rangeParts = cmdArgs[0].Split(new char[]{'-'});
							p_begin = int.Parse(rangeParts[0]);
							p_end = int.Parse(rangeParts[1]);
						}
						else
						{
							p_begin = int.Parse(cmdArgs[0]);
							p_end = p_begin;
						}
						
						int q_begin = 1;
						int q_end = 1;
						if (cmdArgs.Length > 1)
						{
							if(cmdArgs[1].Contains('-'))
							{
								string[] rangeParts = cmdArgs[1].Split(new char[]{'-'});
								q_begin = int.Parse(rangeParts[0]);
								q_end = int.Parse(rangeParts[1]);
							}
							else
							{
								q_begin = int.Parse(cmdArgs[1]);
								q_end = q_begin;
							}
						}
						
						for(int i=p_begin;i<=p_end;i++)
						{
							for(int j=q_begin;j<=q_end;j++)
							{
								fb.SendOpenGraph(SocialPublishData.ShareType.ACHIEVEMENT, string.Format("{0}/{1}", i, j));
							}
						}
					}
					else
					{
						fb.SendOpenGraph(SocialPublishData.ShareType.ACHIEVEMENT, string.Format("{0}/{1}", p, q));
					}
					
					_LogDebugMessage("open graph sended");
				}
				else if(param == "dpp")
				{	// delete player's prefs, no params
					// Clears all Unity PlayerPrefs for the app without confirmation.
					PlayerPrefs.DeleteAll();
					_LogDebugMessage("player prefs deleted successfully");
				}
				else if(param == "push")
				{
					Parse.RegisterLocalPush(10, "PM_STAMINA_RESTORED");	// 10 seconds after user minimize or close the game - local notification will be fired
					_LogDebugMessage("local push fired after 10 seconds, close/minimize the game");
				}
				else if (param.StartsWith("setprop"))	//setprop IntProp 30
				{
					string[] parts2 = param.Split(' ');
					
					// Requires exactly three words, so the value cannot contain spaces: "setprop
					// IntProp 30" sets IntProp to "30".
					if(parts2.Length == 3 && !string.IsNullOrEmpty(parts2[1]) && !string.IsNullOrEmpty(parts2[2]))
					{
						DevStateManager.Instance.SetProp(parts2[1], parts2[2]);
					}
					else
					{
						_LogDebugMessage("Invalid 'setprop' usage");
					}
				}
				else if (param.StartsWith("query"))	//query GetIntProp _HeroLevel
				{
					string[] parts2 = param.Split(' ');
					
					if(parts2.Length >= 2 && !string.IsNullOrEmpty(parts2[1]))
					{
						// Words after the query name become its arguments: "query GetIntProp
						// _HeroLevel" calls GetIntProp with one argument; with only a name the
						// array is empty.
						string[] args = new string[parts2.Length - 2];
						Array.Copy(parts2, 2, args, 0, args.Length);
						
						string result = DevStateManager.Instance.InvokeQuery(parts2[1], args);
						_LogDebugMessage(result);
					}
					else
					{
						_LogDebugMessage("Invalid 'query' usage");
					}
				}
				else if (param.StartsWith("battle"))	
				{ 
					string[] parts2 = param.Split(' ');
					if(parts2.Length >= 2 && !string.IsNullOrEmpty(parts2[1]))
					{
						int battleId = 0;
						// An unparsable or zero id skips the fetch, but the form is destroyed
						// either way once a second word exists.
						int.TryParse(parts2[1], out battleId);
						if(battleId != 0) {
							BattleHandler.getBattleFromServer(battleId);
						}
						Destroy();
					}
					else
					{
						_LogDebugMessage("Invalid 'query' usage");
					}
				}
				else
				{
					// Any other param, including the empty one from a bare "cheat", goes to the
					// server unchanged.
					CheatHandler.SendCheat(param);	
				}
			}
			
			return isCheat;
		}

		/// <summary>
		/// Shows WarFinishForm with locally built sample war data and rewards rather than a server
		/// result; it reads Logic.GameData.heroGroup.id, so the hero must have a group.
		/// </summary>
		public static void _cheatWarFinish() 
		{
			// emulate war finish event
			WarInfoData data = new WarInfoData();
			var model = new PartialGroupWarFinishedProtocolModel();
			data.rs = 1;
			data.st = 6;

			data.attackerInfo.coins = 10;
			data.attackerInfo.coinsMax = 30;
			data.attackerInfo.id = Logic.GameData.heroGroup.id;
			data.attackerInfo.name = "Test Attackers";
			data.attackerInfo.rank = 41;
			data.attackerInfo.emblem = new GroupEmblemData() {
				bg = 12,
				bgc = 3,
				cl = "rock",
				fr = 3,
				frc = 7
			};
			data.defenderInfo.coins = 30;
			data.defenderInfo.coinsMax = 40;
			data.defenderInfo.id = 10;
			data.defenderInfo.name = "Test Defenders";
			data.defenderInfo.rank = 42;
			data.defenderInfo.emblem = new GroupEmblemData() {
				bg = 26,
				cl = "rock",
				fr = 17
			};

			data.attackers.Add(new GroupWarMemberData() {
				id = 23272, 
				money = 1000, 
				loot = 4715953, 
				bonus = 100
			});
			data.defenders.Add(new GroupWarMemberData() {
				id = 7007, 
				money = 800, 
				loot = 13014309, 
				bonus = 88
			});
			
			model.money = 100;
			model.warCoins = 1000;
			model.groupBonusCoins = 666;
			model.heroBonusCoins = 300;
			model.shareReward = new SharedMessageRewardProtocolModel() {
				money = 100,
				stars = 333
			};
			model.warCoinsForSale = 200;
			model.warCoinsForSaleTime = (int)(GameCore.LogicSession.serverTimeL / 1000) + 100; // test 1 min 40 sec
			// With the values set above this condition holds, so the notification data gets the
			// sale amount and an expiry 100 seconds after the current server time.
			if (model.warCoinsForSale > 0 && model.warCoinsForSaleTime > 0) {
				// set notification in data
				GameData.notificationData.warCoinsForSaleTime = model.warCoinsForSaleTime;
				GameData.notificationData.warCoinsForSale = model.warCoinsForSale;
			}

			WarFinishForm.Show(data, model);
		}

		/// <summary>
		/// Editor only. Skips empty text and a repeat of the latest entry, and drops the oldest
		/// entry once the count exceeds _maxHistoryCount, keeping at most 20. Every non-empty call
		/// first resets the browse position.
		/// </summary>
		private void _tryAddToHistory(string msg) {
			if (!Config.Platform.Editor) {
				return;
			}
			if (string.IsNullOrEmpty(msg)) {
				return;
			}
			_currHistPos = -1;
			if (_sendedMessageHistory.Count > 0 && 
			    _sendedMessageHistory[_sendedMessageHistory.Count - 1] == msg) {
				return;
			}
			_sendedMessageHistory.Add(msg);
			if (_sendedMessageHistory.Count > _maxHistoryCount) {
				_sendedMessageHistory.RemoveAt(0);
			}
		}

		/// <summary>
		/// With nothing selected, going back selects the newest entry and going forward selects
		/// nothing. After that each step moves one entry and is clamped to the ends: with three
		/// entries, back four times gives 2, 1, 0, 0, then forward gives 1.
		/// </summary>
		private void EditWidget_history(EditWidget widget, bool next) {
			if (!Config.Platform.Editor) {
				return;
			}
			if (_sendedMessageHistory.Count == 0) {
				return;
			}
			if (_currHistPos < 0) {
				_currHistPos = next ? -1 : _sendedMessageHistory.Count - 1;
			}
			else {
				_currHistPos += next ? +1 : -1;
				// constrain
				_currHistPos = Math.Max(0, _currHistPos);
				_currHistPos = Math.Min(_sendedMessageHistory.Count - 1, _currHistPos);
			}
			if (_currHistPos >= 0 && _currHistPos < _sendedMessageHistory.Count) {
				string msg = _sendedMessageHistory[_currHistPos];
				_editBoxSend.SetText(msg);
			}
		}
		
		/// <summary>
		/// Replaces the whole stack contents with the given history, each message typed by the
		/// client, then calls ShowLast. A null list yields no history items.
		/// </summary>
		public void _initHistory(List<ChatMessage> hist)
		{
			// make data instances
			List<ChatItemData> chatItemData = new List<ChatItemData>();
			if (hist != null) {
				foreach(ChatMessage msg in hist)
				{
					uint type = GameCore.ChatClient.getMessageType(msg, false);
					chatItemData.Add(new ChatItemData(msg, type));
				}
			}
			
			// add extra message after system
			if (!GameCore.ChatClient.isConnected) {

				// When the client is not connected, a local disconnect notice stamped with the
				// server time in seconds is appended after the history, so it comes last.
				ChatMessageDataProtocolModel model = new ChatMessageDataProtocolModel();
				model.sent = (int)(GameCore.LogicSession.serverTimeL / 1000);
				model.sender = TextManager.Singleton.GetText("CHAT_SYSTEM");
				model.message = TextManager.Singleton.GetText("CHAT_ERROR_DISCONNECT");
				model.warningMessage = true;
				ChatMessage msg2 = new ChatMessage(model, false, true);
				ChatItemData item = new ChatItemData(msg2);
				chatItemData.Add(item);
			}
			
			// Without a bound stack the built items are discarded.
			if (_stackMsg != null) {
				_stackMsg.SetItems(chatItemData);
				_stackMsg.ShowLast();
			}
		}
		
		public void InsertPrivateTo(string name)
		{
			_editBoxSend.FormPrivateTo(name);
		}
		
		public void InsertPublicTo(string name)
		{
			_editBoxSend.FormPublicTo(name);
		}
		
		public void PrivateShow(int id)
		{
		}
		
		public void ShowBattle(int battleId)
		{
			// Links are governed by the static EnableLinks flag, shared by every instance; id 0 is
			// ignored. The form is destroyed before the battle is requested.
			if (_enableLinks) {
				if (battleId != 0) {
					Destroy();
					BattleHandler.getBattleFromServer(battleId, false);
				}
			}
		}

		public static void EnableLinks(bool enable)
		{
			_enableLinks = enable;
		}
		
		// Event Handlers ================
		private bool _onPublicMessage(Logic.Event evt)
		{
			ChatEvent       chatEv = evt as ChatEvent;
			if (chatEv != null)
			{
				ChatMessage message = chatEv.data as ChatMessage;
				// Shown only with a non-zero sender id, a sender name, and either battle content
				// or non-empty text. Current-room messages are appended; group and war messages
				// arriving while another room is current only raise that tab's counter; messages
				// for any other room are dropped.
				if (message != null && message.model.senderId != 0 && !string.IsNullOrEmpty(message.model.sender) && (message.isBattle() || !string.IsNullOrEmpty(message.model.message)))
				{
					if (GameCore.ChatClient.isCurrentRoom((int)message.model.userRoomId)) 
					{
						uint type = GameCore.ChatClient.getMessageType(message, false);
						ChatItemData data = new ChatItemData(message, type);
						_stackMsg.AddMessage(data, true);
					}
					else if (message.model.userRoomId == ChatClient.GROUP_ROOM)
					{
						_buttonGroup.Count++;
					}   	
					else if (message.model.userRoomId == ChatClient.WAR_ROOM)
					{
						_buttonWar.Count++;
					}
				}
			}
			
			return false;
		}
		
		private bool _onPrivateMessage(Logic.Event evt)
		{
			ChatEvent       chatEv = evt as ChatEvent;
			if (chatEv != null)
			{
				ChatMessage message = chatEv.data as ChatMessage;
				// Same filter as public messages, but private ones are shown whatever room is
				// current, typed as private, and play a sound.
				if (message != null && message.model.senderId != 0 && !string.IsNullOrEmpty(message.model.sender) && (message.isBattle() || !string.IsNullOrEmpty(message.model.message)))
				{
					uint type = GameCore.ChatClient.getMessageType(message, true);
					_stackMsg.AddMessage(new ChatItemData(message, type), true);
					SoundManager.PlaySoundCoroutine("private_chat");
				}
			}
			
			return false;
		}

		private bool _onRoomList(Logic.Event evt)
		{
			GameCore.ChatClient.SendBlackListRequest();

			return false;
		}
		
		/// <summary>
		/// Maps the four room ids to their tabs; any other id gives null, which callers check
		/// before use.
		/// </summary>
		private ChatTabButton _getUserRoomButton(int userRoomId)
		{
			switch (userRoomId)
			{
				case ChatClient.MAIN_ROOM:  return _buttonRegular;
				case ChatClient.REQUESTS_ROOM:  return _buttonRequest;
				case ChatClient.GROUP_ROOM:    return _buttonGroup;
				case ChatClient.WAR_ROOM:      return _buttonWar;
			}
			
			return null;
		}
		
		private bool _onJoinRoom(Logic.Event evt)
		{
			ChatEvent       chatEv = evt as ChatEvent;
			if (chatEv != null)
			{               
				// The room id arrives boxed as an int; unboxing requires that exact type,
				// otherwise InvalidCastException is thrown.
				int room = (int)chatEv.data;
				
				ChatTabButton button = _getUserRoomButton(room);
				
				if (button != null)
				{
					button.Connected = true;
				}
			}
			
			return false;
		}
		
		private bool _onLeaveRoom(Logic.Event evt)
		{
			ChatEvent       chatEv = evt as ChatEvent;
			if (chatEv != null)
			{
				int room = (int)chatEv.data;
				
				ChatTabButton button = _getUserRoomButton(room);
				
				if (button != null)
				{
					button.Connected = false;
					// Leaving the current room reloads its history, which also appends the
					// disconnect notice when the client reports not connected.
					if (GameCore.ChatClient.isCurrentRoom(room)) {
						_initHistory(GameCore.ChatClient.getHistory());
					}
				}
			}
			
			return false;
		}
		
		private bool _onRemoveMessage(Logic.Event evt)
		{
			ChatEvent       chatEv = evt as ChatEvent;
			if (chatEv != null)
			{
				ChatRemoveMessageResponceProtocolModel model = chatEv.data as ChatRemoveMessageResponceProtocolModel;
				// Removes one message by id here, or every message of a sender in
				// _onRemoveSetMessage, only when the event's room is the one shown, and plays the
				// system sound.
				if (model != null && GameCore.ChatClient.isCurrentRoom(model.room)) 
				{						
					_stackMsg.RemoveMessage(model.messageId);
					SoundManager.PlaySoundCoroutine("system_chat");
				}
			}
			
			return false;
		}
		
		private bool _onRemoveSetMessage(Logic.Event evt)
		{
			ChatEvent       chatEv = evt as ChatEvent;
			if (chatEv != null)
			{
				ChatRemoveMessageSetResponceProtocolModel model = chatEv.data as ChatRemoveMessageSetResponceProtocolModel;
				if (model != null && GameCore.ChatClient.isCurrentRoom(model.room)) 
				{						
					_stackMsg.RemoveMessageSet(model.sender);
					SoundManager.PlaySoundCoroutine("system_chat");
				}
			}
			
			return false;
		}
		
		private bool _onHistory(Logic.Event evt)
		{
			ChatEvent       chatEv = evt as ChatEvent;
			if (chatEv != null)
			{       
				int room = (int)chatEv.data;
				
				// Only a cleared history of the current room reloads the stack.
				if (GameCore.ChatClient.isCurrentRoom(room)) 
				{
					_initHistory(GameCore.ChatClient.getHistory());
				}
			}
			
			return false;
		}

		private bool _onWarningMessage(Logic.Event evt)
		{
			ChatEvent chatEv = evt as ChatEvent;
			if (chatEv != null)
			{
				ChatMessage message = chatEv.data as ChatMessage;
				if (message != null && GameCore.ChatClient.isCurrentRoom((int)message.model.userRoomId))
				{
					uint type = GameCore.ChatClient.getMessageType(message, false);
					_stackMsg.AddMessage(new ChatItemData(message, type), true);
					SoundManager.PlaySoundCoroutine("system_chat");
				}
			}
			
			return false;
		}
				
		private bool _onErrorMessage(Logic.Event evt)
		{
			ChatEvent chatEv = evt as ChatEvent;
			if (chatEv != null)
			{
				ChatEventErrorData      data = chatEv.data as ChatEventErrorData;
				if (data != null) 
				{
					int timestamp = (int)(GameCore.LogicSession.serverTimeL / 1000);
					string text = string.Empty;
					// Codes 1 and 4 map to connection failed, 2 to disconnect and 5 to an offline
					// private recipient; any other code leaves text empty and shows nothing.
					switch (data.code)
					{
						case 1:
						case 4:
							text = TextManager.Singleton.GetText("CHAT_ERROR_CONNECTION_FAILED");
							break;
						case 2:
							text = TextManager.Singleton.GetText("CHAT_ERROR_DISCONNECT");
							break;
						case 5:
							// user is offline
							text = TextManager.Singleton.GetText("CHAT_ERROR_PRIVATE_TO_OFFLINE");
							break;
					}
					if (!string.IsNullOrEmpty(text)) {
						ChatMessageDataProtocolModel mdl = new ChatMessageDataProtocolModel();
						mdl.sent = timestamp;
						mdl.sender = TextManager.Singleton.GetText("CHAT_SYSTEM");
						mdl.message = text;
						mdl.warningMessage = true;
						ChatMessage msg;
						// Code 5 uses the two-argument ChatMessage constructor; the others pass
						// true as a third argument, as _initHistory does for its disconnect
						// notice.
						if (data.code == 5) {
							msg = new ChatMessage(mdl, false);
						}
						else {
							msg = new ChatMessage(mdl, false, true);
						}
						ChatItemData item = new ChatItemData(msg);
						_stackMsg.AddMessage(item, true);
					} 
				}
			}
			
			return false;
		}

		private void _showGagProgress() {
			// Remaining gag time in seconds, raised to at least 60: a gag ending in 15 seconds is
			// shown as 60. It is converted to milliseconds for MakeTimeDiff, and the long cast
			// keeps that multiply out of int range limits.
			int secsLeft = GameCore.ChatClient.heroCarmeInfo.timeExpireGag - (int)(GameCore.LogicSession.serverTimeL / 1000);
			if (secsLeft < 60) {
				secsLeft = 60;
			}

			string timeStr = TextHelper.MakeTimeDiff((long)secsLeft * 1000, true, false);
			ChatMessageDataProtocolModel mdl = new ChatMessageDataProtocolModel();
			mdl.sender = TextManager.Singleton.GetText("CHAT_SYSTEM");
			mdl.warningMessage = true;
			mdl.sent = (int)(GameCore.LogicSession.serverTimeL / 1000);
			mdl.message = TextManager.Singleton.ParseAndFormat("TEXTID_CHAT_GAG_ENABLED", timeStr);
			ChatMessage msg = new ChatMessage(mdl);
			ChatItemData item = new ChatItemData(msg, 3 /*Warning*/);
			_stackMsg.AddMessage(item, true);
			
			SoundManager.PlaySoundCoroutine("system_chat");
		}

		private bool _onShowGagProgress(Logic.Event evt)
		{
			ChatEvent chatEv = evt as ChatEvent;
			
			// Here the room id is unboxed as sbyte, unlike the int used by the join, leave and
			// history handlers; the event data must be a boxed sbyte or the cast throws.
			if (chatEv != null && GameCore.ChatClient.isCurrentRoom((sbyte)chatEv.data)) 
			{				
				_showGagProgress();
			}
			
			return false;
		}
		
		private void _changeRoom(int roomId)
		{
			// getHistory takes no room argument, so it is called only after changeCurrentRoom has
			// switched rooms.
			GameCore.ChatClient.changeCurrentRoom(roomId);
			_initHistory(GameCore.ChatClient.getHistory());
		}

		// debug
		public void _LogDebugMessage(string msg)
		{
			// Adds a local system message to the panel without sending anything to the server;
			// empty text is ignored.
			if (string.IsNullOrEmpty(msg)) {
				return;
			}

			ChatMessageDataProtocolModel mdl = new ChatMessageDataProtocolModel();
			mdl.sent = (int)(GameCore.LogicSession.serverTimeL / 1000);
			mdl.sender = TextManager.Singleton.GetText("CHAT_SYSTEM");
			mdl.message = msg;
			mdl.warningMessage = true;
			ChatMessage cmsg = new ChatMessage(mdl, false);
			ChatItemData item = new ChatItemData(cmsg);
			_stackMsg.AddMessage(item, true);
		}
}
}
