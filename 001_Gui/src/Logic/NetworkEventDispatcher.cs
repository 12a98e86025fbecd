/*
 * Routes server responses to the per-command handlers and keeps the queue of outgoing client
 * messages. Incoming responses are buffered under a lock and handled only when service runs;
 * service also checks the head message for slow replies and timeouts. Each response name is split
 * into command, subcommand and a fail flag. The command's handler runs first, then the head
 * message is completed if its name matches, subcommand update callbacks fire, and the next queued
 * message is sent. The static instance points at the dispatcher constructed last.
 */
using Gui;

namespace Logic
{
	using System;
	using System.Collections.Generic;
	using System.Text;
	using UnityEngine;
	
	using Logic.Roulette;
	using Network;
	
	public class NetworkEventDispatcher
	{
		public static NetworkEventDispatcher instance = null;
		
		private NetworkClient _client;
		
		private object _eventsLocker = new object();
		
		/// <summary>
		/// Filled by addIncomingEvent and drained by service; both touch it only under
		/// _eventsLocker.
		/// </summary>
		private List<NetworkEventResponse> _incomingCommands = new List<NetworkEventResponse>(32);
		
		/// <summary>
		/// Outgoing messages in send order; only the head is awaited, matched against responses and
		/// timed.
		/// </summary>
		private List<ClientMsg> _msgQuery = new List<ClientMsg>(32);
		
		private Dictionary<string, AbstractHandler> _eventHandlers = new Dictionary<string, AbstractHandler>();
		
		/// <summary>
		/// -1 means nothing is awaited, 0 means waiting has begun but its start time is not yet
		/// taken, and a positive value is the service time at which waiting began.
		/// </summary>
		private double _sendTime = -1;
		
		/// <summary>
		/// Seconds before the wait form appears for the head message.
		/// </summary>
		private double _forceWaitTimeout = 3.0;
		
		public NetworkEventDispatcher(NetworkClient client)
		{
			instance = this;
			this._client = client;
			// Handlers must exist before any event is processed; the constructor also enters the
			// waiting state with no start time.
			this._registerHandlers();
			startWaitSendedQuery();
		}
		
		public void startWaitSendedQuery()
		{
			_sendTime = 0;
		}
		
		public void stopWaitSendedQuery()
		{
			_sendTime = -1;
		}
		
		public bool waitingSendedQuery
		{
			
			get
			{
				return _sendTime >= 0;
			}
		} 
		
		public NetworkClient getNetworkCliet()
		{
			return _client;
		}
		
		#region Handlers

		private void _registerHandlers()
		{
			// Keys are the first part of a response name, so "conditions.buy" reaches the
			// BattleConditionsHandler; an empty or duplicate key is logged and skipped, and the
			// earlier handler stays.
			_setHandler("enter", new EnterHandler(_client));
			_setHandler("get", new GetDataHandler(_client));
			_setHandler("create", new CreateHeroHandler(_client));
			_setHandler("battle", new BattleHandler(_client));
			_setHandler("update", new UpdateHandler(_client));
			_setHandler("train", new TrainHandler(_client));
			_setHandler("points", new PointsHandler(_client));
			_setHandler("inv", new InventoryHandler(_client));
			_setHandler("change", new ChangedHandler(_client));
			_setHandler("cheat", new CheatHandler(_client));
			_setHandler("concert", new ConcertHandler(_client));
			_setHandler("group", new GroupHandler(_client));
			_setHandler("shop", new ShopHandler(_client));
			_setHandler("note", new NotesHandler(_client));
			_setHandler("mail", new MailHandler(_client));
			_setHandler("tquest", new TextQuestHandler(_client));
			_setHandler("bquest", new BattleQuestHandler(_client));
			_setHandler("rate", new RatingHandler(_client));
			_setHandler("club", new ClubHandler(_client));
			_setHandler("hint", new HintHandler(_client));
			_setHandler("iup", new UpgradeItemHandler(_client));
			_setHandler("map", new MapHandler(_client));
			_setHandler("sys", new SystemHandler(_client));
			_setHandler("conditions", new BattleConditionsHandler(_client));
			_setHandler("m3", new Match3Handler(_client));
			_setHandler("colls", new CollectionsHandler(_client));
			_setHandler("aquest", new TaskQuestHandler(_client));
			_setHandler("promo", new PromoEventHandler(_client));
			_setHandler("war", new GroupWarHandler(_client));
			_setHandler("gclub", new GroupClubHandler(_client));
			_setHandler("car", new CarsHandler(_client));
			_setHandler("atom", new AtomicGameHandler(_client));
			_setHandler("dng", new DungeonHandler(_client));
			_setHandler("pvp", new PVPHandler(_client));
			_setHandler("mrlt", RouletteModel.CreateNetworkHandler(_client));
			_setHandler("achv", new AchievementsHandler(_client));
			_setHandler("scf", new StemCellsHandler(_client));
			_setHandler("soff", new SpecialOfferHandler(_client));
			_setHandler("tote", new ToteHandler(_client));
		}

