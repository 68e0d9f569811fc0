/*
 * Requests a player's mail lists and claims mail contents, then parses the server's JSON replies
 * into item objects. Each public method has a blocking form and a callback form that share a
 * private builder. The builder picks the coupon endpoint or the general one from the MailType and
 * turns argument errors into a 400 error request. Coupon mail never sends a type string, while the
 * other kinds send the enum name in lower case. Three result classes walk the flattened JSON: one
 * for list replies with full mail metadata, and two for claim replies carrying items for many
 * mails or for one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using GALVOVEL;
using GALVOVEL.Utils;
using GALVOVEL.LitJson;

namespace GALVOVEL.Functions
{
	/// <summary>
	/// The lower-cased names of Admin, Rank and User go to the server as the mail type, so renaming
	/// one changes what is sent; Coupon instead selects separate endpoints.
	/// </summary>
	public enum MailType
	{
		Admin,
		Rank,
		Coupon,
		User
	}

	/// <summary>
	/// Has no fields of its own; all parsed state lives in the returned result objects.
	/// </summary>
	public class MailFunctions : Singleton<MailFunctions>
	{
		private Messages.ApiRequest GetMailListRequest(MailType mailType, int limit)
		{
			var methodType = ApiRoutes.ApiEndpoints.GetMailList;
			if (mailType == MailType.Coupon)
			{
				methodType = ApiRoutes.ApiEndpoints.GetCouponMailList;
			}

			try
			{
				// Clamps the limit to 1..100; for example, 250 becomes 100, and 0 or -5 becomes 1.
				if (limit > 100)
				{
					limit = 100;
				}
				if (limit < 1)
				{
					limit = 1;
				}

				if (mailType == MailType.Coupon)
				{
					// Coupon lists take only the limit; the other kinds put the lower-cased type
					// before it.
					return RequestFactories.RequestBuilder.CreateAuthenticatedRequest(methodType, limit);
				}

				return RequestFactories.RequestBuilder.CreateAuthenticatedRequest(methodType, mailType.ToString().ToLower(), limit);
			}
			catch (Exception e)
			{
				return RequestFactories.RequestBuilder.CreateErrorRequest(methodType, 400, "BadRequestException", e.Message);
			}
		}

		/// <summary>
		/// The caller reads the mails with GetReturnValueByMailItemList, passing the same MailType
		/// that was requested here.
		/// </summary>
		public GalvovelMailReturnObject GetMailList(MailType mailType, int limit)
		{
			var request = GetMailListRequest(mailType, limit);
			return Galvovel.GetNetworkManager().SendRequest<GalvovelMailReturnObject>(request, true);
		}

		public void GetMailList(MailType mailType, int limit, Galvovel.GalvovelCallback<GalvovelMailReturnObject> galvovelCallback)
		{
			var request = GetMailListRequest(mailType, limit);
			Galvovel.GetNetworkManager().SendRequestAsync<GalvovelMailReturnObject>(request, galvovelCallback, true);
		}

		/// <summary>
		/// Get a list of registered posts. Aggregate up to 10
		/// </summary>
		/// <param name="mailType">[Required][MailType]</param>
		public GalvovelMailReturnObject GetMailList(MailType mailType)
		{
			// Convenience overload with a limit of 10.
			return GetMailList(mailType, 10);
		}

		/// <summary>
		/// Get a list of registered posts. Aggregate up to 10
		/// </summary>
		/// <param name="mailType">[Required][MailType]</param>
		public void GetMailList(MailType mailType, Galvovel.GalvovelCallback<GalvovelMailReturnObject> galvovelCallback)
		{
			GetMailList(mailType, 10, galvovelCallback);
		}

		private Messages.ApiRequest ReadAllMailRequest(MailType mailType)
		{
			var methodType = ApiRoutes.ApiEndpoints.ReadAllMail;
			if (mailType == MailType.Coupon)
			{
				methodType = ApiRoutes.ApiEndpoints.SetCouponMail;
			}

			try
			{
				if (mailType == MailType.Coupon)
				{
					// Claiming all coupon mail sends no parameters; the other kinds send only
					// postType.
					return RequestFactories.RequestBuilder.CreateAuthenticatedRequest(methodType, null);
				}

				var param = new Param();
				param.Add("postType", mailType.ToString().ToLower());
				return RequestFactories.RequestBuilder.CreateTypedRequest<SortedList>(methodType, param.GetValue(), null);
			}
			catch (Exception e)
			{
				return RequestFactories.RequestBuilder.CreateErrorRequest(methodType, 400, "BadRequestException", e.Message);
			}
		}

		/// <summary>
		/// The reply is parsed with GetReturnValueByMailContentItemListList, giving one inner list
		/// per claimed mail.
		/// </summary>
		public GalvovelMailContentListListReturnObject ReadAllMail(MailType mailType)
		{
			var request = ReadAllMailRequest(mailType);
			return Galvovel.GetNetworkManager().SendRequest<GalvovelMailContentListListReturnObject>(request, true);
		}

		public void ReadAllMail(MailType mailType, Galvovel.GalvovelCallback<GalvovelMailContentListListReturnObject> galvovelCallback)
		{
			var request = ReadAllMailRequest(mailType);
			Galvovel.GetNetworkManager().SendRequestAsync<GalvovelMailContentListListReturnObject>(request, galvovelCallback, true);
		}

		private Messages.ApiRequest ReadMailRequest(MailType mailType, string mailInDate)
		{
			var methodType = ApiRoutes.ApiEndpoints.ReadMail;
			if (mailType == MailType.Coupon)
			{
				methodType = ApiRoutes.ApiEndpoints.UpdateCouponMail;
			}

			try
			{
				if (mailType == MailType.Coupon)
				{
					return RequestFactories.RequestBuilder.CreateAuthenticatedRequest(methodType, mailInDate);
				}

				var param = new Param();
				// A null or empty id is sent as "-" for non-coupon mail; coupon mail passes the id
				// unchanged.
				param.Add("postInDate", string.IsNullOrEmpty(mailInDate) ? "-" : mailInDate);
				param.Add("postType", mailType.ToString().ToLower());
				return RequestFactories.RequestBuilder.CreateTypedRequest<SortedList>(methodType, param.GetValue(), null);
			}
			catch (Exception e)
			{
				return RequestFactories.RequestBuilder.CreateErrorRequest(methodType, 400, "BadRequestException", e.Message);
			}
		}

		public GalvovelMailContentListReturnObject ReadMail(MailType mailType, string mailInDate)
		{
			var request = ReadMailRequest(mailType, mailInDate);
			return Galvovel.GetNetworkManager().SendRequest<GalvovelMailContentListReturnObject>(request, true);
		}

		public void ReadMail(MailType mailType, string mailInDate, Galvovel.GalvovelCallback<GalvovelMailContentListReturnObject> galvovelCallback)
		{
			var request = ReadMailRequest(mailType, mailInDate);
			Galvovel.GetNetworkManager().SendRequestAsync<GalvovelMailContentListReturnObject>(request, galvovelCallback, true);
		}

		/// <summary>
		/// One reward entry; itemInfo copies every field of the JSON item object as text, including
		/// chartFileName.
		/// </summary>
		public class GalvovelMailContentItem
		{
			public string chartFileName = string.Empty;
			public string chartName = string.Empty;
			public Dictionary<string, string> itemInfo = new Dictionary<string, string>();
			public string itemCount = string.Empty;

			public override string ToString()
			{
				var sb = new StringBuilder();
				sb.AppendLine("item :");
				foreach (var key in itemInfo.Keys)
				{
					sb.Append("\t" + $"{key} : {itemInfo[key]}" + "\n");
				}

				sb.AppendLine("\t" + $"chartFileName : {chartFileName}");
				sb.AppendLine("\t" + $"itemCount : {itemCount}");
				return sb.ToString();
			}
		}

		/// <summary>
		/// One parsed mail; for Coupon mail the parser fills only title, inDate, postType and
		/// items.
		/// </summary>
		public class GalvovelMailItem
		{
			public MailType postType;
			public string title = string.Empty;
			public string content = string.Empty;
			public string expirationDate = string.Empty;
			public string reservationDate = string.Empty;
			public string sentDate = string.Empty;
			public string nickname = string.Empty;
			public string inDate = string.Empty;
			public string author = string.Empty;
			public string rankType = string.Empty;
			public List<GalvovelMailContentItem> items = new List<GalvovelMailContentItem>();

			public override string ToString()
			{
				var sb = new StringBuilder();
				sb.AppendLine("title : " + title);
				sb.AppendLine("inDate : " + inDate);
				// Coupon mail prints only title, inDate and items, matching the fields filled for
				// it.
				if (postType == MailType.Admin || postType == MailType.User || postType == MailType.Rank)
				{
					sb.AppendLine("content : " + content);
					sb.AppendLine("expirationDate : " + expirationDate);
					sb.AppendLine("reservationDate : " + reservationDate);
					sb.AppendLine("sentDate : " + sentDate);
					sb.AppendLine("nickname : " + nickname);

					if (postType == MailType.Admin)
					{
						sb.AppendLine("author : " + author);
					}

					if (postType == MailType.Rank)
					{
						sb.AppendLine("rankType : " + rankType);
					}
				}

				sb.AppendLine("items : ");
				foreach (var item in items)
				{
					sb.AppendLine(item.ToString());
				}

				return sb.ToString();
			}
		}

		public class GalvovelMailReturnObject : GalvovelReturnObject
		{
			/// <summary>
			/// Cache of the parsed list; it stays null until the first parse attempt on a
			/// successful response.
			/// </summary>
			private List<GalvovelMailItem> _list = null;

			/// <returns>Return only Success Response</returns>
			public List<GalvovelMailItem> GetReturnValueByMailItemList(MailType mailType)
			{
				try
				{
					// A failed response returns null, or a list cached earlier. Once parsed, later
					// calls return the same list even if a different mailType is passed.
					if (!IsSuccess() || (this._list != null))
					{
						return this._list;
					}

					this._list = new List<GalvovelMailItem>();
					var jsonPost = GetFlattenJSON();
					var postList = jsonPost["postList"];
					for (var i = 0; i < postList.Count; i++)
					{
						var mail = new GalvovelMailItem();
						mail.inDate = postList[i]["inDate"].ToString();
						mail.title = postList[i]["title"].ToString();
						// postType comes from the argument, not the JSON, so the caller must pass
						// the type that was requested.
						mail.postType = mailType;
						if (mailType == MailType.Admin || mailType == MailType.User || mailType == MailType.Rank)
						{
							mail.content = postList[i]["content"].ToString();
							mail.expirationDate = postList[i]["expirationDate"].ToString();
							mail.reservationDate = postList[i]["reservationDate"].ToString();
							// Only nickname tolerates a JSON null; the other required keys must be
							// present and non-null, or parsing stops in the catch below.
							mail.nickname = postList[i]["nickname"]?.ToString();
							mail.sentDate = postList[i]["sentDate"].ToString();

							// author and rankType are optional keys, left empty when absent.
							if (postList[i].ContainsKey("author"))
							{
								mail.author = postList[i]["author"].ToString();
							}

							if (postList[i].ContainsKey("rankType"))
							{
								mail.rankType = postList[i]["rankType"].ToString();
							}
						}

						if (postList[i]["items"].Count > 0)
						{
							for (var j = 0; j < postList[i]["items"].Count; j++)
							{
								var json = postList[i]["items"][j];
								var item = new GalvovelMailContentItem();
								item.itemCount = json["itemCount"].ToString();
								item.chartName = (json.ContainsKey("chartName")) ? json["chartName"].ToString() : string.Empty;
								// chartFileName is read from the nested item object and is also
								// copied into itemInfo by the loop below.
								item.chartFileName = json["item"]["chartFileName"].ToString();
								foreach (string key in json["item"].Keys)
								{
									item.itemInfo.Add(key, json["item"][key].ToString());
								}

								mail.items.Add(item);
							}
						}

						this._list.Add(mail);
					}
				}
				catch (Exception e)
				{
					// A parse error is logged, and the mails added before it stay in the cached
					// list that is returned.
					Diagnostics2.Logger.LogError("GetReturnValueByMailItemList : " + e.Message);
				}

				return this._list;
			}
		}

		public class GalvovelMailContentListListReturnObject : GalvovelReturnObject
		{
			/// <returns>Return only Success Response</returns>
			public List<List<GalvovelMailContentItem>> GetReturnValueByMailContentItemListList(MailType mailType)
			{
				// Starts empty, so a failed response or an early parse error yields an empty list,
				// never null.
				var itemLists = new List<List<GalvovelMailContentItem>>();
				try
				{
					if (IsSuccess())
					{
						// postItems holds one array per claimed mail; each becomes its own inner
						// list, which is empty when that mail had no items.
						foreach (JsonData mailItems in GetFlattenJSON()["postItems"])
						{
							var itemList = new List<GalvovelMailContentItem>();
							if (mailItems.Count > 0)
							{
								foreach (JsonData json in mailItems)
								{
									var item = new GalvovelMailContentItem();
									item.chartFileName = json["item"]["chartFileName"].ToString();
									item.chartName = (json.ContainsKey("chartName")) ? json["chartName"].ToString() : string.Empty;
									item.itemCount = json["itemCount"].ToString();
									foreach (string key in json["item"].Keys)
									{
										item.itemInfo.Add(key, json["item"][key].ToString());
									}

									itemList.Add(item);
								}
							}

							itemLists.Add(itemList);
						}
					}
				}
				catch (Exception e)
				{
					Diagnostics2.Logger.LogError("GetReturnValueByMailContentItemListList : " + e.Message);
				}

				return itemLists;
			}
		}

		public class GalvovelMailContentListReturnObject : GalvovelReturnObject
		{
			/// <returns>Return only Success Response</returns>
			public List<GalvovelMailContentItem> GetReturnValueByMailContentItemList(MailType mailType)
			{
				// Here postItems is one flat array of items for the single claimed mail.
				var items = new List<GalvovelMailContentItem>();
				try
				{
					if (IsSuccess())
					{
						JsonData contents = GetFlattenJSON()["postItems"];
						foreach (JsonData json in contents)
						{
							var item = new GalvovelMailContentItem();
							item.itemCount = json["itemCount"].ToString();
							item.chartName = (json.ContainsKey("chartName")) ? json["chartName"].ToString() : string.Empty;
							item.chartFileName = json["item"]["chartFileName"].ToString();
							foreach (string key in json["item"].Keys)
							{
								item.itemInfo.Add(key, json["item"][key].ToString());
							}

							items.Add(item);
						}
					}
				}
				catch (Exception e)
				{
					// Items parsed before the error are kept in the returned list.
					Diagnostics2.Logger.LogError("GetReturnValueByMailContentItemList : " + e.Message);
				}

				return items;
			}
		}
	}
}
