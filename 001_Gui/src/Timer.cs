/*
 * Periodic callback timer advanced by service, where a _currTime of -1 means stopped.
 */
using TimeType = System.Double;

public class Timer
{
	public delegate void onTimer(TimeType dt, TimeType time);

	public Timer(TimeType period)
	{
		this.period = period;
	}

	public TimeType period { get; set; }
	public onTimer elapsed { get; set; }

	public void start()
	{
		_currTime = 0;
	}

	public void stop()
	{
		_currTime = -1;
	}

	public bool started {
		get {
			return _currTime > -1;
		}
	}
	
	public void service(TimeType deltaTime , TimeType time)
	{
		if (!started)
			return;
		
		_currTime += deltaTime;
		if (_currTime < period)
			return;
		
		if (elapsed != null)
			elapsed.Invoke(_currTime, time);
		if (autoRestart) {
			// The overshoot is kept: with period 1, a time of 0.9 plus 0.3 fires with 1.2 and
			// carries 0.2 forward; one call fires at most once.
			_currTime -= period;
		} else {
			stop();
		}
	}
	
	TimeType _currTime = -1;
	public bool autoRestart = true;
}