		private void _setHandler(string cmdType, AbstractHandler handler)
		{
			if (_eventHandlers == null)
			{
				Log.e ("Network event handler container is null");
				return;
			}
			if (String.IsNullOrEmpty(cmdType))
			{
				Log.e ("Network event handler command is empty");
				return;
			}
			if (_eventHandlers.ContainsKey(cmdType))
			{
				Log.e ("Network event handler '{0}' allredy exist", cmdType);
				return;
			}
			_eventHandlers.Add(cmdType, handler);
		}
		
		/// <summary>
		/// Returns null after logging for an empty or unknown command, so callers must check the
		/// result.
		/// </summary>
		public AbstractHandler getHandler(string cmdType)
		{
			if (_eventHandlers == null)
			{
				Log.e ("Network event handler container is null");
				return null;
			}
			if (string.IsNullOrEmpty(cmdType)) {
				Log.e ("Network event handler command is empty");
				return null;
			}
			AbstractHandler result = null;
			if (!_eventHandlers.TryGetValue(cmdType, out result))
			{
				Log.e ("Network event handler '{0}' not found", cmdType);
				return null;					
			}
			return result;
		}
		
		/// <summary>
		/// Splits cmd like an incoming response name, so "atom.info" attaches the callback to the
		/// "info" subcommand of the atom handler; returns null when the command is unknown or the
		/// owner already has a callback there.
		/// </summary>
		public AbstractHandler registerCommandUpdateHandler(string cmd, object owner, AbstractHandler.updateDelegate handler)
		{
			if (string.IsNullOrEmpty(cmd))
			{
				Log.e ("Register command must not be empty");
				return null;
			}
			string mCmd, sCmd;
			_splitCommand(cmd, out mCmd, out sCmd);
			AbstractHandler mHandler = getHandler(mCmd);
			if (mHandler == null)
			{
				Log.e ("Command handler {0} not found", cmd);
				return null;
			}
			if (!mHandler.registerSubcommandUpdateHandler(sCmd, owner, handler))
			{
				return null;
			}
			return mHandler;
		}
		
		public void unregisterSubcommandUpdates(object owner)
		{
			if (owner == null || _eventHandlers == null)
			{
				return;
			}
			foreach(var handlerKeyValue in _eventHandlers)
			{
				if (handlerKeyValue.Value != null)
				{
					handlerKeyValue.Value.unregisterSubcommandUpdates(owner);
				}
			}
		}
		
		public void clearSubcommandUpdates()
		{
			if (_eventHandlers == null)
			{
				return;
			}
			foreach(var handlerKeyValue in _eventHandlers)
			{
				if (handlerKeyValue.Value != null)
				{
					handlerKeyValue.Value.clearSubcommandUpdates();
				}
			}
		}

		//===========

		private string _getCommand(string[] commands, int start, int end)
		{
			// Joins commands[start..end] with dots, and any bad index or a start after end gives
			// an empty string; for example {"a","b","c"} with 1 and 2 gives "b.c".
			if (commands == null || start < 0 || commands.Length <= start || end < 0 || commands.Length <= end || start > end)
			{
				return string.Empty;
			}

			if (start == end)
			{
				return commands[start];
			}

			var result = new StringBuilder();
			for (int i = start; i <= end; i++)
			{
				result.Append(commands[i]);
				if (i < end)
				{
					result.Append(".");
				}
			}
			return result.ToString();
		}
		
		public void addIncomingEvent(NetworkEventResponse evt)
		{
			if (evt == null)
			{
				return;
			}
			lock(_eventsLocker)
			{
				_incomingCommands.Add(evt);
			}
		}

		public void addIncomingEvent(string cmd, object rawDataObj)
		{
			// An empty name is dropped before any response object is created.
			if (string.IsNullOrEmpty(cmd))
			{
				return;
			}
			NetworkEventResponse evtResponse = new NetworkEventResponse(cmd, rawDataObj);
			addIncomingEvent(evtResponse);
		}
		
		private bool _splitCommand(string cmd, out string mainCmd, out string subCmd)
		{
			mainCmd = string.Empty;
			subCmd = string.Empty;

			bool isFail = false;
			string[] commands = cmd.Split (new char[]{'.'});
			int cnt = commands.Length;
			// A trailing "fail" part marks a failure and is left out of the subcommand:
			// "inv.buy.fail" gives "inv", "buy" and true, "a.b.c" gives "a" and "b.c", and "fail"
			// alone gives two empty strings.
			if(cnt >= 1 && commands[cnt-1] == "fail")
			{
				// Fail case
				isFail = true;
				cnt--;
			}

			mainCmd = cnt >= 1 ? _getCommand(commands, 0, 0) : string.Empty;
			subCmd = cnt >= 2 ?  _getCommand(commands, 1, cnt - 1) : string.Empty;
			return isFail;
		}

