// Feature modules, part 1 (Utils, push, Mail, Receipt, Friend, GameLog, GameCash, DataTable, Inquiry, LocationProperties),
// each through Galvovel.<Module> against the stand-in game server.
using System.Reflection;
using System.Text.Json.Nodes;
using GALVOVEL;
using GALVOVEL.CustomScriptableObject;
using GALVOVEL.Functions;
using Platform;
using StandIn;
using UnityEngine;
using GO = GALVOVEL.GalvovelReturnObject;

public class FeatureModuleTests : HostTest
{
    private const string Answer = "{\"result\":\"r-1\"}";
    private const string AppleReceipt = """{"Store":"AppleAppStore","Payload":"apple-payload"}""";
    private const string GoogleReceipt = """{"Store":"GooglePlay","Payload":"{\"json\":\"{\\\"productId\\\":\\\"p-g\\\",\\\"purchaseToken\\\":\\\"t-g\\\"}\"}"}""";
    private const string FakeReceipt = """{"Store":"fake","Payload":{"json":{"productId":"p","purchaseToken":"t"}}}""";
    private const string Item = """{"itemCount":2,"chartName":"Items","item":{"chartFileName":"items.xlsx","itemName":"Gold"}}""";
    private static readonly string Package = Application.identifier;

    /// <summary>Sets a member of Galvovel.settings, as a game on that device would have it.</summary>
    private static void Setting(string name, object value)
    {
        var settings = typeof(Galvovel).GetField("settings", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        settings.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(settings, value);
    }

    private static GO Callback(Action<Galvovel.GalvovelCallback<GO>> call)
    {
        return Wait<GO>(done => call(b => done(b)));
    }

    /// <summary>The request the server got at exactly this method and path, with this JSON body (null: body not checked).</summary>
    private GameServer.Request Received(string method, string path, string body = null)
    {
        var request = server.Requests.LastOrDefault(r => r.Method == method && r.Path == path);
        Assert.True(request != null, method + " " + path + " not received: " + string.Join(", ", server.Requests.Select(r => r.Path)));
        if (body != null)
        {
            Assert.True(JsonNode.DeepEquals(JsonNode.Parse(body), JsonNode.Parse(request.Body)), request.Body);
        }

        return request;
    }

    public static TheoryData<Func<GO>, string, string, string> Jobs => new()
    {
        { () => { Setting("platform", PlatformType.android); return Galvovel.PushNotification.Android.ActiveNotification("tok-a"); },
            "POST", "/data/push/v1.3", $"{{\"deviceToken\":\"tok-a\",\"os\":\"android\",\"packageName\":\"{Package}\"}}" },
        { () => Callback(cb => Galvovel.PushNotification.Android.DeleteNotification(cb)), "DELETE", "/data/push/gamer/v1", null },
        { () => Galvovel.PushNotification.Android.EnableNightPushNotification(true), "POST", "/data/push/night/v1", "{\"agreement\":true}" },
        { () => Callback(cb => Galvovel.PushNotification.IOS.ActiveNotification("tok-i", isDevelopment.production, cb)),
            "POST", "/data/push/v1.3", $"{{\"deviceToken\":\"tok-i\",\"os\":\"production\",\"packageName\":\"{Package}\"}}" },
        { () => Galvovel.PushNotification.IOS.DeleteNotification(), "DELETE", "/data/push/gamer/v1", null },
        { () => Callback(cb => Galvovel.PushNotification.IOS.EnableNightPushNotification(false, cb)), "POST", "/data/push/night/v1", "{\"agreement\":false}" },
        { () => Galvovel.Receipt.ValidateAppStoreReceipt(AppleReceipt, "d-apple"),
            "POST", "/data/receipt/v2.4", $"{{\"token\":{JsonValue.Create(AppleReceipt).ToJsonString()},\"details\":\"d-apple\",\"receiptType\":\"apple\"}}" },
        { () => Galvovel.Receipt.ValidateGooglePlayStoreReceipt("p-1", "t-1", "d-1"),
            "POST", "/data/receipt/v2.4", "{\"productId\":\"p-1\",\"token\":\"t-1\",\"details\":\"d-1\",\"receiptType\":\"google\"}" },
        { () => Callback(cb => Galvovel.Receipt.ValidateGooglePlayStoreReceipt(GoogleReceipt, "d-2", cb)),
            "POST", "/data/receipt/v2.4", "{\"productId\":\"p-g\",\"token\":\"t-g\",\"details\":\"d-2\",\"receiptType\":\"google\"}" },
        { () => Galvovel.Receipt.ValidateGoogleSubscriptionReceipt(GoogleReceipt, "d-sub"),
            "POST", "/data/receipt/v1.3", "{\"productId\":\"p-g\",\"token\":\"t-g\",\"details\":\"d-sub\",\"receiptType\":\"google\"}" },
        { () => Galvovel.Receipt.ValidateOneStoreReceipt(true, "p-o", "t-o", "d-o"),
            "POST", "/data/receipt/v2.4", "{\"productId\":\"p-o\",\"isGlobal\":true,\"token\":\"t-o\",\"details\":\"d-o\",\"receiptType\":\"onestore\"}" },
        { () => Galvovel.Friend.SendFriendRequest("f-1"), "POST", "/data/social/friend/requestFriend/v1.2", "{\"gamerInDate\":\"f-1\"}" },
        { () => Callback(cb => Galvovel.Friend.CancelFriendRequest("f-2", cb)), "DELETE", "/data/social/friend/sendFriendRequest/v1.2/f-2", null },
        { () => Galvovel.Friend.AcceptFriendRequest("f-3"), "POST", "/data/social/friend/v1.2", "{\"gamerInDate\":\"f-3\"}" },
        { () => Galvovel.Friend.RejectFriendRequest("f-4"), "DELETE", "/data/social/friend/requestFriend/v1.2/f-4", null },
        { () => Callback(cb => Galvovel.Friend.DeleteFriend("f-5", cb)), "DELETE", "/data/social/friend/v1.2/f-5", null },
        { () => Galvovel.GameLog.CreateLog("battle", new Param().Add("score", 3).Add("stage", "s-1"), 30),
            "POST", "/data/gameLog/v2/battle/30", "{\"score\":3,\"stage\":\"s-1\"}" },
        { () => Galvovel.GameCash.BuyProduct("u-1", "d-buy"), "POST", "/data/billing/tbc/v2.1", "{\"type\":\"use\",\"uuid\":\"u-1\",\"details\":\"d-buy\"}" },
        { () => Galvovel.GameCash.ChargeGameCashByGoogle(GoogleReceipt, "d-cg"),
            "POST", "/data/billing/tbc/v2.1", "{\"type\":\"save\",\"platform\":\"google\",\"productId\":\"p-g\",\"token\":\"t-g\",\"details\":\"d-cg\"}" },
        { () => Callback(cb => Galvovel.GameCash.ChargeGameCashByGoogle("p-2", "t-2", "d-2", cb)),
            "POST", "/data/billing/tbc/v2.1", "{\"type\":\"save\",\"platform\":\"google\",\"productId\":\"p-2\",\"token\":\"t-2\",\"details\":\"d-2\"}" },
        { () => Galvovel.GameCash.ChargeGameCashByApple("p-a", AppleReceipt, "d-ca"),
            "POST", "/data/billing/tbc/v2.1", $"{{\"type\":\"save\",\"platform\":\"apple\",\"productId\":\"p-a\",\"token\":{JsonValue.Create(AppleReceipt).ToJsonString()},\"details\":\"d-ca\"}}" },
        { () => Galvovel.Inquiry.SendInquiry(InquiryType.Bug, "t-q", "c-q"), "POST", "/data/question/v1.2/in-at-1", "{\"type\":\"버그\",\"title\":\"t-q\",\"content\":\"c-q\"}" },
    };

    [Theory]
    [MemberData(nameof(Jobs))]
    public void Job_SendsItsRequestAndReadsTheAnswer(Func<GO> call, string method, string path, string body)
    {
        SignIn(CustomNetworkType.UNITY_WEB_REQUEST);
        server.Set(method, path, 200, Answer);

        var bro = call();

        Assert.True(bro.IsSuccess(), bro.ToString());
        Assert.Equal("r-1", bro.GetReturnValuetoJSON()["result"].ToString());
        Assert.Equal("at-1", Received(method, path, body).Headers["access_token"]);
    }

    public static TheoryData<Func<GO>, int, string> Refusals => new()
    {
        { () => Galvovel.Receipt.ValidateAppStoreReceipt(FakeReceipt, "d"), 400, "this is a fake receipt" },
        { () => Callback(cb => Galvovel.Receipt.ValidateGooglePlayStoreReceipt(FakeReceipt, "d", cb)), 400, "this is fake receipt" },
        { () => Galvovel.GameCash.ChargeGameCashByApple("p", FakeReceipt, "d"), 400, "this is a fake receipt" },
        { () => Galvovel.GameLog.CreateLog("l", new Param().Add("nickname", "x")), 405, "MethodNotAllowed nickname" },
        { () => Galvovel.GameLog.CreateLog("l", new Param().Add("_hidden", "x")), 405, "MethodNotAllowed _hidden" },
        { () => Galvovel.GameLog.CreateLog("l", new Param().Add("Score", 1).Add("score", 2)), 405, "Duplicated param key : Score(SCORE)" },
        { () => Wait<GO>(done => Galvovel.Utils.GetServerStatus(b => done(b))), 400, "Not Supported OS" },
        { () => Galvovel.PushNotification.IOS.ActiveNotification("", isDevelopment.development), 400, "deviceToken is null or empty" },
    };

    [Theory]
    [MemberData(nameof(Refusals))]
    public void LocalRefusal_SendsNothing(Func<GO> call, int status, string message)
    {
        SignIn(CustomNetworkType.HTTP_CLIENT);

        var bro = call();

        Assert.Equal(status, bro.StatusCode);
        Assert.StartsWith(message, bro.Message);
        Assert.DoesNotContain(server.Requests, r => r.Path.StartsWith("/data/"));
    }

    [Theory]
    [InlineData(PlatformType.android, false, "a")]
    [InlineData(PlatformType.ios, true, "i")]
    public void Utils_ServerStatusTimeAndProjectStatus(PlatformType platform, bool callback, string os)
    {
        Assert.True(Galvovel.Initialize(Settings(CustomNetworkType.UNITY_WEB_REQUEST)).IsSuccess());
        Setting("platform", platform);
        server.Set("GET", "/data/setting/version/" + os, 200, "{\"type\":\"2\",\"version\":\"1.2.0\"}");
        server.Set("GET", "/data/time/v1", 200, "{\"utcTime\":\"2025-01-01T12:00:00.000Z\"}");
        server.Set("GET", "/data/setting/project", 200, "{\"serverStatus\":\"2\"}");

        var status = callback ? Wait<GetServerStatusReturnObject>(done => Galvovel.Utils.GetServerStatus(b => done(b))) : Galvovel.Utils.GetServerStatus();
        var time = Galvovel.Utils.GetServerTime();
        var project = Wait<GetProjectStatusReturnObject>(done => Galvovel.Utils.GetProjectStatus(b => done(b)));

        Assert.Equal(GetServerStatusReturnObject.UpdateType.FORCE_UPDATE, status.GetUpdateType());
        Assert.Equal("1.2.0", status.GetVersion());
        Received("GET", "/data/setting/version/" + os);
        Assert.Equal(new DateTime(2025, 1, 1, 12, 0, 0, DateTimeKind.Utc), time.GetServerTimeByUTCDateTime());
        Assert.Equal(GetProjectStatusReturnObject.ProjectStatus.MAINTENANCE, project.GetProjectStatus());
    }

    [Fact]
    public void LocalJobs_VersionProductGoogleHashAndLocation()
    {
        Assert.True(Galvovel.Initialize(Settings(CustomNetworkType.HTTP_CLIENT)).IsSuccess());
        Setting("androidHashString", "hash-1");

        Assert.Equal("8.4.0", UtilFunctions.__Version());
        Assert.Equal(string.Empty, UtilFunctions.__Product());
        Assert.Equal(string.Empty, Galvovel.Android.GetGoogleHash());
        Assert.Equal(string.Empty, Galvovel.Utils.GetGoogleHash());
        Setting("platform", PlatformType.android);
        Assert.Equal("hash-1", Galvovel.Utils.GetGoogleHash());

        Galvovel.LocationProperties.CustomizeLocationProperties("Seoul", "Korea", "11", "ko-KR");
        Assert.Contains("Invalid Language : ko-kr", Assert.ThrowsAny<Exception>(() =>
            Galvovel.LocationProperties.CustomizeLocationProperties("Busan", "Korea", "26", "ko-kr")).Message);
        Assert.Equal(("Seoul", "Korea", "11", "ko-KR"), (Galvovel.LocationProperties.City, Galvovel.LocationProperties.Country,
            Galvovel.LocationProperties.Region, Galvovel.LocationProperties.Language));
    }

    [Theory]
    [InlineData(MailType.Admin)]
    [InlineData(MailType.Rank)]
    [InlineData(MailType.User)]
    [InlineData(MailType.Coupon)]
    public void Mail_ListReadAndReadAllWithTheirItems(MailType type)
    {
        SignIn(CustomNetworkType.UNITY_WEB_REQUEST);
        var coupon = type == MailType.Coupon;
        var postType = type.ToString().ToLower();
        var list = coupon ? "/data/post/couponPost/v1?limit=10" : $"/data/post/v4.1?postType={postType}&limit=10";
        var read = coupon ? "/data/post/couponPost/v1/in-m1" : "/data/post/v4.2";
        var readAll = coupon ? "/data/post/couponPost/v1" : "/data/post/v4.2";
        server.Set("GET", list, 200, "{\"postList\":[{\"inDate\":\"in-m1\",\"title\":\"T-1\",\"content\":\"C-1\",\"expirationDate\":\"e\"," +
            "\"reservationDate\":\"r\",\"sentDate\":\"s\",\"nickname\":\"kim\",\"author\":\"gm\",\"items\":[" + Item + "]}]}");

        var mail = Galvovel.Mail.GetMailList(type).GetReturnValueByMailItemList(type).Single();
        server.Set("PUT", read, 200, "{\"postItems\":[" + Item.Replace("Gold", "Gem") + "]}");
        var one = Galvovel.Mail.ReadMail(type, "in-m1").GetReturnValueByMailContentItemList(type);
        Received("PUT", read, coupon ? null : $"{{\"postInDate\":\"in-m1\",\"postType\":\"{postType}\"}}");
        server.Set("PUT", readAll, 200, "{\"postItems\":[[" + Item + "],[" + Item + "," + Item.Replace("Gold", "Gem") + "]]}");
        var all = Wait<MailFunctions.GalvovelMailContentListListReturnObject>(done => Galvovel.Mail.ReadAllMail(type, b => done(b)))
            .GetReturnValueByMailContentItemListList(type);

        Received("GET", list);
        Received("PUT", readAll, coupon ? null : $"{{\"postType\":\"{postType}\"}}");
        Assert.Equal(("in-m1", "T-1", coupon ? "" : "C-1", coupon ? "" : "gm"), (mail.inDate, mail.title, mail.content, mail.author));
        var item = mail.items.Single();
        Assert.Equal(("2", "Items", "items.xlsx", "Gold"), (item.itemCount, item.chartName, item.chartFileName, item.itemInfo["itemName"]));
        Assert.Equal("Gem", one.Single().itemInfo["itemName"]);
        Assert.Equal(new[] { "Gold", "Gold", "Gem" }, all.SelectMany(l => l).Select(i => i.itemInfo["itemName"]));
        Assert.Equal(new[] { 1, 2 }, all.Select(l => l.Count));
    }

    [Theory]
    [InlineData(GoogleReceipt)]
    [InlineData("{'Store':'GooglePlay','Payload':{'json':{'productId':'p-g','purchaseToken':'t-g'}}}")]
    public void Receipt_FromJsonReadsStringOrObjectPayload(string json)
    {
        Galvovel.Receipt.FromJson(json, out var productId, out var purchaseToken);

        Assert.Equal(("p-g", "t-g"), (productId, purchaseToken));
    }

    [Fact]
    public void FriendLists_AreParsed()
    {
        SignIn(CustomNetworkType.HTTP_CLIENT);
        server.Set("GET", "/data/social/friend/v1.3?limit=5&offset=2", 200,
            "{\"rows\":[{\"nickname\":\"ann\",\"inDate\":\"in-f1\",\"lastLogin\":\"ll\",\"createdAt\":\"ca\"}]}");
        server.Set("GET", "/data/social/friend/requestFriend/v1.2?limit=10&offset=0", 200, "{\"rows\":[{\"nickname\":\"bob\",\"inDate\":\"in-f2\",\"createdAt\":\"c2\"}]}");
        server.Set("GET", "/data/social/friend/sendFriendRequest/v1.2?limit=3&offset=0", 200, "{\"rows\":[{\"inDate\":\"in-f3\",\"createdAt\":\"c3\"}]}");

        var friend = Galvovel.Friend.GetFriendList(5, 2).GetReturnValueByFriendList().Single();
        var received = Wait<FriendFunctions.GalvovelFriendRequestReturnObject>(done => Galvovel.Friend.GetUnresolvedFriendRequestList(b => done(b)))
            .GetReturnValueByFriendRequestList().Single();
        var sent = Galvovel.Friend.GetSentFriendRequestList(3).GetReturnValueByFriendRequestList().Single();

        Assert.Equal(("ann", "in-f1", "ll", "ca"), (friend.nickname, friend.inDate, friend.lastLogin, friend.createdAt));
        Assert.Equal(("bob", "in-f2", "c2"), (received.nickname, received.inDate, received.createdAt));
        Assert.Equal((null, "in-f3", "c3"), (sent.nickname, sent.inDate, sent.createdAt));
    }

    [Fact]
    public void GameCashAndInquiryReads_AreParsed()
    {
        SignIn(CustomNetworkType.UNITY_WEB_REQUEST);
        server.Set("GET", "/data/billing/tbc", 200, "{\"amountTBC\":1500}");
        server.Set("GET", "/data/billing/product", 200, "{\"rows\":[{\"TBC\":\"100\",\"inDate\":\"in-p\",\"uuid\":\"u-1\",\"name\":\"Gem pack\",\"explain\":\"x\"}]}");
        server.Set("GET", "/data/question/v1.2", 200, "{\"form\":\"https://form\"}");
        server.Set("GET", "/operation/authorization", 200, "{\"authorize\":\"code-1\"}");
        const string inquiry = "{\"content\":\"c\",\"flag\":\"f\",\"nickname\":\"kim\",\"inDate\":\"in-q\",\"title\":\"t\",\"type\":\"Bug\"";
        server.Set("GET", "/data/question/v1.1/list/in-at-1", 200, "{\"rows\":[" + inquiry + ",\"answer\":\"a\",\"answerDate\":\"ad\"}]}");
        server.Set("GET", "/data/question/v1.1/list/in-at-1?firstKey=fk-1", 200, "{\"rows\":[" + inquiry.Replace("in-q", "in-q2") + "}]}");

        Assert.Equal("1500", Galvovel.GameCash.GetMyGameCash().GetMyCashByString());
        var product = Wait<GameCashFunctions.GalvovelProductReturnObject>(done => Galvovel.GameCash.GetProductList(b => done(b)))
            .GetReturnValueByProductItemList().Single();
        Assert.Equal(("100", "in-p", "u-1", "Gem pack", "x"), (product.TBC, product.inDate, product.uuid, product.name, product.explain));
        Assert.Equal("https://form", Galvovel.Inquiry.GetDefaultInquiryForm().GetDefaultFormByString());
        Assert.Equal("code-1", Wait<InquiryFunctions.GalvovelInquiryCodeReturnObject>(done => Galvovel.Inquiry.GetInquiryCodeForWebview(b => done(b)))
            .GetAuthorizeByString());
        var first = Galvovel.Inquiry.GetMyInquiryList().GetReturnValueByInquiryItemList().Single();
        Assert.Equal(("in-q", "Bug", "a", "ad"), (first.inDate, first.type, first.answer, first.answerDate));
        var next = Wait<InquiryFunctions.GalvovelMyInquiryReturnObject>(done => Galvovel.Inquiry.GetMyInquiryList("fk-1", b => done(b)))
            .GetReturnValueByInquiryItemList().Single();
        Assert.Equal(("in-q2", ""), (next.inDate, next.answer));
    }

    [Fact]
    public void DataTable_ListsContentAndLocalStoreKeptAcrossInitialize()
    {
        SignIn(CustomNetworkType.UNITY_WEB_REQUEST);
        server.Set("GET", "/data/chart/storage/v1", 200, "{\"rows\":[{\"chartName\":\"items\",\"chartExplain\":\"e1\",\"selectedChartFileId\":\"101\"}]}");
        server.Set("GET", "/data/chart/storage/v1/folder/f-9", 200,
            "{\"rows\":[{\"chartName\":\"monsters\",\"chartExplain\":\"e2\",\"selectedChartFileId\":\"102\"},{\"chartName\":\"draft\",\"chartExplain\":\"e3\"}]}");
        server.Set("GET", "/data/chart/storage/v1/101", 200, "{\"rows\":[{\"name\":\"sword\"}]}");
        server.Set("GET", "/data/chart/storage/v1/102", 200, "{\"rows\":[{\"name\":\"slime\"}]}");
        server.Set("GET", "/data/chart/storage/v1/103", 200, "{\"rows\":[{\"name\":\"potion\"}]}");

        var all = Galvovel.DataTable.GetAllTableList().GetReturnValueByDataTableList().Single();
        Assert.Equal(("items", "e1", "101"), (all.chartName, all.chartExplain, all.selectedChartFileId));
        var folder = Wait<DataTableFunction.GalvovelDataTableReturnObject>(done => Galvovel.DataTable.GetTableListByFolder("f-9", b => done(b)));
        Assert.Equal(new[] { "102", "" }, folder.GetReturnValueByDataTableList().Select(t => t.selectedChartFileId));
        Assert.Equal("{\"rows\":[{\"name\":\"sword\"}]}", Galvovel.DataTable.GetTableContent("101").GetReturnValue());

        Assert.True(Galvovel.DataTable.GetAllTableListAndLocalSave(true).IsSuccess());
        Assert.True(Wait<DataTableFunction.GalvovelDataTableReturnObject>(done =>
            Galvovel.DataTable.GetTableListByFolderAndLocalSave("f-9", false, b => done(b))).IsSuccess());
        Assert.True(Wait<GO>(done => Galvovel.DataTable.GetTableContentAndLocalSave("103", "potions", b => done(b))).IsSuccess());
        Assert.True(Galvovel.Initialize(Settings(CustomNetworkType.UNITY_WEB_REQUEST)).IsSuccess());

        Assert.Equal("{\"rows\":[{\"name\":\"sword\"}]}", Galvovel.DataTable.GetLocalDataTable("items"));
        Assert.Equal("{\"rows\":[{\"name\":\"slime\"}]}", Galvovel.DataTable.GetLocalDataTable("102"));
        Assert.Equal("{\"rows\":[{\"name\":\"potion\"}]}", Galvovel.DataTable.GetLocalDataTable("potions"));
        foreach (var key in new[] { "items", "102", "potions" })
        {
            Galvovel.DataTable.DeleteLocalDataTable(key);
        }

        Assert.True(Galvovel.Initialize(Settings(CustomNetworkType.UNITY_WEB_REQUEST)).IsSuccess());
        Assert.Equal(string.Empty, Galvovel.DataTable.GetLocalDataTable("items"));
        Assert.Equal(string.Empty, Galvovel.DataTable.GetLocalDataTable("potions"));
    }
}
