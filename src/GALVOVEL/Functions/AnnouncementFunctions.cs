using System;
using System.Collections.Generic;
using System.Text;
using GALVOVEL.LitJson;
using Messages;
using RequestFactories;
using ResponseModels;

namespace GALVOVEL.Functions
{
    /// <summary>
    /// 개발자가 주요 공지사항을 전달(점검 또는 중요한 알림)하고자 할 때 사용합니다.
    /// </summary>
    public class AnnouncementFunctions : Utils.Singleton<AnnouncementFunctions>
    {
        #region V2 getAnnouncement

        #region Synchronous
        /// <summary>
        /// 공지사항 정보를 가져옵니다.
        /// 가져오기를 성공하면 공지사항 정보가 들어온 GalvovelAnnouncementReturnObject가 반환됩니다.
        /// </summary>
        /// <param name="inDate">공지사항의 inDate</param>
        /// <returns>GalvovelAnnouncementReturnObject</returns>
        public GalvovelAnnouncementReturnObject GetAnnouncement(string inDate)
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelAnnouncementReturnObject>(RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetAnnouncement, new object[] { inDate }), true);
        }
        #endregion // Synchronous

        #region Asynchronous
        /// <summary>
        /// 공지사항 정보를 가져옵니다. 비동기 방식 호출입니다
        /// 가져오기를 성공하면 GalvovelEventHandler.main_thread_callback_data를 GalvovelAnnouncementReturnObject로 형변환하여 공지사항 정보를 가져올 수 있습니다.
        /// </summary>
        /// <param name="inDate">공지사항의 inDate</param>
        /// <param name="galvovelCallback">백엔드 응답 콜백</param>
        public void GetAnnouncement(string inDate, Galvovel.GalvovelCallback<GalvovelAnnouncementReturnObject> galvovelCallback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync<GalvovelAnnouncementReturnObject>(RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetAnnouncement, new object[] { inDate }), galvovelCallback, true);
        }
        #endregion // Asynchronous

        #endregion // V2 getAnnouncement

        #region V3 getAnnouncementsList

        #region Synchronous
        /// <summary>
        /// 공지사항 리스트(기본 10개)를 가져옵니다.
        /// 가져오기를 성공하면 공지사항 리스트(기본 10개)가 들어온 GalvovelAnnouncementReturnObject가 반환됩니다.
        /// </summary>
        /// <returns>GalvovelAnnouncementReturnObject</returns>
        public GalvovelAnnouncementReturnObject GetAnnouncementsList()
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelAnnouncementReturnObject>(RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetAnnouncementListByLimit, new object[] { 10 }), true);
        }

        /// <summary>
        /// 공지사항 리스트를 가져옵니다.
        /// 가져오기를 성공하면 공지사항 리스트가 들어온 GalvovelAnnouncementReturnObject가 반환됩니다.
        /// </summary>
        /// <param name="limit">최대 몇 개까지 가져올지 정합니다</param>
        /// <returns>GalvovelAnnouncementReturnObject</returns>
        public GalvovelAnnouncementReturnObject GetAnnouncementsList(int limit)
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelAnnouncementReturnObject>(RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetAnnouncementListByLimit, new object[] { limit }), true);
        }

        /// <summary>
        /// 공지사항 리스트를 가져옵니다.
        /// 가져오기를 성공하면 공지사항 리스트가 들어온 GalvovelAnnouncementReturnObject가 반환됩니다.
        /// </summary>
        /// <param name="limit">최대 몇 개까지 가져올지 정합니다</param>
        /// <param name="firstKey">가져온 공지사항 리스트의 첫 번째 key(inDate)입니다.(다음 리스트를 가져올 경우에 사용)</param>
        /// <returns>GalvovelAnnouncementReturnObject</returns>
        public GalvovelAnnouncementReturnObject GetAnnouncementsList(int limit, string firstKey)
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelAnnouncementReturnObject>(RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetAnnouncementList, new object[] { firstKey, limit }), true);
        }
        #endregion // Synchronous

        #region Asynchronous
        /// <summary>
        /// 공지사항 리스트(기본 10개)를 가져옵니다. 비동기 방식 호출입니다
        /// 가져오기를 성공하면 GalvovelEventHandler.main_thread_callback_data를 GalvovelAnnouncementReturnObject로 형변환하여 공지사항을 가져올 수 있습니다.
        /// </summary>
        /// <param name="galvovelCallback">백엔드 응답 콜백</param>
        public void GetAnnouncementsList(Galvovel.GalvovelCallback<GalvovelAnnouncementReturnObject> galvovelCallback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync<GalvovelAnnouncementReturnObject>(RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetAnnouncementListByLimit, new object[] { 10 }), galvovelCallback, true);
        }

        /// <summary>
        /// 공지사항 리스트를 가져옵니다. 비동기 방식 호출입니다
        /// 가져오기를 성공하면 GalvovelEventHandler.main_thread_callback_data를 GalvovelAnnouncementReturnObject로 형변환하여 공지사항을 가져올 수 있습니다.
        /// </summary>
        /// <param name="limit">최대 몇 개까지 가져올지 정합니다</param>
        /// <param name="galvovelCallback">백엔드 응답 콜백</param>
        public void GetAnnouncementsList(int limit, Galvovel.GalvovelCallback<GalvovelAnnouncementReturnObject> galvovelCallback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync<GalvovelAnnouncementReturnObject>(RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetAnnouncementListByLimit, new object[] { limit }), galvovelCallback, true);
        }

        /// <summary>
        /// 공지사항 리스트를 가져옵니다. 비동기 방식 호출입니다
        /// 가져오기를 성공하면 GalvovelEventHandler.main_thread_callback_data를 GalvovelAnnouncementReturnObject로 형변환하여 공지사항을 가져올 수 있습니다.
        /// </summary>
        /// <param name="limit">최대 몇 개까지 가져올지 정합니다</param>
        /// <param name="firstKey">가져온 공지사항 리스트의 첫 번째 key(inDate)입니다.(다음 리스트를 가져올 경우에 사용)</param>
        /// <param name="galvovelCallback">백엔드 응답 콜백</param>
        public void GetAnnouncementsList(int limit, string firstKey, Galvovel.GalvovelCallback<GalvovelAnnouncementReturnObject> galvovelCallback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync<GalvovelAnnouncementReturnObject>(RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetAnnouncementList, new object[] { firstKey, limit }), galvovelCallback, true);
        }
        #endregion // Asynchronous

        #endregion // V3 getAnnouncementsList

        #region V3 getTempAnnouncement

        #region Synchronous
        /// <summary>
        /// backnd에서 제공해준 공지사항 HTML의 Content 스트링을 가져옵니다.
        /// 가져오기를 성공하면 공지사항 HTML Content가 들어온 스트링이 반환됩니다.
        /// </summary>
        /// <returns>string</returns>
        public string GetTempAnnouncement()
        {
            var ret = Galvovel.GetNetworkManager().SendRequestWithoutBro(new ApiRequest(ApiRoutes.ApiEndpoints.GetTempAnnouncement, new object[] { Galvovel.settings.Config.clientAppId }), false);

            if (!ret.IsSuccess())
            {
                return string.Empty;
            }

            return ret.JsonValue;
        }
        #endregion // Synchronous

        #region Asynchronous
        /// <summary>
        /// backnd에서 제공해준 공지사항 HTML의 Content 스트링을 가져옵니다. 비동기 방식 호출 입니다.
        /// </summary>
        /// <param name="tempCallback">백엔드 응답 콜백</param>
        public void GetTempAnnouncement(Action<string> tempCallback)
        {
            Galvovel.GetNetworkManager().SendRequestWithoutBroAsync(new ApiRequest(ApiRoutes.ApiEndpoints.GetTempAnnouncement, new object[] { Galvovel.settings.Config.clientAppId }), false, delegate (HttpResponse bro)
            {
                if (!bro.IsSuccess())
                {
                    tempCallback.Invoke(string.Empty);
                }
                else
                {
                    tempCallback.Invoke(bro.JsonValue);
                }
            });
        }
        #endregion // Asynchronous

        #endregion // V3 getTempAnnouncement

        #region CommonData
        public class GalvovelAnnouncementItem
        {
            /// <summary>
            /// 공지사항 제목
            /// </summary>
            public string title;

            /// <summary>
            /// 공지사항 내용
            /// </summary>
            public string contents;

            /// <summary>
            /// 게시일
            /// </summary>
            public DateTime postingDate;

            /// <summary>
            /// 이미지 경로 (null일 수 있음), 재시작을 해도 핸들러에서 받은 값은 유효하지만, 일정 시간이 지난 후의 값은 더는 유효하지 않음 (필요할 때마다 요청)
            /// </summary>
            public string imageKey;

            /// <summary>
            /// 해당 정보의 고유성을 나타내는 ID값
            /// </summary>
            public string inDate;

            /// <summary>
            /// 해당 콘솔의 uuid
            /// </summary>
            public string uuid;

            /// <summary>
            /// 공지사항 링크 버튼(null일 수 있음)
            /// </summary>
            public string linkUrl;

            /// <summary>
            /// 퍼블릭 용도
            /// </summary>
            public bool isPublic;

            /// <summary>
            /// 공지사항 링크 버튼 이름(null일 수 있음)
            /// </summary>
            public string linkButtonName;

            /// <summary>
            /// 작성자(관리자 계정 이메일)
            /// </summary>
            public string author;

            public override string ToString()
            {
                StringBuilder builder = new StringBuilder();
                builder.AppendLine("title : " + title);
                builder.AppendLine("contents : " + contents);
                builder.AppendLine(string.Format("postingDate : {0}", postingDate));
                builder.AppendLine("imageKey : " + imageKey);
                builder.AppendLine("inDate : " + inDate);
                builder.AppendLine("uuid : " + uuid);
                builder.AppendLine("linkUrl : " + linkUrl);
                builder.AppendLine(string.Format("isPublic : {0}", isPublic));
                builder.AppendLine("linkButtonName : " + linkButtonName);
                builder.AppendLine("author : " + author);
                return builder.ToString();
            }
        }

        public class GalvovelAnnouncementReturnObject : GalvovelReturnObject
        {
            private List<GalvovelAnnouncementItem> announcements;

            /// <summary>
            /// Galvovel 서버에 요청한 결과값 리스트를 리턴합니다.
            /// </summary>
            /// <returns>
            /// List<GalvovelAnnouncementItem>
            /// GalvovelAnnouncementItem에 title, contents, postingDate, inDate, uuid, isPublic, imageKey, linkUrl(optional), linkButtonName(optional)
            /// </returns>
            public List<GalvovelAnnouncementItem> GetReturnValueByAnnouncementList()
            {
                try
                {
                    if (!IsSuccess() || announcements != null)
                    {
                        return announcements;
                    }

                    announcements = new List<GalvovelAnnouncementItem>();
                    if (GetReturnValuetoJSON().ContainsKey("row"))
                    {
                        announcements.Add(ParseAnnouncementItem(GetFlattenJSON()["row"]));
                    }
                    else
                    {
                        foreach (JsonData row in FlattenRows())
                        {
                            announcements.Add(ParseAnnouncementItem(row));
                        }
                    }
                }
                catch (Exception e)
                {
                    Diagnostics2.Logger.LogError("GetAnnouncementList : " + e.Message);
                }

                return announcements;
            }

            private GalvovelAnnouncementItem ParseAnnouncementItem(JsonData row)
            {
                GalvovelAnnouncementItem announcement = new GalvovelAnnouncementItem();

                announcement.title = row["title"].ToString();
                announcement.contents = row["content"].ToString();
                announcement.postingDate = DateTime.Parse(row["postingDate"].ToString());
                announcement.inDate = row["inDate"].ToString();
                announcement.uuid = row["uuid"].ToString();
                announcement.isPublic = (row["isPublic"].ToString() == "y" ? true : false);
                announcement.author = row["author"].ToString();

                if (row.ContainsKey("imageKey"))
                {
                    announcement.imageKey = "http://upload-console.example" + row["imageKey"].ToString();
                }

                if (row.ContainsKey("linkUrl"))
                {
                    announcement.linkUrl = row["linkUrl"].ToString();
                }

                if (row.ContainsKey("linkButtonName"))
                {
                    announcement.linkButtonName = row["linkButtonName"].ToString();
                }

                return announcement;
            }
        }
        #endregion // CommonData
    }
}
