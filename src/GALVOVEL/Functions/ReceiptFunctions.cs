/*
 * Builds and sends purchase-receipt validation requests for the App Store, Google Play purchases,
 * Google subscriptions and OneStore. Each public Validate overload turns its arguments into an
 * ApiRequest through a private model method. It then hands the request to the network manager,
 * either synchronously and returning the result, or asynchronously through a callback. The model
 * methods catch any exception raised while checking or assembling parameters and return a 400
 * "BadRequestException" error request in its place. A JSON receipt can be screened by the
 * store-name check and unpacked by FromJson into a product id and purchase token.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using GALVOVEL;
using GALVOVEL.Utils;
using GALVOVEL.LitJson;
using Messages;
using RequestFactories;


namespace GALVOVEL.Functions {
    public class ReceiptFunctions : Singleton<ReceiptFunctions> {
        /// <summary>
        /// Store value that marks a receipt as fake: the constructor sets it to "fake", and it is
        /// compared case-sensitively with the receipt's "Store" field.
        /// </summary>
        private readonly string STORE_NAME;
        /// <summary>
        /// Runs the store-name check and discards the parsed receipt, for callers that need only
        /// the verdict.
        /// </summary>
        internal bool PassesFakeCheck(string receiptJson)
        {
            JsonData fakeChecker;
            return PassesFakeCheck(receiptJson, out fakeChecker);
        }
        /// <summary>
        /// Every single quote becomes a double quote before parsing, so single-quoted JSON is
        /// accepted. A receipt with no "Store" key passes, and only a Store equal to STORE_NAME
        /// fails: {'Store':'fake'} returns false, while {'Store':'GooglePlay'} returns true. Text
        /// the parser cannot read makes ToObject throw, and that exception reaches the caller.
        /// </summary>
        private bool PassesFakeCheck(string receiptJson, out JsonData receiptJsonData)
        {
            receiptJsonData = JsonMapper.ToObject(receiptJson.Replace("\'", "\""));
            if (!receiptJsonData.ContainsKey("Store"))
            {
                return true;
            }
            else if (STORE_NAME.Equals(receiptJsonData["Store"].ToString()))
            {
                return false;
            }
            return true;
        }

        private ApiRequest AppStoreReceiptModel(string token, string receiptDescription)
        {
            // The endpoint is read before the try so that the catch can build an error request for
            // the same route.
            var galvovelProtocol = ApiRoutes.ApiEndpoints.ValidateAppStoreReceipt;
            try
            {
                // The App Store token itself is parsed as JSON here, so a token the parser
                // rejects, or one whose Store is "fake", ends in the 400 error request below.
                if (!PassesFakeCheck(token))
                {
                    throw new Exception("this is a fake receipt");
                }
                Param parameter = new Param();
                parameter.Add("token", token);
                parameter.Add("details", receiptDescription);
                parameter.Add("receiptType", "apple");
                return RequestBuilder.CreateTypedRequest<SortedList>(galvovelProtocol, parameter.GetValue(), null);
            }
            catch(Exception e)
            {
                // Any failure above, including the store-name check, becomes a 400
                // BadRequestException request carrying the exception message instead of
                // propagating.
                return RequestBuilder.CreateErrorRequest(galvovelProtocol, 400, "BadRequestException", e.Message);
            }
        }
        public GalvovelReturnObject ValidateAppStoreReceipt(string token, string receiptDescription)
        {
            // This is the synchronous form, which returns the network manager's result for the
            // built request. Every overload in this class passes the trailing true through
            // unchanged.
            return Galvovel.GetNetworkManager().SendRequest<GalvovelReturnObject>(AppStoreReceiptModel(token, receiptDescription), true);
        }
        public void ValidateAppStoreReceipt(string token, string receiptDescription, Galvovel.GalvovelCallback<GalvovelReturnObject> callback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync(AppStoreReceiptModel(token, receiptDescription), callback, true);
        }
        public GalvovelReturnObject ValidateAppStoreReceipt(string token)
        {
            return this.ValidateAppStoreReceipt(token, "");
        }
        public void ValidateAppStoreReceipt(string token, Galvovel.GalvovelCallback<GalvovelReturnObject> callback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync(AppStoreReceiptModel(token, ""), callback, true);
        }
        /// <summary>
        /// Extracts productId and purchaseToken from a receipt nested as Payload, then json.
        /// Payload and json may each be an embedded object or a string holding JSON, which is
        /// parsed again. For example, {'Payload':{'json':{'productId':'p1','purchaseToken':'t1'}}}
        /// yields p1 and t1. Unlike the model methods, it throws on a fake receipt or on any
        /// missing level.
        /// </summary>
        public void FromJson(string json, out string productId , out string purchaseToken)
        {
            JsonData receiptJsonData;
            if (!PassesFakeCheck(json, out receiptJsonData))
            {
                throw new Exception("this is fake receipt");
            }
            if (!receiptJsonData.Keys.Contains("Payload"))
            {
                throw new Exception("receipt not contain Payload Data");
            }
            JsonData payloadData = null;
            // A string-valued Payload is treated as serialized JSON and parsed into an object
            // before its keys are read.
            if (receiptJsonData["Payload"].IsObject)
            {
                payloadData = receiptJsonData["Payload"];
            }
            else
            {
                payloadData = JsonMapper.ToObject(receiptJsonData["Payload"].ToString());
            }
            if (!payloadData.Keys.Contains("json"))
            {
                throw new Exception("receipt not contain Purchase Data");
            }
            JsonData purchaseData = null;
            if (payloadData["json"].IsObject)
            {
                purchaseData = payloadData["json"];
            }
            else
            {
                purchaseData = JsonMapper.ToObject(payloadData["json"].ToString());
            }
            if (!purchaseData.Keys.Contains("productId"))
            {
                throw new Exception("receipt not contain productId Data");
            }
            if (!purchaseData.Keys.Contains("purchaseToken"))
            {
                throw new Exception("receipt not contain purchaseToken Data");
            }
            productId = purchaseData["productId"].ToString();
            purchaseToken = purchaseData["purchaseToken"].ToString();
        }
        
        /// <summary>
        /// Unpacks the receipt with FromJson and forwards the extracted id and token to
        /// GoogleReceiptModel. Any FromJson exception (fake store, missing Payload, json, productId
        /// or purchaseToken, or unparsable text) becomes a 400 error request.
        /// </summary>
        private ApiRequest GoogleReceiptModelFromJson(string json, string receiptDescription)
        {
            var galvovelProtocol = ApiRoutes.ApiEndpoints.ValidateGooglePlayReceipt;
            try
            {
                string productId;
                string purchaseToken;
                this.FromJson(json, out productId, out purchaseToken);
                return GoogleReceiptModel(productId, purchaseToken, receiptDescription);
            }
            catch(Exception e)
            {
                return RequestBuilder.CreateErrorRequest(galvovelProtocol, 400, "BadRequestException", e.Message);
            }
        }

        private ApiRequest GoogleReceiptModel(string productId, string tokenJson, string receiptDescription)
        {
            var galvovelProtocol = ApiRoutes.ApiEndpoints.ValidateGooglePlayReceipt;
            try
            {
                Param parameter = new Param();
                // The product id is optional here: a null or empty id is left out, while token,
                // details and receiptType are always sent.
                if(!string.IsNullOrEmpty(productId))
                {
                    parameter.Add("productId", productId);
                }
                parameter.Add("token", tokenJson);
                parameter.Add("details", receiptDescription);
                parameter.Add("receiptType", "google");
                return RequestBuilder.CreateTypedRequest<SortedList>(galvovelProtocol, parameter.GetValue(), null);
            }
            catch(Exception e)
            {
                return RequestBuilder.CreateErrorRequest(galvovelProtocol, 400, "BadRequestException", e.Message);
            }
        }
        public GalvovelReturnObject ValidateGooglePlayStoreReceipt(string productId, string tokenJson, string receiptDescription)
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelReturnObject>(GoogleReceiptModel(productId, tokenJson, receiptDescription), true);
        }
        public void ValidateGooglePlayStoreReceipt(string productId, string tokenJson, string receiptDescription, Galvovel.GalvovelCallback<GalvovelReturnObject> callback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync(GoogleReceiptModel(productId, tokenJson, receiptDescription), callback, true);
        }
        /// <summary>
        /// This overload takes the whole receipt JSON, and the product id and token are extracted
        /// from it rather than passed in.
        /// </summary>
        public GalvovelReturnObject ValidateGooglePlayStoreReceipt(string json, string receiptDescription)
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelReturnObject>(GoogleReceiptModelFromJson(json, receiptDescription), true);
        }
        public void ValidateGooglePlayStoreReceipt(string json, string receiptDescription, Galvovel.GalvovelCallback<GalvovelReturnObject> callback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync(GoogleReceiptModelFromJson(json, receiptDescription), callback, true);
        }


        /// <summary>
        /// With an empty productId, tokenJson is treated as a full receipt: FromJson parses it and
        /// overwrites both productId and tokenJson, so the request carries the purchase token
        /// rather than the receipt text. With a non-empty productId, tokenJson is sent as given.
        /// </summary>
        private ApiRequest GoogleSubscriptionModel(string productId, string tokenJson, string receiptDescription)
        {
            var galvovelProtocol = ApiRoutes.ApiEndpoints.ValidateGoogleSubscriptionReceipt;
            try
            {
                if(string.IsNullOrEmpty(productId))
                {
                    FromJson(tokenJson, out productId, out tokenJson);
                }
                Param parameter = new Param();
                if (!string.IsNullOrEmpty(productId))
                {
                    parameter.Add("productId", productId);
                }
                parameter.Add("token", tokenJson);
                parameter.Add("details", receiptDescription);
                parameter.Add("receiptType", "google");
                return RequestBuilder.CreateTypedRequest<SortedList>(galvovelProtocol, parameter.GetValue(), null);
            }
            catch(Exception e)
            {
                return RequestBuilder.CreateErrorRequest(galvovelProtocol, 400, "BadRequestException", e.Message);
            }
        }
        public GalvovelReturnObject ValidateGoogleSubscriptionReceipt(string productId, string tokenJson, string receiptDescription)
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelReturnObject>(GoogleSubscriptionModel(productId, tokenJson, receiptDescription), true);
        }
        public void ValidateGoogleSubscriptionReceipt(string productId, string tokenJson, string receiptDescription, Galvovel.GalvovelCallback<GalvovelReturnObject> callback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync(GoogleSubscriptionModel(productId, tokenJson, receiptDescription), callback, true);
        }
        /// <summary>
        /// The whole-receipt overloads pass an empty product id so that GoogleSubscriptionModel
        /// extracts it from the JSON.
        /// </summary>
        public GalvovelReturnObject ValidateGoogleSubscriptionReceipt(string json, string receiptDescription)
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelReturnObject>(GoogleSubscriptionModel("", json, receiptDescription), true);
        }
        public void ValidateGoogleSubscriptionReceipt(string json, string receiptDescription, Galvovel.GalvovelCallback<GalvovelReturnObject> callback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync(GoogleSubscriptionModel("", json, receiptDescription), callback, true);
        }



        /// <summary>
        /// Unlike the Google models, this one requires both productId and purchaseToken: a null or
        /// empty value becomes a 400 error request before any parameter is built. isGlobal is sent
        /// as a boolean parameter.
        /// </summary>
        private ApiRequest OneStoreReceiptModel(bool isGlobal,string productId, string purchaseToken, string detail)
        {
            var galvovelProtocol = ApiRoutes.ApiEndpoints.ValidateOnestoreReceipt;

            try
            {
                if(string.IsNullOrEmpty(productId))
                {
                    throw new Exception("productId is null or empty");
                }
                if (string.IsNullOrEmpty(purchaseToken))
                {
                    throw new Exception("purchaseToken is null or empty");
                }

                Param parameter = new Param();
                parameter.Add("productId", productId);
                parameter.Add("isGlobal",isGlobal);

                parameter.Add("token", purchaseToken);
                parameter.Add("details", detail);
                parameter.Add("receiptType", "onestore");
                return RequestBuilder.CreateTypedRequest<SortedList>(galvovelProtocol, parameter.GetValue(), null);
            }
            catch (Exception e)
            {
                return RequestBuilder.CreateErrorRequest(galvovelProtocol, 400, "BadRequestException", e.Message);
            }
        }

        public GalvovelReturnObject ValidateOneStoreReceipt(bool isGlobal, string productId, string purchaseToken, string detail)
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelReturnObject>(OneStoreReceiptModel(isGlobal,productId, purchaseToken, detail), true);
        }
        /// <summary>
        /// The callback form's tokenJson and receiptDescription map to OneStoreReceiptModel's
        /// purchaseToken and detail.
        /// </summary>
        public void ValidateOneStoreReceipt(bool isGlobal, string productId, string tokenJson, string receiptDescription, Galvovel.GalvovelCallback<GalvovelReturnObject> callback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync(OneStoreReceiptModel(isGlobal,productId, tokenJson, receiptDescription), callback, true);
        }

        /// <summary>
        /// Sets the store name that PassesFakeCheck rejects; this is the readonly field's only
        /// assignment.
        /// </summary>
        public ReceiptFunctions()
        {
            STORE_NAME = "fake";
        }
        
    }
}