		private void _handleEvent(NetworkEventResponse _event)
		{

			if (_event == null || string.IsNullOrEmpty(_event.cmd))
			{
				return;
			}
			string cmd, subCmd;
			bool isFail = _splitCommand(_event.cmd, out cmd, out subCmd);

			// Hides the wait form that the timeout check shows under the same "send:" key for this
			// command.
			WaitForm.hide ("send:" + cmd + (string.IsNullOrEmpty(subCmd) ? "" : "." + subCmd));

			// Change notifications carried in the response are applied before the command handler
			// runs.
			_tryProcessChangeNotifications(_event);

			AbstractHandler handler = getHandler(cmd);
			// An exception from a handler is logged here, so the queue steps below still run.
			try
			{
				if (handler != null)
				{
					if (isFail)
						handler.handleFail(cmd, subCmd, _event);
					else
						handler.handle(cmd, subCmd, _event);
				}
				else
				{
					Log.e ("Unhandled command cmd = {0}", _event.cmd);
				}
			}
			catch (Exception ex)
			{
				Log.wtf(string.Format("Exception while handle command {0}", _event.cmd), ex);
			}

			string fullCmd = cmd;
			if (string.IsNullOrEmpty(subCmd) == false)
				fullCmd += "." + subCmd;

			// Only the head message is completed, and only when its name equals the response's
			// command plus subcommand; a response for any other command leaves the queue
			// unchanged.
			ClientMsg clMsg = _popMsg(fullCmd);
			if (clMsg != null) 
			{
				clMsg.response = _event;
				clMsg.dispatchEvent(isFail?NetworkQueryEvent.State.fail : NetworkQueryEvent.State.success);
			}
			
			if (handler != null)
			{
				// Update callbacks run after the message's own listeners have been notified.
				handler.notyfyUpdateHandlers (subCmd);
			}
			//send next msg
			_sendNext();
		}
		
		#endregion
		
		/// <summary>
		/// The message is sent immediately if it is at the head; otherwise it is sent once the
		/// requests ahead of it are answered or time out.
		/// </summary>
		public void pushMsg(ClientMsg msg)
		{
			_msgQuery.Add(msg);
			_sendNext();
		}
		
		private ClientMsg _popMsg(string msg)
		{
			if (_msgQuery.Count == 0)
			{
				return null;
			}
			var resultMsg = _msgQuery[0];
			// Compares only the head; a null head is never popped here.
			if (resultMsg != null && resultMsg.msg == msg)
			{
				_msgQuery.RemoveAt(0);
				return resultMsg;
			}
			return null;
		}
		
		private bool _sendNext()
		{
			if (_msgQuery.Count == 0)
			{
				return false;
			}
			var nextMessage = _msgQuery[0];
			// A successful send resets the wait state to 0, so the next service call stamps a
			// fresh start time; a failed send leaves the message queued and the timer unchanged.
			if (nextMessage != null && nextMessage.send ())
			{
				this.startWaitSendedQuery ();
				return true;
			}
			return false;
		}

		private void _tryProcessChangeNotifications(NetworkEventResponse evt)
		{
			if (ChangedHandler.instance == null)
			{
				return;
			}
			ChangedHandler.instance.handlePartialNotificationChanges (evt);
		}
		
		public void service(double deltaTime, double time)
		{
			_processIncomingCommands();
			_processSendedQueryTimeouts (time);
		}
		
		#region private
		private void _processIncomingCommands()
		{
			// Events are handled while the lock is held, so addIncomingEvent calls from other
			// threads block until the whole batch is done.
			lock(_eventsLocker)
			{
				if (_incomingCommands.Count > 0)
				{
					foreach(var evt in _incomingCommands)
					{
						this._handleEvent(evt);
					}
					_incomingCommands.Clear();
				}
			}

		}
		
		private void _processSendedQueryTimeouts(double time)
		{
			if (!waitingSendedQuery || _msgQuery.Count == 0)
			{
				return;
			}
			
			// The first service call after a send takes its own time as the wait start.
			if (_sendTime == 0)
			{
				_sendTime = time;
			}
			var msg = _msgQuery[0];
			// A null head is discarded and the next message is sent at once.
			if (msg == null)
			{
				Log.e ("Alarm! Null client message in query");
				_msgQuery.RemoveAt(0);
				_sendNext();
				return;
			}

			// With the 3 second default, a head message whose wait started at time 10 shows the
			// wait form from time 13, once per message.
			if (!msg.showProgress && time - _sendTime >= _forceWaitTimeout)
			{
				msg.showProgress = true;
				Gui.WaitForm.show ("send:" + msg.msg, msg.timeout);
			}

			// A timeout of zero or less waits indefinitely; otherwise, with timeout 10 and start
			// 10, the message is removed at time 20, its listeners get timeout and the next
			// message is sent.
			if (msg.timeout > 0 && (time - _sendTime >= msg.timeout))
			{
				_msgQuery.RemoveAt(0);
				msg.dispatchEvent(NetworkQueryEvent.State.timeout);
				_sendNext();
			}
		}
		#endregion
		
		internal void clear()
		{
			// Stops waiting before clearing, so the timeout check does nothing until a new message
			// is sent.
			stopWaitSendedQuery();
			lock(_eventsLocker)
			{
				_incomingCommands.Clear();
			}
			foreach (var msg in _msgQuery)
			{
				msg.clearHandlers ();
			}
			_msgQuery.Clear();
			clearSubcommandUpdates();
			WaitForm.clearWaiters();
		}
		
	}
}
