/*
 * Wraps the player leaderboard endpoints of the Galvovel client in a singleton. Each request
 * method builds an ApiRequest for one endpoint and hands it to the network manager, either
 * asynchronously with a callback or synchronously, returning a typed result object. Private
 * Create...Head helpers clamp paging and gap arguments and check ids, turning any failure into a
 * 400 error request instead of throwing. The update methods first make sure table info is loaded
 * and, for tables with compressed columns, compress the parameters before sending. Nested
 * return-object classes turn the response JSON rows into item lists, and most of them cache the
 * list after the first successful parse.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using App.Sessions;
using GALVOVEL.LitJson;
using Messages;
using RequestFactories;
using UnityEngine;

namespace GALVOVEL.Functions
{
    /// <summary>
    /// Request methods come in pairs: one takes a callback and sends asynchronously, the other
    /// blocks and returns the same return-object type. Both forms of a pair build their request the
    /// same way, so a change to arguments or clamping belongs in the shared helper or must be made
    /// in both.
    /// </summary>
    public class PlayerLeaderboardFunctions : Utils.Singleton<PlayerLeaderboardFunctions>
    {
        #region 전체 리더보드 목록 가져오기

        /// <summary>
        /// 전체 리더보드 목록 가져오기
        /// </summary>
        public void GetAllLeaderboards(Galvovel.GalvovelCallback<GalvovelPlayerLeaderboardTableReturnObject> callback)
        {
            // The all-leaderboards endpoint takes no route values, so null is passed as the
            // argument array.
            Galvovel.GetNetworkManager().SendRequestAsync(RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetAllPlayerLeaderboards, null), callback, true);
        }

        /// <summary>
        /// 전체 리더보드 목록 가져오기
        /// </summary>
        public GalvovelPlayerLeaderboardTableReturnObject GetAllLeaderboards()
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelPlayerLeaderboardTableReturnObject>(RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetAllPlayerLeaderboards, null), true);
        }

        #endregion

        #region 리더보드 목록 가져오기
        /// <summary>
        /// 리더보드 목록 가져오기
        /// </summary>
        /// <param name="limit">불러올 개수 ( 최대 50개, 0 이하이면 10개 )</param>
        /// <param name="offset">조회 하고자하는 랭킹 페이지 ( 무조건 0 이상 숫자 )</param>
        public void GetLeaderboard(string uuid, int limit, int offset, Galvovel.GalvovelCallback<GalvovelPlayerLeaderboardReturnObject> callback)
        {
            // Paging values pass through CreateGetLeaderboardHead, so out-of-range limit and
            // offset are corrected before sending, never rejected.
            Galvovel.GetNetworkManager().SendRequestAsync(CreateGetLeaderboardHead(uuid, limit, offset), callback, true);
        }

        /// <summary>
        /// 리더보드 목록 가져오기
        /// </summary>
        /// <param name="offset">조회 하고자하는 랭킹 페이지 ( 무조건 0 이상 숫자 )</param>
        public GalvovelPlayerLeaderboardReturnObject GetLeaderboard(string uuid, int limit, int offset)
        {
            // Blocking form of the call above; the same clamping applies, e.g. limit 200 is sent
            // as 50.
            return Galvovel.GetNetworkManager().SendRequest<GalvovelPlayerLeaderboardReturnObject>(CreateGetLeaderboardHead(uuid, limit, offset), true);
        }
        
        
        /// <summary>
        /// 리더보드 목록 가져오기
        /// </summary>
        /// <param name="limit">불러올 개수 ( 최대 50개, 0 이하이면 10개 )</param>
        public void GetLeaderboard(string uuid, int limit, Galvovel.GalvovelCallback<GalvovelPlayerLeaderboardReturnObject> callback)
        {
            // Omitting offset means the first page, so 0 is passed.
            Galvovel.GetNetworkManager().SendRequestAsync(CreateGetLeaderboardHead(uuid, limit, 0), callback, true);
        }

        /// <summary>
        /// 리더보드 목록 가져오기
        /// </summary>
        public GalvovelPlayerLeaderboardReturnObject GetLeaderboard(string uuid, int limit)
        {
            // Blocking form with offset fixed at 0.
            return Galvovel.GetNetworkManager().SendRequest<GalvovelPlayerLeaderboardReturnObject>(CreateGetLeaderboardHead(uuid, limit, 0), true);
        }
        
        
        /// <summary>
        /// 리더 보드 목록 가져오기
        /// </summary>
        public void GetLeaderboard(string uuid, Galvovel.GalvovelCallback<GalvovelPlayerLeaderboardReturnObject> callback)
        {
            // With only the uuid, 10 rows from offset 0 are requested, which matches what the
            // helper substitutes for a limit of 0 or less.
            Galvovel.GetNetworkManager().SendRequestAsync(CreateGetLeaderboardHead(uuid, 10, 0), callback, true);
        }

        /// <summary>
        /// 리더 보드 목록 가져오기
        /// </summary>
        public GalvovelPlayerLeaderboardReturnObject GetLeaderboard(string uuid)
        {
            // Blocking form of the 10-row, first-page request.
            return Galvovel.GetNetworkManager().SendRequest<GalvovelPlayerLeaderboardReturnObject>(CreateGetLeaderboardHead(uuid, 10, 0), true);
        }
        

        
        /// <summary>
        /// Builds the page request for one leaderboard, correcting limit and offset instead of
        /// failing. If building the request throws, the exception message is wrapped in an error
        /// request with status 400 and "BadRequestException". That request is returned to the same
        /// send call, so the caller gets the failure through its normal result or callback.
        /// </summary>
        ApiRequest CreateGetLeaderboardHead(string uuid, int limit, int offset)
        {
            var endpoint = ApiRoutes.ApiEndpoints.GetPlayerLeaderboard;
            
            try
            {
                // Limit is forced into 1..50: 80 becomes 50, 0 or -5 becomes 10, and 25 stays 25.
                if (limit > 50)
                {
                    limit = 50;
                }
                else if (limit <= 0)
                {
                    limit = 10;
                }
                // A negative offset is raised to 0; there is no upper bound on offset here.
                if (offset < 0)
                {
                    offset = 0;
                }
                // The route values are passed positionally as uuid, limit, offset, so this order
                // has to be kept.
                return RequestBuilder.CreateAuthenticatedRequest(endpoint, new object[] { uuid, limit, offset });
            }
            catch (Exception e)
            {
                // Turns a construction failure into a 400 error request rather than letting the
                // exception escape to the caller.
                return RequestBuilder.CreateErrorRequest(endpoint, 400, "BadRequestException", e.Message);
            }
        }

        #endregion

        #region 리더보드 점수로 랭킹 순위 가져오기
        
        /// <summary>
        /// Each numeric overload boxes the score as its own type in the argument array. An int,
        /// long, float or double reaches the request builder exactly as passed, and no range checks
        /// are made.
        /// </summary>
        public void GetLeaderboardByScore(string uuid, int score, Galvovel.GalvovelCallback<GalvovelPlayerLeaderboardReturnObject> callback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync(RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetPlayerLeaderboardByScore, new object[] { uuid, score }), callback, true);
        }
        
        /// <summary>
        /// Blocking form for an int score.
        /// </summary>
        public GalvovelPlayerLeaderboardReturnObject GetLeaderboardByScore(string uuid, int score)
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelPlayerLeaderboardReturnObject>(RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetPlayerLeaderboardByScore, new object[] { uuid, score }), true);
        }
        
        /// <summary>
        /// Async form for a long score.
        /// </summary>
        public void GetLeaderboardByScore(string uuid, long score, Galvovel.GalvovelCallback<GalvovelPlayerLeaderboardReturnObject> callback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync(RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetPlayerLeaderboardByScore, new object[] { uuid, score }), callback, true);
        }
        
        /// <summary>
        /// Blocking form for a long score.
        /// </summary>
        public GalvovelPlayerLeaderboardReturnObject GetLeaderboardByScore(string uuid, long score)
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelPlayerLeaderboardReturnObject>(RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetPlayerLeaderboardByScore, new object[] { uuid, score }), true);
        }
        
        /// <summary>
        /// Async form for a float score.
        /// </summary>
        public void GetLeaderboardByScore(string uuid, float score, Galvovel.GalvovelCallback<GalvovelPlayerLeaderboardReturnObject> callback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync(RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetPlayerLeaderboardByScore, new object[] { uuid, score }), callback, true);
        }
        
        /// <summary>
        /// Blocking form for a float score.
        /// </summary>
        public GalvovelPlayerLeaderboardReturnObject GetLeaderboardByScore(string uuid, float score)
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelPlayerLeaderboardReturnObject>(RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetPlayerLeaderboardByScore, new object[] { uuid, score }), true);
        }
        
        /// <summary>
        /// Async form for a double score.
        /// </summary>
        public void GetLeaderboardByScore(string uuid, double score, Galvovel.GalvovelCallback<GalvovelPlayerLeaderboardReturnObject> callback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync(RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetPlayerLeaderboardByScore, new object[] { uuid, score }), callback, true);
        }
        
        /// <summary>
        /// Blocking form for a double score.
        /// </summary>
        public GalvovelPlayerLeaderboardReturnObject GetLeaderboardByScore(string uuid, double score)
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelPlayerLeaderboardReturnObject>(RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetPlayerLeaderboardByScore, new object[] { uuid, score }), true);
        }
        

        #endregion

        #region 점수 순위에 맞는 보상 정보 가져오기
        
        /// <summary>
        /// Asks for the reward table of one leaderboard; the only route value is the uuid.
        /// </summary>
        public void GetLeaderboardReward(string uuid, Galvovel.GalvovelCallback<GalvovelPlayerLeaderboardRewardReturnObject> callback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync(RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetPlayerLeaderboardReward, new object[] { uuid }), callback, true);
        }
        
        /// <summary>
        /// A call with just a uuid binds to this overload rather than the past-records overload
        /// below. C# prefers the candidate that needs no default arguments filled in, so this one
        /// returns the reward object.
        /// </summary>
        public GalvovelPlayerLeaderboardRewardReturnObject GetLeaderboardReward(string uuid)
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelPlayerLeaderboardRewardReturnObject>(RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetPlayerLeaderboardReward, new object[] { uuid }), true);
        }
        
        
        #endregion // 점수 순위에 맞는 보상 정보 가져오기

        #region 자기 이전 순위들 가져오기

        /// <summary>
        /// Builds the request for the rows around the caller's own rank. Gap is clamped to 0..100,
        /// and failures become a 400 error request as in CreateGetLeaderboardHead.
        /// </summary>
        ApiRequest CreateGetMyLeaderboardHead(string uuid, int gap)
        {
            var endpoint = ApiRoutes.ApiEndpoints.GetMyPlayerLeaderboard;
            
            try
            {
                // Clamp examples: -1 becomes 0, 150 becomes 100, 30 stays 30.
                if (gap < 0)
                {
                    gap = 0;
                }
                else if (gap > 100)
                {
                    gap = 100;
                }
                // Route values are positional: uuid, then gap.
                return RequestBuilder.CreateAuthenticatedRequest(endpoint, new object[] { uuid, gap });
            }
            catch (Exception e)
            {
                return RequestBuilder.CreateErrorRequest(endpoint, 400, "BadRequestException", e.Message);
            }
        }
        
        /// <summary>
        /// Async form; the gap is clamped by CreateGetMyLeaderboardHead.
        /// </summary>
        public void GetMyLeaderboard(string uuid, int gap, Galvovel.GalvovelCallback<GalvovelPlayerLeaderboardReturnObject> callback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync(CreateGetMyLeaderboardHead(uuid, gap), callback, true);
        }
        
        /// <summary>
        /// Blocking form with caller-chosen gap.
        /// </summary>
        public GalvovelPlayerLeaderboardReturnObject GetMyLeaderboard(string uuid, int gap)
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelPlayerLeaderboardReturnObject>(CreateGetMyLeaderboardHead(uuid, gap), true);
        }
        
        /// <summary>
        /// Without a gap, 0 is sent.
        /// </summary>
        public void GetMyLeaderboard(string uuid, Galvovel.GalvovelCallback<GalvovelPlayerLeaderboardReturnObject> callback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync(CreateGetMyLeaderboardHead(uuid, 0), callback, true);
        }
        
        /// <summary>
        /// Blocking form with gap 0.
        /// </summary>
        public GalvovelPlayerLeaderboardReturnObject GetMyLeaderboard(string uuid)
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelPlayerLeaderboardReturnObject>(CreateGetMyLeaderboardHead(uuid, 0), true);
        }
        

        #endregion // 리더보드 이전 순위들 가져오기

        #region 다른 플레이어의 이전 순위

        /// <summary>
        /// Builds the request for rows around another player's rank. It needs a non-empty
        /// leaderboard uuid and playerInDate, and clamps gap to 0..100.
        /// </summary>
        ApiRequest CreateGetOtherPlayerLeaderboardPlaceHead(string uuid, string playerInDate, int gap)
        {
            var endpoint = ApiRoutes.ApiEndpoints.GetOtherPlayerLeaderboard;
            
            try
            {
                // A null or empty id is not sent to the server. The throw is caught below, so the
                // caller receives a 400 error request carrying the message "uuid is null or
                // empty".
                if (string.IsNullOrEmpty(uuid))
                {
                    throw new Exception("uuid is null or empty");
                }
                
                // Same handling for the player id: the thrown message becomes the error request's
                // message.
                if (string.IsNullOrEmpty(playerInDate))
                {
                    throw new Exception("playerInDate is null or empty");
                }
                
                // Gap clamp matches CreateGetMyLeaderboardHead: -3 becomes 0, 250 becomes 100.
                if (gap < 0)
                {
                    gap = 0;
                }
                else if (gap > 100)
                {
                    gap = 100;
                }
                
                // Route values are positional: leaderboard uuid, player inDate, gap.
                return RequestBuilder.CreateAuthenticatedRequest(endpoint, new object[] { uuid, playerInDate, gap });
            }
            catch (Exception e)
            {
                // Each validation throw above ends here as a 400 "BadRequestException" request.
                return RequestBuilder.CreateErrorRequest(endpoint, 400, "BadRequestException", e.Message);
            }
        }
        
        /// <summary>
        /// 리더보드의 특정 플레이어의 이전 순위를 가져옵니다.
        /// </summary>
        public void GetOtherPlayerLeaderboardPlace(string uuid, string playerInDate, int gap, Galvovel.GalvovelCallback<GalvovelPlayerLeaderboardReturnObject> callback)
        {
            // Async form; validation and clamping happen in
            // CreateGetOtherPlayerLeaderboardPlaceHead.
            Galvovel.GetNetworkManager().SendRequestAsync(CreateGetOtherPlayerLeaderboardPlaceHead(uuid, playerInDate, gap), callback, true);
        }
        
        /// <summary>
        /// 리더보드의 특정 플레이어의 이전 순위를 가져옵니다.
        /// </summary>
        public GalvovelPlayerLeaderboardReturnObject GetOtherPlayerLeaderboardPlace(string uuid, string playerInDate, int gap)
        {
            // Blocking form; a missing id returns the error result instead of throwing.
            return Galvovel.GetNetworkManager().SendRequest<GalvovelPlayerLeaderboardReturnObject>(CreateGetOtherPlayerLeaderboardPlaceHead(uuid, playerInDate, gap), true);
        }
        

        #endregion // 다른 플레이언의 이전 순위

        #region 리더보드 기간에 따른  과거의 획득 기록들 가져오기

        /// <summary>
        /// Builds the past-records request. Despite the name, it targets the past leaderboard
        /// endpoint, not the reward endpoint. The uuid must be non-empty, limit is clamped to
        /// 0..100 and offset is raised to at least 0.
        /// </summary>
        ApiRequest CreateGetLeaderboardRewardHead(string uuid, int limit, int offset)
        {
            var endpoint = ApiRoutes.ApiEndpoints.GetPlayerPastLeaderboard;
            
            try
            {
                // Rejects a missing uuid the same way as the other-player helper, as a 400 error
                // request.
                if (string.IsNullOrEmpty(uuid))
                {
                    throw new Exception("uuid is null or empty");
                }
                
                // Unlike CreateGetLeaderboardHead, a limit of 0 stays 0 here and is not replaced
                // by 10. So -5 is sent as 0, 500 as 100, and 40 as 40.
                if (limit < 0)
                {
                    limit = 0;
                }
                else if (limit > 100)
                {
                    limit = 100;
                }
                
                // Negative offsets become 0; there is no upper bound.
                if (offset < 0)
                {
                    offset = 0;
                }
                
                
                // Route values are positional: uuid, limit, offset.
                return RequestBuilder.CreateAuthenticatedRequest(endpoint, new object[] { uuid, limit, offset });
            }
            catch (Exception e)
            {
                return RequestBuilder.CreateErrorRequest(endpoint, 400, "BadRequestException", e.Message);
            }
        }
        
        /// <summary>
        /// 현재를 제차 전달 받은 기간에 대한 과거 리더보드 기록들을 전달 받습니다.
        /// </summary>
        /// <param name="limit">불러올 개수</param>
        /// <param name="offset">offset</param>
        public void GetLeaderboardReward(string uuid, int limit, int offset, Galvovel.GalvovelCallback<GalvovelPlayerPastLeaderboardReturnObject> callback)
        {
            // Shares the name GetLeaderboardReward but returns past-records data, because its
            // helper targets the past leaderboard endpoint.
            Galvovel.GetNetworkManager().SendRequestAsync(CreateGetLeaderboardRewardHead(uuid, limit, offset), callback, true);
        }
        
        /// <summary>
        /// 현재를 제차 전달 받은 기간에 대한 과거 리더보드 기록들을 전달 받습니다.
        /// </summary>
        /// <param name="limit">불러올 개수</param>
        /// <param name="offset">offset</param>
        public GalvovelPlayerPastLeaderboardReturnObject GetLeaderboardReward(string uuid, int limit = 10, int offset = 0)
        {
            // The defaults give 10 records from offset 0. Because of the uuid-only overload above,
            // these defaults only take effect when limit or offset is passed, or when the call is
            // made with named arguments.
            return Galvovel.GetNetworkManager().SendRequest<GalvovelPlayerPastLeaderboardReturnObject>(CreateGetLeaderboardRewardHead(uuid, limit, offset), true);
        }

        #endregion // 리더보드 기간에 따른 과거의 기록들 가져오기

        #region 내 데이터 수정하고 리더보드 갱신하기

        /// <summary>
        /// 내 지정 테이블 데이터 수정하고 리더보드 갱신
        /// </summary>
        public void UpdateMyDataAndRefreshLeaderboard(string uuid, string tableName, string rowInDate, Param param, Galvovel.GalvovelCallback<GalvovelReturnObject> galvovelCallback)
        {
            // Works on param.Clone() rather than param itself; the rank payload below is built
            // around this copy.
            var baseParam = (Param)param.Clone();

            // The payload nests the table name, the row parameters and the row's inDate. It is
            // sent later under the key "rankData".
            var rankParamDic = new Param();
            rankParamDic.Add("table", tableName);
            rankParamDic.Add("params", baseParam);
            rankParamDic.Add("inDate", rowInDate);
            
            // Table info has to be available before HasCompressColumns can decide whether
            // compression is needed, so everything else runs inside this callback.
            Galvovel.PlayerTable.EnsureTableInfoLoaded((isSuccess, bro) =>
            {
                // A failed table-info load is passed to the caller as is, and nothing is sent.
                if (!isSuccess)
                {
                    galvovelCallback(bro);
                    return;
                }
                
                // Tables with compressed columns go through an extra async compression step before
                // the update request; other tables are sent directly.
                if (Galvovel.PlayerTable.HasCompressColumns(tableName))
                {
                    // The payload built above already holds baseParam, and it is sent only after
                    // compression finishes.
                    Galvovel.PlayerTable.CompressTableAsync(tableName, baseParam, compressBro =>
                    {
                        // A non-null compressBro is treated as a failure result and passed back to
                        // the caller in place of the update response.
                        if (compressBro != null)
                        {
                            galvovelCallback(compressBro);
                        }
                        else
                        {
                            // A null result means compression succeeded, so the update is sent.
                            // The body is the "rankData" wrapper's value typed as SortedList, and
                            // the route value is the uuid.
                            var rankData = new Param();
                            rankData.Add("rankData", rankParamDic);
                            Galvovel.GetNetworkManager().SendRequestAsync(RequestBuilder.CreateTypedRequest<SortedList>(ApiRoutes.ApiEndpoints.UpdateMyPlayerDataAndRefreshLeaderboard,
                                rankData.GetValue(),
                                new object[] { uuid }), galvovelCallback, true);
                        }
                    });
                }
                else
                {
                    // Same request as the compressed path, sent without a compression step.
                    var rankData = new Param();
                    rankData.Add("rankData", rankParamDic);
                    Galvovel.GetNetworkManager().SendRequestAsync(RequestBuilder.CreateTypedRequest<SortedList>(ApiRoutes.ApiEndpoints.UpdateMyPlayerDataAndRefreshLeaderboard,
                        rankData.GetValue(),
                        new object[] { uuid }), galvovelCallback, true);
                }
            });
        }

        /// <summary>
        /// 내 지정 테이블 데이터 수정하고 리더보드 갱신
        /// </summary>
        public GalvovelReturnObject UpdateMyDataAndRefreshLeaderboard(string uuid, string tableName, string rowInDate, Param param)
        {
            // Blocking form of the update. It follows the same steps in order: clone, build the
            // payload, ensure table info, compress if needed, then send.
            var baseParam = (Param)param.Clone();

            var rankParamDic = new Param();
            rankParamDic.Add("table", tableName);
            rankParamDic.Add("params", baseParam);
            rankParamDic.Add("inDate", rowInDate);

            // On failure the Try call hands back a result object, which is returned to the caller
            // instead of sending the update.
            if (!Galvovel.PlayerTable.TryLoadTableInfo(out var tableInfoBro))
            {
                return tableInfoBro;
            }
            
            if (Galvovel.PlayerTable.HasCompressColumns(tableName))
            {
                // A failed compression returns its result directly, so no update request is made.
                if (!Galvovel.PlayerTable.TryCompressParams(tableName, baseParam, out var compressBro))
                {
                    return compressBro;
                }
            }
            
            // Reached only when table info loaded and any needed compression succeeded; wraps the
            // payload under "rankData" and sends it.
            var rankData = new Param();
            rankData.Add("rankData", rankParamDic);
            return Galvovel.GetNetworkManager().SendRequest<GalvovelReturnObject>(RequestBuilder.CreateTypedRequest<SortedList>(ApiRoutes.ApiEndpoints.UpdateMyPlayerDataAndRefreshLeaderboard,
                rankData.GetValue(),
                new object[] { uuid }), true);
        }
        

        #endregion


        #region PlayerLeaderboardInfoReturnObject

        /// <summary>
        /// 리더보드 정보
        /// </summary>
        [Serializable]
        public class GalvovelPlayerLeaderboardTableItem
        {
            /// <summary>
            /// 점수 계산 15분({minute}), 매시간({hour}), 매일({day}) ...
            /// </summary>
            public string rankType;
            
            /// <summary>
            /// 리더보드 조회 기준 일자. rankType에 따라 표시되는 기준일자가 다를 수 있음. (ex: day->2021-08-01, month-> 2021-08)
            /// </summary>
            public string date;
            
            /// <summary>
            /// 리더보드 UUID
            /// </summary>
            public string uuid;
            
            /// <summary>
            /// 정렬 방식. desc(내림차순), asc(오름차순)
            /// </summary>
            public string order;
            
            /// <summary>
            /// 리더보드 조회 시점에 점수 리셋여부.
            /// </summary>
            public bool isReset;
            
            /// <summary>
            /// 리더보드 명칭
            /// </summary>
            public string title;
            
            
            /// <summary>
            /// 리더보드의 리더보드 참조 테이블명
            /// </summary>
            public string table;
            
            /// <summary>
            /// 리더보드의 table의 참조 컬럼명
            /// </summary>
            public string column;
            
            /// <summary>
            /// 리더보드 시작 날짜
            /// </summary>
            public DateTime rankStartDateAndTime;
            
            /// <summary>
            /// 리더보드 종료 날짜
            /// </summary>
            public DateTime rankEndDateAndTime;
            
            /// <summary>
            /// 리더보드에 추가 참조 컬럼속성명
            /// </summary>
            public string extraDataColumn;
            
            /// <summary>
            /// 리더보드의 추가 참조 컬럼속성명의 타입
            /// </summary>
            public string extraDataType;

            /// <summary>
            /// Prints one field per line for logging. Optional fields appear only when they hold
            /// values.
            /// </summary>
            public override string ToString()
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("rankType: " + rankType);
                sb.AppendLine("date: " + date);
                sb.AppendLine("uuid: " + uuid);
                sb.AppendLine("order: " + order);
                sb.AppendLine($"isReset: {isReset}");
                sb.AppendLine("title: " + title);
                sb.AppendLine("table: " + table);
                sb.AppendLine("column: " + column);

                // The date range is printed only when the start was set. It stays
                // DateTime.MinValue when the row had no rankStartDateAndTime key, and the end time
                // is printed together with the start.
                if (rankStartDateAndTime != DateTime.MinValue)
                {
                    sb.AppendLine($"rankStartDateAndTime: {rankStartDateAndTime}");
                    sb.AppendLine($"rankEndDateAndTime: {rankEndDateAndTime}");
                }
                
                // Extra-data fields are set only when the row had extraDataColumn, so null means
                // absent and both lines are skipped.
                if (extraDataColumn != null)
                {
                    sb.AppendLine("extraDataColumn: " + extraDataColumn);
                    sb.AppendLine("extraDataType: " + extraDataType);
                }

                return sb.ToString();
            }
        }
        
        /// <summary>
        /// GetAllLeaderboards 콜백 함수의 GalvovelReturnObject
        /// </summary>
        public class GalvovelPlayerLeaderboardTableReturnObject : GalvovelReturnObject
        {
            /// <summary>
            /// 리더보드 테이블 아이탬의 리스트
            /// </summary>
            public List<GalvovelPlayerLeaderboardTableItem> GetReturnValueByPlayerLeaderboardTableList()
            {
                // The parsed list is cached in the field below. The first successful call parses
                // the response, and later calls return the same list instance.
                try
                {
                    // On a failed response the cached field is returned, which is still null
                    // unless an earlier call filled it.
                    if (!IsSuccess())
                    {
                        return _galvovelPlayerLeaderboardTableList;
                    }
                
                    if (_galvovelPlayerLeaderboardTableList != null)
                    {
                        return _galvovelPlayerLeaderboardTableList;
                    }
                
                    // The list is stored before parsing starts. If a row throws, the partly filled
                    // list stays cached and is what later calls return.
                    _galvovelPlayerLeaderboardTableList = new List<GalvovelPlayerLeaderboardTableItem>();

                    // A response with a top-level "row" key carries a single leaderboard, so it
                    // yields a one-item list. Otherwise every flattened row becomes an item.
                    if (GetReturnValuetoJSON().ContainsKey("row"))
                    {
                        _galvovelPlayerLeaderboardTableList.Add(ParseLeaderboardTableItem(GetFlattenJSON()["row"]));
                    }
                    else
                    {
                        foreach (JsonData row in FlattenRows())
                        {
                            _galvovelPlayerLeaderboardTableList.Add(ParseLeaderboardTableItem(row));
                        }
                    }
                }
                catch (Exception e)
                {
                    // Parse errors are only logged; the method still returns whatever was cached.
                    Debug.LogError("GetLeaderboardTableList : " + e.Message);
                }

                return _galvovelPlayerLeaderboardTableList;
            }
            
            /// <summary>
            /// Copies one leaderboard JSON row into a table item. The eight basic keys are read
            /// unconditionally, and any exception from a missing key or a bad value goes to the
            /// caller's catch.
            /// </summary>
            GalvovelPlayerLeaderboardTableItem ParseLeaderboardTableItem(JsonData leaderboardRow)
            {
                var leaderboardTableElementData = new GalvovelPlayerLeaderboardTableItem();
                
                leaderboardTableElementData.rankType = leaderboardRow["rankType"].ToString();
                leaderboardTableElementData.date = leaderboardRow["date"].ToString();
                leaderboardTableElementData.uuid = leaderboardRow["uuid"].ToString();
                leaderboardTableElementData.order = leaderboardRow["order"].ToString();
                // isReset is true only when the value's text is exactly "true"; any other text
                // gives false.
                leaderboardTableElementData.isReset =  leaderboardRow["isReset"].ToString() == "true" ? true : false;
                leaderboardTableElementData.title = leaderboardRow["title"].ToString();
                leaderboardTableElementData.table = leaderboardRow["table"].ToString();
                leaderboardTableElementData.column = leaderboardRow["column"].ToString();

                // Start and end times are read as a pair when the start key exists. Both go
                // through DateTime.Parse, so an unparseable value or a missing end key throws.
                if (leaderboardRow.ContainsKey("rankStartDateAndTime"))
                {
                    leaderboardTableElementData.rankStartDateAndTime = DateTime.Parse(leaderboardRow["rankStartDateAndTime"].ToString());
                    leaderboardTableElementData.rankEndDateAndTime = DateTime.Parse(leaderboardRow["rankEndDateAndTime"].ToString());
                }
                
                // extraDataColumn and extraDataType are also read together; when the column key is
                // absent both stay null.
                if (leaderboardRow.ContainsKey("extraDataColumn"))
                {
                    leaderboardTableElementData.extraDataColumn = leaderboardRow["extraDataColumn"].ToString();
                    leaderboardTableElementData.extraDataType = leaderboardRow["extraDataType"].ToString();
                }

                return leaderboardTableElementData;
            }

            /// <summary>
            /// Null until the first successful parse; it holds the cache for
            /// GetReturnValueByPlayerLeaderboardTableList.
            /// </summary>
            List<GalvovelPlayerLeaderboardTableItem> _galvovelPlayerLeaderboardTableList = null;
        }
        
        
        
         #endregion
         
         #region GetPlayerLeaderboardReturnObject
        
        /// <summary>
        /// 플레이어 리더보드 정보
        /// </summary>
        [Serializable]
        public class GalvovelPlayerLeaderboardItem
        {
            /// <summary>
            /// 리더보드 테이블 아이템 in Datetime
            /// </summary>
            public string gamerInDate;
            
            /// <summary>
            /// 게이머 별명
            /// </summary>
            public string nickname;
            
            /// <summary>
            /// 점수
            /// </summary>
            public string score;
            
            /// <summary>
            /// 0 base 인덱스
            /// </summary>
            public string index;
            
            /// <summary>
            /// 1 base 랭킹
            /// </summary>
            public string rank;
            
            /// <summary>
            /// 추가 정보
            /// </summary>
            public string extraData;
            
            /// <summary>
            /// 추가 정보 이름
            /// </summary>
            public string extraName;

            /// <summary>
            /// 동점자 및 해당 랭킹의 총 데이터 개수
            /// </summary>
            public string totalCount;
            
            /// <summary>
            /// Prints the row for logging. The extra line is labelled with extraName and shown only
            /// when that name is non-empty.
            /// </summary>
            public override string ToString()
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("gamerInDate: " + gamerInDate);
                sb.AppendLine("nickname: " + nickname);
                sb.AppendLine("score: " + score);
                sb.AppendLine("index: " + index);
                sb.AppendLine("rank: " + rank);
                sb.AppendLine("totalCount: " + totalCount);
                // Compares with string.Empty, which works because the constructor starts extraName
                // as empty rather than null.
                if (extraName != string.Empty)
                {
                    sb.AppendLine(extraName + ": " + extraData);
                }

                return sb.ToString();
            }

            /// <summary>
            /// Both extra fields start empty, so rows without extraData or extraName print and
            /// compare without null checks.
            /// </summary>
            public GalvovelPlayerLeaderboardItem()
            {
                extraData = string.Empty;
                extraName = string.Empty;
            }
        }
        
        /// <summary>
        /// GetLeaderboard 콜백 펑션의 GalvovelReturnObject
        /// </summary>
        public class GalvovelPlayerLeaderboardReturnObject : GalvovelReturnObject
        {
            /// <summary>
            /// 플레이어 리더보드 정보 리스트 반환
            /// </summary>
            /// <returns>플레이어 리더보드 정보 리스트</returns>
            public List<GalvovelPlayerLeaderboardItem> GetReturnValueByLeaderboardPlayerList()
            {
                // Caches like the table list: the first successful call parses the rows, and later
                // calls return the same list.
                try
                {
                    // Failure returns the cached field, which is null if nothing was parsed
                    // before.
                    if (!IsSuccess())
                    {
                        return _playerLeaderboardPlayerList;
                    }
                
                    if (_playerLeaderboardPlayerList != null)
                    {
                        return _playerLeaderboardPlayerList;
                    }
                
                    // The list is stored before any JSON is read. A missing totalCount or a bad
                    // row leaves an empty or partial list cached.
                    _playerLeaderboardPlayerList = new List<GalvovelPlayerLeaderboardItem>();

                    // totalCount is read once from the flattened response and copied onto every
                    // item, so all items of one response share the same value.
                    var totalCount = GetFlattenJSON()["totalCount"].ToString();
                    
                    // A null row set yields an empty list; that empty list is cached too.
                    var rows = FlattenRows();
                    if (rows == null)
                    {
                        return _playerLeaderboardPlayerList;
                    }
                    
                    // Score, index and rank are kept as text exactly as the server sent them; no
                    // numeric parsing is done.
                    for(int i = 0; i < rows.Count; ++i)
                    {
                        GalvovelPlayerLeaderboardItem elementData = new GalvovelPlayerLeaderboardItem();
                        var row = rows[i];
                            
                        elementData.gamerInDate = row["gamerInDate"].ToString();
                        elementData.nickname = row["nickname"].ToString();
                        elementData.score = row["score"].ToString();
                        elementData.index = row["index"].ToString();
                        elementData.rank = row["rank"].ToString();
                        elementData.totalCount = totalCount;
                        // Optional extra fields are read only when present; otherwise the
                        // constructor's empty strings remain.
                        if (row.Keys.Contains("extraData"))
                        {
                            elementData.extraData = row["extraData"].ToString();
                        }                      
                        if (row.Keys.Contains("extraName"))
                        {
                            elementData.extraName = row["extraName"].ToString();
                        }
                        
                        _playerLeaderboardPlayerList.Add(elementData);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError(e.Message);
                }

                return _playerLeaderboardPlayerList;
            }

            /// <summary>
            /// Null until the first successful parse; it holds the cache for
            /// GetReturnValueByLeaderboardPlayerList.
            /// </summary>
            List<GalvovelPlayerLeaderboardItem> _playerLeaderboardPlayerList = null;
        }
        
        #endregion

        
        #region GetLeaderboardReward

        /// <summary>
        /// 순위 별 리더보드 상품 정보
        /// </summary>
        [Serializable]
        public class GalvovelPlayerLeaderboardRewardItem
        {
            /// <summary>
            /// 리더보드 정확하게 적용된 시작 랭킹
            /// </summary>
            public int startRank;
            
            /// <summary>
            /// 리더보드 정확하게 적용된 끝 랭킹
            /// </summary>
            public int endRank;
            
            /// <summary>
            /// 보상의 재화 수
            /// </summary>
            public int rewardItemCount;
            
            /// <summary>
            /// 적용된 리더보드 상품 상품 정보 이름
            /// </summary>
            public string rewardChartName;
            
            /// <summary>
            /// 리더보드 상품
            /// </summary>
            public Dictionary<string, string> rewardItems;
            
            /// <summary>
            /// Prints every reward entry first, then the rank range, count and chart name.
            /// </summary>
            public override string ToString()
            {
                StringBuilder sb = new StringBuilder();
                
                // rewardItems is never null for items built through the constructor, so this loop
                // needs no null check.
                foreach (var item in rewardItems)
                {
                    sb.AppendLine("reward : " + item.Key + " : " + item.Value);
                }
                
                sb.AppendLine($"startRank : {startRank}");
                sb.AppendLine($"endRank : {endRank}");
                sb.AppendLine($"rewardItemCount : {rewardItemCount}");
                sb.AppendLine("rewardChartName : " + rewardChartName);

                return sb.ToString();
            }

            /// <summary>
            /// Starts with an empty dictionary so parsing can add reward entries directly.
            /// </summary>
            public GalvovelPlayerLeaderboardRewardItem()
            {
                rewardItems = new Dictionary<string, string>();
            }
        }
        
        /// <summary>
        /// GetLeaderboardReward 콜백 펑션의 GalvovelReturnObject
        /// </summary>
        public class GalvovelPlayerLeaderboardRewardReturnObject : GalvovelReturnObject
        {
            /// <summary>
            /// 리더보드 상품 정보 리스트
            /// </summary>
            public List<GalvovelPlayerLeaderboardRewardItem> GetReturnValueByPlayerLeaderboardRewardList()
            {
                // Cached like the other list methods: the first successful call parses, and later
                // calls reuse the list.
                try
                {
                    // A failed response returns the cached field, which may be null.
                    if (!IsSuccess())
                    {
                        return _playerLeaderboardRewardList;
                    }
                
                    if (_playerLeaderboardRewardList != null)
                    {
                        return _playerLeaderboardRewardList;
                    }
                
                    // Stored before parsing, so an exception partway through leaves a partial list
                    // cached.
                    _playerLeaderboardRewardList = new List<GalvovelPlayerLeaderboardRewardItem>();

                    var rows = FlattenRows();

                    for(int i = 0; i < rows.Count; ++i)
                    {
                        GalvovelPlayerLeaderboardRewardItem elementData = new GalvovelPlayerLeaderboardRewardItem();
                            
                        // The three numeric fields go through Int32.Parse; non-integer text throws
                        // and ends parsing at that row.
                        elementData.rewardItemCount = Int32.Parse(rows[i]["rewardItemCount"].ToString());
                        elementData.startRank = Int32.Parse(rows[i]["startRank"].ToString());
                        elementData.endRank = Int32.Parse(rows[i]["endRank"].ToString());
                        elementData.rewardChartName = rows[i]["rewardChartName"].ToString();
                        // Every key under the row's rewardItems object is copied into the
                        // dictionary with its value converted to text.
                        foreach (var key in rows[i]["rewardItems"].Keys)
                        {
                            elementData.rewardItems.Add(key, rows[i]["rewardItems"][key].ToString());
                        }
            
                        _playerLeaderboardRewardList.Add(elementData);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError(e.Message);
                }

                return _playerLeaderboardRewardList;
            }

            /// <summary>
            /// Null until the first successful parse; it holds the cache for
            /// GetReturnValueByPlayerLeaderboardRewardList.
            /// </summary>
            List<GalvovelPlayerLeaderboardRewardItem> _playerLeaderboardRewardList = null;
        }

        #endregion // GetLeaderboardReward
       
        
        /// <summary>
        /// 과거 플레이어 리더보드 정보
        /// </summary>
        [Serializable]
        public class GalvovelPastPlayerLeaderboardItem
        {
            /// <summary>
            /// 플레이어 네잉
            /// </summary>
            public string nickname;
            
            /// <summary>
            /// 리더보드 테이블 아이템 in Datetime
            /// </summary>
            public string inDate;
            
            /// <summary>
            /// 점수
            /// </summary>
            public string score;
            
            /// <summary>
            /// 1 base 랭킹
            /// </summary>
            public string rank;

            /// <summary>
            /// Prints the four fields one per line for logging.
            /// </summary>
            public override string ToString()
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("nickname: " + nickname);
                sb.AppendLine("inDate: " + inDate);
                sb.AppendLine("score: " + score);
                sb.AppendLine("rank: " + rank);

                return sb.ToString();
            }
        }
        
        /// <summary>
        /// GetLeaderboardReward 콜백 펑션의 GalvovelReturnObject
        /// </summary>
        public class GalvovelPlayerPastLeaderboardReturnObject : GalvovelReturnObject
        {
            /// <summary>
            /// 과거 플레이어 리더보드 정보 리스트 반환
            /// </summary>
            /// <returns>과거 플레이어 리더보드 정보 리스트</returns>
            public List<GalvovelPastPlayerLeaderboardItem> GetReturnValueByPastLeaderboardList()
            {
                // Unlike the other return objects, this one keeps no cache. Each call builds a new
                // list, and it never returns null.
                var playerLeaderboardPastPlayerList = new List<GalvovelPastPlayerLeaderboardItem>();

                try
                {
                    // A failed response yields an empty list rather than null.
                    if (!IsSuccess())
                    {
                        return playerLeaderboardPastPlayerList;
                    }

                    // Reads rows through Rows() instead of FlattenRows(), which the other parsers
                    // use.
                    foreach (JsonData row in Rows())
                    {
                        var elementData = new GalvovelPastPlayerLeaderboardItem();
                        
                        // A row without a nickname gets the text "Deleted Player", and a row
                        // without an inDate gets an empty string.
                        elementData.nickname = row.ContainsKey("nickname")
                            ? row["nickname"].ToString()
                            : "Deleted Player";

                        elementData.inDate = row.ContainsKey("inDate") ? row["inDate"].ToString() : string.Empty;
                        // Score and rank are required. A row missing either throws, and the items
                        // parsed before it are still returned.
                        elementData.score = row["score"].ToString();
                        elementData.rank = row["rank"].ToString();
                        
                        playerLeaderboardPastPlayerList.Add(elementData);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError(e.Message);
                }

                // On an exception the list holds only the rows parsed before the failing one.
                return playerLeaderboardPastPlayerList;
            }
        }
    }
}
