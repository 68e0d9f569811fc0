using GALVOVEL;
using GALVOVEL.CustomScriptableObject;
using GALVOVEL.LitJson;

public class ParamTests : HostTest
{
    [Fact]
    public void Param_BuildsJsonFromEveryKindOfValue()
    {
        var param = new Param();
        param.Add("name", "kim").Add("level", 3);
        param.Add("stats", new Dictionary<string, JsonData> { ["hp"] = JsonMapper.ToObject("3"), ["tag"] = JsonMapper.ToObject("\"a\"") });
        param.Add("deep", new Dictionary<string, Dictionary<string, JsonData>> { ["d1"] = new() { ["ok"] = JsonMapper.ToObject("true") } });
        param.AddCalculation("score", Calculating.subtraction, 100);
        param.Add("1bad", "refused");

        Assert.Equal("{\"deep\":{\"d1\":{\"ok\":true}},\"level\":3,\"name\":\"kim\",\"score\":{\"number\":100,\"operator\":\"-\"},\"stats\":{\"hp\":3,\"tag\":\"a\"}}",
            param.GetJson());
        Assert.Equal("kim", Param.Parse(param.GetJson())["name"]);
    }

    [Fact]
    public void ReturnObject_ReadsRowsInDateAndFirstKey()
    {
        SignIn(CustomNetworkType.HTTP_CLIENT);
        server.Set("GET", "/data/event/v2?limit=2", 200,
            "{\"rows\":[{\"inDate\":{\"S\":\"2026-01-02\"},\"score\":{\"N\":\"42\"},\"tags\":{\"L\":[{\"S\":\"a\"}]}}],\"firstKey\":{\"inDate\":{\"S\":\"2026-01-01\"}}}");

        var bro = Galvovel.Event.GetEventList(2);

        Assert.True(bro.HasRows());
        var rows = bro.FlattenRows();
        Assert.Equal("2026-01-02", rows[0]["inDate"].ToString());
        Assert.Equal(42L, long.Parse(rows[0]["score"].ToString()));
        Assert.Equal("a", rows[0]["tags"][0].ToString());
        Assert.Equal("2026-01-02", bro.GetInDate());
        Assert.True(bro.HasFirstKey());
        Assert.NotNull(bro.GetFirstKey());
    }
}
