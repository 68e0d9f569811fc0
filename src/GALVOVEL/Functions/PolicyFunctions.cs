/*
 * Fetches the terms and privacy policy from the server and turns the reply into typed items. Both
 * GetPolicy overloads build a method request for the policy endpoint with an empty parameter list
 * and hand it to the network manager. One overload returns the reply directly, and the other
 * passes it to a callback. The reply object parses its JSON lazily: each accessor reads its key
 * once, builds a GalvovelPolicyItem from the four known fields and caches it for later calls.
 */
using System.Text;
using GALVOVEL.LitJson;
using GALVOVEL.Utils;
using RequestFactories;
using ApiRoutes;
using Diagnostics2;
using static GALVOVEL.Galvovel;
using System;
using System.Collections;

namespace GALVOVEL.Functions
{
    public class PolicyFunctions : Singleton<PolicyFunctions>
    {
        /// <summary>
        /// Sends the same request as the blocking overload below, but the network manager delivers
        /// the reply object to callback instead of returning it.
        /// </summary>
        public void GetPolicy(GalvovelCallback<GalvovelPolicyReturnObject> callback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync<GalvovelPolicyReturnObject>(RequestBuilder.CreateMethodRequest(ApiEndpoints.GetPolicy, new SortedList(), null), callback, true);
        }

        /// <summary>
        /// Blocks until the network manager returns the reply; use the callback overload when the
        /// caller must not wait.
        /// </summary>
        public GalvovelPolicyReturnObject GetPolicy()
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelPolicyReturnObject>(RequestBuilder.CreateMethodRequest(ApiEndpoints.GetPolicy, new SortedList(), null), true);
        }

        public class GalvovelPolicyItem
        {
            public string terms;
            public string termsURL;
            public string privacy;
            public string privacyURL;

            public override string ToString()
            {
                StringBuilder sb = new StringBuilder();

                sb.AppendLine("terms : " + terms);
                sb.AppendLine("termsURL : " + termsURL);
                sb.AppendLine("privacy : " + privacy);
                sb.AppendLine("privacyURL : " + privacyURL);

                return sb.ToString();
            }

            /// <summary>
            /// Fields start as empty strings, so an item built from a reply that omits a key shows
            /// empty text rather than null. GetPolicyItem can still set a field to null when the
            /// key is present with a null value.
            /// </summary>
            public GalvovelPolicyItem()
            {
                terms = string.Empty;
                termsURL = string.Empty;
                privacy = string.Empty;
                privacyURL = string.Empty;
            }
        }


        public class GalvovelPolicyReturnObject : GalvovelReturnObject
        {
            private GalvovelPolicyItem policyItem;
            private GalvovelPolicyItem extraPolicyItem;

            /// <summary>
            /// Returns null when the call failed or when an exception was caught and logged. It
            /// also returns null when the reply has no policy key; the cache then stays null, so
            /// the key is looked up again on the next call.
            /// </summary>
            public GalvovelPolicyItem GetReturnValueByPolicyItem()
            {
                try
                {
                    if (!IsSuccess()) { return null; }

                    // A cached item is returned as is, so every later call hands back the same
                    // object.
                    if (policyItem != null) { return policyItem; }

                    if (GetReturnValuetoJSON().ContainsKey("policy"))
                    {
                        policyItem = GetPolicyItem(GetReturnValuetoJSON()["policy"]);
                    }
                    return policyItem;
                }
                catch (Exception e)
                {
                    Logger.Log("GetReturnValueByPolicyItem : " + e.Message);
                }
                return null;
            }

            /// <summary>
            /// Works like GetReturnValueByPolicyItem but reads the policy2 key. It caches the
            /// result in its own field, so the two items never overwrite each other.
            /// </summary>
            public GalvovelPolicyItem GetReturnValueByExtraPolicyItem()
            {
                try
                {
                    if (!IsSuccess()) { return null; }

                    if (extraPolicyItem != null) { return extraPolicyItem; }

                    if (GetReturnValuetoJSON().ContainsKey("policy2"))
                    {
                        extraPolicyItem = GetPolicyItem(GetReturnValuetoJSON()["policy2"]);
                    }
                    return extraPolicyItem;
                }
                catch (Exception e)
                {
                    Logger.Log("GetReturnValueByExtraPolicyItem : " + e.Message);
                }
                return null;
            }

            /// <summary>
            /// Copies only the keys that are present, so a missing key keeps the constructor's
            /// empty string. For example, a reply holding only terms yields an item whose three
            /// other fields are empty.
            /// </summary>
            private GalvovelPolicyItem GetPolicyItem(JsonData data)
            {
                GalvovelPolicyItem policyItem = new GalvovelPolicyItem();
                if (data.ContainsKey("terms"))
                {
                    policyItem.terms = data["terms"]?.ToString();
                }
                if (data.ContainsKey("termsURL"))
                {
                    policyItem.termsURL = data["termsURL"]?.ToString();
                }
                if (data.ContainsKey("privacy"))
                {
                    policyItem.privacy = data["privacy"]?.ToString();
                }
                if (data.ContainsKey("privacyURL"))
                {
                    policyItem.privacyURL = data["privacyURL"]?.ToString();
                }
                return policyItem;
            }

            public GalvovelPolicyReturnObject() : base()
            {
                policyItem = null;
                extraPolicyItem = null;
            }

        }


    }
}
