/*
 * Queries and updates server-side random lookup tables, which hold either player or guild entries
 * as chosen by RandomType. The change and delete calls set or remove the caller's own value in a
 * table identified by uuid. GetRandomLookup fetches entries around a pivot value, and
 * GetRandomLookupList lists the available tables. Two private builders check and normalize input,
 * map RandomType to the wire strings user and guild, and turn a validation failure into a status
 * 400 error request instead of throwing. The public overloads for int, long and float come in
 * blocking and callback forms and only forward to these builders and the network manager.
 */
using System;
using System.Collections.Generic;
using GALVOVEL.LitJson;
using GALVOVEL.Utils;
using RequestFactories;
using ApiRoutes;
using App.Sessions;
using Messages;
using Diagnostics2;
using static GALVOVEL.Galvovel;
using System.Collections;


namespace GALVOVEL.Functions
{
    /// <summary>
    /// Player is sent as user and Guild as guild; the mapping code below treats any value other
    /// than Player as Guild.
    /// </summary>
    public enum RandomType { Player, Guild }

    public class RandomLookupFunctions : Singleton<RandomLookupFunctions>
    {
        /// <summary>
        /// Both fields keep the row values as text, including score, so callers convert the score
        /// themselves.
        /// </summary>
        public class GalvovelPlayerRandomLookupItem
        {
            public string gamerInDate;
            public string score;

            public override string ToString()
            {
                return ($"gamerInDate: {gamerInDate}" + $"\n score: {score}");
            }
        }

        /// <summary>
        /// Filled from the rows of a guild lookup. Unlike the player item, its ToString ends with a
        /// newline.
        /// </summary>
        public class GalvovelGuildRandomLookupItem
        {
            public string guildInDate;
            public string score;
            public string guildName;

            public override string ToString()
            {
                return ($"guildInDate: {guildInDate}"
                            + $"\n score: {score}"
                            + $"\n guildName: {guildName}\n");
            }
        }


        /// <summary>
        /// One reply type serves both player and guild lookups. Callers pick the accessor that
        /// matches the RandomType they requested, because each accessor reads its own row keys.
        /// Each accessor also keeps its own cached list.
        /// </summary>
        public class GalvovelRandomLookupItemReturnObject : GalvovelReturnObject
        {
            private List<GalvovelPlayerRandomLookupItem> playerRandomLookupList;

            /// <summary>
            /// When the call failed, this returns the cached field, which is null unless an earlier
            /// call parsed it. Every row must carry gamerInDate and score. If a lookup throws, the
            /// exception is logged, and the partly filled list stays cached and is returned.
            /// </summary>
            public List<GalvovelPlayerRandomLookupItem> GetReturnValueByPlayerRandomLookupItemList()
            {
                try
                {
                    //이미 리턴객체의 JSON을 바라보는 오브젝트를 생성했다면 다시 생성하지 않도록 함.
                    if (IsSuccess() == false || playerRandomLookupList != null)
                    {
                        return this.playerRandomLookupList;
                    }

                    playerRandomLookupList = new List<GalvovelPlayerRandomLookupItem>();

                    JsonData lookupRows = this.Rows();

                    for (int i = 0; i < lookupRows.Count; i++)
                    {
                        GalvovelPlayerRandomLookupItem item = new GalvovelPlayerRandomLookupItem();
                        item.gamerInDate = lookupRows[i]["gamerInDate"].ToString();
                        item.score = lookupRows[i]["score"].ToString();
                        playerRandomLookupList.Add(item);
                    }
                }
                catch (Exception e)
                {
                    Logger.Log("GetReturnValueByPlayerRandomLookupItemList : " + e.Message);
                }

                return playerRandomLookupList;
            }

            private List<GalvovelGuildRandomLookupItem> guildRandomLookupList;

