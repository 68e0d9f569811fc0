using System;
using System.Collections.Generic;
using System.Text;
using GALVOVEL.LitJson;
using GALVOVEL.Utils;
using static GALVOVEL.Galvovel;

namespace GALVOVEL.Functions
{
    public class EventFunctions : Singleton<EventFunctions>
    {
        public class GalvovelEventItem
        {
            public string uuid;
            public string content;
            public string contentImageKey;
            public string popUpImageKey;
            public DateTime postingDate;
            public DateTime startDate;
            public DateTime endDate;
            public string inDate;
            public string linkUrl;
            public string author;
            public bool isPublic;
            public string linkButtonName;
            public string title;

            public override string ToString()
            {
                var sb = new StringBuilder();

                sb.AppendLine("uuid : " + uuid);
                sb.AppendLine("content : " + content);
                sb.AppendLine("contentImageKey : " + contentImageKey);
                sb.AppendLine("popUpImageKey : " + popUpImageKey);
                sb.AppendLine("postingDate : " + postingDate);
                sb.AppendLine("startDate : " + startDate);
                sb.AppendLine("endDate : " + endDate);
                sb.AppendLine("inDate : " + inDate);
                sb.AppendLine("linkUrl : " + linkUrl);
                sb.AppendLine("author : " + author);
                sb.AppendLine("isPublic : " + isPublic);
                sb.AppendLine("linkButtonName : " + linkButtonName);
                sb.AppendLine("title : " + title);

                return sb.ToString();
            }
        }

        public class GalvovelEventReturnObject : GalvovelReturnObject
        {
            private List<GalvovelEventItem> _eventList;

            public List<GalvovelEventItem> GetReturnValueByEventList()
            {
                try
                {
                    if (!IsSuccess() || _eventList != null)
                    {
                        return _eventList;
                    }

                    _eventList = new List<GalvovelEventItem>();

                    if (GetReturnValuetoJSON().ContainsKey("row"))
                    {
                        _eventList.Add(LoadItem(GetFlattenJSON()["row"]));
                    }
                    else
                    {
                        foreach (JsonData data in FlattenRows())
                        {
                            _eventList.Add(LoadItem(data));
                        }
                    }
                }
                catch (Exception exception)
                {
                    Diagnostics2.Logger.LogError("GetEventList : " + exception.Message);
                }

                return _eventList;
            }

            private GalvovelEventItem LoadItem(JsonData json)
            {
                var item = new GalvovelEventItem();

                item.title = json["title"].ToString();
                item.content = json["content"].ToString();
                item.postingDate = DateTime.Parse(json["postingDate"].ToString());
                item.startDate = DateTime.Parse(json["startDate"].ToString());
                item.endDate = DateTime.Parse(json["endDate"].ToString());
                item.inDate = json["inDate"].ToString();
                item.uuid = json["uuid"].ToString();
                item.isPublic = json["isPublic"].ToString() == "y" ? true : false;
                item.author = json["author"].ToString();

                if (json.ContainsKey("contentImageKey"))
                {
                    item.contentImageKey = "http://upload-console.example" + json["contentImageKey"].ToString();
                }

                if (json.ContainsKey("popUpImageKey"))
                {
                    item.popUpImageKey = "http://upload-console.example" + json["popUpImageKey"].ToString();
                }

                if (json.ContainsKey("linkUrl"))
                {
                    item.linkUrl = json["linkUrl"].ToString();
                }

                if (json.ContainsKey("linkButtonName"))
                {
                    item.linkButtonName = json["linkButtonName"].ToString();
                }

                return item;
            }

            public GalvovelEventReturnObject()
            {
                _eventList = null;
            }
        }

        /// <summary>
        /// 이벤트 테이블에 저장된 공지들을 inDate기준으로 최신 순으로 10개가 등록된 이벤트들을 조회합니다.
        /// </summary>
        public GalvovelEventReturnObject GetEventList()
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelEventReturnObject>(RequestFactories.RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetEventListByLimit, new object[] { 10 }), true);
        }

        /// <summary>
        /// 이벤트 테이블에 저장된 공지들을 inDate기준으로 비동기에서 최신 순으로 10개가 등록된 이벤트들을 조회합니다.
        /// </summary>
        public void GetEventList(GalvovelCallback<GalvovelEventReturnObject> callback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync(RequestFactories.RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetEventListByLimit, new object[] { 10 }), callback, true);
        }

        /// <summary>
        /// 이벤트 테이블에 저장된 공지들을 inDate기준으로 최신 순으로 원하는 개수 만큼의 등록된 이벤트들을 조회합니다.
        /// </summary>
        /// <param name="limit">조회하고자 하는 게시물의 개수를 입력해주세요.</param>
        public GalvovelEventReturnObject GetEventList(int limit)
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelEventReturnObject>(RequestFactories.RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetEventListByLimit, new object[] { limit }), true);
        }

        /// <summary>
        /// 이벤트 테이블에 저장된 공지들을 inDate기준으로 비동기에서 최신 순으로 원하는 개수 만큼의 등록된 이벤트들을 조회합니다.
        /// </summary>
        /// <param name="limit">조회하고자 하는 게시물의 개수를 입력해주세요.</param>
        public void GetEventList(int limit, GalvovelCallback<GalvovelEventReturnObject> galvovelCallback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync(RequestFactories.RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetEventListByLimit, new object[] { limit }), galvovelCallback, true);
        }

        /// <summary>
        /// 이벤트 테이블에 저장된 공지들을 inDate 기준으로 최신순으로 원하는 시작점부터 개수만큼 이벤트들을 조회합니다. Paging 전용입니다.
        /// </summary>
        /// <param name="firstKey">이벤트를 조회하고자 하는 시작점을 입력해주세요. GetOutJsonData에서 cursor 값을 얻으면 됩니다.</param>
        /// <param name="limit">조회하고자 하는 게시물의 개수를 입력해주세요.</param>
        public GalvovelEventReturnObject GetEventList(int limit, string firstKey)
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelEventReturnObject>(RequestFactories.RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetEventList, new object[] { firstKey, limit }), true);
        }

        /// <summary>
        /// 이벤트 테이블에 저장된 공지들을 inDate 기준으로 비동기에서 최신순으로 원하는 시작점부터 개수만큼 이벤트들을 조회합니다. Paging 전용입니다.
        /// </summary>
        /// <param name="firstKey">이벤트를 조회하고자 하는 시작점을 입력해주세요. GetOutJsonData에서 cursor 값을 얻으면 됩니다.</param>
        /// <param name="limit">조회하고자 하는 게시물의 개수를 입력해주세요.</param>
        public void GetEventList(int limit, string firstKey, GalvovelCallback<GalvovelEventReturnObject> galvovelCallback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync(RequestFactories.RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetEventList, new object[] { firstKey, limit }), galvovelCallback, true);
        }

        /// <summary>
        /// 이벤트 테이블에 저장된 공지들을 inDate를 기준으로 조회합니다.
        /// </summary>
        /// <param name="inDate">inDate</param>
        public GalvovelEventReturnObject GetEvent(string inDate)
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelEventReturnObject>(RequestFactories.RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetEvent, new object[] { inDate }), true);
        }

        /// <summary>
        /// 이벤트 테이블에 저장된 공지들을 inDate을 기준으로 비동기에서 조회합니다.
        /// </summary>
        /// <param name="inDate">inDate</param>
        public void GetEvent(string inDate, GalvovelCallback<GalvovelEventReturnObject> galvovelCallback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync(RequestFactories.RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetEvent, new object[] { inDate }), galvovelCallback, true);
        }
    }
}
