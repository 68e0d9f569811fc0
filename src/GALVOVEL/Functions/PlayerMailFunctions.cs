using System;
using System.Collections;
using GALVOVEL.Utils;
using System.Collections.Generic;
using GALVOVEL.LitJson;
using System.Text;
using App.Sessions;

namespace GALVOVEL.Functions
{
    /// <summary>
    /// Singleton wrapper around the mail endpoints. Each call has a blocking overload that returns
    /// the result and a callback overload that sends the same request asynchronously.
    /// </summary>
    public class PlayerMailFunctions : Singleton<PlayerMailFunctions>
    {
        /// <summary>
        /// 요청에 따른 우편의 정보를 갖고 있는 객체 입니다.
        /// content는 우편의 내용, expirationDate 는 우편의 만료일, receiverInDate 는 받는 이의 table row inDate, columnOfItemLocation 은 첨부파일이 위치한 컬럼명, tableOfItemLocation 는 첨부파일이 위치한 테이블명, receiverNickname 은 받는 이의 닉네임, receivedDate 는 우편을 받은 일시, sender 는 발신자, inDate 는 우편의 고유값, senderNickname 는 발신자의 nickname, senderInDate 는 발신자의 칼럼명, sentDate 는 발신 일시, title 은 우편의 제목, item 은 첨부파일 정보를 담는 JSON(최대 길이 제한 없습니다.)
        /// </summary>
        public class GalvovelPlayerMailItem
        {
            /// <summary>
            /// 우편 내용
            /// </summary>
            public string content;
            /// <summary>
            /// 우편 만료일
            /// </summary>
            public string expirationDate;
            /// <summary>
            /// 수신자의 rowIndate
            /// </summary>
            public string receiverInDate;
            /// <summary>
            /// 첨부 아이템 칼럼 명
            /// </summary>
            public string columnOfItemLocation;
            /// <summary>
            /// 첨부 아이템 테이블 명
            /// </summary>
            public string tableOfItemLocation;           
            /// <summary>
            /// 수신자의 닉네임
            /// </summary>
            public string receiverNickname;
            /// <summary>
            /// 우편 수신 시간
            /// </summary>
            public string receivedDate;
            /// <summary>
            /// 발신자 EX) SYSTEM
            /// </summary>
            public string sender;
            /// <summary>
            /// 우편 고유키
            /// </summary>
            public string inDate;
            /// <summary>
            /// 송신자의 닉네임
            /// </summary>
            public string senderNickname;
            /// <summary>
            /// 송신자의 테이블 고유키
            /// </summary>
            public string senderInDate;
            /// <summary>
            /// 우편 발신 시간
            /// </summary>
            public string sentDate;
            /// <summary>
            /// 우편 제목
            /// </summary>
            public string title;
            /// <summary>
            /// 첨부 아이템
            /// </summary>
            public string item;

            public override string ToString()
            {
                StringBuilder sb = new StringBuilder();

                sb.AppendLine("content : " + content);
                sb.AppendLine("expirationDate : " + expirationDate);
                sb.AppendLine("receiverInDate : " + receiverInDate);
                sb.AppendLine("columnOfItemLocation : " + columnOfItemLocation);
                sb.AppendLine("tableOfItemLocation : " + tableOfItemLocation);
                sb.AppendLine("receiverNickname : " + receiverNickname);
                sb.AppendLine("receivedDate : " + receivedDate);
                sb.AppendLine("sender : " + sender);
                sb.AppendLine("inDate : " + inDate);
                sb.AppendLine("senderNickname : " + senderNickname);
                sb.AppendLine("senderInDate : " + senderInDate);
                sb.AppendLine("sentDate : " + sentDate);
                sb.AppendLine("title : " + title);
                sb.AppendLine("item : " + item);

                return sb.ToString();
            }

            /// <summary>
            /// Every field starts as string.Empty. Optional keys missing from the response
            /// therefore leave an empty string rather than null, and ToString never prints null.
            /// </summary>
            public GalvovelPlayerMailItem()
            {
                this.content = string.Empty;
                this.expirationDate = string.Empty;
                this.receiverInDate = string.Empty;
                this.columnOfItemLocation = string.Empty;
                this.tableOfItemLocation = string.Empty;
                this.receiverNickname = string.Empty;
                this.receivedDate = string.Empty;
                this.sender = string.Empty;
                this.inDate = string.Empty;
                this.senderNickname = string.Empty;
                this.senderInDate = string.Empty;
                this.sentDate = string.Empty;
                this.title = string.Empty;
                this.item = string.Empty;
            }
        }
        /// <summary>
        /// GetPlayerMailList의 리턴값을 쉽게 받기위하여 구성된 객체 입니다. GetReturnValueByPlayerMailItemList 메서드를 호출하면 GalvovelPlayerMailItem 리스트를 받을 수 있다.
        /// </summary>
        public class GalvovelPlayerMailReturnObject : GalvovelReturnObject
        {
            /// <summary>
            /// Holds the parsed list. Null means parsing has not run yet, and non-success responses
            /// also leave it null.
            /// </summary>
            private List<GalvovelPlayerMailItem> _playerMailItemList;