            /// <summary>
            /// Reads the same Rows result as the player accessor but with guild keys, and stores it
            /// in a separate cache. Every row must carry guildInDate, score and guildName. Failure
            /// handling matches the player accessor.
            /// </summary>
            public List<GalvovelGuildRandomLookupItem> GetReturnValueByGuildRandomLookupItemList()
            {
                try
                {
                    //이미 리턴객체의 JSON을 바라보는 오브젝트를 생성했다면 다시 생성하지 않도록 함.
                    if (IsSuccess() == false || guildRandomLookupList != null)
                    {
                        return this.guildRandomLookupList;
                    }

                    guildRandomLookupList = new List<GalvovelGuildRandomLookupItem>();

                    JsonData lookupRows = this.Rows();

                    for (int i = 0; i < lookupRows.Count; i++)
                    {
                        GalvovelGuildRandomLookupItem item = new GalvovelGuildRandomLookupItem();
                        item.guildInDate = lookupRows[i]["guildInDate"].ToString();
                        item.score = lookupRows[i]["score"].ToString();
                        item.guildName = lookupRows[i]["guildName"].ToString();
                        guildRandomLookupList.Add(item);
                    }
                }
                catch (Exception e)
                {
                    Logger.Log("GetReturnValueByGuildRandomLookupItemList : " + e.Message);
                }

                return guildRandomLookupList;
            }

            public GalvovelRandomLookupItemReturnObject() : base()
            {
                playerRandomLookupList = null;
                guildRandomLookupList = null;
            }
        }

        /// <summary>
        /// Describes one table returned by GetRandomLookupList. Its uuid is the value that the
        /// change, delete and get calls take as their uuid argument.
        /// </summary>
        public class GalvovelRandomLookupTableItem
        {
            public string title;
            public string uuid;
            public RandomType randomtype;

            public override string ToString()
            {
                return $"title: {title}" + $"\nuuid: {uuid}" + $"\nrandomtype: {randomtype}";
            }
        }

        public class GalvovelRandomLookupTableItemReturnObject : GalvovelReturnObject
        {
            private List<GalvovelRandomLookupTableItem> randomLookupTableList;

            /// <summary>
            /// Uses the same lazy, cached parse as the lookup accessors, converting each row with
            /// GetRandomLookupTableItem. A row that throws ends the loop, and the tables read so
            /// far stay cached.
            /// </summary>
            public List<GalvovelRandomLookupTableItem> GetReturnValueByRandomLookupTableList()
            {
                try
                {
                    //이미 리턴객체의 JSON을 바라보는 오브젝트를 생성했다면 다시 생성하지 않도록 함.
                    if (IsSuccess() == false || randomLookupTableList != null)
                    {
                        return randomLookupTableList;
                    }

                    randomLookupTableList = new List<GalvovelRandomLookupTableItem>();

                    JsonData json = Rows();

                    for (int i = 0; i < json.Count; i++)
                    {
                        randomLookupTableList.Add(GetRandomLookupTableItem(json[i]));
                    }
                }
                catch (Exception e)
                {
                    Logger.Log("GetAnnouncementList : " + e.Message);
                }

                return randomLookupTableList;
            }

            /// <summary>
            /// Maps the randomType string back to the enum. Only the exact text user gives Player;
            /// every other value, including guild, gives Guild. Rows must also hold title and uuid.
            /// </summary>
            private GalvovelRandomLookupTableItem GetRandomLookupTableItem(JsonData data)
            {
                GalvovelRandomLookupTableItem item = new GalvovelRandomLookupTableItem();
                item.title = data["title"].ToString();
                item.uuid = data["uuid"].ToString();
                if (data["randomType"].ToString() == "user")
                {
                    item.randomtype = RandomType.Player;
                }
                else
                {
                    item.randomtype = RandomType.Guild;
                }
                return item;
            }

            public GalvovelRandomLookupTableItemReturnObject() : base()
            {
                randomLookupTableList = null;
            }
        }


