// Feature modules, part 2 (PlayerMail, Announcement, Event, Coupon, Function, DirectMessage, Policy, ProbabilityTable),
// each through Galvovel.<Module> against the stand-in game server.
using GALVOVEL;
using GALVOVEL.CustomScriptableObject;
using GALVOVEL.Functions;

public class FeatureModules2Tests : HostTest
{
    private const string Notice = "{\"title\":\"t1\",\"content\":\"c1\",\"postingDate\":\"2024-01-02T03:04:05Z\",\"inDate\":\"n1\",\"uuid\":\"u1\",\"isPublic\":\"y\",\"author\":\"a@x\",\"imageKey\":\"/i.png\"}";
    private const string Event = "{\"title\":{\"S\":\"e1\"},\"content\":\"c\",\"postingDate\":\"2024-01-02\",\"startDate\":\"2024-02-01\",\"endDate\":\"2024-03-01\",\"inDate\":\"ev1\",\"uuid\":\"u\",\"isPublic\":\"n\",\"author\":\"a\"}";
    private const string Dm = "{\"receiver\":\"r1\",\"sender\":\"s1\",\"content\":{\"S\":\"hello\"},\"inDate\":\"d1\",\"senderNickname\":\"sn\",\"isRead\":{\"BOOL\":true},\"receiverNickname\":\"rn\",\"isReceiverDelete\":false,\"isSenderDelete\":false}";

    private string Body(string method, string path)
    {
        return server.Last(method, path).Body;
    }

    [Fact]
    public void PlayerMail_ListReadAndReadAll()
    {
        SignIn(CustomNetworkType.HTTP_CLIENT);
        server.Set("GET", "/data/post/v4.1?postType=user&limit=5", 200,
            "{\"postList\":[{\"content\":\"c1\",\"expirationDate\":\"2030-01-01\",\"receiverInDate\":\"r1\",\"itemLocation\":{\"table\":\"inv\",\"column\":\"gold\"},\"sender\":\"s1\",\"inDate\":\"m1\",\"title\":\"t1\",\"item\":{\"gold\":100}}]}");

        var mail = Galvovel.PlayerMail.GetPlayerMailList(5).GetReturnValueByPlayerMailItemList().Single();

        Assert.Equal(("m1", "inv", "gold", "t1", "{\"gold\":100}", ""), (mail.inDate, mail.tableOfItemLocation, mail.columnOfItemLocation, mail.title, mail.item, mail.senderNickname));

        server.Set("PUT", "/data/post/v4.2", 200, "{\"postItems\":[{\"gold\":{\"N\":\"100\"}}]}");
        Assert.Equal("{\"gold\":100}", Galvovel.PlayerMail.ReadPlayerMail("m1").GetReturnValueByPlayerMailContent());
        Assert.Equal("{\"postInDate\":\"m1\",\"postType\":\"user\"}", Body("PUT", "/data/post/v4.2"));

        server.Set("PUT", "/data/post/v4.2", 200, "{\"postItems\":[{\"gold\":100},{\"gem\":{\"N\":\"3\"}}]}");
        var all = Wait<PlayerMailFunctions.GalvovelPlayerMailContentListReturnObject>(done => Galvovel.PlayerMail.ReadAllPlayerMail(b => done(b)));
        Assert.Equal(new[] { "{\"gold\":100}", "{\"gem\":3}" }, all.GetReturnValueByPlayerMailContentList());
        Assert.Equal("{\"postType\":\"user\"}", Body("PUT", "/data/post/v4.2"));
    }

    [Fact]
    public void PlayerMail_SendAndDelete()
    {
        SignIn(CustomNetworkType.UNITY_WEB_REQUEST);
        server.Set("POST", "/data/post/v3", 204, "");
        server.Set("DELETE", "/data/post/v3/m7", 204, "");

        Assert.True(Galvovel.PlayerMail.SendMail("p1", "ti", "co", "inv", "row1", "gold").IsSuccess());
        Assert.True(Wait<GalvovelReturnObject>(done => Galvovel.PlayerMail.DeleteMail("m7", b => done(b))).IsSuccess());

        Assert.Equal("{\"column\":\"gold\",\"content\":\"co\",\"inDate\":\"row1\",\"receiverInDate\":\"p1\",\"table\":\"inv\",\"title\":\"ti\"}", Body("POST", "/data/post/v3"));
    }

    [Fact]
    public void Announcement_OneAndLists()
    {
        SignIn(CustomNetworkType.HTTP_CLIENT);
        server.Set("GET", "/data/notice/v2/n1", 200, "{\"row\":" + Notice + "}");
        server.Set("GET", "/data/notice/v2?limit=3", 200, "{\"rows\":[" + Notice + "," + Notice.Replace("n1", "n2") + "]}");
        server.Set("GET", "/data/notice/v2?offset=n2&limit=3", 200, "{\"rows\":[" + Notice.Replace("n1", "n3") + "]}");

        var one = Galvovel.Announcement.GetAnnouncement("n1").GetReturnValueByAnnouncementList().Single();
        var page = Wait<AnnouncementFunctions.GalvovelAnnouncementReturnObject>(done => Galvovel.Announcement.GetAnnouncementsList(3, b => done(b)));
        var next = Galvovel.Announcement.GetAnnouncementsList(3, "n2");

        Assert.Equal(("t1", "c1", new DateTime(2024, 1, 2, 3, 4, 5), true, "http://upload-console.example/i.png"),
            (one.title, one.contents, one.postingDate.ToUniversalTime(), one.isPublic, one.imageKey));
        Assert.Equal(new[] { "n1", "n2" }, page.GetReturnValueByAnnouncementList().Select(a => a.inDate));
        Assert.Equal("n3", next.GetReturnValueByAnnouncementList().Single().inDate);
    }

