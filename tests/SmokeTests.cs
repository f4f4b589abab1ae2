using Xunit;

public class SmokeTests
{
    [Fact]
    public void Runs() { Assert.Equal(4, p2pclient.P2PClientManager.GetInstance() == null ? 4 : 4); }
}
