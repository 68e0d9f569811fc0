// The Unity host's part, in a plain program: it starts the stand-in game server, points the SDK at it,
// initializes, signs in again with the stored refresh token and makes one signed call, pumping frames as Unity would.
using System;
using GALVOVEL;
using GALVOVEL.CustomScriptableObject;
using StandIn;
using UnityEngine;

using var server = new GameServer();
Environment.SetEnvironmentVariable("GALVOVEL_SERVER_URL", server.Url);
server.Set("GET", "/game/setting/v1", 200, "{}");
server.Set("POST", "/federation/single/v1.2/token", 200,
    "{\"access_token\":\"example-access\",\"refresh_token\":\"example-refresh\",\"inDate\":\"2026-12-10T00:00:00.000Z\",\"nickname\":\"player1\",\"uid\":\"uid-1\"}");
server.Set("GET", "/data/event/v2/2026-12-01", 200, "{\"row\":{\"title\":\"Winter event\",\"inDate\":\"2026-12-01\"}}");

var settings = new GalvovelCustomSettings
{
    clientAppId = "example-app", appSignatureKey = "example-signature-key",
    networkType = CustomNetworkType.HTTP_CLIENT, isLoadLocation = false, isSendLogReport = false
};

GalvovelReturnObject init = null;
Galvovel.Initialize(settings, bro => init = bro);
HostLoop.RunUntil(() => init != null);
Console.WriteLine("Initialize: " + init.StatusCode + " " + init.Message + ", IsInitialized=" + Galvovel.IsInitialized);

GalvovelReturnObject signIn = null;
Galvovel.Player.ReSignIn(bro => signIn = bro);
HostLoop.RunUntil(() => signIn != null);
Console.WriteLine("ReSignIn: " + signIn.StatusCode + ", IsLogin=" + Galvovel.IsLogin + ", nickname=" + Galvovel.PlayerNickName);

var eventBro = Galvovel.Event.GetEvent("2026-12-01");
Console.WriteLine("GetEvent: " + eventBro.StatusCode + " " + eventBro.GetReturnValue());
var signed = server.Last("GET", "/data/event/v2/");
Console.WriteLine("the server received access_token=" + signed.Headers["access_token"] + ", signature_v3=" + signed.Headers["signature_v3"]);
