/*
 * Holds a user's online state: 0 means online, a positive value is offline seconds, and -1 means
 * invalid.
 */
namespace Logic
{
public class OnlineStatus : AbstractData
{

	[PropertyBinder]
	public int id;
	[PropertyBinder]
	public int online;

	public OnlineStatus()
	{
		online = -1;
	}

	public bool isOnline()
	{
		return online == 0;
	}

	public bool isValid()
	{
		return online >= 0;
	}

	public long getOfflineTime()
	{
		return online > 0 ? (long)online * 1000L : 0L;
	}

}

}
