/*
 * Wraps the probability-table server calls and parses the reply to the table list call. Each
 * operation has a blocking overload that returns the reply and a callback overload that hands it
 * over asynchronously. Both build the same authenticated request from an endpoint and an argument
 * array. Only the table list has a typed reply object: on first access it flattens the returned
 * rows, converts each into a GalvovelProbabilityTableItem and caches the list. The other calls
 * return the generic reply object, and callers read its JSON themselves.
 */
using System.Text;
using GALVOVEL.LitJson;
using GALVOVEL.Utils;
using RequestFactories;
using ApiRoutes;
using Diagnostics2;
using static GALVOVEL.Galvovel;
using System;
using System.Collections.Generic;

namespace GALVOVEL.Functions
{
    public class ProbabilityTableFunctions : Singleton<ProbabilityTableFunctions>
    {
        /// <summary>
        /// The argument array is passed positionally in count-then-cardFileId order, which is the
        /// reverse of the parameter list. Both overloads of this call must keep that order.
        /// </summary>
        public GalvovelReturnObject GetProbabilitiesPickup(string cardFileId, int count)
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelReturnObject>(RequestBuilder.CreateAuthenticatedRequest(ApiEndpoints.GetProbabilitiesPickup, new object[] { count, cardFileId }), true);
        }

        public void GetProbabilitiesPickup(string cardFileId, int count, GalvovelCallback<GalvovelReturnObject> callback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync<GalvovelReturnObject>(RequestBuilder.CreateAuthenticatedRequest(ApiEndpoints.GetProbabilitiesPickup, new object[] { count, cardFileId }), callback, true);
        }

        /// <summary>
        /// Sends only cardFileId and returns the generic reply, so the caller reads the content
        /// from its JSON.
        /// </summary>
        public GalvovelReturnObject GetProbabilityContent(string cardFileId)
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelReturnObject>(RequestBuilder.CreateAuthenticatedRequest(ApiEndpoints.GetProbabilityContent, new object[] { cardFileId }), true);
        }

        public void GetProbabilityContent(string cardFileId, GalvovelCallback<GalvovelReturnObject> callback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync<GalvovelReturnObject>(RequestBuilder.CreateAuthenticatedRequest(ApiEndpoints.GetProbabilityContent, new object[] { cardFileId }), callback, true);
        }

        /// <summary>
        /// Differs from GetProbabilitiesPickup only by its endpoint and by sending no count.
        /// </summary>
        public GalvovelReturnObject GetProbabilityPickup(string cardFileId)
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelReturnObject>(RequestBuilder.CreateAuthenticatedRequest(ApiEndpoints.GetProbabilityPickup, new object[] { cardFileId }), true);
        }

        public void GetProbabilityPickup(string cardFileId, GalvovelCallback<GalvovelReturnObject> callback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync<GalvovelReturnObject>(RequestBuilder.CreateAuthenticatedRequest(ApiEndpoints.GetProbabilityPickup, new object[] { cardFileId }), callback, true);
        }

        /// <summary>
        /// Passes null as the argument array because the list call takes no arguments. It asks for
        /// the typed reply so that GetReturnValueByProbabilityTableList can parse it.
        /// </summary>
        public GalvovelProbabilityTableReturnObject GetProbabilityTableList()
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelProbabilityTableReturnObject>(RequestBuilder.CreateAuthenticatedRequest(ApiEndpoints.GetProbabilityTableList, null), true);
        }

        public void GetProbabilityTableList(GalvovelCallback<GalvovelProbabilityTableReturnObject> callback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync<GalvovelProbabilityTableReturnObject>(RequestBuilder.CreateAuthenticatedRequest(ApiEndpoints.GetProbabilityTableList, null), callback, true);
        }

        public class GalvovelProbabilityTableItem
        {
            public string probabilityName;
            public string probabilityExplain;
            public string selectedProbabilityFileId;

            public override string ToString()
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine($"probabilityName: {probabilityName}");
                sb.AppendLine($"probabilityExplain: {probabilityExplain}");
                sb.AppendLine($"selectedProbabilityFileId: {selectedProbabilityFileId}");
                return sb.ToString();
            }


            /// <summary>
            /// Fields start empty rather than null, but the parser overwrites all three for every
            /// row it reads.
            /// </summary>
            public GalvovelProbabilityTableItem()
            {
                this.probabilityName = string.Empty;
                this.probabilityExplain = string.Empty;
                this.selectedProbabilityFileId = string.Empty;
            }
        }

        public class GalvovelProbabilityTableReturnObject : GalvovelReturnObject
        {
            private List<GalvovelProbabilityTableItem> probabilityTableList;

            /// <summary>
            /// When the call failed, this returns the cached field, which is null unless an earlier
            /// call parsed it. Otherwise it builds the list once from the flattened rows, and every
            /// row must hold all three keys. If a row lookup throws, the exception is logged. The
            /// items added so far stay in the cached list, which is returned now and on later
            /// calls.
            /// </summary>
            public List<GalvovelProbabilityTableItem> GetReturnValueByProbabilityTableList()
            {
                try
                {
                    if (IsSuccess() == false || probabilityTableList != null)
                    {
                        return this.probabilityTableList;
                    }

                    probabilityTableList = new List<GalvovelProbabilityTableItem>();

                    // The loop treats the flattened result as an indexed array of row objects
                    // keyed by field name.
                    JsonData probabilityTable = this.FlattenRows();

                    for (int i = 0; i < probabilityTable.Count; i++)
                    {
                        GalvovelProbabilityTableItem item = new GalvovelProbabilityTableItem();
                        item.probabilityName = probabilityTable[i]["probabilityName"].ToString();
                        item.probabilityExplain = probabilityTable[i]["probabilityExplain"].ToString();
                        item.selectedProbabilityFileId = probabilityTable[i]["selectedProbabilityFileId"].ToString();
                        probabilityTableList.Add(item);
                    }
                }
                catch (Exception e)
                {
                    Logger.Log("GetReturnValueByProbabilityTableList : " + e.Message);
                }
                
                return probabilityTableList;
            }

            public GalvovelProbabilityTableReturnObject() : base()
            {
                probabilityTableList = null;
            }

        }


    }
}