            /// <summary>
            /// GalvovelPlayerMailReturnObject JSON객체에서 메일 목록을 뽑아서 리스트로 반환합니다.
            /// </summary>
            /// <returns>
            /// GalvovelPlayerMailItem 리스트를 리턴합니다.
            /// </returns>
            public List<GalvovelPlayerMailItem> GetReturnValueByPlayerMailItemList()
            {
                try
                {
                    // On a non-success response this returns the cached value, which is null if
                    // parsing never ran. Callers must handle null as well as a list. After the
                    // first parse, every call returns the same list instance, so changes made by
                    // one caller are seen by the others.
                    if (!IsSuccess() || _playerMailItemList != null)
                    {
                        return _playerMailItemList;
                    }
                    else
                    {
                        // The list is cached before the loop starts. If an exception stops parsing
                        // partway, the entries added so far stay cached, and later calls return
                        // them without parsing again.
                        _playerMailItemList = new List<GalvovelPlayerMailItem>();
                    }

                    // Each element of postList becomes one GalvovelPlayerMailItem, kept in
                    // response order.
                    foreach (JsonData jsonData in GetReturnValuetoJSON()["postList"])
                    {

                        GalvovelPlayerMailItem playerMailItem = new GalvovelPlayerMailItem();
                        // content, expirationDate, receiverInDate, itemLocation, sender and inDate
                        // are indexed without a presence check. The keys checked with ContainsKey
                        // below fall back to string.Empty when absent.
                        playerMailItem.content = jsonData["content"].ToString();
                        playerMailItem.expirationDate = jsonData["expirationDate"].ToString();
                        playerMailItem.receiverInDate = jsonData["receiverInDate"].ToString();
                        // itemLocation is a nested object whose column and table fields are split
                        // into two separate properties here.
                        playerMailItem.columnOfItemLocation = jsonData["itemLocation"]["column"].ToString();
                        playerMailItem.tableOfItemLocation = jsonData["itemLocation"]["table"].ToString();
                        playerMailItem.receiverNickname = jsonData.ContainsKey("receiverNickname") ? jsonData["receiverNickname"].ToString() : string.Empty;
                        playerMailItem.receivedDate = jsonData.ContainsKey("receivedDate") ? jsonData["receivedDate"].ToString() : string.Empty;
                        playerMailItem.sender = jsonData["sender"].ToString();
                        playerMailItem.inDate = jsonData["inDate"].ToString();
                        playerMailItem.senderNickname = jsonData.ContainsKey("senderNickname") ? jsonData["senderNickname"].ToString() : string.Empty;
                        playerMailItem.senderInDate = jsonData.ContainsKey("senderInDate") ? jsonData["senderInDate"].ToString() : string.Empty;
                        playerMailItem.sentDate = jsonData.ContainsKey("sentDate") ? jsonData["sentDate"].ToString() : string.Empty;
                        playerMailItem.title = jsonData.ContainsKey("title") ? jsonData["title"].ToString() : string.Empty;
                        // item is kept as raw JSON text from ToString, not parsed into objects.
                        playerMailItem.item = jsonData.ContainsKey("item") ? jsonData["item"].ToString() : string.Empty;

                        _playerMailItemList.Add(playerMailItem);
                    }
                }
                catch (Exception e)
                {
                    // Failures are only logged. The caller gets whatever list exists at that
                    // point.
                    Diagnostics2.Logger.Log("GetReturnValueByPlayerMailItemList : " + e.Message);
                }

                return _playerMailItemList;
            }

            public GalvovelPlayerMailReturnObject() : base()
            {
                _playerMailItemList = null;
            }
        }

