using System;
using System.Collections;
using System.Collections.Generic;
using App.Sessions;
using GALVOVEL.LitJson;
using Messages;
using RequestFactories;

namespace GALVOVEL.Functions
{
    /// <summary>
    /// 붙임서비스가 포함된 서버에서 사용할 수 있으며, 붙임서비스에 쿠폰코드를 등록하면 게임 유저가 입력한 쿠폰 코드가 유효한지 검사하고, 유효한 경우 미리 정해진 보상을 게임 유저에게 자동으로 지급하는 기능입니다.
    /// </summary>
    public class CouponFunction : Utils.Singleton<CouponFunction>
    {
        #region 쿠폰 리스트 가져오기

        #region Synchronous
        /// <summary>
        /// 모든 쿠폰을 가져옵니다.
        /// 가져오기를 성공하면 모든 쿠폰이 들어온 GalvovelCouponReturnObject가 반환됩니다.
        /// </summary>
        /// <returns>GalvovelCouponReturnObject</returns>
        public GalvovelCouponReturnObject GetCouponList()
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelCouponReturnObject>(RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetCouponList, null), true);
        }
        #endregion // Synchronous

        #region Asynchronous
        /// <summary>
        /// 모든 쿠폰을 가져옵니다. 비동기 방식 호출입니다
        /// 가져오기를 성공하면 GalvovelEventHandler.main_thread_callback_data를 GalvovelCouponReturnObject로 형변환하여 모든 쿠폰을 가져올 수 있습니다.
        /// </summary>
        /// <param name="galvovelCallback">백엔드 응답 콜백</param>
        public void GetCouponList(Galvovel.GalvovelCallback<GalvovelCouponReturnObject> galvovelCallback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync<GalvovelCouponReturnObject>(RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetCouponList, null), galvovelCallback, true);
        }
        #endregion // Asynchronous

        #endregion // 쿠폰 리스트 가져오기

        #region 쿠폰 사용하기

        #region Synchronous

        private ApiRequest PackageUseCouponRequestMessage(string couponCode)
        {
            SessionKey requestURI = ApiRoutes.ApiEndpoints.UseCoupon;

            try
            {
                Param param = new Param();
                param.Add("id", couponCode);

                return RequestBuilder.CreateTypedRequest<SortedList>(requestURI, param.GetValue(), null);
            }
            catch (Exception e)
            {
                return RequestBuilder.CreateErrorRequest(requestURI, 400, "BadRequestException", e.Message);
            }
        }
        /// <summary>
        /// 입력한 쿠폰 코드가 유효한지 검사하여 리소스의 value가 true일 경우 보상을 받습니다.
        /// value가 false인 경우, 이미 사용했거나 등록되지 않은 코드
        /// </summary>
        /// <param name="couponCode">유저의 쿠폰 코드</param>
        /// <returns>GalvovelReturnObject</returns>
        public GalvovelReturnObject UseCoupon(string couponCode)
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelReturnObject>(PackageUseCouponRequestMessage(couponCode), true);
        }
        #endregion // Synchronous

        #region Asynchronous
        /// <summary>
        /// 입력한 쿠폰 코드가 유효한지 검사하여 리소스의 value가 true일 경우 보상을 받습니다.비동기 방식 호출입니다
        /// value가 false인 경우, 이미 사용했거나 등록되지 않은 코드
        /// </summary>
        /// <param name="couponCode">유저의 쿠폰 코드</param>
        /// <param name="galvovelCallback">백엔드 응답 콜백</param>
        public void UseCoupon(string couponCode, Galvovel.GalvovelCallback<GalvovelReturnObject> galvovelCallback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync<GalvovelReturnObject>(PackageUseCouponRequestMessage(couponCode), galvovelCallback, true);
        }
        #endregion // Asynchronous

        #endregion // 쿠폰 코드 사용

        #region CommonData

        #region GalvovelCouponItem
        public class GalvovelCouponItem
        {
            /// <summary>
            /// 해당 쿠폰의 고유성을 나타내는 ID값
            /// </summary>
            public string uuid;

            /// <summary>
            /// 쿠폰 제목
            /// </summary>
            public string title;

            /// <summary>
            /// 쿠폰 타입
            /// </summary>
            public string type;

            /// <summary>
            /// 쿠폰 버전
            /// </summary>
            public string version;

            /// <summary>
            /// 쿠폰 잔여 수량
            /// </summary>
            public string redundant;

            public override string ToString()
            {
                System.Text.StringBuilder builder = new System.Text.StringBuilder();
                builder.AppendLine("title: " + title);
                builder.AppendLine("uuid: " + uuid);
                builder.AppendLine("type: " + type);
                builder.AppendLine("version: " + version);
                builder.AppendLine("redundant: " + redundant);
                return builder.ToString();
            }

            public GalvovelCouponItem()
            {
                uuid = string.Empty;
                title = string.Empty;
                type = string.Empty;
                version = string.Empty;
                redundant = string.Empty;
            }
        }
        #endregion // GalvovelCouponItem

        #region GalvovelCouponReturnObject
        /// <summary>
        /// 쿠폰 호출에 대한 결과값을 나타내는 GalvovelCouponReturnObject
        /// </summary>
        public class GalvovelCouponReturnObject : GalvovelReturnObject
        {
            private List<GalvovelCouponItem> couponItems;

            /// <summary>
            /// 모든 쿠폰에 대한 정보를 리스트로 가져옵니다.
            /// 가져오기를 성공하면 모든 쿠폰이 들어온 리스트를 반환합니다.
            /// </summary>
            /// <returns>
            /// List<GalvovelCouponItem>
            /// GalvovelCouponItem에 title(타이틀), uuid(코드), type(타입), version, redundant(잔여 수량)
            /// </returns>
            public List<GalvovelCouponItem> GetReturnValueByCouponList()
            {
                try
                {
                    if (couponItems != null)
                    {
                        return couponItems;
                    }

                    couponItems = new List<GalvovelCouponItem>();
                    if (!IsSuccess())
                    {
                        return couponItems;
                    }

                    foreach (JsonData row in FlattenRows())
                    {
                        couponItems.Add(ParseCouponItem(row));
                    }
                }
                catch (Exception e)
                {
                    Diagnostics2.Logger.LogError("GetReturnValueByCouponList : " + e.Message);
                }

                return couponItems;
            }

            private GalvovelCouponItem ParseCouponItem(JsonData row)
            {
                GalvovelCouponItem couponItem = new GalvovelCouponItem();

                couponItem.title = row["title"].ToString();
                couponItem.uuid = row["uuid"].ToString();
                couponItem.type = row["type"].ToString();
                couponItem.version = row["version"].ToString();
                couponItem.redundant = row["redundant"].ToString();

                return couponItem;
            }
        }
        #endregion // GalvovelCouponReturnObject
        #endregion // CommonData
    }
}
