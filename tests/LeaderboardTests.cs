// Galvovel.Leaderboard.Player/.Guild and Galvovel.RandomLookup against the stand-in game server.
using GALVOVEL;
using GALVOVEL.CustomScriptableObject;
using GALVOVEL.Functions;

public class LeaderboardTests : HostTest
{
    private const string Union = "/data/rank/union";

    private static string Ranks(string key, string id)
    {
        return $"{{\"totalCount\":7,\"rows\":[{{\"{key}\":\"{id}\",\"nickname\":\"kim\",\"guildName\":\"gn\",\"score\":{{\"N\":\"1500\"}},\"index\":0,\"rank\":1}}]}}";
    }

    private static string Boards(string type)
    {
        return $"{{\"rows\":[{{\"rankType\":\"{type}\",\"date\":\"d\",\"uuid\":\"lb1\",\"order\":\"desc\",\"isReset\":\"true\",\"title\":\"t\",\"table\":\"stage\",\"column\":\"score\",\"rankStartDateAndTime\":\"2024-01-01T00:00:00\",\"rankEndDateAndTime\":\"2024-01-08T00:00:00\"}}]}}";
    }

    private const string Reward = "{\"rows\":[{\"rewardItemCount\":1,\"startRank\":1,\"endRank\":3,\"rewardChartName\":\"ch\",\"rewardItems\":{\"gold\":{\"S\":\"100\"}}}]}";

    [Fact]
    public void PlayerLeaderboard_ReadsBoardsPlacesAndRewards()
    {
        SignIn(CustomNetworkType.HTTP_CLIENT);
        server.Set("GET", Union + "/v1?rankType=user", 200, Boards("week"));
        foreach (var (query, id) in new[] { ("?limit=20&offset=5", "page"), ("/user/score/1500", "score"), ("/gamer?gap=2", "mine"), ("/gamer/g2?gap=3", "other") })
        {
            server.Set("GET", Union + "/v1.4/lb1" + query, 200, Ranks("gamerInDate", id));
        }
        server.Set("GET", Union + "/v1/rankreward/lb1", 200, Reward);
        server.Set("GET", Union + "/v1.5/rankUuid/lb1/pastRank?limit=10&offset=0", 200, "{\"rows\":[{\"nickname\":\"kim\",\"inDate\":\"g1\",\"score\":9,\"rank\":1},{\"score\":8,\"rank\":2}]}");
        var lb = Galvovel.Leaderboard.Player;

        var board = lb.GetAllLeaderboards().GetReturnValueByPlayerLeaderboardTableList().Single();
        var page = Wait<PlayerLeaderboardFunctions.GalvovelPlayerLeaderboardReturnObject>(done => lb.GetLeaderboard("lb1", 20, 5, b => done(b)));
        var reward = lb.GetLeaderboardReward("lb1").GetReturnValueByPlayerLeaderboardRewardList().Single();
        var past = lb.GetLeaderboardReward("lb1", 10, 0);

        Assert.Equal(("week", true, new DateTime(2024, 1, 8)), (board.rankType, board.isReset, board.rankEndDateAndTime));
        Assert.Equal(("page", "1500", "7"), page.GetReturnValueByLeaderboardPlayerList().Select(r => (r.gamerInDate, r.score, r.totalCount)).Single());
        Assert.Equal("score", lb.GetLeaderboardByScore("lb1", 1500).GetReturnValueByLeaderboardPlayerList().Single().gamerInDate);
        Assert.Equal("mine", lb.GetMyLeaderboard("lb1", 2).GetReturnValueByLeaderboardPlayerList().Single().gamerInDate);
        Assert.Equal("other", lb.GetOtherPlayerLeaderboardPlace("lb1", "g2", 3).GetReturnValueByLeaderboardPlayerList().Single().gamerInDate);
        Assert.Equal((1, 3, "100"), (reward.startRank, reward.endRank, reward.rewardItems["gold"]));
        Assert.Equal(new[] { "kim", "Deleted Player" }, past.GetReturnValueByPastLeaderboardList().Select(r => r.nickname));
    }

