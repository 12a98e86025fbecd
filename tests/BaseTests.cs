using System.Net;
using System.Net.Sockets;
using System.Text;
using Xunit;

// A widget prototype gives its nine-slice grid as "left right top bottom@width height[@hollow]";
// the widget binding parses the attribute through Common.Convert, which hands it to ScaleGrid.
public class ScaleGridAttributeTests
{
	[Fact]
	public void GridAttributeParsesAndScalesToTheImageFrame()
	{
		var grid = (Gui.ScaleGrid)Common.Convert.Parse(typeof(Gui.ScaleGrid), "4,6,2,8@32 16@true");

		Assert.True(grid.hollowCenter);
		Assert.Equal(new Geom2d.RectIndent(8, 12, 4, 16), grid.ToRectIndent(new Geom2d.Vector(64, 32)));
	}
}

// The log goes to the syslog address that the client config names, as RFC 3164 lines over UDP.
public class SyslogConfigTests
{
	[Fact]
	public void ErrorGoesToTheConfiguredSyslogAddress()
	{
		using (var server = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
		{
			int port = ((IPEndPoint)server.Client.LocalEndPoint).Port;
			Config.SetupClinetConfigData("LOG_SYSLOG_IP=127.0.0.1\nLOG_SYSLOG_PORT=" + port, "");
			var consumer = new Common.LogConsumers.SyslogConsumer();
			Log.AddConsumer(consumer, true);
			try
			{
				Log.e("hero {0} lost", 7);

				server.Client.ReceiveTimeout = 5000;
				IPEndPoint from = null;
				string line = Encoding.UTF8.GetString(server.Receive(ref from));
				Assert.StartsWith("<131>", line);   // facility local0 (16 * 8) + severity error (3)
				Assert.Contains("hero 7 lost", line);
			}
			finally
			{
				Log.RemoveConsumer(consumer);
			}
		}
	}
}
