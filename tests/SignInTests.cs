using System.Security.Cryptography;
using System.Text;
using GALVOVEL;
using GALVOVEL.CustomScriptableObject;
using StandIn;

public class SignInTests : HostTest
{
    private const string EventPath = "/data/event/v2/ev-1";
    private static readonly string BadToken = GameServer.Error(401, "BadUnauthorizedException", "bad bad,accessToken");

    [Theory]
    [InlineData(CustomNetworkType.UNITY_WEB_REQUEST, false)]
    [InlineData(CustomNetworkType.HTTP_CLIENT, true)]
    public void ReSignIn_KeepsTokensAcrossInitialize(CustomNetworkType networkType, bool callback)
    {
        Assert.True(Galvovel.Initialize(Settings(networkType)).IsSuccess());
        server.Set("POST", TokenPath, 200, Tokens("at-" + networkType));

        var bro = callback
            ? Wait<GalvovelReturnObject>(done => Galvovel.Player.ReSignIn(b => done(b)))
            : Galvovel.Player.ReSignIn();

        Assert.True(bro.IsSuccess());
        Assert.True(Galvovel.IsLogin);
        Assert.Equal("in-at-" + networkType, Galvovel.PlayerInDate);
        Assert.Equal("kim", Galvovel.PlayerNickName);
        Assert.Equal("u-1", Galvovel.UID);

        Assert.True(Galvovel.Initialize(Settings(networkType)).IsSuccess());
        Galvovel.Player.ReSignIn();
        var refresh = server.Last("POST", TokenPath);
        Assert.Equal("at-" + networkType, refresh.Headers["access_token"]);
        Assert.Equal("r-at-" + networkType, refresh.Headers["refresh_token"]);
    }

    [Fact]
    public void SignedCall_CarriesTokenAndAVerifiableSignatureV3()
    {
        SignIn(CustomNetworkType.UNITY_WEB_REQUEST, "at-sign");
        server.Set("GET", EventPath, 200, "{\"row\":{}}");

        Assert.True(Galvovel.Event.GetEvent("ev-1").IsSuccess());

        var request = server.Last("GET", EventPath);
        var h = request.Headers;
        Assert.Equal("app-1", h["client_app_id"]);
        Assert.Equal("at-sign", h["access_token"]);
        var text = string.Join("&", Encode(h["client_date"]), Encode(h["os_version"]), Encode(h["sdk_version"]), Encode(h["device"]),
            "GET", Encode(server.Url + EventPath), Encode("{}"));
        var expected = Convert.ToHexString(new HMACSHA256(Encoding.ASCII.GetBytes("at-sign")).ComputeHash(Encoding.ASCII.GetBytes(text))).ToLower();
        Assert.Equal(expected, h["signature_v3"]);
    }

    [Fact]
    public void SignedCall_BeforeSignInFailsLocally()
    {
        typeof(Galvovel).Assembly.GetType("RequestHelpers.RequestHelper")
            .GetField("secretKey", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        Assert.True(Galvovel.Initialize(Settings(CustomNetworkType.HTTP_CLIENT)).IsSuccess());

        var bro = Galvovel.Event.GetEvent("ev-1");

        Assert.Equal("BadRequestException", bro.ErrorCode);
        Assert.Null(server.Last("GET", EventPath));
    }

    [Theory]
    [InlineData(CustomNetworkType.UNITY_WEB_REQUEST)]
    [InlineData(CustomNetworkType.HTTP_CLIENT)]
    public void BadAccessToken_ReSignsInAndRetriesWithTheNewToken(CustomNetworkType networkType)
    {
        SignIn(networkType, "at-old");
        server.Set("GET", EventPath, new GameServer.Reply(401, BadToken), new GameServer.Reply(200, "{\"row\":{}}"));
        server.Set("POST", TokenPath, 200, Tokens("at-new"));

        var bro = Wait<GalvovelReturnObject>(done => Galvovel.Event.GetEvent("ev-1", b => done(b)));

        Assert.True(bro.IsSuccess());
        var calls = server.Requests.Where(r => r.Path == EventPath).Select(r => r.Headers["access_token"]);
        Assert.Equal(new[] { "at-old", "at-new" }, calls);
    }

    [Theory]
    [InlineData(CustomNetworkType.UNITY_WEB_REQUEST, false)]
    [InlineData(CustomNetworkType.UNITY_WEB_REQUEST, true)]
    [InlineData(CustomNetworkType.HTTP_CLIENT, false)]
    [InlineData(CustomNetworkType.HTTP_CLIENT, true)]
    public void RefusedRefresh_RaisesOtherDeviceLoginAndStillAnswers(CustomNetworkType networkType, bool callback)
    {
        SignIn(networkType);
        server.Set("GET", EventPath, 401, BadToken);
        server.Set("POST", TokenPath, 401, GameServer.Error(401, "BadUnauthorizedException", "bad refreshToken"));
        var raised = 0;
        if (!callback)
        {
            // the callback form runs with no handler set: the game still gets its answer
            Galvovel.ErrorHandler.OnOtherDeviceLoginDetectedError = () => raised++;
        }

        var bro = callback
            ? Wait<GalvovelReturnObject>(done => Galvovel.Event.GetEvent("ev-1", b => done(b)))
            : Galvovel.Event.GetEvent("ev-1");

        Assert.Equal(401, bro.StatusCode);
        Assert.Equal(callback ? 0 : 1, raised);
    }

    private static string Encode(string value)
    {
        var sb = new StringBuilder();
        foreach (var b in Encoding.UTF8.GetBytes(value))
        {
            var c = (char)b;
            sb.Append(char.IsAsciiLetterOrDigit(c) || "-_.~".Contains(c) ? c.ToString() : "%" + b.ToString("X2"));
        }

        return sb.ToString();
    }
}
