/*
 * Exposes the direct-message operations as paired methods: one takes a callback and calls
 * SendRequestAsync, the other blocks on SendRequest and returns a typed result. Get, list and
 * delete calls build an authenticated request from an endpoint and its route arguments. Sending
 * goes through CreateSendMessageRequest, which puts the receiver and content into a request body.
 * The typed results parse their JSON into GalvovelDirectMessageItem only when first read, and each
 * result instance keeps what it parsed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using GALVOVEL.LitJson;
using GALVOVEL.Utils;
using static GALVOVEL.Galvovel;
using UnityEngine;

namespace GALVOVEL.Functions
{
    /// <summary>
    /// Holds no state of its own; every method builds a fresh request and hands it to the network
    /// manager.
    /// </summary>
    public class DirectMessageFunctions : Singleton<DirectMessageFunctions>
    {
        #region Class 개체 선언

        /// <summary>
        /// Represents one message row; all of its fields come from the JsonData constructor below.
        /// </summary>
        public class GalvovelDirectMessageItem
        {
            // 수신자
            public string receiver;

            // 발신자
            public string sender;

            // 내용
            public string content;

            // 게시물 ID
            public string inDate;

            // 발신자 닉네임
            public string senderNickname;

            // 읽음 여부
            public bool isRead;

            // 수신자 닉네임
            public string receiverNickname;

            // 수신자 삭제 여부
            public bool isReceiverDelete;

            // 발신자 삭제 여부
            public bool isSenderDelete;


            /// <summary>
            /// Writes one "name : value" line per field in declaration order; meant for logging a
            /// message.
            /// </summary>
            public override string ToString()
            {
                var sb = new StringBuilder();

                sb.AppendLine("receiver : " + receiver);
                sb.AppendLine("sender : " + sender);
                sb.AppendLine("content : " + content);
                sb.AppendLine("inDate : " + inDate);
                sb.AppendLine("senderNickname : " + senderNickname);
                sb.AppendLine("isRead : " + isRead);
                sb.AppendLine("receiverNickname : " + receiverNickname);
                sb.AppendLine("isReceiverDelete : " + isReceiverDelete);
                sb.AppendLine("isSenderDelete : " + isSenderDelete);

                return sb.ToString();
            }

            /// <summary>
            /// Reads nine keys directly, so a row without one of them makes this constructor throw.
            /// Each boolean goes through bool.Parse, which accepts "true" or "false" in any letter
            /// case and throws FormatException on anything else. The constructor does not catch, so
            /// the return objects below do the logging.
            /// </summary>
            public GalvovelDirectMessageItem(JsonData jsonData)
            {
                receiver = jsonData["receiver"].ToString();
                sender = jsonData["sender"].ToString();
                content = jsonData["content"].ToString();
                inDate = jsonData["inDate"].ToString();
                senderNickname = jsonData["senderNickname"].ToString();
                isRead = bool.Parse(jsonData["isRead"].ToString());
                receiverNickname = jsonData["receiverNickname"].ToString();
                isReceiverDelete = bool.Parse(jsonData["isReceiverDelete"].ToString());
                isSenderDelete = bool.Parse(jsonData["isSenderDelete"].ToString());
            }
        }

        /// <summary>
        /// Result of a single-message lookup; the parsed item is built on the first
        /// GetReturnValueByDirectMessage call and reused after that.
        /// </summary>
        public class GalvovelDirectMessageReturnObject : GalvovelReturnObject
        {
            private GalvovelDirectMessageItem _directMessage;

            /// <summary>
            /// Returns null when the response failed or when parsing threw. Otherwise it returns
            /// the same cached item on every call.
            /// </summary>
            public GalvovelDirectMessageItem GetReturnValueByDirectMessage()
            {
                try
                {
                    // On a failed response the field stays null, so each call checks IsSuccess
                    // again instead of caching a failure.
                    if (!IsSuccess() || _directMessage != null)
                    {
                        return _directMessage;
                    }

                    // The message is read from "row" in the flattened JSON. If that key or any
                    // field is missing, the exception is logged and the field stays null.
                    _directMessage = new GalvovelDirectMessageItem(GetFlattenJSON()["row"]);
                }
                catch (Exception exception)
                {
                    // Only the exception message is logged; the caller sees nothing but the null
                    // return.
                    Diagnostics2.Logger.LogError(exception.Message);
                }

                return _directMessage;
            }

            public GalvovelDirectMessageReturnObject()
            {
                _directMessage = null;
            }
        }

        /// <summary>
        /// Result of a list request; it handles both a response with a single "row" and one with
        /// many rows.
        /// </summary>
        public class GalvovelDirectMessageListReturnObject : GalvovelReturnObject
        {
            private List<GalvovelDirectMessageItem> _directMessageItemList;

            /// <summary>
            /// There are three outcomes on success: a one-item list when the response has "row",
            /// one item per flattened row, or an empty list when FlattenRows gives null. A failed
            /// response returns null, so callers can tell a failure apart from an empty inbox.
            /// </summary>
            public List<GalvovelDirectMessageItem> GetReturnValueByDirectMessageList()
            {
                try
                {
                    if (!IsSuccess() || _directMessageItemList != null)
                    {
                        return _directMessageItemList;
                    }

                    // The list is assigned before any row is parsed. If a row throws part-way,
                    // later calls return this same list with the rows added up to that point, and
                    // parsing is not tried again.
                    _directMessageItemList = new List<GalvovelDirectMessageItem>();

                    // Checks the raw return JSON for "row" but reads the row from the flattened
                    // JSON. For example, a lookup with one message gives a list of count 1.
                    if (GetReturnValuetoJSON().ContainsKey("row"))
                    {
                        _directMessageItemList.Add(new GalvovelDirectMessageItem(GetFlattenJSON()["row"]));
                        return _directMessageItemList;
                    }

                    var jsonRows = FlattenRows();
                    // A null result here is treated as "no messages", so the list stays empty
                    // rather than null.
                    if (null == jsonRows)
                    {
                        return _directMessageItemList;
                    }

                    // Rows are added in the order FlattenRows returns them; no sorting is done.
                    for (var i = 0; i < jsonRows.Count; i++)
                    {
                        _directMessageItemList.Add(new GalvovelDirectMessageItem(jsonRows[i]));
                    }
                }
                catch (Exception exception)
                {
                    // The prefix names the operation in the log, since only the exception message
                    // follows it.
                    Diagnostics2.Logger.LogError("GetReturnValueByDirectMessageItemList : " + exception.Message);
                }

                return _directMessageItemList;
            }

            public GalvovelDirectMessageListReturnObject()
            {
                _directMessageItemList = null;
            }
        }

        #endregion


        /// <summary>
        /// 받은 쪽지를 삭제합니다.
        /// </summary>
        /// <param name="messageInDate">쪽지 inDate</param>
        public void DeleteReceivedMessage(string messageInDate, GalvovelCallback<GalvovelReturnObject> callback)
        {
            // The message inDate is the only route argument; CreateAuthenticatedRequest fills it
            // into the DeleteReceivedMessage endpoint.
            Galvovel.GetNetworkManager().SendRequestAsync(RequestFactories.RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.DeleteReceivedMessage, new object[] { messageInDate }), callback, true);
        }

        /// <summary>
        /// 받은 쪽지를 삭제합니다.
        /// </summary>
        /// <param name="messageInDate">쪽지 inDate</param>
        public GalvovelReturnObject DeleteReceivedMessage(string messageInDate)
        {
            // Blocking version of the call above: it sends the same request and returns the plain
            // result without parsing any message.
            return Galvovel.GetNetworkManager().SendRequest<GalvovelReturnObject>(RequestFactories.RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.DeleteReceivedMessage, new object[] { messageInDate }), true);
        }

        /// <summary>
        /// 보낸 쪽지를 삭제합니다.
        /// </summary>
        /// <param name="messageInDate">쪽지 inDate</param>
        public void DeleteSentMessage(string messageInDate, GalvovelCallback<GalvovelReturnObject> callback)
        {
            // Same as DeleteReceivedMessage but against the DeleteSentMessage endpoint; the
            // argument is the sent message's inDate.
            Galvovel.GetNetworkManager().SendRequestAsync(RequestFactories.RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.DeleteSentMessage, new object[] { messageInDate }), callback, true);
        }

        /// <summary>
        /// 보낸 쪽지를 삭제합니다.
        /// </summary>
        /// <param name="messageInDate">쪽지 inDate</param>
        public GalvovelReturnObject DeleteSentMessage(string messageInDate)
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelReturnObject>(RequestFactories.RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.DeleteSentMessage, new object[] { messageInDate }), true);
        }

        /// <summary>
        /// 특정 쪽지 하나를 받습니다.
        /// </summary>
        /// <param name="messageInDate">쪽지 inDate</param>
        public void GetReceivedMessage(string messageInDate, GalvovelCallback<GalvovelDirectMessageReturnObject> callback)
        {
            // The callback gets a GalvovelDirectMessageReturnObject; the caller reads the message
            // with GetReturnValueByDirectMessage.
            Galvovel.GetNetworkManager().SendRequestAsync(RequestFactories.RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetReceivedMessage, new object[] { messageInDate }), callback, true);
        }

        /// <summary>
        /// 특정 쪽지 하나를 받습니다.
        /// </summary>
        /// <param name="messageInDate">쪽지 inDate</param>
        public GalvovelDirectMessageReturnObject GetReceivedMessage(string messageInDate)
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelDirectMessageReturnObject>(RequestFactories.RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetReceivedMessage, new object[] { messageInDate }), true);
        }

        /// <summary>
        /// 전체 받은 쪽지 리스트를 받습니다.
        /// </summary>
        public void GetReceivedMessageList(GalvovelCallback<GalvovelDirectMessageListReturnObject> callback)
        {
            // A null argument array is passed because the whole received list takes no route
            // argument.
            Galvovel.GetNetworkManager().SendRequestAsync(RequestFactories.RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetReceivedMessageList, null), callback, true);
        }

        /// <summary>
        /// 전체 받은 쪽지 리스트를 받습니다.
        /// </summary>
        public GalvovelDirectMessageListReturnObject GetReceivedMessageList()
        {
            // The returned object has not parsed anything yet; rows are turned into items on the
            // first GetReturnValueByDirectMessageList call.
            return Galvovel.GetNetworkManager().SendRequest<GalvovelDirectMessageListReturnObject>(RequestFactories.RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetReceivedMessageList, null), true);
        }

        /// <summary>
        /// 보낸 쪽지 하나를 받습니다.
        /// </summary>
        /// <param name="messageInDate">쪽지 inDate</param>
        public void GetSentMessage(string messageInDate, GalvovelCallback<GalvovelDirectMessageReturnObject> callback)
        {
            // Same as GetReceivedMessage but uses the GetSentMessage endpoint, so the inDate must
            // belong to a message the player sent.
            Galvovel.GetNetworkManager().SendRequestAsync(RequestFactories.RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetSentMessage, new object[] { messageInDate }), callback, true);
        }

        /// <summary>
        /// 보낸 쪽지 하나를 받습니다.
        /// </summary>
        /// <param name="messageInDate">쪽지 inDate</param>
        public GalvovelDirectMessageReturnObject GetSentMessage(string messageInDate)
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelDirectMessageReturnObject>(RequestFactories.RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetSentMessage, new object[] { messageInDate }), true);
        }


        /// <summary>
        /// 전체 보낸 쪽지 리스트를 받습니다.
        /// </summary>
        public void GetSentMessageList(GalvovelCallback<GalvovelDirectMessageListReturnObject> callback)
        {
            // Takes no argument, like the received list; the result holds every sent message the
            // response includes.
            Galvovel.GetNetworkManager().SendRequestAsync(RequestFactories.RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetSentMessageList, null), callback, true);
        }

        /// <summary>
        /// 전체 보낸 쪽지 리스트를 받습니다.
        /// </summary>
        public GalvovelDirectMessageListReturnObject GetSentMessageList()
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelDirectMessageListReturnObject>(RequestFactories.RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetSentMessageList, null), true);
        }

        /// <summary>
        /// 내부 사용(receiverInDate, content) 파라미터 생성
        /// </summary>
        /// <param name="playerInDate">플레이어의 inDate</param>
        /// <param name="content">내용</param>
        private Messages.ApiRequest CreateSendMessageRequest(string playerInDate, string content)
        {
            // The endpoint is taken before the try so the catch can still name it in the error
            // request.
            var endpoint = ApiRoutes.ApiEndpoints.SendMessage;

            try
            {
                // The receiver inDate and content go into a Param body under the keys
                // "receiverInDate" and "content", not into the route.
                var param = new Param();
                param.Add("receiverInDate", playerInDate);
                param.Add("content", content);

                // The body is passed as a SortedList with a null third argument, unlike the other
                // methods, which use CreateAuthenticatedRequest with route arguments.
                return RequestFactories.RequestBuilder.CreateTypedRequest<SortedList>(endpoint, param.GetValue(), null);
            }
            catch (Exception exception)
            {
                // A failure while building the body becomes an error request with status 400 and
                // "BadRequestException" instead of an exception. Both SendMessage overloads
                // therefore always get a request object to hand to the network manager.
                return RequestFactories.RequestBuilder.CreateErrorRequest(endpoint, 400, "BadRequestException", exception.Message);
            }
        }

        /// <summary>
        /// 특정 대상에게 쪽지를 보냅니다.
        /// </summary>
        /// <param name="playerInDate">대상 플레이어의 inDate</param>
        /// <param name="content">내용</param>
        public void SendMessage(string playerInDate, string content, GalvovelCallback<GalvovelReturnObject> callback)
        {
            // Shares CreateSendMessageRequest with the blocking overload, so both send the same
            // body for the same input.
            Galvovel.GetNetworkManager().SendRequestAsync(CreateSendMessageRequest(playerInDate, content), callback, true);
        }

        /// <summary>
        /// 특정 대상에게 쪽지를 보냅니다.
        /// </summary>
        /// <param name="playerInDate">대상 플레이어의 inDate</param>
        /// <param name="content">내용</param>
        public GalvovelReturnObject SendMessage(string playerInDate, string content)
        {
            // The result is a plain GalvovelReturnObject; the sent message is not parsed into a
            // GalvovelDirectMessageItem here.
            return Galvovel.GetNetworkManager().SendRequest<GalvovelReturnObject>(CreateSendMessageRequest(playerInDate, content), true);
        }
    }
}
