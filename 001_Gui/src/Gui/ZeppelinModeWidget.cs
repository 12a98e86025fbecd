/*
 * Shows the state of one concert: its name, team size, count, countdown and hero portrait, plus a
 * button whose label and action follow the concert's status. init registers a listener on the
 * ConcertData, so every data change recomputes requirements, status, ticket state and the timer.
 * The server-time event re-runs SetStatus and the timer on each tick. SetStatus reports a status
 * change to the owner's callback and refreshes the button and portrait. Once the start time has
 * passed, it forces IN_PROGRESS and fires the started callback. _OnDestroy drops both callbacks,
 * the listener and the server-time subscription.
 */
using System;
using Common;
using static GameCore;
using GameUtils;
using Logic;
using Logic.ProtocolModels;

namespace Gui
{
	[TypeName("zepp_mode_widget")]
	public class ZeppelinModeWidget : Widget
	{
		/// <summary>
		/// Status codes for _status; NONE is the value before the first SetStatus.
		/// </summary>
		public const int NONE = -1;
		public const int AVAILABLE = 0;
		public const int DISABLED = 1;
		public const int REGISTERED = 2;
		public const int IN_PROGRESS = 3;
		public const int COMPLETED = 4;
		public const int CANCELED = 5;
		
		[BindWidget("mode")]
		private SwitchWidget _switchMode;
		[BindWidget("label_normal_name")]
		private TextWidget _lblNormalName;
		[BindWidget("label_normal_number")]
		private TextWidget _lblNormalNumber;
		[BindWidget("label_normal_time")]
		private TextWidget _lblNormalTime;
		[BindWidget("no_avail_text")]
		private TextWidget _lblNoAvailText;
		[BindWidget("portrait")]
		private HeroPortraitWidget _heroPortrait;
		[BindWidget("button_enter")]
		private ButtonWidget _btnRegister;
		[BindWidget("image_normal_number")]
		private ImageWidget _imgNormalNumber;
		[BindWidget("label_results_name")]
		private TextWidget _lblResultsName;
		[BindWidget("label_results_number")]
		private TextWidget _lblResultsNumber;
		[BindWidget("image_results_number")]
		private ImageWidget _imgResultsNumber;

		//-------------------------------------------

		private ConcertData _data;
		/// <summary>
		/// The owner's callbacks passed to init; each is null-checked before it is called.
		/// </summary>
		private Action _notifyStarted;
		private Action _notifyStatusChanged;
		private bool _player_in_concert;
		/// <summary>
		/// Cleared in init and _OnDestroy, so only the current concert is being listened to.
		/// </summary>
		protected AbstractDataChangeNotifier _dataNotifier = new AbstractDataChangeNotifier();
		public ZeppelinModeWidget()
		{
		}
		
		//private 
		private int _status = NONE;
		
		//interface
		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			ApplyProto("Concerts/Zeppelins/ZeppelinModeWidget");
		}
		
		protected override void _OnConstructed()
		{
			base._OnConstructed();
			_btnRegister.pressed += _buttonHandler;
			_showPortrait(false);
			_switchMode.Switch("normal");
			Logic.LogicSession.serverTimeEvent += onServerTime;
		}
		
		private void _showPortrait(bool bShow)
		{
			// Returns early when visibility is unchanged, so the portrait is not cleared and
			// reloaded on every refresh.
			if (_heroPortrait.Visible == bShow)
				return;
			
			_heroPortrait.clear();
			_heroPortrait.Visible = bShow;
			if(bShow)
			{
				_heroPortrait.setPortraitData(GameData.hero, -1, false);
			}
		}
		
		protected override void _OnDestroy()
		{
			_dataNotifier.clearAllData();
			_data = null;
			_notifyStarted = null;
			_notifyStatusChanged = null;
			Logic.LogicSession.serverTimeEvent -= onServerTime;
			base._OnDestroy();
		}
		
		public ConcertData getData()
		{
			return _data;
		}
		
		public void setMode(string state)
		{
			_switchMode.Switch(state);
		}
		
		public void init(ConcertData data, Action startedHandler, Action statusChangedHandler)
		{
			_dataNotifier.clearAllData();
			
			_notifyStarted = startedHandler;
			_notifyStatusChanged = statusChangedHandler;
			
			_data = data;
			// Requirements are updated before status because _updateConcertStatus reads the pst
			// that updateRequirements writes.
			_dataNotifier.addDataToListen(_data, delegate(Event evt) {
				_lblNormalName.Text = TextManager.Singleton.GetText(_data.proto.name);
				// The frame is the team size minus one, so a team of 4 shows frame 3.
				_imgNormalNumber.ImageFrame = (uint)(_data.proto.team - 1);
				
				_lblResultsName.Text = TextManager.Singleton.GetText(_data.proto.name);
				_imgResultsNumber.ImageFrame = (uint)(_data.proto.team - 1);
				
				updateRequirements();
				_updateConcertStatus();
				updateTickets(GameData.hero.getAvailableTicketsCount());
				_updateTimer();
				
				if(_data.noAvail())
				{
				    _btnRegister.Visible = false;
                    _lblNoAvailText.Visible = true; 
				}
				else
				{
				    _btnRegister.Visible = true;
                    _lblNoAvailText.Visible = false; 
				}
				
				return false;
			}, true);
		}
		
