using System.IO.Compression;
using System.Reflection;
using System.Text;
using GALVOVEL;
using GALVOVEL.CustomScriptableObject;
using GALVOVEL.Functions;
using GALVOVEL.LitJson;
using GALVOVEL.Utils;

public class PlayerTableTests : HostTest
{
    private const string Api = "/data/gameinfo/improve/";
    private const string Row = "{\"inDate\":\"d-1\",\"owner_inDate\":\"o-1\",\"level\":3}";
    private const string MyWhere = "{\"owner_inDate\":{\"operator\":\"EQ\",\"value\":\"in-at-1\"}}";

    public PlayerTableTests()
    {
        // a new game start: the table info (which columns are compressed) is loaded again
        typeof(Singleton<PlayerTable>).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        SignIn(CustomNetworkType.HTTP_CLIENT);
        server.Set("GET", Api + "v1/tables", 200, "{\"tables\":[{\"tableName\":\"character\",\"compressColumns\":[]},{\"tableName\":\"bag\",\"compressColumns\":[\"items\"]}]}");
    }

    private static PlayerTable Table => Galvovel.PlayerTable;

    private static Func<GalvovelReturnObject> Callback(Action<PlayerTable, Galvovel.GalvovelCallback<GalvovelReturnObject>> call)
    {
        return () => Wait<GalvovelReturnObject>(done => call(Table, b => done(b)));
    }

    private string Sent(string method, string path)
    {
        return Uri.UnescapeDataString(server.Last(method, path).Path);
    }

    private static string Gzip(string text)
    {
        var output = new MemoryStream();
        using (var gzip = new GZipStream(output, CompressionMode.Compress)) gzip.Write(Encoding.UTF8.GetBytes(text));
        return Convert.ToBase64String(output.ToArray());
    }

    private static string Gunzip(string base64)
    {
        return new StreamReader(new GZipStream(new MemoryStream(Convert.FromBase64String(base64)), CompressionMode.Decompress)).ReadToEnd();
    }

    [Fact]
    public void GetAllTableList_ReadsTheTables()
    {
        server.Set("GET", "/data/gameinfo/v3.1/union/tables", 200,
            "{\"tables\":[{\"tableName\":\"character\",\"tableExplaination\":\"hero\",\"isChecked\":\"true\",\"hasSchema\":\"false\"}]}");

        var tables = Wait<PlayerTable.GalvovelTableInfoReturnObject>(done => Table.GetAllTableList(b => done(b))).GetReturnValueByTableItemList();

        var table = Assert.Single(tables);
        Assert.Equal(("character", "hero", true, false), (table.tableName, table.tableExplaination, table.isChecked, table.hasSchema));
        Assert.NotNull(server.Last("GET", "/data/gameinfo/v3.1/union/tables"));
    }

    [Fact]
    public void CreateData_SendsTheListedColumnCompressed_GetMyDataGivesItBackPlain()
    {
        server.Set("POST", Api + "v1.1", 200, "{\"inDate\":\"d-2\"}");

        var created = Table.CreateData("bag", new Param().Add("gold", 5).Add("items", new List<string> { "sword", "shield" }));

        Assert.Equal("d-2", created.GetInDate());
        var sent = JsonMapper.ToObject(server.Last("POST", Api + "v1.1").Body);
        Assert.Equal("bag", sent["tableName"].ToString());
        Assert.Equal("5", sent["params"]["gold"].ToString());
        var items = sent["params"]["items"].ToString();
        Assert.Equal("[\"sword\",\"shield\"]", Gunzip(items));

        server.Set("GET", Api + "v1/bag/mine", 200, "{\"row\":{\"inDate\":\"d-2\",\"gold\":5,\"items\":\"" + items + "\"}}");
        var row = Callback((t, cb) => t.GetMyData("bag", "d-2", cb))().GetReturnValuetoJSON()["row"];

        Assert.Equal(Api + "v1/bag/mine?inDate=d-2&limit=1", Sent("GET", Api + "v1/bag"));
        Assert.Equal("[\"sword\",\"shield\"]", row["items"].ToJson());
    }

