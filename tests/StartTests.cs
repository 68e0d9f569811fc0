using GALVOVEL;
using GALVOVEL.CustomScriptableObject;
using GALVOVEL.SDKExtensions;
using StandIn;
using UnityEditor;

public class StartTests : HostTest
{
    private void SetLocation(string city)
    {
        server.Set("GET", "/game/setting/location/v1", 200, $"{{\"url\":\"{server.Url}/viewer\"}}");
        server.Set("GET", "/viewer", 200, "", new Dictionary<string, string>
        {
            ["Cloudfront-Viewer-City"] = city, ["Cloudfront-Viewer-Country-Name"] = "Korea", ["Cloudfront-Viewer-Country-Region-Name"] = "26"
        });
    }

    [Theory]
    [InlineData(CustomNetworkType.UNITY_WEB_REQUEST)]
    [InlineData(CustomNetworkType.HTTP_CLIENT)]
    public void Initialize_SendsSettingsAndLoadsLocation(CustomNetworkType networkType)
    {
        SetLocation("city-" + networkType);
        var settings = Settings(networkType);
        settings.isLoadLocation = true;

        var bro = Galvovel.Initialize(settings);

        Assert.True(bro.IsSuccess());
        Assert.True(Galvovel.IsInitialized);
        var init = server.Last("GET", "/game/setting/v1");
        Assert.Equal("app-1", init.Headers["client_app_id"]);
        Assert.Equal("sign-key-1", init.Headers["client_signature_key"]);
        Assert.Equal("city-" + networkType, Galvovel.LocationProperties.City);
        Assert.Equal("Korea", Galvovel.LocationProperties.Country);
    }

    [Theory]
    [InlineData(CustomNetworkType.UNITY_WEB_REQUEST)]
    [InlineData(CustomNetworkType.HTTP_CLIENT)]
    public void InitializeCallback_AnswersAfterLocationWhenNotAsync(CustomNetworkType networkType)
    {
        SetLocation("async-" + networkType);
        var settings = Settings(networkType);
        settings.isLoadLocation = true;
        settings.isLoadLocationAsync = false;

        var bro = Wait<GalvovelReturnObject>(done => Galvovel.Initialize(settings, b => done(b)));

        Assert.True(bro.IsSuccess());
        Assert.Equal("async-" + networkType, Galvovel.LocationProperties.City);
    }

    [Theory]
    [InlineData(CustomNetworkType.UNITY_WEB_REQUEST)]
    [InlineData(CustomNetworkType.HTTP_CLIENT)]
    public void SendLogReport_PostsAnEntryForTheRequest(CustomNetworkType networkType)
    {
        var settings = Settings(networkType);
        settings.isSendLogReport = true;

        Assert.True(Galvovel.Initialize(settings).IsSuccess());

        Assert.True(SpinWait.SpinUntil(() => server.Last("POST", "/log/v1") != null, 5000));
        var log = server.Last("POST", "/log/v1").Body;
        Assert.Contains("\"api\":\"Galvovel.Initialize\"", log);
        Assert.Contains("\"status_code\":200", log);
        Assert.Contains("\"client_app_id\":\"app-1\"", log);
    }

    [Fact]
    public void Initialize_FailedAnswerLeavesNotInitializedAndLocationOffSendsNoLocationRequest()
    {
        server.Set("GET", "/game/setting/v1", 404, GameServer.Error(404, "NotFoundException", "no such app"));

        var bro = Wait<GalvovelReturnObject>(done => Galvovel.Initialize(Settings(CustomNetworkType.HTTP_CLIENT), b => done(b)));

        Assert.Equal(404, bro.StatusCode);
        Assert.Equal("no such app", bro.Message);
        Assert.False(Galvovel.IsInitialized);
        Assert.Null(server.Last("GET", "/game/setting/location"));
    }

    [Fact]
    public void InitializeWithoutSettings_ReadsTheAssetTheEditorCreates()
    {
        Assert.Equal("InitializeError", Galvovel.Initialize().ErrorCode);

        GalvovelCustomSettingsEditorExtension.DrawSettings();
        var asset = AssetDatabase.LoadAssetAtPath<GalvovelCustomSettingsScriptableObject>("Assets/GALVOVEL/Resources/GalvovelBaseSettings.asset");
        asset.clientAppId = "asset-app";
        asset.appSignatureKey = "sign-key-1";
        asset.isLoadLocation = false;
        asset.isSendLogReport = false;
        GalvovelCustomSettingsEditorExtension.DrawSettings();

        var bro = Wait<GalvovelReturnObject>(done => Galvovel.Initialize(b => done(b)));

        Assert.True(bro.IsSuccess());
        Assert.Equal("asset-app", server.Last("GET", "/game/setting/v1").Headers["client_app_id"]);
        Assert.True(Galvovel.Initialize().IsSuccess());
    }

    [Fact]
    public void LocalInfo_ChatSettingsVersionAndServer()
    {
        SignIn(CustomNetworkType.HTTP_CLIENT, "at-chat");

        var chat = Galvovel.GetGalvovelChatSettings();

        Assert.Equal("app-1", chat["client_app_id"]);
        Assert.Equal("at-chat", chat["access_token"]);
        Assert.Equal("r-at-chat", chat["refresh_token"]);
        Assert.Equal("kim", chat["nickname"]);
        Assert.Equal("8.4.0", Galvovel.__Version());
        Assert.Equal(string.Empty, Galvovel.__Server());
    }
}