		//Fake client method to update player state (Normally we check concerts only when request received)
		private void updateRequirements()
		{
			HeroData hero = GameData.hero;
			Tournament tournament = (_data != null) ? _data.proto : null;
			if (tournament == null)
				return;
			
			// A "reg" state is left as it is; any other state becomes "dis" when checkReq returns
			// nonzero, otherwise "av".
			if(_data.pst != "reg") // registered concert is always available
			{
			    string newState = "av";
			    if(tournament.checkReq(hero, _data) != 0)
			    {
					newState = "dis";			
			    }
			    _data.pst = newState;
			}
		}
		
		private void _updateConcertStatus()
		{
			if (_data == null)
			{
				SetStatus(DISABLED);
				return;
			}
			
			
			string pst = _data.pst;
			// When stm is at or below the concert cooldown time, the status is worked out as
			// "dis". Only the local copy changes; _data.pst keeps its value.
			if(_data.stm <= GameData.getConcertCooldownTime())
			{
			    pst = "dis";
			}
			// True only when the player is registered and st is 0, 1 or 2. The local pst is used
			// here, so the cooldown override clears it.
			_player_in_concert = pst == "reg" && !(_data.st > 2);
		    
			
			// st 0 or 1 takes its status from pst, 2 gives IN_PROGRESS, 3 gives COMPLETED, and 4
			// or 5 give CANCELED. Any other value calls no SetStatus.
			switch(_data.st) // tournament status
			{
				case 0:
				case 1://unknown
				    if(pst == "reg") 
					{
						SetStatus(REGISTERED);
					} 
					else if(pst == "dis") 
		            {
		                SetStatus(DISABLED);
		            }
					else
					{
						SetStatus(AVAILABLE);
					}
				    // This checks _data.pst rather than the local copy, so the push is registered
				    // even in the cooldown case. The delay is stm (seconds) minus server time in
				    // ms divided by 1000: stm 1000 at server time 940000 gives 60 seconds.
				    if(_data.pst == "reg")
				    {
				        //register push
				        int pushSeconds = System.Convert.ToInt32(_data.stm - GameCore.LogicSession.serverTimeL / 1000);
				        Parse.RegisterLocalPush(pushSeconds, "PM_TOURNAMENT_FINISHED");
				    }
				break;
				case 2://progress
				    SetStatus(IN_PROGRESS);
				break;
				case 4://complete
				case 5://canceled
				    SetStatus(CANCELED);
				break;
				case 3://reported
				    SetStatus(COMPLETED);
				break;
			}
			
			_lblNormalNumber.Text = _data.tc.ToString();
			_lblResultsNumber.Text = _data.tc.ToString();
		}
		
		private void SetStatus(int status)
		{
			bool needStart = false;
			// The start check can replace the requested status with IN_PROGRESS.
			status = _checkStartStatus(status, out needStart);
			
			//update status
			if (_status != status)
			{
				_status = status;
				if(_notifyStatusChanged != null)
				{
					_notifyStatusChanged();
				}
				_updateState();
			}
			
			if(needStart)
			{
				// Setting st to 2 and the status to IN_PROGRESS makes later calls see a started
				// status, so _start fires only once for the crossing.
				_data.st = 2;
				_start();
			}
		}
		
		private int _checkStartStatus(int status, out bool needStart)
		{
			needStart = false;
			// stm is in seconds and serverTimeL is in ms: with stm 1000 and server time 1000500,
			// timeTo is -500, which triggers the start.
			long timeTo = _data.stm * 1000L - GameCore.LogicSession.serverTimeL;
			if (timeTo <= 0 && !isStarted(status) && status != NONE)
			{
				status = IN_PROGRESS;
				needStart = true;
			}
			
			return status;
		}
		
		private void _updateState()
		{
			switch(_status)
			{
				case AVAILABLE:
				    _btnRegister.Text = TextManager.Singleton.GetText("CONCERTS_BUTTON_REGISTER");
					_btnRegister.SetState(ButtonWidget.State.Normal);
				    _showPortrait(false);
				break;
				case REGISTERED:
				    if (_data.isGroup())
				    {
				        _btnRegister.Text = TextManager.Singleton.GetText("CONCERTS_BUTTON_TEAM");
				    }else
				    {
				        _btnRegister.Text = TextManager.Singleton.GetText("CONCERTS_BUTTON_UNREGISTER");
				    }
					_btnRegister.SetState(ButtonWidget.State.Normal);
				    _showPortrait(true);
				break;
				case IN_PROGRESS:
				    _btnRegister.SetState(ButtonWidget.State.Disabled);
					_btnRegister.Text = TextManager.Singleton.GetText("CONCERTS_STATUS_IN_PROGRESS");
				    // During and after the concert, the portrait shows only if the player took
				    // part.
				    _showPortrait(_player_in_concert);
				break;
				case COMPLETED:
				case CANCELED:
				    _showPortrait(_player_in_concert);
				    if(_status == CANCELED)
				    {
					    _btnRegister.SetState(ButtonWidget.State.Disabled);
					    _btnRegister.Text = TextManager.Singleton.GetText("CONCERTS_STATUS_CANCELED");
				    } else {
					    _btnRegister.SetState(ButtonWidget.State.Normal);
					    _btnRegister.Text = TextManager.Singleton.GetText("CONCERTS_BUTTON_RESULTS");
				    }
				break;
				case DISABLED:
				    _btnRegister.SetState(ButtonWidget.State.Disabled);
				    _btnRegister.Text = TextManager.Singleton.GetText("CONCERTS_BUTTON_REGISTER");
				    // Visible is set directly, so the portrait data is not cleared here.
				    _heroPortrait.Visible = false;
				break;
			}
		}
		
