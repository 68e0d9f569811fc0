/*
 * Wraps the guild leaderboard server calls and parses their JSON replies into plain item lists.
 * Each public method builds an ApiRequest and hands it to the network manager, either blocking and
 * returning a typed return object or passing the result to a callback. Most requests go through a
 * private Set helper first, which clamps paging and gap arguments and checks required strings. Any
 * exception thrown while building is turned into an error request with status 400, so problems
 * with arguments reach the caller as a failed result instead of a thrown exception. The nested
 * return-object classes check IsSuccess before reading rows, and they log parse errors rather than
 * rethrow them, so a caller can get back a partial list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using GALVOVEL.LitJson;
using GALVOVEL;
using App.Sessions;
using Messages;
using RequestFactories;

namespace GALVOVEL.Functions
{
	/// <summary>
	/// Member names become JSON keys through ToString() when a currency update is built, so
	/// renaming a member changes the key sent to the server.
	/// </summary>
	public enum GoodsType { goods1, goods2, goods3, goods4, goods5, goods6, goods7, goods8, goods9, goods10 }
	/// <summary>
	/// Picks the request type and the sign of the value in
	/// SetUpdateMyGuildCurrencyAndRefreshLeaderboard: Give sends "donate" with the value as given,
	/// Use sends "use" with a "-" prefix.
	/// </summary>
	public enum GoodsUse { Give, Use }

	public class GuildLeaderboardFunctions : Utils.Singleton<GuildLeaderboardFunctions>
    {
        /// <summary>
        /// One leaderboard definition parsed from a table-list row. Every field is kept as the raw
        /// text from the JSON except isReset and the two dates. The dates stay at DateTime.MinValue
        /// and the extra-data pair stays null when the row lacks those keys.
        /// </summary>
        public class GalvovelGuildLeaderboardTableItem
        {
            public string rankType;                     // 리더보드 종류
            public string date;                         // 타입이 daily나 day 일때 지정된 날짜
            public string uuid;                         // 유저 index 이고 리더보드 id 
            public string order;                        // 순서
            public bool isReset;                        // 데일리 랭킹이 리셋됬는지 여부
            public string title;                        // 제목
            public string table;                        // 테이블 명
            public string column;                       // 항목 명
            public DateTime rankStartDateAndTime;       // 랭킹 시작일
            public DateTime rankEndDateAndTime;         // 랭킹 끝일

            public string extraDataColumn;              // 서브 리더보드 정렬을 위한 참고 칼럼
            public string extraDataType;                // 서브 리더보드 정렬 순서 (asc / desc)

            public override string ToString()
            {
                var stringBuilder = new StringBuilder();
                stringBuilder.AppendLine("rankType: " + rankType);
                stringBuilder.AppendLine("date: " + date);
                stringBuilder.AppendLine("uuid: " + uuid);
                stringBuilder.AppendLine("order: " + order);
                stringBuilder.AppendLine($"isReset: {isReset}");
                stringBuilder.AppendLine("title: " + title);
                stringBuilder.AppendLine("table: " + table);
                stringBuilder.AppendLine("column: " + column);
                // MinValue is the default left when the row had no rankStartDateAndTime key, so
                // neither date is printed in that case. The two dates are always set together, so
                // one check covers both.
                if (rankStartDateAndTime != DateTime.MinValue)
                {
                    stringBuilder.AppendLine($"rankStartDateAndTime: {rankStartDateAndTime}");
                    stringBuilder.AppendLine($"rankEndDateAndTime: {rankEndDateAndTime}");
                }
                // The parser sets extraDataColumn and extraDataType together, so a null column
                // means neither was present.
                if (extraDataColumn != null)
                {
                    stringBuilder.AppendLine("extraDataColumn: " + extraDataColumn);
                    stringBuilder.AppendLine("extraDataType: " + extraDataType);
                }
                return stringBuilder.ToString();
            }
        }

        /// <summary>
        /// Return object for the GetAllLeaderboards calls. It converts the reply into
        /// GalvovelGuildLeaderboardTableItem objects each time the method is called, with no
        /// caching.
        /// </summary>
        public class GalvovelGuildLeaderboardTableReturnObject : GalvovelReturnObject
        {
            /// <summary>
            /// 길드 리더보드 테이블 목록을 가져옵니다.
            /// </summary>
            /// <returns></returns>
            public List<GalvovelGuildLeaderboardTableItem> GetReturnValueByGuildLeaderboardTableList()
            {
                // The list is created before the try block so that a failure check or an exception
                // still returns a list, never null. That list is either empty or holds the rows
                // parsed before the failure.
                List<GalvovelGuildLeaderboardTableItem> list = new List<GalvovelGuildLeaderboardTableItem>();

                try
                {
                    if (!IsSuccess())
                    {
                        return list;
                    }

                    // When the reply carries a single "row" key, that one object becomes a
                    // one-element list. Otherwise every element from FlattenRows() is converted in
                    // order.
                    if (this.GetReturnValuetoJSON().ContainsKey("row"))
                    {
                        list.Add(SetGuildLeaderboardTableItem(this.GetFlattenJSON()["row"]));
                    }
                    else
                    {
                        foreach (JsonData rowElement in FlattenRows())
                        {
                            list.Add(SetGuildLeaderboardTableItem(rowElement));
                        }
                    }
                }
                catch (Exception e)
                {
                    // Only the message is logged and the exception is not rethrown. Rows added
                    // before the failing one stay in the returned list.
                    Diagnostics2.Logger.LogError("GetGuildLeaderboardTableList : " + e.Message);
                }

                return list;
            }

            /// <summary>
            /// JsonData를 받아 길드 리더보드 테이블 객체를 만든 후 반환합니다.
            /// </summary>
            /// <param name="rowElement">JsonData</param>
            /// <returns>길드 리더보드 테이블</returns>
            private GalvovelGuildLeaderboardTableItem SetGuildLeaderboardTableItem(JsonData rowElement)
            {
                // Keys read here without a ContainsKey guard are treated as required. An exception
                // from any of these reads or from the date parsing goes back to the calling
                // method, which logs it and stops adding rows.
                var tableItem = new GalvovelGuildLeaderboardTableItem();
                tableItem.rankType = rowElement["rankType"].ToString();
                tableItem.date = rowElement["date"].ToString();
                tableItem.uuid = rowElement["uuid"].ToString();
                tableItem.order = rowElement["order"].ToString();
                // The comparison is exact and case-sensitive. Only the text "true" gives true, and
                // "True", "1" or any other text gives false.
                tableItem.isReset = rowElement["isReset"].ToString() == "true" ? true : false;
                tableItem.title = rowElement["title"].ToString();
                tableItem.table = rowElement["table"].ToString();
                tableItem.column = rowElement["column"].ToString();
                if(rowElement.ContainsKey("rankStartDateAndTime"))
                {
                    // DateTime.Parse uses the current culture and throws on text it cannot read.
                    // The end date is read whenever the start key exists, so a row with a start
                    // date but no end date fails here.
                    tableItem.rankStartDateAndTime = DateTime.Parse(rowElement["rankStartDateAndTime"].ToString());
                    tableItem.rankEndDateAndTime = DateTime.Parse(rowElement["rankEndDateAndTime"].ToString());
                }
                if (rowElement.ContainsKey("extraDataColumn"))
                {
                    // extraDataType is read only when extraDataColumn is present, and it is then
                    // expected to be present too.
                    tableItem.extraDataColumn = rowElement["extraDataColumn"].ToString();
                    tableItem.extraDataType = rowElement["extraDataType"].ToString();
                }

                return tableItem;
            }
        }

        /// <summary>
        /// One ranked guild from a leaderboard page. All values are kept as strings exactly as
        /// received, and totalCount is the response-level count copied into every item.
        /// </summary>
        public class GalvovelGuildLeaderboardItem
        {
            public string guildInDate;
            public string guildName;
            public string score;
            public string index;
            public string rank;
            public string totalCount;

            public override string ToString()
            {
                var stringBuilder = new StringBuilder();
                stringBuilder.AppendLine("guildInDate: " + guildInDate);
                stringBuilder.AppendLine("guildName: " + guildName);
                stringBuilder.AppendLine("score: " + score);
                stringBuilder.AppendLine("index: " + index);
                stringBuilder.AppendLine("rank: " + rank);
                stringBuilder.AppendLine("totalCount: " + totalCount);
                return stringBuilder.ToString();
            }
        }

        /// <summary>
        /// Return object shared by GetLeaderboard, GetLeaderboardByScore, GetMyLeaderboard and
        /// GetOtherGuildLeaderboardPlace. It parses the rows on the first call and caches the
        /// result.
        /// </summary>
        public class GalvovelGuildLeaderboardReturnObject : GalvovelReturnObject
        {
            /// <summary>
            /// Stays null until the first call that gets past the IsSuccess check. After that,
            /// every call returns this same list instance, so a caller that changes the list
            /// changes what later calls see.
            /// </summary>
            List<GalvovelGuildLeaderboardItem> mGuildLeaderboardList = null;

            /// <summary>
            /// 길드 리더보드 목록을 가져옵니다.
            /// </summary>
            /// <returns></returns>
            public List<GalvovelGuildLeaderboardItem> GetReturnValueByGuildLeaderboardList()
            {
                try
                {
                    // The failure check comes before the cache check. A failed reply gives a fresh
                    // empty list on each call and never fills the cache.
                    if (!IsSuccess())
                    {
                        return new List<GalvovelGuildLeaderboardItem>();
                    }

                    if (mGuildLeaderboardList != null)
                    {
                        return mGuildLeaderboardList;
                    }

                    // The cache is assigned before parsing starts. If a row throws partway
                    // through, the partial list stays cached, and later calls return it without
                    // parsing again.
                    mGuildLeaderboardList = new List<GalvovelGuildLeaderboardItem>();

                    // totalCount is read once from the flattened top-level JSON, before the rows.
                    // If it is missing, the exception leaves the cached list empty.
                    var totalCount = this.GetFlattenJSON()["totalCount"].ToString();
                    var list = FlattenRows();

                    // A null row set is treated as an empty page, and the empty list is cached.
                    if (list == null)
                    {
                        return mGuildLeaderboardList;
                    }

                    for (int i = 0; i < list.Count; ++i)
                    {
                        var galvovelGuildLeaderboardItem = new GalvovelGuildLeaderboardItem();
                        var rowElement = list[i];

                        galvovelGuildLeaderboardItem.guildInDate = rowElement["guildInDate"].ToString();
                        galvovelGuildLeaderboardItem.guildName = rowElement["guildName"].ToString();
                        galvovelGuildLeaderboardItem.score = rowElement["score"].ToString();
                        galvovelGuildLeaderboardItem.index = rowElement["index"].ToString();
                        galvovelGuildLeaderboardItem.rank = rowElement["rank"].ToString();
                        // Every item gets the same totalCount string. For example, a page of 10
                        // rows out of 250 guilds gives ten items that each hold "250".
                        galvovelGuildLeaderboardItem.totalCount = totalCount;

                        mGuildLeaderboardList.Add(galvovelGuildLeaderboardItem);
                    }
                }
                catch (Exception exception)
                {
                    // Only the message is logged. The method still returns whatever was added to
                    // the cached list before the failure.
                    Diagnostics2.Logger.LogError(exception.Message);
                }

                return mGuildLeaderboardList;
            }
        }

        /// <summary>
        /// One reward tier covering ranks startRank to endRank. Its rewards are stored as key and
        /// value strings copied from the reply's rewardItems object.
        /// </summary>
        public class GalvovelGuildLeaderboardRewardItem
        {
            public int startRank;                                       // 보상 시작 순위
            public int endRank;                                         // 보상 끝 순위
            public int rewardItemCount;                                 // 보상 갯수
            public string rewardChartName;                              // 보상 테이블
            public Dictionary<string, string> rewardItems;             // 보상 key value값

            public override string ToString()
            {
                var stringBuilder = new StringBuilder();
                stringBuilder.AppendLine($"startRank : {startRank}");
                stringBuilder.AppendLine($"endRank : {endRank}");
                stringBuilder.AppendLine($"rewardItemCount : {rewardItemCount}");
                stringBuilder.AppendLine("rewardChartName : " + rewardChartName);
                // rewardItems is created in the constructor, so this loop works on any item built
                // by the parser. It prints nothing extra when the tier had no rewards.
                foreach (var rewardItem in rewardItems)
                {
                    stringBuilder.AppendLine("reward : " + rewardItem.Key + " : " + rewardItem.Value);
                }
                return stringBuilder.ToString();
            }

            /// <summary>
            /// The dictionary is created here so the parser can Add rewards straight into it.
            /// </summary>
            public GalvovelGuildLeaderboardRewardItem()
            {
                startRank = 0;
                endRank = 0;
                rewardItemCount = 0;
                rewardChartName = null;
                rewardItems = new Dictionary<string, string>();
            }
        }

        public class GalvovelGuildLeaderboardRewardReturnObject : GalvovelReturnObject
        {
            /// <summary>
            /// 길드 리더보드의 보상 목록을 가져옵니다.
            /// </summary>
            /// <returns></returns>
            public List<GalvovelGuildLeaderboardRewardItem> GetReturnValueByGuildLeaderboardRewardList()
            {
                // Returned as is, whether empty or partly filled, when the reply failed or parsing
                // threw.
                List<GalvovelGuildLeaderboardRewardItem> rewardList = new List<GalvovelGuildLeaderboardRewardItem>();

                try
                {
                    if (!IsSuccess())
                    {
                        return rewardList;
                    }

                    // Unlike the table-list parser, there is no single-"row" branch here. The rows
                    // are always read from FlattenRows().
                    JsonData rows = FlattenRows();
                    for (int i = 0; i < rows.Count; i++)
                    {
                        var rewardItem = new GalvovelGuildLeaderboardRewardItem();

                        // int.Parse uses the current culture and throws on text that is not a
                        // whole number in int range. That stops parsing, and earlier tiers are
                        // kept.
                        rewardItem.rewardItemCount = int.Parse(rows[i]["rewardItemCount"].ToString());
                        rewardItem.startRank = int.Parse(rows[i]["startRank"].ToString());
                        rewardItem.endRank = int.Parse(rows[i]["endRank"].ToString());
                        rewardItem.rewardChartName = rows[i]["rewardChartName"].ToString();

                        // Each key of the nested rewardItems object is copied with its value
                        // turned to a string. For example, {"gold":"100"} becomes one entry "gold"
                        // → "100".
                        foreach (string key in rows[i]["rewardItems"].Keys)
                        {
                            rewardItem.rewardItems.Add(key, rows[i]["rewardItems"][key].ToString());
                        }

                        // A tier is added only after all of its fields parsed, so a row that
                        // throws is never half-added.
                        rewardList.Add(rewardItem);
                    }
                }
                catch (Exception exception)
                {
                    Diagnostics2.Logger.LogError(exception.Message);
                }

                return rewardList;
            }
        }

        /// <summary>
        /// One guild's placing on the most recently finished leaderboard, with all values kept as
        /// strings.
        /// </summary>
        public class GalvovelPastGuildLeaderboardItem
        {
            public string guildName;
            public string guildInDate;
            public string score;
            public string rank;

            public override string ToString()
            {
                var stringBuilder = new StringBuilder();
                stringBuilder.AppendLine("guildName : " + guildName);
                stringBuilder.AppendLine("guildInDate : " + guildInDate);
                stringBuilder.AppendLine("score : " + score);
                stringBuilder.AppendLine("rank : " + rank);
                return stringBuilder.ToString();
            }
        }

        /// <summary>
        /// Return object for the GetLeaderboardReward overloads that take limit and offset. Those
        /// overloads ask for past rankings, not reward tiers.
        /// </summary>
        public class GalvovelGuildPastLeaderboardReturnObject : GalvovelReturnObject
        {
            /// <summary>
            /// 최근 지난 순위를 불러옵니다.
            /// </summary>
            public List<GalvovelPastGuildLeaderboardItem> GetReturnValueByPastLeaderboardList()
            {
                List<GalvovelPastGuildLeaderboardItem> pastLeaderboardList = new List<GalvovelPastGuildLeaderboardItem>();

                try
                {
                    if (!IsSuccess())
                    {
                        return pastLeaderboardList;
                    }

                    // This parser iterates Rows(), while the other parsers here use FlattenRows().
                    foreach (JsonData rowElement in Rows())
                    {
                        var galvovelPastGuildLeaderboardItem = new GalvovelPastGuildLeaderboardItem();
                        // A row without guildName gets the placeholder "Deleted Guild", and one
                        // without guildInDate gets an empty string. score and rank have no such
                        // fallback and must be present.
                        galvovelPastGuildLeaderboardItem.guildName = rowElement.ContainsKey("guildName") ? rowElement["guildName"].ToString() : "Deleted Guild";
                        galvovelPastGuildLeaderboardItem.guildInDate = rowElement.ContainsKey("guildInDate") ? rowElement["guildInDate"].ToString() : string.Empty;
                        galvovelPastGuildLeaderboardItem.score = rowElement["score"].ToString();
                        galvovelPastGuildLeaderboardItem.rank = rowElement["rank"].ToString();

                        pastLeaderboardList.Add(galvovelPastGuildLeaderboardItem);
                    }
                }
                catch (Exception exception)
                {
                    Diagnostics2.Logger.LogError(exception.Message);
                }

                return pastLeaderboardList;
            }
        }

        /// <summary>
        /// 길드 리더보드 테이블 목록을 가져옵니다. 비동기
        /// </summary>
        /// <param name="callback"> 콜백 함수 </param>
        public void GetAllLeaderboards(Galvovel.GalvovelCallback<GalvovelGuildLeaderboardTableReturnObject> callback)
        {
            // Sends no arguments beyond the endpoint. The trailing true is passed the same way in
            // every request this class sends.
            Galvovel.GetNetworkManager().SendRequestAsync(RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetAllGuildLeaderboards, null), callback, true);
        }

        /// <summary>
        /// 길드 리더보드 테이블 목록을 가져옵니다. 동기
        /// </summary>
        public GalvovelGuildLeaderboardTableReturnObject GetAllLeaderboards()
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelGuildLeaderboardTableReturnObject>(RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetAllGuildLeaderboards, null), true);
        }

        /// <summary>
        /// Clamps paging before the request is built. A limit above 50 becomes 50, and a limit of 0
        /// or below falls back to 10 rather than 1. For example, 75 gives 50, 0 gives 10 and -3
        /// gives 10. A negative offset becomes 0. uuid is not checked here, unlike the other
        /// helpers that take a uuid.
        /// </summary>
        private ApiRequest SetGetLeaderboard(string uuid, int limit, int offset)
        {
            SessionKey path = ApiRoutes.ApiEndpoints.GetGuildLeaderboard;
            try
            {
                if (limit > 50)
                {
                    limit = 50;
                } 
                else if(limit <= 0)
                {
                    limit = 10;
                }

                if (offset < 0)
                {
                    offset = 0;
                }

                return RequestBuilder.CreateAuthenticatedRequest(path, uuid, limit, offset);
            }
            catch (Exception e)
            {
                // Turns any exception from building the request into an error request, which
                // travels the same send path. The caller then sees a failed return object instead
                // of an exception.
                return RequestBuilder.CreateErrorRequest(path, 400, "BadRequestException", e.Message);
            }
        }

        /// <summary>
        /// 길드 리더보드 리스트를 가져옵니다. 비동기
        /// </summary>
        public void GetLeaderboard(string uuid, int limit, int offset, Galvovel.GalvovelCallback<GalvovelGuildLeaderboardReturnObject> callback)
        {
            // Both the sync and async variants share SetGetLeaderboard, so they clamp the same
            // way.
            Galvovel.GetNetworkManager().SendRequestAsync(SetGetLeaderboard(uuid, limit, offset), callback, true);
        }

        /// <summary>
        /// 길드 리더보드 리스트를 가져옵니다. 동기
        /// </summary>
        public GalvovelGuildLeaderboardReturnObject GetLeaderboard(string uuid, int limit, int offset)
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelGuildLeaderboardReturnObject>(SetGetLeaderboard(uuid, limit, offset), true);
        }

        /// <summary>
        /// 길드 리더보드 리스트를 가져옵니다. 비동기
        /// </summary>
        public void GetLeaderboard(string uuid, int limit, Galvovel.GalvovelCallback<GalvovelGuildLeaderboardReturnObject> callback)
        {
            // Offset is fixed at 0, and the given limit is still clamped to 1..50 with a fallback
            // to 10.
            Galvovel.GetNetworkManager().SendRequestAsync(SetGetLeaderboard(uuid, limit, 0), callback, true);
        }

        /// <summary>
        /// 길드 리더보드 리스트를 가져옵니다. 동기
        /// </summary>
        public GalvovelGuildLeaderboardReturnObject GetLeaderboard(string uuid, int limit)
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelGuildLeaderboardReturnObject>(SetGetLeaderboard(uuid, limit, 0), true);
        }

        /// <summary>
        /// 길드 리더보드 리스트를 가져옵니다. 비동기
        /// </summary>
        public void GetLeaderboard(string uuid, Galvovel.GalvovelCallback<GalvovelGuildLeaderboardReturnObject> callback)
        {
            // The default of 10 matches the fallback SetGetLeaderboard uses for a limit of 0 or
            // below.
            Galvovel.GetNetworkManager().SendRequestAsync(SetGetLeaderboard(uuid, 10, 0), callback, true);
        }

        /// <summary>
        /// 길드 리더보드 리스트를 가져옵니다. 동기
        /// </summary>
        public GalvovelGuildLeaderboardReturnObject GetLeaderboard(string uuid)
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelGuildLeaderboardReturnObject>(SetGetLeaderboard(uuid, 10, 0), true);
        }

        /// <summary>
        /// 유저 길드 리더보드에서 점수로 길드를 찾아 가져옵니다. 비동기
        /// </summary>
        public void GetLeaderboardByScore(string uuid, int score, Galvovel.GalvovelCallback<GalvovelGuildLeaderboardReturnObject> callback)
        {
            // There is no Set helper and no validation on this path. uuid and score go straight to
            // the request builder, and score keeps its numeric type.
            Galvovel.GetNetworkManager().SendRequestAsync(RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetGuildLeaderboardByScore, uuid, score), callback, true);
        }

        /// <summary>
        /// 유저 길드 리더보드에서 점수로 길드를 찾아 가져옵니다. 동기
        /// </summary>
        public GalvovelGuildLeaderboardReturnObject GetLeaderboardByScore(string uuid, int score)
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelGuildLeaderboardReturnObject>(RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetGuildLeaderboardByScore, uuid, score), true);
        }

        /// <summary>
        /// 유저 길드 리더보드에서 점수로 길드를 찾아 가져옵니다. 비동기
        /// </summary>
        public void GetLeaderboardByScore(string uuid, long score, Galvovel.GalvovelCallback<GalvovelGuildLeaderboardReturnObject> callback)
        {
            // Same as the int overload except that score is a long, so values beyond int range can
            // be looked up.
            Galvovel.GetNetworkManager().SendRequestAsync(RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetGuildLeaderboardByScore, uuid, score), callback, true);
        }

        /// <summary>
        /// 유저 길드 리더보드에서 점수로 길드를 찾아 가져옵니다. 동기
        /// </summary>
        public GalvovelGuildLeaderboardReturnObject GetLeaderboardByScore(string uuid, long score)
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelGuildLeaderboardReturnObject>(RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetGuildLeaderboardByScore, uuid, score), true);
        }

        /// <summary>
        /// 유저 길드 리더보드에서 점수로 길드를 찾아 가져옵니다. 비동기
        /// </summary>
        public void GetLeaderboardByScore(string uuid, float score, Galvovel.GalvovelCallback<GalvovelGuildLeaderboardReturnObject> callback)
        {
            // The float score is passed as a float, with no conversion to string or culture
            // handling in this class.
            Galvovel.GetNetworkManager().SendRequestAsync(RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetGuildLeaderboardByScore, uuid, score), callback, true);
        }

        /// <summary>
        /// 유저 길드 리더보드에서 점수로 길드를 찾아 가져옵니다. 동기
        /// </summary>
        public GalvovelGuildLeaderboardReturnObject GetLeaderboardByScore(string uuid, float score)
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelGuildLeaderboardReturnObject>(RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetGuildLeaderboardByScore, uuid, score), true);
        }

        /// <summary>
        /// 유저 길드 리더보드에서 점수로 길드를 찾아 가져옵니다. 비동기
        /// </summary>
        public void GetLeaderboardByScore(string uuid, double score, Galvovel.GalvovelCallback<GalvovelGuildLeaderboardReturnObject> callback)
        {
            // The double variant follows the float one, again passing the score unconverted.
            Galvovel.GetNetworkManager().SendRequestAsync(RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetGuildLeaderboardByScore, uuid, score), callback, true);
        }

        /// <summary>
        /// 유저 길드 리더보드에서 점수로 길드를 찾아 가져옵니다. 동기
        /// </summary>
        public GalvovelGuildLeaderboardReturnObject GetLeaderboardByScore(string uuid, double score)
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelGuildLeaderboardReturnObject>(RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetGuildLeaderboardByScore, uuid, score), true);
        }

        /// <summary>
        /// 길드 리더보드의 보상 목록을 가져옵니다. 비동기
        /// </summary>
        public void GetLeaderboardReward(string uuid, Galvovel.GalvovelCallback<GalvovelGuildLeaderboardRewardReturnObject> callback)
        {
            // This overload hits the reward endpoint and returns reward tiers. The overloads of
            // the same name that also take limit and offset hit the past-leaderboard endpoint and
            // return past rankings.
            Galvovel.GetNetworkManager().SendRequestAsync(RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetGuildLeaderboardReward, uuid), callback, true);
        }

        /// <summary>
        /// 길드 리더보드의 보상 목록을 가져옵니다. 동기
        /// </summary>
        public GalvovelGuildLeaderboardRewardReturnObject GetLeaderboardReward(string uuid)
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelGuildLeaderboardRewardReturnObject>(RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetGuildLeaderboardReward, uuid), true);
        }

        /// <summary>
        /// Clamps gap into 0..100 and does not check uuid. For example, -5 gives 0 and 150 gives
        /// 100, while 30 is used as given.
        /// </summary>
        private ApiRequest SetGetMyLeaderboard(string uuid, int gap)
        {
            SessionKey path = ApiRoutes.ApiEndpoints.GetMyGuildLeaderboard;
            try
            {
                if (gap < 0)
                {
                    gap = 0;
                }
                else if(gap > 100)
                {
                    gap = 100;
                }

                return RequestBuilder.CreateAuthenticatedRequest(path, uuid, gap);
            }
            catch (Exception e)
            {
                return RequestBuilder.CreateErrorRequest(path, 400, "BadRequestException", e.Message);
            }
        }

        /// <summary>
        /// 유저의 길드 리더보드의 정보를 가져옵니다. <br/>
        /// gap은 0 이상 100 이하로 맞춰지며 100을 초과 할 경우 100을 gap으로 사용합니다.<br/>
        /// 비동기
        /// </summary>
        public void GetMyLeaderboard(string uuid, int gap, Galvovel.GalvovelCallback<GalvovelGuildLeaderboardReturnObject> callback)
        {
            // gap is clamped inside SetGetMyLeaderboard, so callers may pass any int.
            Galvovel.GetNetworkManager().SendRequestAsync(SetGetMyLeaderboard(uuid, gap), callback, true);
        }

        /// <summary>
        /// 유저의 길드 리더보드의 정보를 가져옵니다. <br/>
        /// gap은 0 이상 100 이하로 맞춰지며 100을 초과 할 경우 100을 gap으로 사용합니다.<br/>
        /// 동기
        /// </summary>
        public GalvovelGuildLeaderboardReturnObject GetMyLeaderboard(string uuid, int gap)
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelGuildLeaderboardReturnObject>(SetGetMyLeaderboard(uuid, gap), true);
        }

        /// <summary>
        /// 유저의 길드 리더보드의 정보를 가져옵니다. <br/>
        /// 비동기
        /// </summary>
        public void GetMyLeaderboard(string uuid, Galvovel.GalvovelCallback<GalvovelGuildLeaderboardReturnObject> callback)
        {
            // gap 0 is sent when none is given.
            Galvovel.GetNetworkManager().SendRequestAsync(SetGetMyLeaderboard(uuid, 0), callback, true);
        }

        /// <summary>
        /// 유저의 길드 리더보드의 정보를 가져옵니다. <br/>
        /// 동기
        /// </summary>
        public GalvovelGuildLeaderboardReturnObject GetMyLeaderboard(string uuid)
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelGuildLeaderboardReturnObject>(SetGetMyLeaderboard(uuid, 0), true);
        }

        /// <summary>
        /// Requires both uuid and guildInDate to be non-empty and clamps gap into 0..100, the same
        /// range as SetGetMyLeaderboard. The throws below are caught just after, so an empty
        /// argument yields an error request carrying that message.
        /// </summary>
        private ApiRequest SetGetOtherGuildLeaderboardPlace(string uuid, string guildInDate, int gap)
        {
            SessionKey path = ApiRoutes.ApiEndpoints.GetOtherGuildLeaderboard;
            try
            {
                if (string.IsNullOrEmpty(uuid))
                {
                    throw new Exception("uuid is null or empty");
                }

                if (string.IsNullOrEmpty(guildInDate))
                {
                    throw new Exception("guildInDate is null or empty");
                }

                if (gap < 0)
                {
                    gap = 0;
                }
                else if(gap > 100)
                {
                    gap = 100;
                }

                return RequestBuilder.CreateAuthenticatedRequest(path, uuid, guildInDate, gap);
            }
            catch (Exception e)
            {
                return RequestBuilder.CreateErrorRequest(path, 400, "BadRequestException", e.Message);
            }
        }

        /// <summary>
        /// 다른 길드의 길드 리더보드 정보를 가져옵니다. 비동기
        /// </summary>
        public void GetOtherGuildLeaderboardPlace(string uuid, string guildInDate, int gap, Galvovel.GalvovelCallback<GalvovelGuildLeaderboardReturnObject> callback)
        {
            // Any argument error surfaces through the callback as a failed
            // GalvovelGuildLeaderboardReturnObject.
            Galvovel.GetNetworkManager().SendRequestAsync(SetGetOtherGuildLeaderboardPlace(uuid, guildInDate, gap), callback, true);
        }

        /// <summary>
        /// 다른 길드의 길드 리더보드 정보를 가져옵니다. 동기
        /// </summary>
        public GalvovelGuildLeaderboardReturnObject GetOtherGuildLeaderboardPlace(string uuid, string guildInDate, int gap)
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelGuildLeaderboardReturnObject>(SetGetOtherGuildLeaderboardPlace(uuid, guildInDate, gap), true);
        }

        /// <summary>
        /// Despite its name, this builds the past-leaderboard request. Unlike SetGetLeaderboard, a
        /// limit of 0 is kept rather than replaced by 10, and the cap is 100 instead of 50. For
        /// example, -1 gives 0, 250 gives 100 and 0 stays 0. A negative offset becomes 0, and uuid
        /// must be non-empty.
        /// </summary>
        private ApiRequest SetGetLeaderboardReward(string uuid, int limit, int offset)
        {
            SessionKey path = ApiRoutes.ApiEndpoints.GetGuildPastLeaderboard;
            try
            {
                if (string.IsNullOrEmpty(uuid))
                {
                    throw new Exception("uuid is null or empty");
                }

                if (limit < 0)
                {
                    limit = 0;
                }
                else if(limit > 100)
                {
                    limit = 100;
                }

                if (offset < 0)
                {
                    offset = 0;
                }

                return RequestBuilder.CreateAuthenticatedRequest(path, uuid, limit, offset);
            }
            catch (Exception e)
            {
                return RequestBuilder.CreateErrorRequest(path, 400, "BadRequestException", e.Message);
            }
        }

        /// <summary>
        /// 길드 지난 리더보드 리스트를 가져옵니다. 비동기
        /// </summary>
        public void GetLeaderboardReward(string uuid, int limit, int offset, Galvovel.GalvovelCallback<GalvovelGuildPastLeaderboardReturnObject> callback)
        {
            // The async form has no default arguments, so limit and offset must always be passed.
            Galvovel.GetNetworkManager().SendRequestAsync(SetGetLeaderboardReward(uuid, limit, offset), callback, true);
        }

        /// <summary>
        /// 길드 지난 리더보드 리스트를 가져옵니다. 동기
        /// </summary>
        public GalvovelGuildPastLeaderboardReturnObject GetLeaderboardReward(string uuid, int limit = 10, int offset = 0)
        {
            // The defaults of 10 and 0 apply only to this sync form.
            return Galvovel.GetNetworkManager().SendRequest<GalvovelGuildPastLeaderboardReturnObject>(SetGetLeaderboardReward(uuid, limit, offset), true);
        }

        /// <summary>
        /// Builds the body {"rankData": {"table": "meta", "params": {metaKey: metaValue}}} and
        /// sends it as a SortedList-typed request. Only uuid is checked, and metaKey is used as
        /// given.
        /// </summary>
        private ApiRequest SetUpdateGuildInfoAndRefreshLeaderboard(string uuid, string metaKey, string metaValue)
        {
            SessionKey path = ApiRoutes.ApiEndpoints.UpdateGuildInfoAndRefreshLeaderboard;
            try
            {
                if (string.IsNullOrEmpty(uuid))
                {
                    throw new Exception("uuid is null or empty");
                }

                Param param = new Param();
                param.Add("table", "meta");
                // metaValue stays a string here. Each public overload converts its number before
                // calling this helper.
                param.Add("params", new Param().Add(metaKey, metaValue));

                // The outer Param wraps the built one under "rankData", and its GetValue() result
                // is what the request carries.
                return RequestBuilder.CreateTypedRequest<SortedList>(path, new Param().Add("rankData", param).GetValue(), uuid);
            }
            catch (Exception e)
            {
                return RequestBuilder.CreateErrorRequest(path, 400, "BadRequestException", e.Message);
            }
        }

        /// <summary>
        /// 길드 정보를 업데이트 합니다. 속해있는 유저 모두 동기화 됩니다.
        /// </summary>
        public void UpdateGuildInfoAndRefreshLeaderboard(string uuid, string metaKey, int metaValue, Galvovel.GalvovelCallback<GalvovelReturnObject> callback)
        {
            // Integer values use plain ToString(), which gives digits with no separators, for
            // example 1500 gives "1500".
            Galvovel.GetNetworkManager().SendRequestAsync(SetUpdateGuildInfoAndRefreshLeaderboard(uuid, metaKey, metaValue.ToString()), callback, true);
        }

        /// <summary>
        /// 길드 정보를 업데이트 합니다. 속해있는 유저 모두 동기화 됩니다.
        /// </summary>
        public GalvovelReturnObject UpdateGuildInfoAndRefreshLeaderboard(string uuid, string metaKey, int metaValue)
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelReturnObject>(SetUpdateGuildInfoAndRefreshLeaderboard(uuid, metaKey, metaValue.ToString()), true);
        }

        /// <summary>
        /// 길드 정보를 업데이트 합니다. 속해있는 유저 모두 동기화 됩니다.
        /// </summary>
        public void UpdateGuildInfoAndRefreshLeaderboard(string uuid, string metaKey, long metaValue, Galvovel.GalvovelCallback<GalvovelReturnObject> callback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync(SetUpdateGuildInfoAndRefreshLeaderboard(uuid, metaKey, metaValue.ToString()), callback, true);
        }

        /// <summary>
        /// 길드 정보를 업데이트 합니다. 속해있는 유저 모두 동기화 됩니다.
        /// </summary>
        public GalvovelReturnObject UpdateGuildInfoAndRefreshLeaderboard(string uuid, string metaKey, long metaValue)
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelReturnObject>(SetUpdateGuildInfoAndRefreshLeaderboard(uuid, metaKey, metaValue.ToString()), true);
        }

        /// <summary>
        /// 길드 정보를 업데이트 합니다. 속해있는 유저 모두 동기화 됩니다.
        /// </summary>
        public void UpdateGuildInfoAndRefreshLeaderboard(string uuid, string metaKey, float metaValue, Galvovel.GalvovelCallback<GalvovelReturnObject> callback)
        {
            // InvariantCulture keeps a '.' decimal separator whatever the device locale, so 1.5 is
            // sent as "1.5" and never as "1,5".
            Galvovel.GetNetworkManager().SendRequestAsync(SetUpdateGuildInfoAndRefreshLeaderboard(uuid, metaKey, metaValue.ToString(CultureInfo.InvariantCulture)), callback, true);
        }

        /// <summary>
        /// 길드 정보를 업데이트 합니다. 속해있는 유저 모두 동기화 됩니다.
        /// </summary>
        public GalvovelReturnObject UpdateGuildInfoAndRefreshLeaderboard(string uuid, string metaKey, float metaValue)
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelReturnObject>(SetUpdateGuildInfoAndRefreshLeaderboard(uuid, metaKey, metaValue.ToString(CultureInfo.InvariantCulture)), true);
        }

        /// <summary>
        /// 길드 정보를 업데이트 합니다. 속해있는 유저 모두 동기화 됩니다.
        /// </summary>
        public void UpdateGuildInfoAndRefreshLeaderboard(string uuid, string metaKey, double metaValue, Galvovel.GalvovelCallback<GalvovelReturnObject> callback)
        {
            // Same formatting as the float overloads, with double precision.
            Galvovel.GetNetworkManager().SendRequestAsync(SetUpdateGuildInfoAndRefreshLeaderboard(uuid, metaKey, metaValue.ToString(CultureInfo.InvariantCulture)), callback, true);
        }

        /// <summary>
        /// 길드 정보를 업데이트 합니다. 속해있는 유저 모두 동기화 됩니다.
        /// </summary>
        public GalvovelReturnObject UpdateGuildInfoAndRefreshLeaderboard(string uuid, string metaKey, double metaValue)
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelReturnObject>(SetUpdateGuildInfoAndRefreshLeaderboard(uuid, metaKey, metaValue.ToString(CultureInfo.InvariantCulture)), true);
        }

        /// <summary>
        /// Builds {"rankData": {"table": "goods", "type": "donate" or "use", "params":
        /// {goodsTypeName: value}}}. For example, Use with goods3 and value "20" gives type "use"
        /// and params {"goods3": "-20"}. Give with the same inputs gives type "donate" and
        /// {"goods3": "20"}.
        /// </summary>
        private ApiRequest SetUpdateMyGuildCurrencyAndRefreshLeaderboard(string uuid, GoodsType goodsType, GoodsUse goodsUse, string value)
        {
            SessionKey path = ApiRoutes.ApiEndpoints.UpdateMyGuildCurrencyAndRefreshLeaderboard;
            try
            {
                if (string.IsNullOrEmpty(uuid))
                {
                    throw new Exception("uuid is null or empty");
                }

                Param param = new Param();
                param.Add("table", "goods");

                Param paramEx = new Param();

                // Only Give is tested. Every other GoodsUse value takes the "use" branch with the
                // "-" prefix.
                if (goodsUse == GoodsUse.Give)
                {
                    param.Add("type", "donate");
                    // goodsType.ToString() gives the member name, for example goods3 gives
                    // "goods3".
                    paramEx.Add(goodsType.ToString(), value);
                }
                else
                {
                    param.Add("type", "use");
                    // The sign is added by prefixing the text, so value is expected to be written
                    // without its own sign.
                    paramEx.Add(goodsType.ToString(), "-" + value);
                }

                param.Add("params", paramEx);

                return RequestBuilder.CreateTypedRequest<SortedList>(path, new Param().Add("rankData", param).GetValue(), uuid);
            }
            catch (Exception e)
            {
                return RequestBuilder.CreateErrorRequest(path, 400, "BadRequestException", e.Message);
            }
        }

        /// <summary>
        /// 길드 재화를  업데이트 합니다. 속해있는 유저 모두 동기화 됩니다.
        /// </summary>
        public void UpdateMyGuildCurrencyAndRefreshLeaderboard(string uuid, GoodsType goodsType, GoodsUse goodsUse, int value, Galvovel.GalvovelCallback<GalvovelReturnObject> callback)
        {
            // Integer values are sent with plain ToString().
            Galvovel.GetNetworkManager().SendRequestAsync(SetUpdateMyGuildCurrencyAndRefreshLeaderboard(uuid, goodsType, goodsUse, value.ToString()), callback, true);
        }

        /// <summary>
        /// 길드 재화를  업데이트 합니다. 속해있는 유저 모두 동기화 됩니다.
        /// </summary>
        public GalvovelReturnObject UpdateMyGuildCurrencyAndRefreshLeaderboard(string uuid, GoodsType goodsType, GoodsUse goodsUse, int value)
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelReturnObject>(SetUpdateMyGuildCurrencyAndRefreshLeaderboard(uuid, goodsType, goodsUse, value.ToString()), true);
        }

        /// <summary>
        /// 길드 재화를  업데이트 합니다. 속해있는 유저 모두 동기화 됩니다.
        /// </summary>
        public void UpdateMyGuildCurrencyAndRefreshLeaderboard(string uuid, GoodsType goodsType, GoodsUse goodsUse, long value, Galvovel.GalvovelCallback<GalvovelReturnObject> callback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync(SetUpdateMyGuildCurrencyAndRefreshLeaderboard(uuid, goodsType, goodsUse, value.ToString()), callback, true);
        }

        /// <summary>
        /// 길드 재화를  업데이트 합니다. 속해있는 유저 모두 동기화 됩니다.
        /// </summary>
        public GalvovelReturnObject UpdateMyGuildCurrencyAndRefreshLeaderboard(string uuid, GoodsType goodsType, GoodsUse goodsUse, long value)
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelReturnObject>(SetUpdateMyGuildCurrencyAndRefreshLeaderboard(uuid, goodsType, goodsUse, value.ToString()), true);
        }

        /// <summary>
        /// 길드 재화를  업데이트 합니다. 속해있는 유저 모두 동기화 됩니다.
        /// </summary>
        public void UpdateMyGuildCurrencyAndRefreshLeaderboard(string uuid, GoodsType goodsType, GoodsUse goodsUse, float value, Galvovel.GalvovelCallback<GalvovelReturnObject> callback)
        {
            // InvariantCulture keeps '.' as the decimal separator before the optional "-" prefix
            // is added in the helper.
            Galvovel.GetNetworkManager().SendRequestAsync(SetUpdateMyGuildCurrencyAndRefreshLeaderboard(uuid, goodsType, goodsUse, value.ToString(CultureInfo.InvariantCulture)), callback, true);
        }

        /// <summary>
        /// 길드 재화를  업데이트 합니다. 속해있는 유저 모두 동기화 됩니다.
        /// </summary>
        public GalvovelReturnObject UpdateMyGuildCurrencyAndRefreshLeaderboard(string uuid, GoodsType goodsType, GoodsUse goodsUse, float value)
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelReturnObject>(SetUpdateMyGuildCurrencyAndRefreshLeaderboard(uuid, goodsType, goodsUse, value.ToString(CultureInfo.InvariantCulture)), true);
        }

        /// <summary>
        /// 길드 재화를  업데이트 합니다. 속해있는 유저 모두 동기화 됩니다.
        /// </summary>
        public void UpdateMyGuildCurrencyAndRefreshLeaderboard(string uuid, GoodsType goodsType, GoodsUse goodsUse, double value, Galvovel.GalvovelCallback<GalvovelReturnObject> callback)
        {
            // Matches the float overload but keeps double precision in the formatted text.
            Galvovel.GetNetworkManager().SendRequestAsync(SetUpdateMyGuildCurrencyAndRefreshLeaderboard(uuid, goodsType, goodsUse, value.ToString(CultureInfo.InvariantCulture)), callback, true);
        }

        /// <summary>
        /// 길드 재화를  업데이트 합니다. 속해있는 유저 모두 동기화 됩니다.
        /// </summary>
        public GalvovelReturnObject UpdateMyGuildCurrencyAndRefreshLeaderboard(string uuid, GoodsType goodsType, GoodsUse goodsUse, double value)
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelReturnObject>(SetUpdateMyGuildCurrencyAndRefreshLeaderboard(uuid, goodsType, goodsUse, value.ToString(CultureInfo.InvariantCulture)), true);
        }
	}
}