    [Fact]
    public void CreateDataAndTransactionRead_IssuedTogether_BothCallBackWhenBothTableInfoLoadsAnswer()
    {
        server.Set("POST", Api + "v1.1", 200, "{\"inDate\":\"d-2\"}");
        server.Set("POST", Api + "v1/transactionRead", 200, "{\"Responses\":[{\"inDate\":\"d-2\",\"items\":\"" + Gzip("[\"sword\"]") + "\"}]}");
        GalvovelReturnObject created = null, read = null;

        Table.CreateData("bag", new Param().Add("items", "shield"), b => created = b);
        Table.TransactionRead(new PlayerTableTransactionRead().AddGetMyData("bag", "d-2"), b => read = b);

        Assert.True(UnityEngine.HostLoop.RunUntil(() => created != null && read != null), "no callback");
        Assert.Equal(2, server.Requests.Count(r => r.Path == Api + "v1/tables"));
        Assert.Equal("d-2", created.GetInDate());
        Assert.Equal("shield", Gunzip(JsonMapper.ToObject(server.Last("POST", Api + "v1.1").Body)["params"]["items"].ToString()));
        Assert.Equal("sword", read.GetReturnValuetoJSON()["Responses"][0]["items"][0].ToString());
    }

    public static TheoryData<Func<GalvovelReturnObject>, string> Reads => new TheoryData<Func<GalvovelReturnObject>, string>
    {
        { () => Table.GetAllData("character", new[] { "level", "gold" }, 5, TableSortOrder.ASC), "character?where={}&limit=5&attributes=[\"level\",\"gold\"]&order=ASC" },
        { Callback((t, cb) => t.GetAllData("character", cb)), "character?where={}&limit=10&order=DESC" },
        { () => Table.GetMyData("character", 3, TableSortOrder.ASC), "character/mine?where={}&limit=3" },
        { Callback((t, cb) => t.GetMyData("character", "d-1", new[] { "level" }, cb)), "character/mine?inDate=d-1&limit=1&attributes=[\"level\"]" },
        { () => Table.GetOtherData("character", "d-1", "o-1"), "character?inDate=d-1&ownerInDate=o-1&limit=1&order=DESC" },
        { Callback((t, cb) => t.GetOtherData("character", "o-1", 200, cb)), "character?where={\"owner_inDate\":{\"operator\":\"EQ\",\"value\":\"o-1\"}}&limit=100&order=DESC" },
    };

    [Theory]
    [MemberData(nameof(Reads))]
    public void Get_SendsTheQueryOfItsForm_AndReadsTheRows(Func<GalvovelReturnObject> get, string query)
    {
        server.Set("GET", Api + "v1/character", 200, "{\"rows\":[" + Row + "],\"firstKey\":null}");
        server.Set("GET", Api + "v1/character/mine", 200, "{\"rows\":[" + Row + "],\"firstKey\":null}");

        var bro = get();

        Assert.Equal(Api + "v1/" + query, Sent("GET", Api + "v1/character"));
        Assert.Equal("3", bro.FlattenRows()[0]["level"].ToString());
    }

    [Theory]
    [InlineData("null", "")]
    [InlineData("{\"inDate\":\"d-0\"}", "&firstKey={\"inDate\":\"d-0\"}")]
    public void Get_PassesOnThePagingKeyThatCameBack(string firstKey, string sentNext)
    {
        server.Set("GET", Api + "v1/character", 200, "{\"rows\":[" + Row + "],\"firstKey\":" + firstKey + "}");

        var key = Table.GetAllData("character", 2).GetFirstKey();
        Table.GetAllData("character", 2, key);

        Assert.Equal(Api + "v1/character?where={}&limit=2" + sentNext + "&order=DESC", Sent("GET", Api + "v1/character"));
    }