        public class GalvovelPlayerMailContentListReturnObject : GalvovelReturnObject
        {
            public List<string> GetReturnValueByPlayerMailContentList()
            {
                // Unlike the mail list, this method never returns null. A non-success response or
                // a parsing failure yields an empty list.
                List<string> list = new List<string>();

                try
                {
                    if (IsSuccess())
                    {
                        // This reads postItems from GetFlattenJSON, not GetReturnValuetoJSON. Each
                        // entry is returned as its JSON text.
                        foreach (JsonData jsonData in GetFlattenJSON()["postItems"])
                        {
                            list.Add(jsonData.ToString());
                        }
                    }
                }
                catch (Exception e)
                {
                    Diagnostics2.Logger.Log("GetReturnValueByPlayerMailContentList : " + e.Message);
                }

                return list;
            }
        }

        public class GalvovelPlayerMailContentReturnObject : GalvovelReturnObject
        {
            public string GetReturnValueByPlayerMailContent()
            {
                try
                {
                    if (IsSuccess())
                    {
                        // Only the first postItems entry is used. Any failure reading it is
                        // logged, and string.Empty is returned.
                        return GetFlattenJSON()["postItems"][0].ToString();
                    }
                }
                catch (Exception e)
                {
                    Diagnostics2.Logger.Log("GetReturnValueByPlayerMailContent : " + e.Message);
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// 클라이언트에서 사용자가 우편을 수신할 경우 호출할 수 있는 함수입니다.
        /// 클라이언트에서 Post 방식의 요청을 서버에 전달 했을 경우, 데이터베이스에 인자값이 저장되며, 결과값으로 결과값 JSON 포맷이 반환됩니다.바인딩에 실패할 경우 Galvovel 서버에서 Exception 정보를 포함한 Response를 전달합니다.
        /// </summary>
        /// <param name="mailInDate"></param>
        /// <returns></returns>
        public GalvovelReturnObject DeleteMail(string mailInDate)
        {
            // mailInDate is the mail's unique inDate, as found in GalvovelPlayerMailItem.inDate.
            return Galvovel.GetNetworkManager().SendRequest<GalvovelReturnObject>(RequestFactories.RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.DeleteMail, mailInDate), true);
        }
        /// <summary>
        ///  클라이언트에서 사용자가 우편을 수신할 경우 호출할 수 있는 함수입니다.
        /// 클라이언트에서 Post 방식의 요청을 서버에 전달 했을 경우, 데이터베이스에 인자값이 저장되며, 결과값으로 결과값 JSON 포맷이 반환됩니다.바인딩에 실패할 경우 Galvovel 서버에서 Exception 정보를 포함한 Response를 전달합니다.
        /// </summary>
        /// <param name="mailInDate"></param>
        /// <param name="galvovelCallback"></param>
        public void DeleteMail(string mailInDate, Galvovel.GalvovelCallback<GalvovelReturnObject> galvovelCallback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync<GalvovelReturnObject>(RequestFactories.RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.DeleteMail, mailInDate), galvovelCallback, true);
        }
        /// <summary>
        /// 우편을 조회할 수 있는 API입니다.
        /// </summary>
        /// <param name="limit"></param>
        /// <returns></returns>
        public GalvovelPlayerMailReturnObject GetPlayerMailList(int limit)
        {
            // limit is passed to the request builder unchanged. No range check happens here.
            return Galvovel.GetNetworkManager().SendRequest<GalvovelPlayerMailReturnObject>(RequestFactories.RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetPlayerMailList, limit), true);
        }
        /// <summary>
        /// 우편을 조회할 수 있는 API입니다.
        /// </summary>
        /// <param name="limit"></param>
        /// <param name="galvovelCallback"></param>
        public void GetPlayerMailList(int limit, Galvovel.GalvovelCallback<GalvovelPlayerMailReturnObject> galvovelCallback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync<GalvovelPlayerMailReturnObject>(RequestFactories.RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetPlayerMailList, limit), galvovelCallback, true);
        }
        /// <summary>
        /// 우편을 조회할 수 있는 API입니다.
        /// </summary>
        /// <returns></returns>
        public GalvovelPlayerMailReturnObject GetPlayerMailList()
        {
            // Both no-limit overloads use a fixed limit of 10.
            return GetPlayerMailList(10);
        }
        /// <summary>
        /// 우편을 조회할 수 있는 API입니다.
        /// </summary>
        /// <param name="galvovelCallback"></param>
        public void GetPlayerMailList(Galvovel.GalvovelCallback<GalvovelPlayerMailReturnObject> galvovelCallback)
        {
            GetPlayerMailList(10, galvovelCallback);
        }
        /// <summary>
        /// postType is always "user" here. This request goes through CreateTypedRequest, not
        /// CreateAuthenticatedRequest like the delete and list calls.
        /// </summary>
        private Messages.ApiRequest CreateReadAllRequest()
        {
            SessionKey serverEndPoint = ApiRoutes.ApiEndpoints.ReadAllPlayerMail;

            Param param = new Param();
            param.Add("postType", "user");

            return RequestFactories.RequestBuilder.CreateTypedRequest<SortedList>(serverEndPoint, param.GetValue(), null);
        }