    [Theory]
    [InlineData(200, "emergency: maintenance", "emergency: maintenance")]
    [InlineData(404, "{}", "")]
    public void TempAnnouncement_ReadsTheProjectsFile(int status, string body, string expected)
    {
        Assert.True(Galvovel.Initialize(Settings(CustomNetworkType.UNITY_WEB_REQUEST)).IsSuccess());
        server.Set("GET", "/app-1/project/notice/emergency.json", status, body);

        Assert.Equal(expected, Galvovel.Announcement.GetTempAnnouncement());
        Assert.Equal(expected, Wait<string>(done => Galvovel.Announcement.GetTempAnnouncement(done)));
    }

    [Fact]
    public void Event_ListPagesAndOne()
    {
        SignIn(CustomNetworkType.UNITY_WEB_REQUEST);
        server.Set("GET", "/data/event/v2?limit=2", 200, "{\"rows\":[" + Event + "]}");
        server.Set("GET", "/data/event/v2?offset=ev1&limit=2", 200, "{\"rows\":[" + Event.Replace("ev1", "ev2") + "]}");
        server.Set("GET", "/data/event/v2/ev2", 200, "{\"row\":" + Event.Replace("ev1", "ev2") + "}");

        var first = Galvovel.Event.GetEventList(2).GetReturnValueByEventList().Single();
        var next = Wait<EventFunctions.GalvovelEventReturnObject>(done => Galvovel.Event.GetEventList(2, first.inDate, b => done(b)));
        var one = Galvovel.Event.GetEvent("ev2").GetReturnValueByEventList().Single();

        Assert.Equal(("e1", "ev1", new DateTime(2024, 3, 1), false), (first.title, first.inDate, first.endDate, first.isPublic));
        Assert.Equal("ev2", next.GetReturnValueByEventList().Single().inDate);
        Assert.Equal("ev2", one.inDate);
    }

    [Fact]
    public void Coupon_ListAndUse()
    {
        SignIn(CustomNetworkType.HTTP_CLIENT);
        server.Set("GET", "/data/coupon/v3", 200, "{\"rows\":[{\"title\":{\"S\":\"welcome\"},\"uuid\":\"c1\",\"type\":\"one\",\"version\":{\"N\":\"2\"},\"redundant\":\"n\"}]}");
        server.Set("PUT", "/data/coupon/v3", 204, "");

        var coupon = Wait<CouponFunction.GalvovelCouponReturnObject>(done => Galvovel.Coupon.GetCouponList(b => done(b))).GetReturnValueByCouponList().Single();
        var used = Galvovel.Coupon.UseCoupon("CODE-9");

        Assert.Equal(("welcome", "c1", "2"), (coupon.title, coupon.uuid, coupon.version));
        Assert.True(used.IsSuccess());
        Assert.Equal("{\"id\":\"CODE-9\"}", Body("PUT", "/data/coupon/v3"));
    }

    [Fact]
    public void Function_ListAndInvoke()
    {
        SignIn(CustomNetworkType.UNITY_WEB_REQUEST);
        var settings = Settings(CustomNetworkType.UNITY_WEB_REQUEST);
        settings.functionSignatureKey = "fn-key";
        Galvovel.Initialize(settings);
        server.Set("GET", "/backend-function/base/v1/functions", 200, "{\"function\":[\"f1\",\"f2\"]}");
        server.Set("POST", "/backend-function/base/v1", 200, "{\\n\"sum\":7}");

        var names = Galvovel.Function.GetFunctionList().GetReturnValueByFunctionList();
        var result = Wait<FunctionFunctions.GalvovelInvokeFunctionReturnObject>(done =>
            Galvovel.Function.InvokeFunction("f1", new Param().Add("a", 3).Add("b", 4), b => done(b)));

        Assert.Equal(new[] { "f1", "f2" }, names);
        Assert.Equal("{\n\"sum\":7}", result.GetReturnValueByUnmarshall());
        Assert.Equal("7", result.GetReturnValueToJSONByUnmarshall()["sum"].ToString());
        var invoke = server.Last("POST", "/backend-function/base/v1");
        Assert.Equal("{\"functionBody\":{\"body\":{\"a\":3,\"b\":4}},\"functionName\":\"f1\"}", invoke.Body);
        Assert.Equal("fn-key", invoke.Headers["backendFunctionToken"]);
    }

