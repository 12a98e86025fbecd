/*
 * Runs the per-frame logic of a game session and keeps a client-side copy of the server clock. The
 * clock stays unset until setServerTime. After that, proceedLogic advances it by each frame's
 * deltaTime, raises serverTimeEvent on tick checks and asks GameCore to resync at the five-minute
 * check. initGameData ends by clearing the clock, so setServerTime has to come after it, and Clear
 * drops every subscriber along with the clock.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Globalization;
using Battle;


namespace Logic
{

	public class LogicSession : TaskManager
	{
		public GameCore game;

		/// <summary>
		/// Milliseconds since the Unix epoch for _serverTime, and that count truncated to a long;
		/// both are refreshed together and are 0 while the clock is unset.
		/// </summary>
		double _serverTimeU;
		long _serverTimeL;
		/// <summary>
		/// DateTime.MinValue marks the clock as unset; in that state _proceedTimers neither
		/// advances it nor runs the tick, resync or quant steps.
		/// </summary>
		DateTime _serverTime = DateTime.MinValue;
		DateTime _lastCheckTickTime = DateTime.MinValue;
		DateTime _lastCheckUpdateTime = DateTime.MinValue;

		public LogicSession()
		{
		}

		/// <summary>
		/// Registers itself as the current session and starts the one-second routine on the given
		/// GameCore; resetting the static flags makes initGameData repeat the equip customizer
		/// load.
		/// </summary>
		public LogicSession( GameCore game )
		{
			this.game = game;
			session = this;
			GameData.session = this;
			if (game != null)
				game.StartCoroutine(_oneSecondPassedEventTimerRoutine());
			_bStartInited = false;
			_bProtoInited = false;
		}

		/// <summary>
		/// Static, so every session shares them; the start flag becomes true at the end of
		/// initGameData.
		/// </summary>
		static bool _bStartInited = false;
		static bool _bProtoInited = false;

		static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		static event Action<DateTime> _serverTimeEvent;
		public static event Action<DateTime> serverTimeEvent {
			add {
				_serverTimeEvent += value;
			}
			remove {
				_serverTimeEvent -= value;
			}
		}

		static event Action<float,float> _logicTimerEvent;
		public static event Action<float,float> logicTimerEvent {
			add {
				_logicTimerEvent += value;
			}
			remove {
				_logicTimerEvent -= value;
			}
		}

		event Action _oneSecondPassed = null;
		public event Action oneSecondPassed
		{
			add
			{
				_oneSecondPassed += value;
			}
			remove
			{
				_oneSecondPassed -= value;
			}
		}

		public static bool bStartInited {
			get { return _bStartInited; }
		}

		public static bool bProtoInited {
			get { return _bProtoInited; }
			set { _bProtoInited = value; }
		}

		public static bool bInited {
			get { return bProtoInited;  }
		}

		public GameData gameData {
			get; private set;
		}

		public BattleController battleController {
			get; private set;
		}

		public DateTime serverTime {
			get { return _serverTime; }
		}

		public double serverTimeU {
			get { return _serverTimeU; }
		}

		public long serverTimeL {
			get { return _serverTimeL; }
		}

	
		void _updateServerTimerValues()
		{
			_serverTimeU = DateTimeToUnixTime( _serverTime );
			_serverTimeL = (long)_serverTimeU;
		}

		void _clearServerTime()
		{
			_serverTime = DateTime.MinValue;
			_serverTimeU = 0;
			_serverTimeL = 0; 
		}

		/// <summary>
		/// The text is parsed as a millisecond count in invariant culture, e.g. "1500" gives the
		/// epoch plus 1.5 seconds; double.Parse throws on malformed text.
		/// </summary>
		public static DateTime UnixTimeToDateTime(string text)
		{
			double milliseconds = double.Parse(text, CultureInfo.InvariantCulture);
			return UnixTimeToDateTime(milliseconds);
		}

		public static DateTime UnixTimeToDateTime( double msec )
		{
			return Epoch.AddMilliseconds( msec );
		}

		public static double DateTimeToUnixTime( DateTime time )
		{
			return ( time - Epoch ).TotalMilliseconds;
		}

		/// <summary>
		/// Setting the clock also restarts the five-minute resync interval and the tick.
		/// </summary>
		public void setServerTime ( string msec ) {
			_serverTime = UnixTimeToDateTime ( msec );
			_updateServerTimerValues();
			_lastCheckUpdateTime = _serverTime;
			_lastCheckTickTime = DateTime.MinValue;
		}

		public void setServerTime( double msec ) {
			_serverTime = UnixTimeToDateTime( msec );
			_updateServerTimerValues();
			_lastCheckUpdateTime = _serverTime;
			_lastCheckTickTime = DateTime.MinValue;
		}

		void _startInitGameData()
		{
			if ( _bStartInited )
				return;
			battleController = new Battle.BattleController( false );
		}
		
		/// <summary>
		/// Coroutine: builds the battle controller, waits one frame and, on the first run only,
		/// waits for the equip customizer to load from the "equipcosts" proto data. It then clears
		/// the server clock, so a setServerTime made before it finishes is lost.
		/// </summary>
		public System.Collections.IEnumerator initGameData()
		{
			Log.d ( "Start init" );
			_startInitGameData ();
			yield return null;
			if ( !_bStartInited )
				yield return GameCore.Instance.StartCoroutine( GameRender.initializeEquipCustomizer( GameData.loadProtoXmlData( "equipcosts" ) ) );

			_clearServerTime();
			Log.d ( "End init" );

			_bStartInited = true;
		}

		internal void clearAll()
		{
			this.clearTasks();
			this.Clear();
		}

		/// <summary>
		/// Every listener of both static events and of oneSecondPassed is removed, so subscribers
		/// must register again after a clear.
		/// </summary>
		public void Clear()
		{
			_serverTimeEvent = null; 
			_logicTimerEvent = null;
			_oneSecondPassed = null;
			
			_clearServerTime();

			GameCore.ChatClient.StopKeepAliveTimer ();

			GameData.clear();
		}
		
		/// <summary>
		/// Loops for as long as its host coroutine runs: listeners fire once at the start and then
		/// after each one-second wait, whether or not proceedLogic is called.
		/// </summary>
		System.Collections.IEnumerator _oneSecondPassedEventTimerRoutine()
		{
			while ( true )
			{
				if ( _oneSecondPassed != null )
					_oneSecondPassed();

				yield return new WaitForSeconds(1.0f);
			}
		}

		public void proceedLogic( float deltaTime, float time )
		{
			proceedTasks();

			Animations.TweenManagerAccessor.Tick(deltaTime);
			_proceedTimers( deltaTime, time );
		}

		public void draw( Camera camera )
		{
			if ( battleController != null && battleController.battleArena != null )
				battleController.battleArena.draw( camera );
		}

		public void drawDebugGrid( Camera camera )
		{
			if ( battleController != null && battleController.battleArena != null )
				battleController.battleArena.drawDebugGrid( camera );
		}

		void _proceedTimers( float deltaTime, float time )
		{
			if ( _logicTimerEvent != null )
				_logicTimerEvent( deltaTime, time );

			// The logic timer above fires even before the clock is set; every step below waits for
			// it.
			if ( _serverTime == DateTime.MinValue )
				return;

				_serverTime = _serverTime.AddSeconds( deltaTime );
			_updateServerTimerValues();

			// Reads the Seconds component of the elapsed span: 1.2 s elapsed gives 1 and fires the
			// tick, while 0.9 s gives 0.
			if ( ( _serverTime - _lastCheckTickTime ).Seconds >= 1 )
			{
				_lastCheckTickTime = _serverTime;

					if ( _serverTimeEvent != null )
						_serverTimeEvent( _serverTime );

				Gui.TextQuestHelper.CheckQuestTimers ();
			}

			// Reads the Minutes component the same way; at 5 the check time moves on and a resync
			// is requested.
			if ( ( _serverTime - _lastCheckUpdateTime ).Minutes >= 5 )
			{	
				_lastCheckUpdateTime = _serverTime;

				GameCore.SynchronizeServerTime ();
			}

			GameData.Quant( deltaTime, time );
			battleController.Quant( deltaTime );
		}
	}
}
