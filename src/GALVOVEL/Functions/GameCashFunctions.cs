/*
 * Handles game cash: reading the player's balance, listing the products stored on the server,
 * buying a product with game cash, and charging game cash from Google or Apple in-app purchase
 * receipts. Build methods assemble a Param body whose type field is use for a purchase and save
 * for a charge. Public overloads send that body through Galvovel.GetNetworkManager(), blocking or
 * with a callback. Several receipt overloads parse or check their input before any request is
 * built. If that step fails, they answer with a locally made 400 GalvovelReturnObject without
 * contacting the server. Response subclasses read the balance string and the product rows out of
 * the returned JSON.
 */
using System;
using GALVOVEL.LitJson;
using GALVOVEL.Utils;
using System.Text;
using System.Collections;
using System.Collections.Generic;

namespace GALVOVEL.Functions
{
    /// <summary>
    /// The member name, lowercased, becomes the platform value in the charge body: Google is sent
    /// as google and Apple as apple.
    /// </summary>
    public enum ReceiptType
    {
        Google,
        Apple
    }

    public class GameCashFunctions : Singleton<GameCashFunctions>
    {

        #region 메타데이타 구조체
        /// <summary>
        /// GalvovelMyGameCashReturnObject
        ///
        /// 유저의 계정에서 가져오는 게임캐쉬(돈) 구조체 입니다.
        /// </summary>

        public class GalvovelMyGameCashReturnObject : GalvovelReturnObject
        {
            /// <summary>
            /// Holds the last amountTBC value read; each successful call overwrites it.
            /// </summary>
            string galvovel_Game_cash = string.Empty;

            /// <summary>
            /// 백엔드로 얻어온 결과값을 변환하여 게임캐쉬 문자열 리턴합니다.
            /// </summary>

            public string GetMyCashByString()
            {
                // A failed response gives null, not an empty string.
                if (!IsSuccess())
                    return null;

                // Reads the amountTBC entry of the response JSON again on every call and returns
                // its string form.
                galvovel_Game_cash = GetReturnValuetoJSON()["amountTBC"].ToString();
                return galvovel_Game_cash;
            }

        }


        /// <summary>
        /// GalvovelProductReturnObject
        /// 
        /// 백엔드에 등록되어있는 상품 리스트들의 정보의 구조체 입니다.
        /// </summary>


        public class GalvovelProductItem
        {
            /// <summary>
            /// Every field is copied as the ToString text of its JSON value, so numeric values are
            /// held here as strings.
            /// </summary>
            public string TBC;
            public string inDate;
            public string uuid;
            public string name;
            public string explain;

            public override string ToString()
            {
                StringBuilder str = new StringBuilder();
                str.AppendLine("TBC: " + TBC);
                str.AppendLine("inDate: " + inDate);
                str.AppendLine("uuid: " + uuid);
                str.AppendLine("name: " + name);
                str.AppendLine("explain: " + explain);

                return str.ToString();
            }
        }

        public class GalvovelProductReturnObject : GalvovelReturnObject
        {
            /// <summary>
            /// Parsed product rows; null until the first parse, then returned by every later call.
            /// </summary>
            List<GalvovelProductItem> product_item = null;

            public List<GalvovelProductItem> GetReturnValueByProductItemList()
            {

                try
                {
                    // A failed response returns null.
                    if (!IsSuccess())
                        return product_item;

                    if (product_item != null)
                        return product_item;

                    product_item = new List<GalvovelProductItem>();

                    JsonData row = FlattenRows();

                    for (int i = 0; i < row.Count; i++)
                    {
                        GalvovelProductItem item = new GalvovelProductItem();

                        // All five keys are read directly, with no ContainsKey check like the one
                        // the friend parsers use for nickname.
                        item.TBC = row[i]["TBC"].ToString();
                        item.inDate = row[i]["inDate"].ToString();
                        item.uuid = row[i]["uuid"].ToString();
                        item.name = row[i]["name"].ToString();
                        item.explain = row[i]["explain"].ToString();

                        product_item.Add(item);
                    }
                }

                catch (Exception e)
                {
                    Diagnostics2.Logger.LogError("GetReturnValueByProductItemList : " + e.Message);
                }
                // After a logged exception, the list assigned above is returned with the rows
                // added so far, and later calls return that same list.
                return product_item;
            }

        }

        #endregion

        #region core