        /// <summary>
        /// Builds the change request. It rejects an empty uuid, converts randomType to user or
        /// guild, and puts type and value into a Param body while uuid goes into the argument
        /// array. Any exception inside the try, including the uuid check, becomes a status 400
        /// BadRequestException error request. The public overloads therefore get a request to send
        /// instead of an exception.
        /// </summary>
        private ApiRequest PostChangeMyRandomLookup<T>(RandomType randomType, string uuid, T value)
        {
            // Read before the try so that the catch block can still name the endpoint in the error
            // request.
            SessionKey path = ApiEndpoints.ChangeMyRandomLookup;

            try
            {
                if (string.IsNullOrEmpty(uuid))
                {
                    throw new Exception("uuid is null or empty");
                }

                Param param = new Param();

                string rt = string.Empty;
                if (randomType == RandomType.Player)
                {
                    rt = "user";
                }
                else
                {
                    rt = "guild";
                }

                param.Add("type", rt);
                // Added as the generic T, so Param receives the numeric type of the calling
                // overload.
                param.Add("value", value);

                // The body is Param's collected values typed as a SortedList; uuid travels
                // separately as the only positional argument.
                return RequestBuilder.CreateTypedRequest<SortedList>(path, param.GetValue(), new object[] { uuid });
            }
            catch (Exception e)
            {
                return RequestBuilder.CreateErrorRequest(path, 400, "BadRequestException", e.Message);
            }
        }


        /// <summary>
        /// The int, long and float overloads differ only in the value type they pass to
        /// PostChangeMyRandomLookup.
        /// </summary>
        public GalvovelReturnObject ChangeMyRandomLookup(RandomType randomType, string uuid, int value)
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelReturnObject>(PostChangeMyRandomLookup(randomType, uuid, value), true);
        }