        /// <summary>
        /// 서버로 부터 bulk(모두한번에) read와 관련된  PlayerMail 를 읽어오거나 쓸수 있습니다.
        /// </summary>
        /// <returns></returns>
        public GalvovelPlayerMailContentListReturnObject ReadAllPlayerMail()
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelPlayerMailContentListReturnObject>(CreateReadAllRequest(), true);
        }

        /// <summary>
        /// 서버로 부터 bulk(모두한번에) read와 관련된  PlayerMail 를 읽어오거나 쓸수 있습니다.
        /// </summary>
        /// <param name="galvovelCallback"></param>
        public void ReadAllPlayerMail(Galvovel.GalvovelCallback<GalvovelPlayerMailContentListReturnObject> galvovelCallback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync<GalvovelPlayerMailContentListReturnObject>(CreateReadAllRequest(), galvovelCallback, true);
        }

        /// <summary>
        /// Shares postType "user" with the read-all request and adds the single mail's key.
        /// </summary>
        private Messages.ApiRequest CreateReadRequest(string postInDate)
        {
            SessionKey serverEndPoint = ApiRoutes.ApiEndpoints.ReadPlayerMail;
            Param param = new Param();
            param.Add("postType", "user");
            // The server field is named postInDate. The public methods pass their mailInDate
            // argument into it.
            param.Add("postInDate", postInDate);

            return RequestFactories.RequestBuilder.CreateTypedRequest<SortedList>(serverEndPoint, param.GetValue(), null);
        }

        /// <summary>
        /// 서버로 부터 read와 관련된  PlayerMail 를 읽어오거나 쓸수 있습니다.
        /// </summary>
        /// <param name="mailInDate"></param>
        /// <returns></returns>
        public GalvovelPlayerMailContentReturnObject ReadPlayerMail(string mailInDate)
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelPlayerMailContentReturnObject>(CreateReadRequest(mailInDate), true);
        }

        /// <summary>
        /// 서버로 부터 read와 관련된  PlayerMail 를 읽어오거나 쓸수 있습니다.
        /// </summary>
        /// <param name="mailInDate"></param>
        /// <param name="galvovelCallback"></param>
        public void ReadPlayerMail(string mailInDate, Galvovel.GalvovelCallback<GalvovelPlayerMailContentReturnObject> galvovelCallback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync<GalvovelPlayerMailContentReturnObject>(CreateReadRequest(mailInDate), galvovelCallback, true);
        }

        /// <summary>
        /// All six arguments are strings, so swapping two of them still compiles and sends wrong
        /// data. The order must match the callers in SendMail.
        /// </summary>
        private Messages.ApiRequest CreateSendRequest(string receiverInDate, string title, string content, string table, string inDate, string column)
        {
            SessionKey serverEndPoint = ApiRoutes.ApiEndpoints.SendMail;
            Param param = new Param();

            param.Add("receiverInDate", receiverInDate);
            param.Add("title", title);
            param.Add("content", content);
            param.Add("table", table);
            // inDate here is the row inDate of the attached item, not a mail key.
            param.Add("inDate", inDate);
            param.Add("column", column);

            return RequestFactories.RequestBuilder.CreateTypedRequest<SortedList>(serverEndPoint, param.GetValue(), null);
        }

        /// <summary>
        /// 서버로 부터 send와 관련된  PlayerMail 를 읽어오거나 쓸수 있습니다.
        /// </summary>
        public GalvovelReturnObject SendMail(string playerInDate, string title, string content, string tableName, string rowInDate, string column)
        {
            // Parameter names are renamed on the way to the server: playerInDate becomes
            // receiverInDate, tableName becomes table, and rowInDate becomes inDate.
            return Galvovel.GetNetworkManager().SendRequest<GalvovelReturnObject>(CreateSendRequest(playerInDate, title, content, tableName, rowInDate, column), true);
        }

        /// <summary>
        /// 서버로 부터 send와 관련된  PlayerMail 를 읽어오거나 쓸수 있습니다.
        /// </summary>
        public void SendMail(string playerInDate, string title, string content, string tableName, string rowInDate, string column, Galvovel.GalvovelCallback<GalvovelReturnObject> galvovelCallback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync<GalvovelReturnObject>(CreateSendRequest(playerInDate, title, content, tableName, rowInDate, column), galvovelCallback, true);
        }
    }
}