        /// <summary>
        /// Builds a purchase body with type use, the product uuid and a details string. An empty
        /// uuid becomes a 400 error request. details is not checked and is sent as given.
        /// </summary>
        private Messages.ApiRequest BuildBuyProduct(string uuid, string details)
        {
            App.Sessions.SessionKey endpoint = ApiRoutes.ApiEndpoints.BuyProduct;
            try
            {
                if (string.IsNullOrEmpty(uuid))
                    throw new Exception("uuid is null or empty");

                Param param = new Param();
                param.Add<string>("type", "use");
                param.Add<string>("uuid", uuid);
                param.Add<string>("details", details);
                return RequestFactories.RequestBuilder.CreateTypedRequest<SortedList>(endpoint, param.GetValue(), null);
            }
            catch (Exception e)
            {
                return RequestFactories.RequestBuilder.CreateErrorRequest(endpoint, 400, "BadRequestException", e.Message);
            }
        }

        /// <summary>
        /// BuyProduct
        /// </summary>
        /// <param name="uuid">상품 고유 아이디</param>
        /// <param name="callback">함수 완료시 작동하는 델리게이트</param>
        /// <param name="details">추가 데이터</param>

        public void BuyProduct(string uuid, string details, Galvovel.GalvovelCallback<GalvovelReturnObject> callback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync<GalvovelReturnObject>(BuildBuyProduct(uuid, details), callback, true);
        }

        public GalvovelReturnObject BuyProduct(string uuid, string details)
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelReturnObject>(BuildBuyProduct(uuid, details), true);
        }

        /// <summary>
        /// Overloads without details send an empty string for it.
        /// </summary>
        public void BuyProduct(string uuid, Galvovel.GalvovelCallback<GalvovelReturnObject> callback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync<GalvovelReturnObject>(BuildBuyProduct(uuid, ""), callback, true);
        }