    [Fact]
    public void DirectMessage_SendReadListAndDelete()
    {
        SignIn(CustomNetworkType.HTTP_CLIENT);
        server.Set("POST", "/data/social/message/v1.1", 204, "");
        server.Set("GET", "/data/social/message/receive/v1.1", 200, "{\"rows\":[" + Dm + "," + Dm.Replace("d1", "d2") + "]}");
        server.Set("GET", "/data/social/message/send/v1.1", 200, "{\"row\":" + Dm.Replace("d1", "d3") + "}");
        server.Set("GET", "/data/social/message/receive/v1/d1", 200, "{\"row\":" + Dm + "}");
        server.Set("GET", "/data/social/message/send/v1/d3", 200, "{\"row\":" + Dm.Replace("d1", "d3") + "}");
        server.Set("DELETE", "/data/social/message/receive/v1/d1", 204, "");
        server.Set("DELETE", "/data/social/message/send/v1/d3", 204, "");
        var dm = Galvovel.DirectMessage;

        Assert.True(dm.SendMessage("p1", "hello").IsSuccess());
        var received = Wait<DirectMessageFunctions.GalvovelDirectMessageListReturnObject>(done => dm.GetReceivedMessageList(b => done(b)));
        var sent = dm.GetSentMessageList().GetReturnValueByDirectMessageList();
        var one = dm.GetReceivedMessage("d1").GetReturnValueByDirectMessage();
        var mine = Wait<DirectMessageFunctions.GalvovelDirectMessageReturnObject>(done => dm.GetSentMessage("d3", b => done(b)));

        Assert.Equal("{\"content\":\"hello\",\"receiverInDate\":\"p1\"}", Body("POST", "/data/social/message/v1.1"));
        Assert.Equal(new[] { "d1", "d2" }, received.GetReturnValueByDirectMessageList().Select(m => m.inDate));
        Assert.Equal("d3", sent.Single().inDate);
        Assert.Equal(("hello", true, false, "sn"), (one.content, one.isRead, one.isSenderDelete, one.senderNickname));
        Assert.Equal("d3", mine.GetReturnValueByDirectMessage().inDate);
        Assert.True(dm.DeleteReceivedMessage("d1").IsSuccess());
        Assert.True(Wait<GalvovelReturnObject>(done => dm.DeleteSentMessage("d3", b => done(b))).IsSuccess());
    }

    [Fact]
    public void Policy_IsReadBeforeSignIn()
    {
        typeof(Galvovel).Assembly.GetType("RequestHelpers.RequestHelper")
            .GetField("secretKey", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        Assert.True(Galvovel.Initialize(Settings(CustomNetworkType.HTTP_CLIENT)).IsSuccess());
        server.Set("GET", "/data/policy/v1.3", 200, "{\"policy\":{\"terms\":\"T\",\"termsURL\":\"https://t\",\"privacy\":null},\"policy2\":{\"privacyURL\":\"https://p2\"}}");

        var bro = Wait<PolicyFunctions.GalvovelPolicyReturnObject>(done => Galvovel.Policy.GetPolicy(b => done(b)));

        var policy = bro.GetReturnValueByPolicyItem();
        Assert.Equal(("T", "https://t", null, ""), (policy.terms, policy.termsURL, policy.privacy, policy.privacyURL));
        Assert.Equal("https://p2", bro.GetReturnValueByExtraPolicyItem().privacyURL);
        Assert.False(server.Last("GET", "/data/policy/v1.3").Headers.ContainsKey("access_token"));
    }

    [Fact]
    public void ProbabilityTable_ListContentAndPickups()
    {
        SignIn(CustomNetworkType.UNITY_WEB_REQUEST);
        server.Set("GET", "/data/probability/storage/v1", 200, "{\"rows\":[{\"probabilityName\":{\"S\":\"gacha\"},\"probabilityExplain\":\"x\",\"selectedProbabilityFileId\":\"f1\"}]}");
        server.Set("GET", "/data/probability/storage/v1.1/f1/details", 200, "{\"rows\":[{\"item\":\"sword\",\"percent\":\"10\"}]}");
        server.Set("GET", "/data/probability/storage/v1/f1", 200, "{\"element\":{\"item\":\"sword\"}}");
        server.Set("GET", "/data/probability/storage/v1/3/f1", 200, "{\"elements\":[1,2,3]}");
        var table = Galvovel.ProbabilityTable;

        var item = table.GetProbabilityTableList().GetReturnValueByProbabilityTableList().Single();
        var content = table.GetProbabilityContent(item.selectedProbabilityFileId);
        var one = Wait<GalvovelReturnObject>(done => table.GetProbabilityPickup("f1", b => done(b)));
        var three = table.GetProbabilitiesPickup("f1", 3);

        Assert.Equal(("gacha", "f1"), (item.probabilityName, item.selectedProbabilityFileId));
        Assert.Equal("sword", content.Rows()[0]["item"].ToString());
        Assert.Equal("sword", one.GetReturnValuetoJSON()["element"]["item"].ToString());
        Assert.Equal(3, three.GetReturnValuetoJSON()["elements"].Count);
    }
}
