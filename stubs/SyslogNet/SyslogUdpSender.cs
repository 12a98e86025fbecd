// Stand-in for the SyslogNet.Client library: sends each serialized message as one UDP datagram.
using System.IO;
using System.Net.Sockets;
using SyslogNet.Client.Serialization;

namespace SyslogNet.Client.Transport
{
	public class SyslogUdpSender : ISyslogMessageSender
	{
		readonly UdpClient _udpClient;

		public SyslogUdpSender(string hostname, int port)
		{
			_udpClient = new UdpClient(hostname, port);
		}

		public void Send(SyslogMessage message, ISyslogMessageSerializer serializer)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				serializer.Serialize(message, stream);
				_udpClient.Send(stream.GetBuffer(), (int)stream.Length);
			}
		}
	}
}
