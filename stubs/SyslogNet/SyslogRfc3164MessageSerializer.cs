// Stand-in for the SyslogNet.Client library: writes a message as one RFC 3164 line.
using System.Globalization;
using System.IO;
using System.Text;

namespace SyslogNet.Client.Serialization
{
	/// <summary>Writes "&lt;PRI&gt;Mmm dd hh:mm:ss HOST TAG: MSG", PRI being facility * 8 + severity.</summary>
	public class SyslogRfc3164MessageSerializer : ISyslogMessageSerializer
	{
		public void Serialize(SyslogMessage message, Stream stream)
		{
			int priority = (int)message.Facility * 8 + (int)message.Severity;
			CultureInfo invariant = CultureInfo.InvariantCulture;
			string timestamp = message.DateTimeOffset.ToString("MMM ", invariant)
				+ message.DateTimeOffset.Day.ToString(invariant).PadLeft(2)
				+ message.DateTimeOffset.ToString(" HH:mm:ss", invariant);
			string line = "<" + priority.ToString(invariant) + ">" + timestamp + " " + message.HostName + " " + message.AppName + ": " + message.Message;
			byte[] bytes = Encoding.UTF8.GetBytes(line);
			stream.Write(bytes, 0, bytes.Length);
		}
	}
}