        public GalvovelReturnObject ChangeMyRandomLookup(RandomType randomType, string uuid, long value)
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelReturnObject>(PostChangeMyRandomLookup(randomType, uuid, value), true);
        }

        public GalvovelReturnObject ChangeMyRandomLookup(RandomType randomType, string uuid, float value)
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelReturnObject>(PostChangeMyRandomLookup(randomType, uuid, value), true);
        }


        /// <summary>
        /// Callback forms of the three overloads above. An empty uuid is still passed on, as the
        /// error request built by PostChangeMyRandomLookup.
        /// </summary>
        public void ChangeMyRandomLookup(RandomType randomType, string uuid, int value, GalvovelCallback<GalvovelReturnObject> callback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync<GalvovelReturnObject>(PostChangeMyRandomLookup(randomType, uuid, value), callback, true);
        }

        public void ChangeMyRandomLookup(RandomType randomType, string uuid, long value, GalvovelCallback<GalvovelReturnObject> callback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync<GalvovelReturnObject>(PostChangeMyRandomLookup(randomType, uuid, value), callback, true);
        }

        public void ChangeMyRandomLookup(RandomType randomType, string uuid, float value, GalvovelCallback<GalvovelReturnObject> callback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync<GalvovelReturnObject>(PostChangeMyRandomLookup(randomType, uuid, value), callback, true);
        }


        /// <summary>
        /// Repeats the user/guild mapping inline and sends uuid, then the type string, as
        /// positional arguments. The uuid goes into the array exactly as given.
        /// </summary>
        public GalvovelReturnObject DeleteMyRandomLookup(RandomType randomType, string uuid)
        {
            string rt = string.Empty;
            if (randomType == RandomType.Player)
            {
                rt = "user";
            }
            else
            {
                rt = "guild";
            }
            return Galvovel.GetNetworkManager().SendRequest<GalvovelReturnObject>(RequestBuilder.CreateAuthenticatedRequest(ApiEndpoints.DeleteMyRandomLookup, new object[] { uuid, rt }), true);
        }

        /// <summary>
        /// Callback form of the delete call, using the same mapping and argument order.
        /// </summary>
        public void DeleteMyRandomLookup(RandomType randomType, string uuid, GalvovelCallback<GalvovelReturnObject> callback)
        {
            string rt = string.Empty;
            if (randomType == RandomType.Player)
            {
                rt = "user";
            }
            else
            {
                rt = "guild";
            }
            Galvovel.GetNetworkManager().SendRequestAsync<GalvovelReturnObject>(RequestBuilder.CreateAuthenticatedRequest(ApiEndpoints.DeleteMyRandomLookup, new object[] { uuid, rt }), callback, true);
        }



        /// <summary>
        /// Builds the lookup request after checking uuid and clamping gap and limit. As in the
        /// change builder, an empty uuid becomes a status 400 error request instead of an
        /// exception.
        /// </summary>
        private ApiRequest PostGetRandomLookup<T>(RandomType randomType, string uuid, T pivot, int gap, int limit)
        {
            SessionKey path = ApiEndpoints.GetRandomLookup;

            try
            {
                if (string.IsNullOrEmpty(uuid))
                {
                    throw new Exception("uuid is null or empty");
                }

                // Limit is forced into 1 to 10, so 0 becomes 1 and 25 becomes 10.
                if (limit < 1) { limit = 1; }
                else if (limit > 10) { limit = 10; }

                // Gap is forced into 0 to 10, so -3 becomes 0 and 15 becomes 10.
                if (gap < 0) { gap = 0; }
                else if (gap > 10) { gap = 10; }


                string rt = string.Empty;
                if (randomType == RandomType.Player)
                {
                    rt = "user";
                }
                else
                {
                    rt = "guild";
                }

                // The positional arguments are uuid, pivot, gap, limit and the type string, in
                // that order. Pivot keeps the numeric type of the calling overload.
                return RequestBuilder.CreateAuthenticatedRequest(path, new object[] { uuid, pivot, gap, limit, rt });
            }
            catch (Exception e)
            {
                return RequestBuilder.CreateErrorRequest(path, 400, "BadRequestException", e.Message);
            }
        }

        /// <summary>
        /// The int, long and float pivot overloads all forward to PostGetRandomLookup. Read the
        /// result with the player or guild accessor that matches randomType.
        /// </summary>
        public GalvovelRandomLookupItemReturnObject GetRandomLookup(RandomType randomType, string uuid, int pivot, int gap, int limit)
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelRandomLookupItemReturnObject>(PostGetRandomLookup(randomType, uuid, pivot, gap, limit), true);
        }

        public GalvovelRandomLookupItemReturnObject GetRandomLookup(RandomType randomType, string uuid, long pivot, int gap, int limit)
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelRandomLookupItemReturnObject>(PostGetRandomLookup(randomType, uuid, pivot, gap, limit), true);
        }

        public GalvovelRandomLookupItemReturnObject GetRandomLookup(RandomType randomType, string uuid, float pivot, int gap, int limit)
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelRandomLookupItemReturnObject>(PostGetRandomLookup(randomType, uuid, pivot, gap, limit), true);
        }

        /// <summary>
        /// Asynchronous counterparts of the three pivot overloads; each delivers the reply object
        /// to galvovelCallback.
        /// </summary>
        public void GetRandomLookup(RandomType randomType, string uuid, int pivot, int gap, int limit, GalvovelCallback<GalvovelRandomLookupItemReturnObject> galvovelCallback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync<GalvovelRandomLookupItemReturnObject>(PostGetRandomLookup(randomType, uuid, pivot, gap, limit), galvovelCallback, true);
        }

        public void GetRandomLookup(RandomType randomType, string uuid, long pivot, int gap, int limit, GalvovelCallback<GalvovelRandomLookupItemReturnObject> galvovelCallback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync<GalvovelRandomLookupItemReturnObject>(PostGetRandomLookup(randomType, uuid, pivot, gap, limit), galvovelCallback, true);
        }

        public void GetRandomLookup(RandomType randomType, string uuid, float pivot, int gap, int limit, GalvovelCallback<GalvovelRandomLookupItemReturnObject> galvovelCallback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync<GalvovelRandomLookupItemReturnObject>(PostGetRandomLookup(randomType, uuid, pivot, gap, limit), galvovelCallback, true);
        }



        /// <summary>
        /// Takes no arguments. Parse the reply with GetReturnValueByRandomLookupTableList to get
        /// each table's title, uuid and type.
        /// </summary>
        public GalvovelRandomLookupTableItemReturnObject GetRandomLookupList()
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelRandomLookupTableItemReturnObject>(RequestBuilder.CreateAuthenticatedRequest(ApiEndpoints.GetRandomLookupList, null), true);
        }

        public void GetRandomLookupList(GalvovelCallback<GalvovelRandomLookupTableItemReturnObject> galvovelCallback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync<GalvovelRandomLookupTableItemReturnObject>(RequestBuilder.CreateAuthenticatedRequest(ApiEndpoints.GetRandomLookupList, null), galvovelCallback, true);
        }
    }
}