    [Fact]
    public void GuildLeaderboard_ReadsBoardsPlacesAndRewards()
    {
        SignIn(CustomNetworkType.UNITY_WEB_REQUEST);
        server.Set("GET", Union + "/v1?rankType=guild", 200, Boards("day"));
        foreach (var (query, id) in new[] { ("?limit=10&offset=0", "page"), ("/guild/score/2.5", "score"), ("/guild?gap=0", "mine"), ("/guild/gd2?gap=100", "other") })
        {
            server.Set("GET", Union + "/v1.4/lb2" + query, 200, Ranks("guildInDate", id));
        }
        server.Set("GET", Union + "/v1/rankreward/lb2", 200, Reward);
        server.Set("GET", Union + "/v1.5/rankUuid/lb2/pastRank?limit=5&offset=1", 200, "{\"rows\":[{\"score\":8,\"rank\":2}]}");
        var lb = Galvovel.Leaderboard.Guild;

        var board = Wait<GuildLeaderboardFunctions.GalvovelGuildLeaderboardTableReturnObject>(done => lb.GetAllLeaderboards(b => done(b)));
        var page = lb.GetLeaderboard("lb2").GetReturnValueByGuildLeaderboardList().Single();
        var other = Wait<GuildLeaderboardFunctions.GalvovelGuildLeaderboardReturnObject>(done => lb.GetOtherGuildLeaderboardPlace("lb2", "gd2", 500, b => done(b)));

        Assert.Equal("day", board.GetReturnValueByGuildLeaderboardTableList().Single().rankType);
        Assert.Equal(("page", "gn", "7"), (page.guildInDate, page.guildName, page.totalCount));
        Assert.Equal("score", lb.GetLeaderboardByScore("lb2", 2.5).GetReturnValueByGuildLeaderboardList().Single().guildInDate);
        Assert.Equal("mine", lb.GetMyLeaderboard("lb2").GetReturnValueByGuildLeaderboardList().Single().guildInDate);
        Assert.Equal("other", other.GetReturnValueByGuildLeaderboardList().Single().guildInDate);
        Assert.Equal("ch", lb.GetLeaderboardReward("lb2").GetReturnValueByGuildLeaderboardRewardList().Single().rewardChartName);
        Assert.Equal("Deleted Guild", lb.GetLeaderboardReward("lb2", 5, 1).GetReturnValueByPastLeaderboardList().Single().guildName);
    }

    [Fact]
    public void UpdateMyDataAndRefreshLeaderboard_PostsTheRowToTheBoard()
    {
        SignIn(CustomNetworkType.UNITY_WEB_REQUEST);
        server.Set("GET", "/data/gameinfo/improve/v1/tables", 200, "{\"tables\":[]}");
        server.Set("POST", Union + "/v1.2/lb1", 204, "");

        Assert.True(Galvovel.Leaderboard.Player.UpdateMyDataAndRefreshLeaderboard("lb1", "lbStage", "row1", new Param().Add("score", 99)).IsSuccess());
        var body = server.Last("POST", Union + "/v1.2/lb1").Body;
        Assert.True(Wait<GalvovelReturnObject>(done => Galvovel.Leaderboard.Player.UpdateMyDataAndRefreshLeaderboard("lb1", "lbStage", "row2", new Param().Add("score", 98), b => done(b))).IsSuccess());

        Assert.Equal("{\"rankData\":{\"inDate\":\"row1\",\"params\":{\"score\":99},\"table\":\"lbStage\"}}", body);
        Assert.Equal("{\"rankData\":{\"inDate\":\"row2\",\"params\":{\"score\":98},\"table\":\"lbStage\"}}", server.Last("POST", Union + "/v1.2/lb1").Body);
    }

    [Fact]
    public void UpdateGuildInfoAndRefreshLeaderboard_PostsTheMetaValue()
    {
        SignIn(CustomNetworkType.HTTP_CLIENT);
        server.Set("POST", Union + "/v1.2/lb2", 204, "");

        Assert.True(Galvovel.Leaderboard.Guild.UpdateGuildInfoAndRefreshLeaderboard("lb2", "power", 12.5).IsSuccess());

        Assert.Equal("{\"rankData\":{\"params\":{\"power\":\"12.5\"},\"table\":\"meta\"}}", server.Last("POST", Union + "/v1.2/lb2").Body);
    }