    [Theory]
    [InlineData(true, "[\"sword\"]", "[\"sword\"]")]
    [InlineData(false, "sword", "\"sword\"")]
    public void GetOtherData_CallbackFormsDecompressTheListedColumns(bool byInDate, string stored, string items)
    {
        server.Set("GET", Api + "v1/bag", 200, "{\"rows\":[{\"inDate\":\"d-2\",\"items\":\"" + Gzip(stored) + "\"}]}");

        var bro = byInDate
            ? Callback((t, cb) => t.GetOtherData("bag", "d-2", "o-1", cb))()
            : Callback((t, cb) => t.GetOtherData("bag", "o-1", cb))();

        Assert.Equal(items, bro.FlattenRows()[0]["items"].ToJson());
    }

    public static TheoryData<Func<GalvovelReturnObject>, string, string, string> Writes => new TheoryData<Func<GalvovelReturnObject>, string, string, string>
    {
        { () => Table.UpdateMyData("character", "d-1", new Param().Add("level", 4)), "PUT", "v1.1", "{\"inDate\":\"d-1\",\"ownerInDate\":\"in-at-1\",\"params\":{\"level\":4},\"tableName\":\"character\"}" },
        { Callback((t, cb) => t.UpdateMyLatestData("character", new Param().Add("level", 4), cb)), "PUT", "v1.1", "{\"params\":{\"level\":4},\"tableName\":\"character\",\"where\":" + MyWhere + "}" },
        { () => Table.UpdateOtherData("character", "d-1", "o-1", new Param().Add("level", 4)), "PUT", "v1.1", "{\"inDate\":\"d-1\",\"ownerInDate\":\"o-1\",\"params\":{\"level\":4},\"tableName\":\"character\"}" },
        { Callback((t, cb) => t.UpdateMyDataByOperation("character", "d-1", Plus(2), cb)), "PUT", "v1/operator", "{\"inDate\":\"d-1\",\"ownerInDate\":\"in-at-1\",\"params\":{\"level\":{\"number\":2,\"operator\":\"+\"}},\"tableName\":\"character\"}" },
        { () => Table.UpdateMyLatestDataByOperation("character", Plus(2)), "PUT", "v1/operator", "{\"params\":{\"level\":{\"number\":2,\"operator\":\"+\"}},\"tableName\":\"character\",\"where\":" + MyWhere + "}" },
        { () => Table.UpdateOtherDataByOperation("character", "d-1", "o-1", Plus(2)), "PUT", "v1/operator", "{\"inDate\":\"d-1\",\"ownerInDate\":\"o-1\",\"params\":{\"level\":{\"number\":2,\"operator\":\"+\"}},\"tableName\":\"character\"}" },
        { () => Table.DeleteMyData("character", "d-1"), "DELETE", "v1", "{\"inDate\":\"d-1\",\"ownerInDate\":\"in-at-1\",\"tableName\":\"character\"}" },
        { Callback((t, cb) => t.DeleteMyLatestData("character", cb)), "DELETE", "v1", "{\"tableName\":\"character\",\"where\":" + MyWhere + "}" },
        { () => Table.DeleteOtherData("character", "d-1", "o-1"), "DELETE", "v1", "{\"inDate\":\"d-1\",\"ownerInDate\":\"o-1\",\"tableName\":\"character\"}" },
    };

    private static Param Plus(int number)
    {
        var param = new Param();
        param.AddCalculation("level", Calculating.addition, number);
        return param;
    }

    [Theory]
    [MemberData(nameof(Writes))]
    public void UpdateAndDelete_SendTheRowKeyAndParams(Func<GalvovelReturnObject> write, string method, string path, string body)
    {
        server.Set(method, Api + path, 204, "");

        Assert.True(write().IsSuccess());

        var request = server.Last(method, Api + "v1");
        Assert.Equal(Api + path, request.Path);
        Assert.Equal(body, request.Body);
    }