		private void _updateTimer()
		{
			string str = string.Empty;
			long timeTo = _data.stm * 1000L - GameCore.LogicSession.serverTimeL;
			if (timeTo > 0)
			{
				// More than an hour left, or 5 minutes or less, uses truncateTime and the full
				// time format; the last 5 minutes are colored. Between those, for example 20
				// minutes, the time is truncated in 5-minute steps and the shorter format is used.
				// Once the start has passed, the label is empty.
				if (timeTo > 3600000 || timeTo <= 5*60*1000)
				{
					timeTo = Utils.truncateTime(timeTo);
					str = TextHelper.MakeTimeDiff(timeTo);
					if (timeTo <= 5*60*1000) { str = str.getColored(HintHelper.MINUS_COLOR); }
				}
				else
				{
					timeTo = Utils.truncateMin(timeTo, 5*60*1000);
					str = TextHelper.MakeTimeDiff(timeTo, true, false);
				}				
			}
			
			_lblNormalTime.Text = str;
		}
		
		public int getStatus()
		{
			return _status;
		}

		//---------------------------------------------
		// Logic
		//---------------------------------------------
		private void _start()
		{
			if (_notifyStarted != null)
			{
				_notifyStarted();
			}
		}

		private bool isStarted(int status)
		{
			// Completed and canceled count as started, so the start check never moves them back to
			// IN_PROGRESS.
			return status == IN_PROGRESS || status == COMPLETED || status == CANCELED;
		}

		//Fake client method to update player state
		public void updateTickets(int count)
		{
			Tournament proto = _data.proto;
			if (_status == AVAILABLE && proto != null)
			{
				// hasTicket is true when the count is zero and the concert requires a ticket, and
				// that case disables the button.
				bool hasTicket = count == 0 && proto.reqTicket;
				if (hasTicket)
				{
					_btnRegister.SetState(ButtonWidget.State.Disabled);
				}
				else
				{
					_btnRegister.SetState(ButtonWidget.State.Normal);
				}
			} else if (_status == REGISTERED) {
				_btnRegister.SetState(ButtonWidget.State.Normal);
			}
		}

		private void _buttonHandler(ButtonWidget button)
		{
			if (button == _btnRegister)
			{
				// Register and unregister work only while st is 1, and st 3 opens the results.
				// Presses in any other st do nothing.
				if(_data.st == 1/*starts in 10 minutes*/)
				{
				    if(_data.pst == "av")
				    {
					    // Group concerts open GroupRequestForm in both the "av" and "reg" states,
					    // and closing the form refreshes the button through _updateState.
					    if(_data.isGroup())//if it's a group concert - it needs a group to participate
					    {
						    ConcertHandler.sendTeamsRequest(_data.id);
						    GroupRequestForm.Show(_data).destroyed += delegate(Form f) {
							    _updateState();
						   };
					    }
					    else
					    {
						    ConcertEnqueueRequestProtocolModel model = new ConcertEnqueueRequestProtocolModel();
						    model.concertId = _data.id;
						    GameCore.NetworkClient.SendQuery("concert.add", model, true, 10);
					    }
					    // The button stays disabled until _updateState or updateTickets sets it
					    // again.
					    _btnRegister.SetState(ButtonWidget.State.Disabled);
				    }
				    else if(_data.pst == "reg")
				    {
					    if(_data.isGroup())
					    {
						    ConcertHandler.sendTeamsRequest(_data.id);
						    GroupRequestForm.Show(_data).destroyed += delegate(Form f) {
							    _updateState();
						    };
					    }
					    else
					    {
						    ConcertDequeueRequestProtocolModel model = new ConcertDequeueRequestProtocolModel();
						    model.concertId = _data.id;
						    GameCore.NetworkClient.SendQuery("concert.deq", model, true, 10);
					    }
					    _btnRegister.SetState(ButtonWidget.State.Disabled);
				    }
				}
				else if(_data.st == 3/*show results*/)
				{
					ResultsForm.show(_data.id,true);
				}
			}
		}

		private void onServerTime(DateTime time)
		{
			// Re-checking the current status on every tick catches the start time even when the
			// data has not changed.
			SetStatus(_status);
			_updateTimer();
		}
	}
}
