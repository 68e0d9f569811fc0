using GALVOVEL;
using GALVOVEL.CustomScriptableObject;
using StandIn;

public class ErrorHandlerTests : HostTest
{
    private const string EventPath = "/data/event/v2/ev-1";

    [Theory]
    [InlineData(CustomNetworkType.UNITY_WEB_REQUEST)]
    [InlineData(CustomNetworkType.HTTP_CLIENT)]
    public void ServerError_IsRetriedUpToTheLimit(CustomNetworkType networkType)
    {
        SignIn(networkType);
        server.Set("GET", EventPath, new GameServer.Reply(503, GameServer.Error(503, "ServiceUnavailable", "busy")),
            new GameServer.Reply(502, GameServer.Error(502, "BadGateway", "busy")));

        var bro = Galvovel.Event.GetEvent("ev-1");

        Assert.Equal(502, bro.StatusCode);
        Assert.Equal(3, server.Requests.Count(r => r.Path == EventPath));
    }

    [Theory]
    [InlineData(401, "BadUnauthorizedException", "server is under maintenance", "maintenance")]
    [InlineData(403, "Forbidden", "<html>too many</html>", "tooMany")]
    [InlineData(403, "ForbiddenException", "this device is blocked", "device")]
    public void ErrorAnswer_RaisesItsHandler(int status, string errorCode, string message, string expected)
    {
        SignIn(CustomNetworkType.HTTP_CLIENT);
        server.Set("GET", EventPath, status, GameServer.Error(status, errorCode, message));
        var raised = new List<string>();
        var handler = Galvovel.ErrorHandler;
        handler.OnMaintenanceError = () => raised.Add("maintenance");
        handler.OnTooManyRequestError = () => raised.Add("tooMany");
        handler.OnDeviceBlockError = () => raised.Add("device");

        Assert.Equal(status, Galvovel.Event.GetEvent("ev-1").StatusCode);
        Assert.Equal(new[] { expected }, raised);
    }

    [Fact]
    public void TooManyRequests_BlocksLaterRequestsLocally()
    {
        SignIn(CustomNetworkType.UNITY_WEB_REQUEST);
        server.Set("GET", EventPath, 403, GameServer.Error(403, "Forbidden", "<html>too many</html>"));
        var local = 0;
        Galvovel.ErrorHandler.OnTooManyRequestByLocalError = () => local++;
        Galvovel.Event.GetEvent("ev-1");

        var bro = Wait<GalvovelReturnObject>(done => Galvovel.Event.GetEvent("ev-1", b => done(b)));

        Assert.Equal("403 Forbidden by Local", bro.Message);
        Assert.Equal(1, local);
    }
}