        public GalvovelReturnObject BuyProduct(string uuid)
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelReturnObject>(BuildBuyProduct(uuid, ""), true);
        }
        #endregion







        #region 1. ChargeGameCash
        /// <summary>
        /// Nothing is validated here. Only the Google JSON overloads and the Apple overloads check
        /// their input before calling this. type is save, platform is the lowercased enum name, and
        /// the receipt token goes under token.
        /// </summary>
        private Messages.ApiRequest BuildChargeGameCash(ReceiptType receiptType, string productId, string receiptToken, string receiptDescription)
        {
            App.Sessions.SessionKey endpoint = ApiRoutes.ApiEndpoints.ChargeGameCash;
            try
            {
                Param param = new Param();
                param.Add<string>("type", "save");
                param.Add<string>("platform", receiptType.ToString().ToLower());
                param.Add<string>("productId", productId);
                param.Add<string>("token", receiptToken);
                param.Add<string>("details", receiptDescription);
                return RequestFactories.RequestBuilder.CreateTypedRequest<SortedList>(endpoint, param.GetValue(), null);
            }
            catch (Exception e)
            {
                return RequestFactories.RequestBuilder.CreateErrorRequest(endpoint, 400, "BadRequestException", e.Message);
            }
        }

        /// <summary>
        /// ChargeGameCash
        ///
        /// 인앱상품(흔히 유로결제) 으로 게임캐쉬를 충전합니다. 
        /// 구글, 앱스토어 결제처리가 가능합니다.
        /// 게임캐쉬 충전 payload에 넘어온 receipt 기반으로 충전이 처리됩니다.
        /// </summary>
        /// <returns>게임캐쉬 충전 결과를 반환합니다.</returns>


        public GalvovelReturnObject ChargeGameCashByGoogle(string receiptJson, string receiptDescription)
        {
            // Galvovel.Receipt.FromJson splits the receipt JSON into product id and token. If that
            // or the send throws, the caller gets a 400 BadRequestException object carrying the
            // exception message. When parsing fails, no request is made.
            try
            {
                Galvovel.Receipt.FromJson(receiptJson, out var productId, out var receiptToken);

                return Galvovel.GetNetworkManager().SendRequest<GalvovelReturnObject>(BuildChargeGameCash(ReceiptType.Google, productId, receiptToken, receiptDescription), true);

            }
            catch (Exception e)
            {
                return new GalvovelReturnObject()
                {
                    StatusCode = 400,
                    ErrorCode = "BadRequestException",
                    Message = e.Message
                };
            }
        }

        /// <summary>
        /// Failures are reported by invoking galvovelCallback directly on the calling thread,
        /// before this method returns. The try also covers starting SendRequestAsync, so an
        /// exception thrown there reaches the callback in the same way.
        /// </summary>
        public void ChargeGameCashByGoogle(string receiptJson, string receiptDescription, Galvovel.GalvovelCallback<GalvovelReturnObject> galvovelCallback)
        {
            try
            {
                Galvovel.Receipt.FromJson(receiptJson, out var productId, out var receiptToken);
                Galvovel.GetNetworkManager().SendRequestAsync<GalvovelReturnObject>(BuildChargeGameCash(ReceiptType.Google, productId, receiptToken, receiptDescription), galvovelCallback, true);
            }
            catch (Exception e)
            {
                galvovelCallback.Invoke(new GalvovelReturnObject
                {
                    StatusCode = 400,
                    ErrorCode = "BadRequestException",
                    Message = e.Message
                });
            }
        }

        /// <summary>
        /// With three strings, the arguments are product id, token and description. The two-string
        /// overload above instead takes the whole receipt JSON, so the argument count alone decides
        /// the meaning. No check runs before the request is built.
        /// </summary>
        public GalvovelReturnObject ChargeGameCashByGoogle(string productId, string receiptToken, string receiptDescription)
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelReturnObject>(BuildChargeGameCash(ReceiptType.Google, productId, receiptToken, receiptDescription), true);
        }

        /// <summary>
        /// Callback form of the product-id overload; the receipt JSON callback overload takes two
        /// strings before the callback, this one three.
        /// </summary>
        public void ChargeGameCashByGoogle(string productId, string receiptToken, string receiptDescription, Galvovel.GalvovelCallback<GalvovelReturnObject> galvovelCallback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync<GalvovelReturnObject>(BuildChargeGameCash(ReceiptType.Google, productId, receiptToken, receiptDescription), galvovelCallback, true);
        }

        /// <summary>
        /// Galvovel.Receipt.PassesFakeCheck must accept the token before a request is built. A
        /// rejected token returns a 400 object with the message this is a fake receipt, and nothing
        /// is sent.
        /// </summary>
        public GalvovelReturnObject ChargeGameCashByApple(string productId, string receiptToken, string receiptDescription)
        {
            try
            {
                if (!Galvovel.Receipt.PassesFakeCheck(receiptToken))
                    throw new Exception("this is a fake receipt");

                return Galvovel.GetNetworkManager().SendRequest<GalvovelReturnObject>(BuildChargeGameCash(ReceiptType.Apple, productId, receiptToken, receiptDescription), true);
            }
            catch (Exception e)
            {
                return new GalvovelReturnObject()
                {
                    StatusCode = 400,
                    ErrorCode = "BadRequestException",
                    Message = e.Message
                };
            }
        }

        /// <summary>
        /// Same check as the blocking Apple overload. A rejected token, or an exception while
        /// starting the send, is reported by calling galvovelCallback immediately.
        /// </summary>
        public void ChargeGameCashByApple(string productId, string receiptToken, string receiptDescription, Galvovel.GalvovelCallback<GalvovelReturnObject> galvovelCallback)
        {
            try
            {
                if (!Galvovel.Receipt.PassesFakeCheck(receiptToken))
                    throw new Exception("this is a fake receipt");

                Galvovel.GetNetworkManager().SendRequestAsync<GalvovelReturnObject>(
                    BuildChargeGameCash(ReceiptType.Apple, productId, receiptToken, receiptDescription),
                    galvovelCallback, true);
            }
            catch (Exception e)
            {
                galvovelCallback.Invoke(new GalvovelReturnObject
                {
                    StatusCode = 400,
                    ErrorCode = "BadRequestException",
                    Message = e.Message
                });
            }
        }
        #endregion


        #region 2. GetMyGameCash
        /// <summary>
        /// GetMyGameCash
        /// 
        /// 해당 유저가 가지고 있는 게임캐쉬 조회
        /// </summary>
        /// <returns>
        /// GalvovelReturnObject 를 상속받은 GalvovelMyGameCashReturnObject 타입 입니다.
        /// </returns>


        public GalvovelMyGameCashReturnObject GetMyGameCash()
        {
            // The balance request has no arguments, hence null for the argument array; the balance
            // is read later through GetMyCashByString.
            return Galvovel.GetNetworkManager().SendRequest<GalvovelMyGameCashReturnObject>(RequestFactories.RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetMyGameCash, null), true);
        }

        public void GetMyGameCash(Galvovel.GalvovelCallback<GalvovelMyGameCashReturnObject> callback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync<GalvovelMyGameCashReturnObject>(RequestFactories.RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetMyGameCash, null), callback, true);
        }
        #endregion






        #region 5. GetProductList


        /// <summary>
        /// GetProductList
        ///
        /// 서버에 등록되어 있는 상품의 리스트를 가져옴
        /// </summary>
        /// <returns>
        /// GALVOVEL.Functions.GameCashFunctions.GalvovelProductReturnObject 를 반환합니다.
        /// </returns>


        public GalvovelProductReturnObject GetProductList()
        {
            // The product rows are parsed only when GetReturnValueByProductItemList is called on
            // the result.
            return Galvovel.GetNetworkManager().SendRequest<GalvovelProductReturnObject>(RequestFactories.RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetProductList, null), true);
        }


        public void GetProductList(Galvovel.GalvovelCallback<GalvovelProductReturnObject> callback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync<GalvovelProductReturnObject>(RequestFactories.RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetProductList, null), callback, true);
        }
        #endregion
    }
}
