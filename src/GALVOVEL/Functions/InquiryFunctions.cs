/*
 * Builds customer inquiry requests, sends them through the network manager and reads the responses
 * into typed return objects. Each query comes in two forms: one that blocks and returns its
 * result, and one that passes the same authenticated request to SendRequestAsync and delivers the
 * result through a callback. The return-object classes pull fields out of the response JSON only
 * when asked, and the inquiry list and form string are cached after the first read. Sending an
 * inquiry maps the enum to a label and packs type, title and content into a body. If building that
 * request throws, an error request is returned in its place.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using GALVOVEL.LitJson;
using GALVOVEL.Utils;

// ReSharper disable once CheckNamespace
namespace GALVOVEL.Functions
{
    /// <summary>
    /// Each member is turned into a fixed server label in GetSendInquiryRequestObject; a member
    /// added here without a matching case there is sent with an empty type.
    /// </summary>
    public enum InquiryType
    {
        Account,
        Payment,
        Restore,
        GameQuestion,
        Report,
        SetupOrExecute,
        Bug,
        Event,
        Suggestions,
        Etc
    }

    /// <summary>
    /// Keeps no state of its own; every method builds a request and hands it to
    /// Galvovel.GetNetworkManager().
    /// </summary>
    public class InquiryFunctions : Singleton<InquiryFunctions>
    {
        public InquiryFunctions()
        {
            
        }

        /// <summary>
        /// 인게임에서 불러오는 1:1게시물 검색시 나오는 리턴값입니다
        /// </summary>
        public class GalvovelMyInquiryReturnObject : GalvovelReturnObject
        {
            /// <summary>
            /// Null until the first call on a successful response, then reused by every later call.
            /// </summary>
            private List<GalvovelInquiryItem> _returnValueByInquiryItemList;

            /// <summary>
            /// JsonData를 InquiryItem으로 캐스팅후 반환합니다.
            /// </summary>
            public List<GalvovelInquiryItem> GetReturnValueByInquiryItemList()
            {
                // On a failed response this returns the field as it stands, which is null because
                // the list is only built on success. Otherwise the list is built once from Rows():
                // one item per row, six keys always read and two optional. If an exception occurs,
                // it is logged and the items read so far are returned. That partial list stays
                // cached, so later calls do not parse again.
                try
                {
                    if (IsSuccess() == false)
                    {
                        return _returnValueByInquiryItemList;
                    }
                    if (_returnValueByInquiryItemList != null)
                    {
                        return _returnValueByInquiryItemList;
                    }
                    // The list is assigned before the loop, so any rows added before an exception
                    // stay in the cached result.
                    _returnValueByInquiryItemList = new List<GalvovelInquiryItem>();

                    var jsonData = Rows();
                    for (var i = 0; i < jsonData.Count; i++)
                    {
                        var inquiryItem = new GalvovelInquiryItem();

                        // These six keys are read without a presence check, unlike answerDate and
                        // answer below.
                        inquiryItem.content = jsonData[i]["content"].ToString();
                        inquiryItem.flag = jsonData[i]["flag"].ToString();
                        inquiryItem.nickname = jsonData[i]["nickname"].ToString();
                        inquiryItem.inDate = jsonData[i]["inDate"].ToString();
                        inquiryItem.title = jsonData[i]["title"].ToString();
                        inquiryItem.type = jsonData[i]["type"].ToString();

                        // Unanswered inquiries may lack these keys; the fields then keep the
                        // string.Empty set by the constructor.
                        if (jsonData[i].ContainsKey("answerDate"))
                            inquiryItem.answerDate = jsonData[i]["answerDate"].ToString();
                        if (jsonData[i].ContainsKey("answer"))
                            inquiryItem.answer = jsonData[i]["answer"].ToString();

                        _returnValueByInquiryItemList.Add(inquiryItem);

                    }
                }
                catch (System.Exception e)
                {
                    Diagnostics2.Logger.LogError("GetDefaultFormByString : " + e.Message);
                }
                return _returnValueByInquiryItemList;
            }
        }

        /// <summary>
        /// 1:1게시물 하나의 변수를 나타낸 객체입니다.
        /// </summary>
        public class GalvovelInquiryItem
        {
            public string answerDate;
            public string content;
            public string flag;
            public string nickname;
            public string inDate;
            public string answer;
            public string title;
            public string type;

            /// <summary>
            /// Every field starts as string.Empty, so an optional key that is absent leaves ""
            /// rather than null.
            /// </summary>
            public GalvovelInquiryItem()
            {
                answerDate = string.Empty;
                content = string.Empty;
                flag = string.Empty;
                nickname = string.Empty;
                inDate = string.Empty;
                answer = string.Empty;
                title = string.Empty;
                type = string.Empty;
            }

            /// <summary>
            /// Produces eight lines, one "name : value" pair per field, in declaration order.
            /// </summary>
            public override string ToString()
            {
                var sb = new StringBuilder();
                sb.AppendLine("answerDate : " + answerDate);
                sb.AppendLine("content : " + content);
                sb.AppendLine("flag : " + flag);
                sb.AppendLine("nickname : " + nickname);
                sb.AppendLine("inDate : " + inDate);
                sb.AppendLine("answer : " + answer);
                sb.AppendLine("title : " + title);
                sb.AppendLine("type : " + type);
                return sb.ToString();
            }
        }

        /// <summary>
        /// 웹 1:1 문의 가능한 url을 반환합니다.
        /// </summary>
        public GalvovelDefaultInquiryFormReturnObject GetDefaultInquiryForm()
        {
            // Sends an authenticated request with no route arguments (null) and returns the typed
            // result once the call completes.
            return Galvovel.GetNetworkManager().SendRequest<GalvovelDefaultInquiryFormReturnObject>(
                RequestFactories.RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetDefaultInquiryForm, null), true);
        }
        
        /// <summary>
        /// 웹 1:1 문의 가능한 url을 비동기로 반환합니다.
        /// </summary>
        public void GetDefaultInquiryForm(Galvovel.GalvovelCallback<GalvovelDefaultInquiryFormReturnObject> callback)
        {
            // Same request as the blocking overload; the result reaches the caller only through
            // the callback.
            Galvovel.GetNetworkManager().SendRequestAsync(
                RequestFactories.RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetDefaultInquiryForm, null),
                callback, true);
        }

        public class GalvovelDefaultInquiryFormReturnObject : GalvovelReturnObject
        {
            /// <summary>
            /// An empty string here means the value has not been read yet.
            /// </summary>
            private string _defaultFormByString;

            public GalvovelDefaultInquiryFormReturnObject()
            {
                _defaultFormByString = string.Empty;
            }
            
            /// <summary>
            /// Returns string.Empty for a failed response or a parse exception; the exception is
            /// also logged. Otherwise it reads the "form" key once and keeps it for later calls.
            /// </summary>
            public string GetDefaultFormByString()
            {
                if (IsSuccess() == false)
                {
                    return string.Empty;
                }

                // Because empty doubles as "not loaded", an empty "form" value is never treated as
                // cached and is read again on every call.
                if (string.IsNullOrEmpty(_defaultFormByString) == false)
                {
                    return _defaultFormByString;
                }

                try
                {
                    _defaultFormByString = GetReturnValuetoJSON()["form"].ToString();
                    return _defaultFormByString;
                }
                catch (System.Exception e)
                {
                    Diagnostics2.Logger.LogError("GetDefaultFormByString : " + e.Message);
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// 유저가 로그인 후 웹 1:1 문의 가능한 toke을 반환합니다. 
        /// </summary>
        public GalvovelInquiryCodeReturnObject GetInquiryCodeForWebview()
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelInquiryCodeReturnObject>(
                RequestFactories.RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetInquiryCodeForWebview, null), true);
        }
        
        /// <summary>
        /// 유저가 로그인 후 웹 1:1 문의 가능한 toke을 비동기로 반환합니다.
        /// </summary>
        public void GetInquiryCodeForWebview(Galvovel.GalvovelCallback<GalvovelInquiryCodeReturnObject> callback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync(
                RequestFactories.RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetInquiryCodeForWebview, null),
                callback, true);
        }

        /// <summary>
        /// Unlike the form object, nothing is cached; each call reads "authorize" from the response
        /// again.
        /// </summary>
        public class GalvovelInquiryCodeReturnObject : GalvovelReturnObject
        {
            /// <summary>
            /// 웹 1:1 문의 가능한 toke을 string 형태로 반환합니다.
            /// </summary>
            public string GetAuthorizeByString()
            {
                // Callers get string.Empty both for a failed response and when reading the key
                // throws, so the two cases look the same.
                if (IsSuccess() == false)
                {
                    return string.Empty;
                }

                try
                {
                    return GetReturnValuetoJSON()["authorize"].ToString();
                }
                catch (System.Exception e)
                {
                    Diagnostics2.Logger.LogError("GetAuthorizeByString : " + e.Message);
                }

                return string.Empty;
            }
        }


        /// <summary>
        /// 1:1문의 보낸 항목들을 조회합니다.
        /// </summary>
        public GalvovelMyInquiryReturnObject GetMyInquiryList()
        {
            // Gets the first page of the player's inquiries; Galvovel.PlayerInDate is the only
            // route argument.
            return Galvovel.GetNetworkManager().SendRequest<GalvovelMyInquiryReturnObject>(
                RequestFactories.RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetMyInquiryList,
                    new object[] { Galvovel.PlayerInDate }), true);
        }

        /// <summary>
        /// 1:1문의 보낸 항목들을 비동기 방식으로 조회합니다.
        /// </summary>
        public void GetMyInquiryList(Galvovel.GalvovelCallback<GalvovelMyInquiryReturnObject> callback)
        {
            // Callback form of the first-page request, with the same single route argument.
            Galvovel.GetNetworkManager().SendRequestAsync(
                RequestFactories.RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetMyInquiryList,
                    new object[] { Galvovel.PlayerInDate }),
                callback, true);
        }

        /// <summary>
        /// 1:1문의 보낸 항목들을 더 가져올 수 있도록 firstKey를 매개변수로 받는 함수입니다.
        /// </summary>
        public GalvovelMyInquiryReturnObject GetMyInquiryList(string firstKey)
        {
            // Uses the ByFirstKey endpoint, passing firstKey unchanged as a second route argument
            // after PlayerInDate.
            return Galvovel.GetNetworkManager().SendRequest<GalvovelMyInquiryReturnObject>(
                RequestFactories.RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetMyInquiryListByFirstKey,
                    new object[] { Galvovel.PlayerInDate, firstKey }), true);
        }

        /// <summary>
        /// 1:1문의 보낸 항목들을 비동기 방식으로 더 가져올 수 있도록 firstKey를 매개변수로 받는 함수입니다.
        /// </summary>
        public void GetMyInquiryList(string firstKey, Galvovel.GalvovelCallback<GalvovelMyInquiryReturnObject> callback)
        {
            // Callback form of the firstKey request; the route arguments are in the same order,
            // PlayerInDate then firstKey.
            Galvovel.GetNetworkManager().SendRequestAsync(
                RequestFactories.RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetMyInquiryListByFirstKey,
                    new object[] { Galvovel.PlayerInDate, firstKey }),
                callback, true);
        }

        /// <summary>
        /// 문의 유형, 제목, 내용을 입력으로 받아서 ReturnObject를 반환합니다.
        /// </summary>
        public GalvovelReturnObject SendInquiry(InquiryType inquiryType, string title, string content)
        {
            // The request comes from GetSendInquiryRequestObject. If building it failed, that
            // helper returns an error request, and this line still sends it.
            return Galvovel.GetNetworkManager().SendRequest<GalvovelReturnObject>(
                GetSendInquiryRequestObject(inquiryType, title, content), true);
        }
        
        /// <summary>
        /// 문의 유형, 제목, 내용을 입력으로 받아서 Callback을 반환합니다.
        /// </summary>
        public void SendInquiry(InquiryType inquiryType, string title, string content,
            Galvovel.GalvovelCallback<GalvovelReturnObject> callback)
        {
            // Callback form of SendInquiry; it uses the same request helper, so build failures
            // also arrive as an error request.
            Galvovel.GetNetworkManager().SendRequestAsync(
                GetSendInquiryRequestObject(inquiryType, title, content),
                callback, true);
        }

        /// <summary>
        /// Turns the enum into a label and builds the body. Any exception becomes a 400 error
        /// request rather than escaping to the caller.
        /// </summary>
        private Messages.ApiRequest GetSendInquiryRequestObject(
            InquiryType inquiryType, string title, string content)
        {
            var uri = ApiRoutes.ApiEndpoints.SendInquiry;
            try
            {
                //문의유형
                var type = string.Empty;

                // The switch has no default, so a value outside the defined members, for example
                // (InquiryType)42, leaves type as string.Empty and sends it.
                switch (inquiryType)
                {
                    case InquiryType.Account:
                        type = "계정";
                        break;
                    case InquiryType.Payment:
                        type = "결제";
                        break;
                    case InquiryType.Restore:
                        type = "복구";
                        break;
                    case InquiryType.GameQuestion:
                        type = "게임문의";
                        break;
                    case InquiryType.Report:
                        type = "신고";
                        break;
                    case InquiryType.SetupOrExecute:
                        type = "설치/실행";
                        break;
                    case InquiryType.Bug:
                        type = "버그";
                        break;
                    case InquiryType.Event:
                        type = "이벤트";
                        break;
                    case InquiryType.Suggestions:
                        type = "건의사항";
                        break;
                    case InquiryType.Etc:
                        type = "기타";
                        break;
                }

                // The three fields go into a Param. Its GetValue() result becomes the body of a
                // SortedList-typed request, with PlayerInDate as the route argument.
                var param = new Param();
                param.Add("type", type);
                param.Add("title", title);
                param.Add("content", content);

                return RequestFactories.RequestBuilder.CreateTypedRequest<SortedList>(uri, param.GetValue(),
                    new object[] { Galvovel.PlayerInDate });
            }
            catch (System.Exception e)
            {
                // Wraps the exception message in a request with status 400 and
                // "BadRequestException". Callers send it like any other request instead of
                // catching an exception.
                return RequestFactories.RequestBuilder.CreateErrorRequest(uri, 400,
                    "BadRequestException", e.Message);
            }
        }
    }
}
