/*
 * Wraps the friend-related server calls. It covers sending, cancelling, accepting and rejecting
 * friend requests, deleting friends, and paging through the friend list and the received and sent
 * request lists. Each operation has a private Build method that validates or clamps its arguments
 * and produces a Messages.ApiRequest. Thin public overloads then hand that request to
 * Galvovel.GetNetworkManager(), through SendRequest for a blocking result or SendRequestAsync with
 * a callback. Build methods never throw to the caller; they catch failures and return an error
 * request with status 400. List responses come back as return-object subclasses that turn the
 * flattened JSON rows into item objects when asked.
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
    /// Reached through Singleton&lt;FriendFunctions&gt;; it has no fields of its own, so every
    /// method works only from its arguments and the network manager.
    /// </summary>
    public class FriendFunctions : Singleton<FriendFunctions>
    {

        #region 1. SendFriendRequest
        /// <summary>
        /// Result type shared by the unresolved and the sent friend request lists; it parses the
        /// response rows into GalvovelFriendRequestItem objects the first time it is asked.
        /// </summary>
        public class GalvovelFriendRequestReturnObject : GalvovelReturnObject
        {
            

            /// <summary>
            /// Parsed rows, kept after the first parse so later calls reuse them; null until then.
            /// </summary>
            List<GalvovelFriendRequestItem> list = null;

            public List<GalvovelFriendRequestItem> GetReturnValueByFriendRequestList()
            {
                try
                {
                    // On a failed response nothing is parsed and the field is returned as it
                    // stands, which is null unless an earlier call filled it.
                    if (!IsSuccess())
                        return list;

                    //리스트 초기화
                    if (list == null)
                    {


                        // The list is assigned before the rows are read, so every later call skips
                        // this block and returns this same instance, even if the loop below stops
                        // early.
                        list = new List<GalvovelFriendRequestItem>();

                        JsonData row = FlattenRows();


                        // No rows gives an empty list rather than null.
                        if (row == null)
                            return list;


                        for (int i = 0; i < row.Count; i++)
                        {
                            GalvovelFriendRequestItem friend = new GalvovelFriendRequestItem();

                            // nickname is optional per row and stays null when absent; inDate and
                            // createdAt are read directly with no such check.
                            if (row[i].ContainsKey("nickname") == true)
                                friend.nickname = row[i]["nickname"].ToString();

                            friend.inDate = row[i]["inDate"].ToString();
                            friend.createdAt = row[i]["createdAt"].ToString();


                            list.Add(friend);
                        }
                    }

                }

                catch (Exception e)
                {
                    // Any exception while parsing is logged and swallowed, and the method returns
                    // the list holding the rows added before the failure.
                    Diagnostics2.Logger.LogError("GetReturnValueByFriendRequestItemList : " + e.Message);
                }


                return list;

            }
        }

        /// <summary>
        /// Puts the target player's id in the body under the key gamerInDate; a null or empty id
        /// becomes a 400 BadRequestException error request instead of an exception.
        /// </summary>
        private Messages.ApiRequest BuildSendFriendRequest(string playerInDate)
        {
            App.Sessions.SessionKey endpoint = ApiRoutes.ApiEndpoints.SendFriendRequest;
            try
            {
                if (string.IsNullOrEmpty(playerInDate))
                    throw new Exception("playerInDate is null or empty");

                Param param = new Param();
                param.Add<string>("gamerInDate", playerInDate);
                // The body is the Param's value, typed as SortedList, with no extra argument
                // array.
                return RequestFactories.RequestBuilder.CreateTypedRequest<SortedList>(endpoint, param.GetValue(), null);
            }
            catch (Exception e)
            {
                return RequestFactories.RequestBuilder.CreateErrorRequest(endpoint, 400, "BadRequestException", e.Message);
            }
        }

        /// <summary>
        /// Asynchronous form; the result is handed to callback.
        /// </summary>
        public void SendFriendRequest(string playerInDate, Galvovel.GalvovelCallback<GalvovelReturnObject> callback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync<GalvovelReturnObject>(BuildSendFriendRequest(playerInDate), callback, true);
        }

        /// <summary>
        /// Blocking form built from the same request.
        /// </summary>
        public GalvovelReturnObject SendFriendRequest(string playerInDate)
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelReturnObject>(BuildSendFriendRequest(playerInDate), true);
        }
        #endregion

        #region 2. CancelFriendRequest
        /// <summary>
        /// Unlike send and accept, the id goes in the argument array of an authenticated request
        /// rather than in a body; the same empty-id check yields a 400 error request.
        /// </summary>
        private Messages.ApiRequest BuildCancelFriendRequest(string playerInDate)
        {
            App.Sessions.SessionKey endpoint = ApiRoutes.ApiEndpoints.CancelFriendRequest;
            try
            {
                if (string.IsNullOrEmpty(playerInDate))
                    throw new Exception("playerInDate is null or empty");

                return RequestFactories.RequestBuilder.CreateAuthenticatedRequest(endpoint, new object[] { playerInDate });
            }
            catch (Exception e)
            {
                return RequestFactories.RequestBuilder.CreateErrorRequest(endpoint, 400, "BadRequestException", e.Message);
            }
        }

        public void CancelFriendRequest(string playerInDate, Galvovel.GalvovelCallback<GalvovelReturnObject> callback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync<GalvovelReturnObject>(BuildCancelFriendRequest(playerInDate), callback, true);
        }

        public GalvovelReturnObject CancelFriendRequest(string playerInDate)
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelReturnObject>(BuildCancelFriendRequest(playerInDate), true);
        }
        #endregion

        #region 3. AcceptFriendRequest
        /// <summary>
        /// Same body shape as sending a request: the id goes under gamerInDate.
        /// </summary>
        private Messages.ApiRequest BuildAcceptFriendRequest(string playerInDate)
        {
            App.Sessions.SessionKey endpoint = ApiRoutes.ApiEndpoints.AcceptFriendRequest;
            try
            {
                if (string.IsNullOrEmpty(playerInDate))
                    throw new Exception("playerInDate is null or empty");

                Param param = new Param();
                param.Add<string>("gamerInDate", playerInDate);
                return RequestFactories.RequestBuilder.CreateTypedRequest<SortedList>(endpoint, param.GetValue(), null);
            }
            catch (Exception e)
            {
                return RequestFactories.RequestBuilder.CreateErrorRequest(endpoint, 400, "BadRequestException", e.Message);
            }
        }

        public void AcceptFriendRequest(string playerInDate, Galvovel.GalvovelCallback<GalvovelReturnObject> callback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync<GalvovelReturnObject>(BuildAcceptFriendRequest(playerInDate), callback, true);
        }

        public GalvovelReturnObject AcceptFriendRequest(string playerInDate)
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelReturnObject>(BuildAcceptFriendRequest(playerInDate), true);
        }
        #endregion



        #region 4. RejectFriendRequest
        /// <summary>
        /// Same shape as cancelling: the id is the single entry of the argument array, and an empty
        /// id turns into a 400 error request.
        /// </summary>
        private Messages.ApiRequest BuildRejectFriendRequest(string playerInDate)
        {
            App.Sessions.SessionKey endpoint = ApiRoutes.ApiEndpoints.RejectFriendRequest;
            try
            {
                if (string.IsNullOrEmpty(playerInDate))
                    throw new Exception("playerInDate is null or empty");

                return RequestFactories.RequestBuilder.CreateAuthenticatedRequest(endpoint, new object[] { playerInDate });
            }
            catch (Exception e)
            {
                return RequestFactories.RequestBuilder.CreateErrorRequest(endpoint, 400, "BadRequestException", e.Message);
            }
        }

        public void RejectFriendRequest(string playerInDate, Galvovel.GalvovelCallback<GalvovelReturnObject> callback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync<GalvovelReturnObject>(BuildRejectFriendRequest(playerInDate), callback, true);
        }

        public GalvovelReturnObject RejectFriendRequest(string playerInDate)
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelReturnObject>(BuildRejectFriendRequest(playerInDate), true);
        }
        #endregion




        #region 5. DeleteFriend
        /// <summary>
        /// Same shape as cancel and reject: the friend's id in the argument array, empty id
        /// rejected with a 400 error request.
        /// </summary>
        private Messages.ApiRequest BuildDeleteFriend(string playerInDate)
        {
            App.Sessions.SessionKey endpoint = ApiRoutes.ApiEndpoints.DeleteFriend;
            try
            {
                if (string.IsNullOrEmpty(playerInDate))
                    throw new Exception("playerInDate is null or empty");

                return RequestFactories.RequestBuilder.CreateAuthenticatedRequest(endpoint, new object[] { playerInDate });
            }
            catch (Exception e)
            {
                return RequestFactories.RequestBuilder.CreateErrorRequest(endpoint, 400, "BadRequestException", e.Message);
            }
        }

        public void DeleteFriend(string playerInDate, Galvovel.GalvovelCallback<GalvovelReturnObject> callback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync<GalvovelReturnObject>(BuildDeleteFriend(playerInDate), callback, true);
        }

        public GalvovelReturnObject DeleteFriend(string playerInDate)
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelReturnObject>(BuildDeleteFriend(playerInDate), true);
        }
        #endregion


        #region 6. GetFriendList
        /// <summary>
        /// Data holder for one friend row; nickname may be null when the server row has none.
        /// </summary>
        public class GalvovelFriendItem
        {
            public string nickname;
            public string inDate;
            public string lastLogin;
            public string createdAt;

            /// <summary>
            /// AppendLine ends each line with Environment.NewLine, so the text has four lines, each
            /// closed by a line break.
            /// </summary>
            public override string ToString()
            {
                StringBuilder str = new StringBuilder();

                str.AppendLine("nickname : " + nickname);
                str.AppendLine("inDate : " + inDate);
                str.AppendLine("lastLogin : " + lastLogin);
                str.AppendLine("createdAt : " + createdAt);

                return str.ToString();
            }
        }

        /// <summary>
        /// Result type returned by GetFriendList.
        /// </summary>
        public class GalvovelFriendReturnObject : GalvovelReturnObject
        {
            /// <summary>
            /// Builds a new list on every call instead of caching it. It never returns null: a
            /// failed response or no rows gives an empty list, and a logged exception gives the
            /// rows parsed so far.
            /// </summary>
            public List<GalvovelFriendItem> GetReturnValueByFriendList()
            {

                List<GalvovelFriendItem> items = new List<GalvovelFriendItem>();


                try
                {
                    if (!IsSuccess())
                        return items;

                    JsonData row = FlattenRows();

                    if (row == null)
                        return items;

                    for (int i = 0; i < row.Count; i++)
                    {
                        GalvovelFriendItem item = new GalvovelFriendItem();

                        if (row[i].ContainsKey("nickname") == true)
                            item.nickname = row[i]["nickname"].ToString();

                        item.inDate = row[i]["inDate"].ToString();
                        item.lastLogin = row[i]["lastLogin"].ToString();
                        item.createdAt = row[i]["createdAt"].ToString();


                        items.Add(item);

                    }
                }

                catch (Exception e)
                {
                    Diagnostics2.Logger.LogError("GetReturnValueByFriendItemList : " + e.Message);
                }
                return items;

            }
        }

        /// <summary>
        /// Clamps the paging values before building the request. A negative limit becomes 10 and a
        /// limit above 100 becomes 100, while offset is held between 0 and 100. For example, limit
        /// -5 with offset 250 is sent as 10 and 100; limit 0 is not below zero and is sent
        /// unchanged.
        /// </summary>
        private Messages.ApiRequest BuildGetFriendList(int limit, int offset)
        {
            App.Sessions.SessionKey endpoint = ApiRoutes.ApiEndpoints.GetFriendList;
            try
            {
                if (limit < 0)
                    limit = 10;
                if (limit > 100)
                    limit = 100;
                if (offset > 100)
                    offset = 100;
                if (offset < 0)
                    offset = 0;

                // limit and offset go in the argument array, in that order.
                return RequestFactories.RequestBuilder.CreateAuthenticatedRequest(endpoint, new object[] { limit, offset });
            }
            catch (Exception e)
            {
                return RequestFactories.RequestBuilder.CreateErrorRequest(endpoint, 400, "BadRequestException", e.Message);
            }
        }

        public void GetFriendList(int limit, int offset, Galvovel.GalvovelCallback<GalvovelFriendReturnObject> callback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync<GalvovelFriendReturnObject>(BuildGetFriendList(limit, offset), callback, true);


        }

        /// <summary>
        /// Starts from offset 0.
        /// </summary>
        public void GetFriendList(int limit, Galvovel.GalvovelCallback<GalvovelFriendReturnObject> callback)
        {
            GetFriendList(limit, 0, callback);
        }

        /// <summary>
        /// Uses 10 rows from offset 0, the same values as the optional parameters of the blocking
        /// overload.
        /// </summary>
        public void GetFriendList(Galvovel.GalvovelCallback<GalvovelFriendReturnObject> callback)
        {
            GetFriendList(10, 0, callback);
        }

        /// <summary>
        /// Blocking form; its optional parameters give the same defaults as the callback overloads.
        /// </summary>
        public GalvovelFriendReturnObject GetFriendList(int limit = 10, int offset = 0)
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelFriendReturnObject>(BuildGetFriendList(limit, offset), true);
        }
        #endregion





        #region 7. GalvovelFriendRequestItem

        /// <summary>
        /// One friend request row; unlike GalvovelFriendItem it carries no lastLogin.
        /// </summary>
        public class GalvovelFriendRequestItem
        {
            public string nickname;
            public string inDate;
            public string createdAt;

            public override string ToString()
            {

                // Joins the lines with a literal \n rather than AppendLine, so its line endings
                // differ from GalvovelFriendItem.ToString wherever Environment.NewLine is not \n.
                return "nickname : " + this.nickname + "\n" + ("inDate : " + this.inDate) + "\n" + ("createdAt : " + this.createdAt) + "\n";


            }
        }
        #endregion

        #region 8. GetUnresolvedFriendRequestList

        /// <summary>
        /// Same clamping as BuildGetFriendList: a limit below 0 becomes 10, a limit above 100
        /// becomes 100, and offset is held to 0 through 100.
        /// </summary>
        private Messages.ApiRequest BuildGetUnresolvedFriendRequestList(int limit, int offset)
        {
            App.Sessions.SessionKey endpoint = ApiRoutes.ApiEndpoints.GetUnresolvedFriendRequestList;
            try
            {
                if (limit < 0)
                    limit = 10;
                if (limit > 100)
                    limit = 100;
                if (offset > 100)
                    offset = 100;
                if (offset < 0)
                    offset = 0;

                return RequestFactories.RequestBuilder.CreateAuthenticatedRequest(endpoint, new object[] { limit, offset });
            }
            catch (Exception e)
            {
                return RequestFactories.RequestBuilder.CreateErrorRequest(endpoint, 400, "BadRequestException", e.Message);
            }
        }

        /// <summary>
        /// Asynchronous form; the callback gets a GalvovelFriendRequestReturnObject to parse.
        /// </summary>
        public void GetUnresolvedFriendRequestList(int limit, int offset, Galvovel.GalvovelCallback<GalvovelFriendRequestReturnObject> callback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync<GalvovelFriendRequestReturnObject>(BuildGetUnresolvedFriendRequestList(limit, offset), callback, true);
        }

        public void GetUnresolvedFriendRequestList(int limit, Galvovel.GalvovelCallback<GalvovelFriendRequestReturnObject> callback)
        {
            GetUnresolvedFriendRequestList(limit, 0, callback);
        }

        public void GetUnresolvedFriendRequestList(Galvovel.GalvovelCallback<GalvovelFriendRequestReturnObject> callback)
        {
            GetUnresolvedFriendRequestList(10, 0, callback);
        }

        /// <summary>
        /// The blocking overloads default to limit 10 and offset 0 through explicit overloads
        /// rather than optional parameters, matching the callback overloads.
        /// </summary>
        public GalvovelFriendRequestReturnObject GetUnresolvedFriendRequestList()
        {
            return GetUnresolvedFriendRequestList(10, 0);
        }

        public GalvovelFriendRequestReturnObject GetUnresolvedFriendRequestList(int limit)
        {
            return GetUnresolvedFriendRequestList(limit, 0);
        }

        public GalvovelFriendRequestReturnObject GetUnresolvedFriendRequestList(int limit, int offset)
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelFriendRequestReturnObject>(BuildGetUnresolvedFriendRequestList(limit, offset), true);
        }
        #endregion



        /// <summary>
        /// Lists the requests this player has sent, using the same clamping and argument order as
        /// the other paged lists; its result is parsed by GalvovelFriendRequestReturnObject as
        /// well.
        /// </summary>
        private Messages.ApiRequest BuildGetSentFriendRequestList(int limit, int offset)
        {
            App.Sessions.SessionKey endpoint = ApiRoutes.ApiEndpoints.GetSentFriendRequestList;
            try
            {
                if (limit < 0)
                    limit = 10;
                if (limit > 100)
                    limit = 100;
                if (offset > 100)
                    offset = 100;
                if (offset < 0)
                    offset = 0;

                return RequestFactories.RequestBuilder.CreateAuthenticatedRequest(endpoint, new object[] { limit, offset });
            }
            catch (Exception e)
            {
                return RequestFactories.RequestBuilder.CreateErrorRequest(endpoint, 400, "BadRequestException", e.Message);
            }
        }

        public void GetSentFriendRequestList(int limit, int offset, Galvovel.GalvovelCallback<GalvovelFriendRequestReturnObject> callback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync<GalvovelFriendRequestReturnObject>(BuildGetSentFriendRequestList(limit, offset), callback, true);
        }

        /// <summary>
        /// Starts from offset 0; the overload below also uses limit 10.
        /// </summary>
        public void GetSentFriendRequestList(int limit, Galvovel.GalvovelCallback<GalvovelFriendRequestReturnObject> callback)
        {
            GetSentFriendRequestList(limit, 0, callback);
        }

        public void GetSentFriendRequestList(Galvovel.GalvovelCallback<GalvovelFriendRequestReturnObject> callback)
        {
            GetSentFriendRequestList(10, 0, callback);
        }

        public GalvovelFriendRequestReturnObject GetSentFriendRequestList()
        {
            return GetSentFriendRequestList(10, 0);
        }

        public GalvovelFriendRequestReturnObject GetSentFriendRequestList(int limit)
        {
            return GetSentFriendRequestList(limit, 0);
        }

        public GalvovelFriendRequestReturnObject GetSentFriendRequestList(int limit, int offset)
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelFriendRequestReturnObject>(BuildGetSentFriendRequestList(limit, offset), true);
        }
    }
}