    [Theory]
    [InlineData(GoodsUse.Give, "{\"rankData\":{\"params\":{\"goods3\":\"40\"},\"table\":\"goods\",\"type\":\"donate\"}}")]
    [InlineData(GoodsUse.Use, "{\"rankData\":{\"params\":{\"goods3\":\"-40\"},\"table\":\"goods\",\"type\":\"use\"}}")]
    public void UpdateMyGuildCurrencyAndRefreshLeaderboard_DonatesOrUses(GoodsUse use, string expected)
    {
        SignIn(CustomNetworkType.HTTP_CLIENT);
        server.Set("POST", Union + "/v1.2/lb2", 204, "");

        var bro = Wait<GalvovelReturnObject>(done => Galvovel.Leaderboard.Guild.UpdateMyGuildCurrencyAndRefreshLeaderboard("lb2", GoodsType.goods3, use, 40, b => done(b)));

        Assert.True(bro.IsSuccess());
        Assert.Equal(expected, server.Last("POST", Union + "/v1.2/lb2").Body);
    }

    [Theory]
    [InlineData(0, -3, "?limit=10&offset=0")]
    [InlineData(60, 4, "?limit=50&offset=4")]
    public void GetLeaderboard_ClampsLimitAndOffset(int limit, int offset, string query)
    {
        SignIn(CustomNetworkType.HTTP_CLIENT);
        server.Set("GET", Union + "/v1.4/lb1" + query, 200, Ranks("gamerInDate", "g1"));

        Assert.Equal("g1", Galvovel.Leaderboard.Player.GetLeaderboard("lb1", limit, offset).GetReturnValueByLeaderboardPlayerList().Single().gamerInDate);
    }

    [Fact]
    public void OtherPlace_WithoutAnInDateFailsLocally()
    {
        SignIn(CustomNetworkType.HTTP_CLIENT);

        var bro = Galvovel.Leaderboard.Player.GetOtherPlayerLeaderboardPlace("lb1", "", 1);

        Assert.Equal((400, "BadRequestException"), (bro.StatusCode, bro.ErrorCode));
        Assert.Null(server.Last("GET", Union));
    }

    [Fact]
    public void RandomLookup_ListChangeAndDelete()
    {
        SignIn(CustomNetworkType.UNITY_WEB_REQUEST);
        server.Set("GET", "/data/randomPool/v1", 200, "{\"rows\":[{\"title\":\"near\",\"uuid\":\"rl1\",\"randomType\":\"user\"},{\"title\":\"g\",\"uuid\":\"rl2\",\"randomType\":\"guild\"}]}");
        server.Set("POST", "/data/randomPool/v1/rl1", 204, "");
        server.Set("DELETE", "/data/randomPool/v1/rl2?type=guild", 204, "");
        var lookup = Galvovel.RandomLookup;

        var list = lookup.GetRandomLookupList().GetReturnValueByRandomLookupTableList();
        Assert.True(lookup.ChangeMyRandomLookup(RandomType.Player, "rl1", 42L).IsSuccess());
        var deleted = Wait<GalvovelReturnObject>(done => lookup.DeleteMyRandomLookup(RandomType.Guild, "rl2", b => done(b)));

        Assert.Equal(new[] { ("rl1", RandomType.Player), ("rl2", RandomType.Guild) }, list.Select(i => (i.uuid, i.randomtype)));
        Assert.Equal("{\"type\":\"user\",\"value\":42}", server.Last("POST", "/data/randomPool/v1/rl1").Body);
        Assert.True(deleted.IsSuccess());
    }

    [Theory]
    [InlineData(RandomType.Player, 3, 5, "pivot=100&gap=3&count=5&type=user")]
    [InlineData(RandomType.Guild, 20, 30, "pivot=100&gap=10&count=10&type=guild")]
    public void GetRandomLookup_AsksForTheTypeAndReadsItsRows(RandomType type, int gap, int limit, string query)
    {
        SignIn(CustomNetworkType.HTTP_CLIENT);
        server.Set("GET", "/data/randomPool/v1/rl1?" + query, 200, "{\"rows\":[{\"gamerInDate\":\"g1\",\"guildInDate\":\"gd1\",\"guildName\":\"gn\",\"score\":\"100\"}]}");

        var bro = Wait<RandomLookupFunctions.GalvovelRandomLookupItemReturnObject>(done => Galvovel.RandomLookup.GetRandomLookup(type, "rl1", 100, gap, limit, b => done(b)));

        Assert.Equal("g1", bro.GetReturnValueByPlayerRandomLookupItemList().Single().gamerInDate);
        Assert.Equal(("gd1", "gn"), bro.GetReturnValueByGuildRandomLookupItemList().Select(i => (i.guildInDate, i.guildName)).Single());
    }
}
