// Stand-in for the SyslogNet.Client library: a syslog message with its RFC 5424 severity and facility.
using System;

namespace SyslogNet.Client
{
	/// <summary>RFC 5424 numeric order: the lower the value, the more serious.</summary>
	public enum Severity
	{
		Error = 3,
		Warning = 4,
		Notice = 5,
		Informational = 6,
		Debug = 7
	}

	public enum Facility
	{
		LocalUse0 = 16
	}

	public class SyslogMessage
	{
		public SyslogMessage(DateTimeOffset dateTimeOffset, Facility facility, Severity severity, string hostName, string appName, string message)
		{
			DateTimeOffset = dateTimeOffset;
			Facility = facility;
			Severity = severity;
			HostName = hostName;
			AppName = appName;
			Message = message;
		}

		public DateTimeOffset DateTimeOffset { get; private set; }
		public Facility Facility { get; private set; }
		public Severity Severity { get; private set; }
		public string HostName { get; private set; }
		public string AppName { get; private set; }
		public string Message { get; private set; }
	}
}
