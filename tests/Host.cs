// The Unity host's part for the tests: a stand-in game server per test, GALVOVEL_SERVER_URL pointing at it,
// the SDK started as a game starts it, and frames pumped while a callback is awaited.
using System.Reflection;
using GALVOVEL;
using GALVOVEL.CustomScriptableObject;
using GALVOVEL.Utils;
using StandIn;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public abstract class HostTest : IDisposable
{
    public const string TokenPath = "/federation/single/v1.2/token";

    protected readonly GameServer server = new GameServer();

    static HostTest()
    {
        // this run's own Application.persistentDataPath: runs side by side don't share the SDK's local file
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Path.GetTempPath(), "galvovel-tests-" + Environment.ProcessId));
    }

    protected HostTest()
    {
        Environment.SetEnvironmentVariable("GALVOVEL_SERVER_URL", server.Url);
        // a new game start: drop the manager object and the error handler's state of the test before
        var cached = typeof(Galvovel).GetField("_GalvovelGameObjectCached", BindingFlags.NonPublic | BindingFlags.Static);
        UnityEngine.Object.Destroy((GameObject)cached.GetValue(null));
        cached.SetValue(null, null);
        typeof(Singleton<ErrorHandlerManager>).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        server.Set("GET", "/game/setting/v1", 200, "{}");
    }

    public void Dispose()
    {
        server.Dispose();
    }

    protected static GalvovelCustomSettings Settings(CustomNetworkType networkType)
    {
        return new GalvovelCustomSettings
        {
            clientAppId = "app-1", appSignatureKey = "sign-key-1", networkType = networkType,
            isLoadLocation = false, isSendLogReport = false
        };
    }

    /// <summary>Pumps frames until the callback that call() hands on has been called, and returns its value.</summary>
    protected static T Wait<T>(Action<Action<T>> call)
    {
        T result = default;
        var done = false;
        call(value => { result = value; done = true; });
        Assert.True(HostLoop.RunUntil(() => done), "no callback");
        return result;
    }

    /// <summary>Initializes and signs in (the token answer names the access token).</summary>
    protected void SignIn(CustomNetworkType networkType, string accessToken = "at-1")
    {
        Assert.True(Galvovel.Initialize(Settings(networkType)).IsSuccess());
        server.Set("POST", TokenPath, 200, Tokens(accessToken));
        Assert.True(Galvovel.Player.ReSignIn().IsSuccess());
    }

    protected static string Tokens(string accessToken)
    {
        return $"{{\"access_token\":\"{accessToken}\",\"refresh_token\":\"r-{accessToken}\",\"inDate\":\"in-{accessToken}\",\"nickname\":\"kim\",\"uid\":\"u-1\"}}";
    }
}
