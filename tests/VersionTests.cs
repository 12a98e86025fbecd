using Xunit;

// The server config check (ServerConfig.isTooOld) refuses a client older than the version it names.
public class VersionTests
{
	[Fact]
	public void ServerVersionAboveTheClientsIsNewer()
	{
		Assert.False(VersionNumber.isLessVersion("v1.9.15"));
		Assert.True(VersionNumber.isLessVersion("v1.10.0"));
		Assert.False(VersionNumber.isLessVersion("1.9.2"));
	}
}