    [Fact]
    public void TransactionRead_SendsEveryGet_AndReadsTheResponsesDecompressed()
    {
        var read = new PlayerTableTransactionRead().AddGetOtherData("character", "d-1", "o-1").AddGetAllLatestData("character")
            .AddGetOtherLatestData("character", "o-1").AddGetMyLatestData("character").AddGetMyData("bag", "d-2");
        server.Set("POST", Api + "v1/transactionRead", 200,
            "{\"Responses\":[" + Row + ",{},{},{},{\"inDate\":\"d-2\",\"items\":\"" + Gzip("[\"sword\"]") + "\"}]}");

        var responses = Callback((t, cb) => t.TransactionRead(read, cb))().GetReturnValuetoJSON()["Responses"];

        Assert.Equal("[{\"action\":\"Get\",\"inDate\":\"d-1\",\"ownerInDate\":\"o-1\",\"table\":\"character\"},{\"action\":\"Get\",\"table\":\"character\",\"where\":{}},"
            + "{\"action\":\"Get\",\"table\":\"character\",\"where\":{\"owner_inDate\":{\"operator\":\"EQ\",\"value\":\"o-1\"}}},{\"action\":\"Get\",\"table\":\"character\",\"where\":" + MyWhere + "},"
            + "{\"action\":\"Get\",\"inDate\":\"d-2\",\"ownerInDate\":\"in-at-1\",\"table\":\"bag\"}]", server.Last("POST", Api + "v1/transactionRead").Body);
        Assert.Equal("3", responses[0]["level"].ToString());
        Assert.Equal("sword", responses[4]["items"][0].ToString());
    }

    [Theory]
    [InlineData(0, false, "Not Support Transaction Size: 0")]
    [InlineData(11, false, "Not Support Transaction Size: 11")]
    [InlineData(1, true, "Not Support Type in TransactionRead: Put")]
    public void TransactionRead_RefusesLocally(int items, bool put, string message)
    {
        var read = new PlayerTableTransactionRead();
        for (var i = 0; i < items; i++) read.AddGetMyLatestData("character");
        if (put)
        {
            var item = ((System.Collections.IList)typeof(PlayerTableTransaction).GetField("playerDataTransactionDatas", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(read))[0];
            item.GetType().GetField("action", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(item, TransactionAction.Put);
        }

        var bro = Table.TransactionRead(read);

        Assert.Equal((400, "TransactionSizeError", message), (bro.StatusCode, bro.ErrorCode, bro.Message));
        Assert.Null(server.Last("POST", Api + "v1/transactionRead"));
    }

    [Fact]
    public void TransactionWrite_SendsEveryWrite_CompressingTheListedColumns()
    {
        var write = new PlayerTableTransactionWrite().AddInsert("bag", new Param().Add("items", "sword"))
            .AddUpdateOtherData("character", "d-1", "o-1", new Param().Add("level", 4)).AddUpdateMyLatestData("character", new Param().Add("level", 4))
            .AddUpdateMyData("character", "d-1", new Param().Add("level", 4)).AddDeleteMyLatestData("bag").AddDeleteMyData("bag", "d-2").AddDeleteOtherData("bag", "d-2", "o-1");
        server.Set("POST", Api + "v1.1/transactionWrite", 200, "{}");

        Assert.True(Table.TransactionWrite(write).IsSuccess());

        var sent = JsonMapper.ToObject(server.Last("POST", Api + "v1.1/transactionWrite").Body);
        Assert.Equal("sword", Gunzip(sent[0]["param"]["items"].ToString()));
        Assert.Equal("{\"action\":\"Update\",\"inDate\":\"d-1\",\"ownerInDate\":\"o-1\",\"param\":{\"level\":4},\"table\":\"character\"}"
            + "{\"action\":\"Update\",\"param\":{\"level\":4},\"table\":\"character\",\"where\":" + MyWhere + "}"
            + "{\"action\":\"Update\",\"inDate\":\"d-1\",\"ownerInDate\":\"in-at-1\",\"param\":{\"level\":4},\"table\":\"character\"}"
            + "{\"action\":\"Delete\",\"table\":\"bag\",\"where\":" + MyWhere + "}"
            + "{\"action\":\"Delete\",\"inDate\":\"d-2\",\"ownerInDate\":\"in-at-1\",\"table\":\"bag\"}"
            + "{\"action\":\"Delete\",\"inDate\":\"d-2\",\"ownerInDate\":\"o-1\",\"table\":\"bag\"}",
            string.Concat(Enumerable.Range(1, 6).Select(i => sent[i].ToJson())));
    }
}
