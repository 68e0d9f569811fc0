using System.Globalization;
using GALVOVEL;
using GALVOVEL.CustomScriptableObject;
using GALVOVEL.LitJson;

public class ParamTests : HostTest
{
    [Fact]
    public void Param_BuildsJsonFromEveryKindOfValue()
    {
        using var culture = new CommaDecimalCulture();
        var param = new Param();
        param.Add("name", "kim").Add("level", 3);
        param.Add("stats", new Dictionary<string, JsonData> { ["hp"] = JsonMapper.ToObject("3"), ["rate"] = JsonMapper.ToObject("1.5"), ["tag"] = JsonMapper.ToObject("\"a\"") });
        param.Add("deep", new Dictionary<string, Dictionary<string, JsonData>> { ["d1"] = new() { ["ok"] = JsonMapper.ToObject("true") } });
        param.AddCalculation("score", Calculating.subtraction, 100);
        param.Add("1bad", "refused");

        Assert.Equal("{\"deep\":{\"d1\":{\"ok\":true}},\"level\":3,\"name\":\"kim\",\"score\":{\"number\":100,\"operator\":\"-\"},\"stats\":{\"hp\":3,\"rate\":1.5,\"tag\":\"a\"}}",
            param.GetJson());
        Assert.Equal("kim", Param.Parse(param.GetJson())["name"]);
        Assert.Equal("a=x&b=", new Param().Add("a", "x").AddNull("b").GetQuery());
    }

    [Fact]
    public void ReturnObject_ReadsRowsInDateAndFirstKey()
    {
        using var culture = new CommaDecimalCulture();
        SignIn(CustomNetworkType.HTTP_CLIENT);
        server.Set("GET", "/data/event/v2?limit=2", 200,
            "{\"rows\":[{\"inDate\":{\"S\":\"2026-01-02\"},\"score\":{\"N\":\"42\"},\"rate\":{\"N\":\"1.5\"},\"tags\":{\"L\":[{\"S\":\"a\"}]}}],\"firstKey\":{\"inDate\":{\"S\":\"2026-01-01\"}}," +
            "\"ConsumedCapacity\":{\"Read\":{\"CapacityUnits\":0.5}}}");

        var bro = Galvovel.Event.GetEventList(2);

        Assert.True(bro.HasRows());
        var rows = bro.FlattenRows();
        Assert.Equal("2026-01-02", rows[0]["inDate"].ToString());
        Assert.Equal(42L, long.Parse(rows[0]["score"].ToString()));
        Assert.Equal("1.5", rows[0]["rate"].ToString());
        Assert.Equal("a", rows[0]["tags"][0].ToString());
        Assert.Equal("2026-01-02", bro.GetInDate());
        Assert.True(bro.HasFirstKey());
        Assert.NotNull(bro.GetFirstKey());
        Assert.Equal(0.5f, bro.GetReadCapacity());

        bro.Clear();
        Assert.False(bro.HasRows());
        Assert.Equal(0, Galvovel.Event.GetEventList(3).GetReadCapacity());
    }

    /// <summary>Runs a test as on a device whose culture writes decimals with a comma.</summary>
    private sealed class CommaDecimalCulture : IDisposable
    {
        private readonly CultureInfo saved = CultureInfo.CurrentCulture;

        public CommaDecimalCulture()
        {
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        }

        public void Dispose()
        {
            CultureInfo.CurrentCulture = saved;
        }
    }
}
