using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using GALVOVEL.LitJson;
using System.Collections;
using ApiEndpoints = ApiRoutes.ApiEndpoints;
using RequestBuilder = RequestFactories.RequestBuilder;
using ApiRequest = Messages.ApiRequest;
using SessionKey = App.Sessions.SessionKey;
using Logger = Diagnostics2.Logger;

namespace GALVOVEL.Functions
{
    /// <summary>
    /// This class provides user table data.
    /// </summary>
    public partial class PlayerTable : Utils.Singleton<PlayerTable>
    {
        #region 데이터 통합 압축으로 이하여 추가된 변수들
        /// <summary>
        /// 서버에서 압축/압축해제가 필요한 테이블 컬럼들
        /// tableName : column list
        /// </summary>
        private Dictionary<string, HashSet<string>> CompressTableDic = new Dictionary<string, HashSet<string>>();
        /// <summary>
        /// 서버에서 압축/압축해제가 필요한 테이블 로드성공여부 
        /// </summary>
        private bool isCompressTableLoadSuccess = false;
        #endregion

        #region 데이터 통합 압축으로 이하여 추가된 함수들
        internal bool HasCompressColumns(string tableName)
        {
            return CompressTableDic.ContainsKey(tableName);
        }
        internal void CompressTableAsync(string tableName, Param data, System.Action<GalvovelReturnObject> compressCallback)
        {

            GalvovelReturnObject errorBro = null;

            Galvovel.GetNetworkManager().SendTask(() =>
               {
                   TryCompressParams(tableName, data, out errorBro);
               },
               () =>
               {
                   compressCallback(errorBro);
               }
            );
        }
        internal bool TryCompressParams(string tableName, Param param, out GalvovelReturnObject errorBro)
        {
            errorBro = null;
            bool success = false;

            try
            {
                foreach (string key in this.CompressTableDic[tableName].Where(keyName => param.ContainsKey(keyName)))
                {
                    string data = string.Empty;

                    if (param[key] is ICollection || param[key] is IDictionary)
                    {
                        data = JsonMapper.ToJson(param[key]);
                    }
                    else
                    {
                        data = param[key].ToString();
                    }

                    param[key] = CompressionLib.Codec.ColumnCodec.CompressStringToBase64(data);
                }

                success = true;
            }
            catch (Exception e)
            {
                errorBro = new GalvovelReturnObject();
                errorBro.StatusCode = 400;
                errorBro.ErrorCode = "Exception";
                errorBro.Message = e.Message + " in " + tableName + " table";
                success = false;
            }

            return success;
        }

        internal void DecompressResponses(List<string> tables, GalvovelReturnObject bro)
        {
            try
            {
                JsonData json = bro.GetFlattenJSON();

                bool hasDecompress = false;
                for (int i = 0; i < tables.Count; ++i)
                {
                    if (this.HasCompressColumns(tables[i]))
                    {
                        Decompress(tables[i], json["Responses"][i]);
                        hasDecompress = true;
                    }
                }

                if (hasDecompress)
                {
                    string jsonString = Regex.Replace(json.ToJson(), @"\\u(?<Value>[a-zA-Z0-9]{4})", m =>
                    {
                        return ((char)int.Parse(m.Groups["Value"].Value, NumberStyles.HexNumber)).ToString();
                    });

                    bro.SetReturnValue(jsonString);
                }
            }
            catch (Exception e)
            {
                bro.StatusCode = 400;
                bro.ErrorCode = "CompressionError";
                bro.Message = e.Message;
                bro.ClearReturnValue();

            }
        }

        internal void DecompressResponsesAsync(List<string> tables, GalvovelReturnObject bro, System.Action decompressCallback)
        {
            Galvovel.GetNetworkManager().SendTask
            (
               () => DecompressResponses(tables, bro),
               decompressCallback
            );
        }
        internal void DecompressResponseAsync(string tableName, GalvovelReturnObject bro, System.Action<GalvovelReturnObject> decompressCallback)
        {
            Galvovel.GetNetworkManager().SendTask
            (
               () => DecompressResponse(tableName, bro),
               () => decompressCallback(bro)
            );
        }
        internal void DecompressResponse(string tableName, GalvovelReturnObject bro)
        {
            try
            {
                JsonData json = bro.GetFlattenJSON();

                if (json.ContainsKey("row"))
                {
                    JsonData row = json["row"];
                    Decompress(tableName, row);
                }
                else if (json.ContainsKey("rows"))
                {
                    foreach (JsonData row in json["rows"])
                    {
                        Decompress(tableName, row);
                    }
                }
                else
                {
                    throw new Exception("row or rows not found");
                }

                string jsonString = Regex.Replace(json.ToJson(), @"\\u(?<Value>[a-zA-Z0-9]{4})", m =>
                {
                    return ((char)int.Parse(m.Groups["Value"].Value, NumberStyles.HexNumber)).ToString();
                });

                bro.SetReturnValue(jsonString);

            }
            catch (Exception e)
            {
                bro.StatusCode = 400;
                bro.ErrorCode = "CompressionError";
                bro.Message = e.Message;
                bro.ClearReturnValue();

            }
        }
         
        private void Decompress(string tableName, JsonData row)
        {
            foreach (string key in this.CompressTableDic[tableName].Where(keyName => row.ContainsKey(keyName)))
            {
                //압축되어있는 컬럼이 아니라면 조수를 하지 않는다 [ true or True => return]
                if (row[key].ToString() == "true" || row[key].ToString() == "True")
                    continue;


                string decompressString = CompressionLib.Codec.ColumnCodec.DecompressStringFromBase64(row[key].ToString());



                if (decompressString.StartsWith("[") || decompressString.StartsWith("{"))
                {
                    JsonData jsonData = JsonMapper.ToObject(decompressString);
                    row[key] = JsonMapper.ToObject(jsonData.ToJson());
                }
                else
                {
                    row[key] = decompressString;
                }
            }
        }
        #endregion

        #region Get Table Use Information (+ 데이터 통합 압축으로 이하여 decompress 추가)
        internal GalvovelReturnObject GetTableInfo()
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelReturnObject>(RequestBuilder.CreateAuthenticatedRequest(ApiEndpoints.GetCompressTableList, null), true);
        }
        internal void GetTableInfoAsync(Galvovel.GalvovelCallback<GalvovelReturnObject> callback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync<GalvovelReturnObject>(RequestBuilder.CreateAuthenticatedRequest(ApiEndpoints.GetCompressTableList, null), callback, true);
        }
        internal delegate void TableInfoCallback(bool isSuccess, GalvovelReturnObject resultBro);
        internal void EnsureTableInfoLoaded(TableInfoCallback checkTableResultCallback)
        {
            if (isCompressTableLoadSuccess)
            {
                checkTableResultCallback(true, null);
            }
            else
                GetTableInfoAsync((bro) =>
                {
                    if (bro.IsSuccess())
                    {
                        JsonData jsonData = bro.GetReturnValuetoJSON();

                        foreach (JsonData table in jsonData["tables"])
                        {
                            HashSet<string> compressColumnList = new HashSet<string>();

                            foreach (JsonData column in table["compressColumns"])
                            {
                                compressColumnList.Add(column.ToString());
                            }

                            this.CompressTableDic[table["tableName"].ToString()] = compressColumnList;
                        }

                        isCompressTableLoadSuccess = true;
                        checkTableResultCallback(true, null);
                    }
                    else
                    {
                        checkTableResultCallback(false, bro);
                    }
                }
                );
        }
        internal bool TryLoadTableInfo(out GalvovelReturnObject galvovelReturnObject)
        {
            galvovelReturnObject = null;

            if (isCompressTableLoadSuccess)
            {
                return true;
            }

            try
            {
                galvovelReturnObject = GetTableInfo();

                if (galvovelReturnObject.IsSuccess())
                {
                    JsonData jsonData = galvovelReturnObject.GetReturnValuetoJSON();

                    foreach (JsonData table in jsonData["tables"])
                    {
                        HashSet<string> compressColumnList = new HashSet<string>();

                        foreach (JsonData column in table["compressColumns"])
                        {
                            compressColumnList.Add(column.ToString());
                        }

                        this.CompressTableDic[table["tableName"].ToString()] = compressColumnList;
                    }

                    isCompressTableLoadSuccess = true;
                }
                else
                {
                    isCompressTableLoadSuccess = false;
                }
            }
            catch (Exception e)
            {
                galvovelReturnObject = new GalvovelReturnObject();
                galvovelReturnObject.StatusCode = 400;
                galvovelReturnObject.ErrorCode = "Exception";
                galvovelReturnObject.Message = e.Message;

                isCompressTableLoadSuccess = false;
            }


            return isCompressTableLoadSuccess;
        }
        public class GalvovelTableInfoReturnObject : GalvovelReturnObject
        {
            public List<GalvovelTableInfoItem> GetReturnValueByTableItemList()
            {
                List<GalvovelTableInfoItem> tableList = new List<GalvovelTableInfoItem>();

                try
                {
                    if (IsSuccess() == false)
                        return tableList;

                    JsonData tables = this.GetReturnValuetoJSON()["tables"];

                    for (int i = 0; i < tables.Count; ++i)
                    {
                        GalvovelTableInfoItem galvovelTableInfoItem = new GalvovelTableInfoItem();
                        galvovelTableInfoItem.tableName = tables[i]["tableName"].ToString();
                        galvovelTableInfoItem.tableExplaination = tables[i]["tableExplaination"].ToString();
                        galvovelTableInfoItem.isChecked = tables[i]["isChecked"].ToString() == "true";
                        galvovelTableInfoItem.hasSchema = tables[i]["hasSchema"].ToString() == "true";

                        tableList.Add(galvovelTableInfoItem);
                    }

                }
                catch (Exception e)
                {
                    Logger.LogError("GetAllTableList : " + e.Message);
                }

                return tableList;
            }
        }
        public class GalvovelTableInfoItem
        {
            public string tableName;
            public string tableExplaination;
            public bool isChecked;
            public bool hasSchema;

            public override string ToString()
            {
                return "tableName : " + tableName + "\n"
                  + "tableExplaination : " + tableExplaination + "\n"
                  + string.Format("isChecked : {0}\n", isChecked)
                  + string.Format("hasSchema : {0}\n", hasSchema);
            }
        }
        /// <summary>
        /// List of Information on Available Tables
        /// </summary>
        public GalvovelTableInfoReturnObject GetAllTableList()
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelTableInfoReturnObject>(RequestBuilder.CreateAuthenticatedRequest(ApiEndpoints.GetAllPlayerTableList, null), true);
        }

        /// <summary>
        /// List of Information on Available Tables
        /// </summary>
        public void GetAllTableList(Galvovel.GalvovelCallback<GalvovelTableInfoReturnObject> callback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync<GalvovelTableInfoReturnObject>(RequestBuilder.CreateAuthenticatedRequest(ApiEndpoints.GetAllPlayerTableList, null), callback, true);
        }

        #endregion

        #region Create

        /// <summary>
        /// Create data of the corresponding table (no data)
        /// </summary>
        /// <param name="tableName">Table Name</param>
        /// <returns></returns>
        public GalvovelReturnObject CreateData(string tableName)
        {
            return CreateData(tableName, new Param());
        }

        /// <summary>
        /// Create data of corresponding table
        /// </summary>
        /// <param name="tableName">Table name, param: Data you want to insert</param>
        /// <returns></returns>
        public GalvovelReturnObject CreateData(string tableName, Param param)
        {
            Param realBody = new Param();

            Param copyParam = (Param)param.Clone();

            realBody.Add("tableName", tableName);
            realBody.Add("params", copyParam);

            GalvovelReturnObject errorBro;

            if (!TryLoadTableInfo(out errorBro))
            {
                return errorBro;
            }

            if (HasCompressColumns(tableName))
            {
                if (TryCompressParams(tableName, copyParam, out errorBro) == false)
                {
                    return errorBro;
                }
            }

            return Galvovel.GetNetworkManager().SendRequest<GalvovelReturnObject>(RequestBuilder.CreateTypedRequest<SortedList>(ApiEndpoints.CreateTableData, realBody.GetValue(), null), true);
        }

        /// <summary>
        /// Create data of the corresponding table (no data)
        /// </summary>
        /// <param name="tableName">Table Name, callback</param>
        /// <returns></returns>
        public void CreateData(string tableName, Galvovel.GalvovelCallback<GalvovelReturnObject> galvovelCallback)
        {
            CreateData(tableName, new Param(), galvovelCallback);
        }

        /// <summary>
        /// Create data of corresponding table
        /// </summary>
        /// <param name="tableName">Table name, param: Data you want to insert, callback</param>
        /// <returns></returns>
        public void CreateData(string tableName, Param param, Galvovel.GalvovelCallback<GalvovelReturnObject> galvovelCallback)
        {
            Param realBody = new Param();

            Param copyParam = (Param)param.Clone();

            realBody.Add("tableName", tableName);
            realBody.Add("params", copyParam);

            EnsureTableInfoLoaded
            (
                (isSuccess, bro) =>
                {
                    if (isSuccess == false)
                    {
                        galvovelCallback(bro);
                    }
                    else
                    {
                        if (HasCompressColumns(tableName) == false)
                        {
                            Galvovel.GetNetworkManager().SendRequestAsync<GalvovelReturnObject>(RequestBuilder.CreateTypedRequest<SortedList>(ApiEndpoints.CreateTableData, realBody.GetValue(), null), galvovelCallback, true);
                        }
                        else
                        {
                            CompressTableAsync(tableName, copyParam, (compressBro) =>
                            {
                                if (compressBro != null)
                                {
                                    galvovelCallback(compressBro);
                                    return;
                                }

                                Galvovel.GetNetworkManager().SendRequestAsync<GalvovelReturnObject>(RequestBuilder.CreateTypedRequest<SortedList>(ApiEndpoints.CreateTableData, realBody.GetValue(), null), galvovelCallback, true);
                            });
                        }
                    }
                }
            );

        }
        #endregion
        #region Delete (Other)
        GalvovelReturnObject Delete(string tableName, Param param)
        {
            param.Add("tableName", tableName);

            return Galvovel.GetNetworkManager().SendRequest<GalvovelReturnObject>(RequestBuilder.CreateTypedRequest<SortedList>(ApiEndpoints.DeleteTableData, param.GetValue(), null), true);
        }

        void Delete(string tableName, Param param, Galvovel.GalvovelCallback<GalvovelReturnObject> callback)
        {
            param.Add("tableName", tableName);

            Galvovel.GetNetworkManager().SendRequestAsync<GalvovelReturnObject>(RequestBuilder.CreateTypedRequest<SortedList>(ApiEndpoints.DeleteTableData, param.GetValue(), null), callback, true);

        }

        /// <summary>
        /// Delete data (mine only) (v4.1.1 changed)
        /// </summary>
        /// <param name="tableName">Table name, indate: IndateValue to delete</param>
        /// <returns></returns>
        public GalvovelReturnObject DeleteMyData(string tableName, string inDate)
        {
            Param param = new Param();
            param.Add("inDate", inDate);
            param.Add("ownerInDate", Galvovel.PlayerInDate);


            return Delete(tableName, param);
        }
        /// <summary>
        /// Delete data (mine only) (v4.1.1 changed)
        /// </summary>
        /// <param name="tableName">Table name, indate: IndateValue to delete</param>
        /// <returns></returns>
        public void DeleteMyData(string tableName, string inDate, Galvovel.GalvovelCallback<GalvovelReturnObject> callback)
        {
            Param param = new Param();
            param.Add("inDate", inDate);
            param.Add("ownerInDate", Galvovel.PlayerInDate);


            Delete(tableName, param, callback);
        }


        /// <summary>
        /// Delete last data.
        /// </summary>
        /// <param name="tableName">Table Name</param>
        /// <returns></returns>
        public GalvovelReturnObject DeleteMyLatestData(string tableName)
        {
            Param param = new Param();
            param.Add("where", CreateOwnWhere());

            return Delete(tableName, param);
        }

        /// <summary>
        /// Delete last data.
        /// </summary>
        /// <param name="tableName">Table Name</param>
        /// <returns></returns>
        public void DeleteMyLatestData(string tableName, Galvovel.GalvovelCallback<GalvovelReturnObject> callback)
        {
            Param param = new Param();
            param.Add("where", CreateOwnWhere());

            Delete(tableName, param, callback);
        }



        /// <summary>
        /// Delete data (ver 4.1.1 changes)
        /// </summary>
        /// <param name="tableName">Table name, indate: IndateValue to delete</param>
        /// <returns></returns>
        public GalvovelReturnObject DeleteOtherData(string tableName, string inDate, string ownerInDate)
        {
            Param param = new Param();
            param.Add("inDate", inDate);
            param.Add("ownerInDate", ownerInDate);

            return Delete(tableName, param);

        }


        /// <summary>
        /// Delete data (ver 4.1.1 changes)
        /// </summary>
        /// <param name="tableName">Table name, indate: IndateValue to delete</param>
        /// <returns></returns>
        public void DeleteOtherData(string tableName, string inDate, string ownerInDate, Galvovel.GalvovelCallback<GalvovelReturnObject> callback)
        {

            Param param = new Param();
            param.Add("inDate", inDate);
            param.Add("ownerInDate", ownerInDate);

            Delete(tableName, param, callback);

        }


        #endregion
        #region Get Data
        private static readonly string whereOwnerInDate = "where={{\"owner_inDate\":{{\"operator\":\"EQ\",\"value\":\"{0}\"}}}}";
        private readonly string whereBlank = "where={}";
        private SortedList CreateOwnWhere()
        {
            Where where = new Where();
            where.Equal("owner_inDate", Galvovel.PlayerInDate);

            return where.GetValue();
        }

        private abstract class TableQuery
        {
            internal abstract string BuildQuery();
        }

        private class MyDataQuery : TableQuery
        {
            private string inDate;

            internal MyDataQuery(string inDate)
            {
                this.inDate = inDate;
            }

            internal override string BuildQuery()
            {
                if (string.IsNullOrEmpty(inDate))
                {
                    throw new Exception("inDate is null or empty");
                }

                return "inDate=" + inDate;
            }
        }

        private class OwnerQuery : TableQuery
        {
            private string ownerInDate;

            internal OwnerQuery(string ownerInDate)
            {
                this.ownerInDate = ownerInDate;
            }

            internal override string BuildQuery()
            {
                if (string.IsNullOrEmpty(ownerInDate))
                {
                    throw new Exception("ownerInDate is null or empty");
                }

                return string.Format(whereOwnerInDate, ownerInDate);
            }
        }

        private class InDateOwnerQuery : TableQuery
        {
            private string inDate;
            private string ownerInDate;

            internal InDateOwnerQuery(string inDate, string ownerInDate)
            {
                this.inDate = inDate;
                this.ownerInDate = ownerInDate;
            }

            internal override string BuildQuery()
            {
                if (string.IsNullOrEmpty(inDate))
                {
                    throw new Exception("inDate is null or empty");
                }

                if (string.IsNullOrEmpty(ownerInDate))
                {
                    throw new Exception("ownerInDate is null or empty");
                }

                return "inDate=" + inDate + "&ownerInDate=" + ownerInDate;
            }
        }

        private ApiRequest GetDataCmd(string tableName, string wherePlusLimit, string[] select, int limit, FirstKey firstKey, TableSortOrder tableSortOrder, TableReadScope getDataType)
        {
            SessionKey endpoint = ApiEndpoints.GetTableData;
            if (getDataType == TableReadScope.Mine) { endpoint = ApiEndpoints.GetMyTableData; }

            try
            {


                if (limit <= 0)
                {
                    limit = 1;
                }
                else if (limit >= 100)
                {
                    limit = 100;
                }

                StringBuilder paramStringBuilder = new StringBuilder();
                paramStringBuilder.Append(wherePlusLimit);
                paramStringBuilder.Append(string.Format("&limit={0}", limit));

                if (select != null && select.Length > 0)
                {
                    paramStringBuilder.Append("&attributes=[");
                    for (int i = 0; i < select.Length; ++i)
                    {
                        if (i != 0)
                        {
                            paramStringBuilder.Append(",");
                        }

                        paramStringBuilder.Append("\"");
                        paramStringBuilder.Append(select[i]);
                        paramStringBuilder.Append("\"");
                    }
                    paramStringBuilder.Append("]");
                }

                if (firstKey != null)
                {
                    paramStringBuilder.Append("&firstKey=" + firstKey.json);
                }

                if (getDataType == TableReadScope.All)
                {
                    paramStringBuilder.Append("&order=" + tableSortOrder.ToString());
                }

                return RequestBuilder.CreateAuthenticatedRequest(endpoint, new object[] { tableName, paramStringBuilder.ToString() });
            }
            catch (Exception e)
            {
                return RequestBuilder.CreateErrorRequest(endpoint, 400, "BadRequestException", e.Message);
            }
        }

        private GalvovelReturnObject GetDataCmd(string tableName, TableQuery query, string[] select, int limit, FirstKey firstKey, TableSortOrder tableSortOrder, TableReadScope getDataType)
        {
            try
            {
                string wherePlusLimit = query.BuildQuery();

                return GetData(tableName, wherePlusLimit, select, limit, firstKey, tableSortOrder, getDataType);
            }
            catch (Exception e)
            {
                return new GalvovelReturnObject { StatusCode = 400, ErrorCode = "BadRequestException", Message = e.Message };
            }
        }

        private GalvovelReturnObject GetData(string tableName, string wherePlusLimit, string[] select, int limit, FirstKey firstKey, TableSortOrder tableSortOrder, TableReadScope getDataType)
        {

            GalvovelReturnObject galvovelReturnObject = Galvovel.GetNetworkManager().SendRequest<GalvovelReturnObject>(GetDataCmd(tableName, wherePlusLimit, select, limit, firstKey, tableSortOrder, getDataType), true);

            if (galvovelReturnObject.IsSuccess() == false)
            {
                return galvovelReturnObject;
            }

            GalvovelReturnObject decompressGalvovelReturnObject;
            if (TryLoadTableInfo(out decompressGalvovelReturnObject) == false)
            {
                return decompressGalvovelReturnObject;
            }

            if (this.HasCompressColumns(tableName))
            {
                this.DecompressResponse(tableName, galvovelReturnObject);
            }

            return galvovelReturnObject;
        }


        private void GetDataCmd(string tableName, TableQuery query, string[] select, int limit, FirstKey firstKey, TableSortOrder tableSortOrder, TableReadScope getDataType, Galvovel.GalvovelCallback<GalvovelReturnObject> callback)
        {
            try
            {
                string wherePlusLimit = query.BuildQuery();

                GetData(tableName, wherePlusLimit, select, limit, firstKey, tableSortOrder, getDataType, callback);
            }
            catch (Exception e)
            {
                callback(new GalvovelReturnObject { StatusCode = 400, ErrorCode = "BadRequestException", Message = e.Message });
            }
        }

        private void GetData(string tableName, string wherePlusLimit, string[] select, int limit, FirstKey firstKey, TableSortOrder tableSortOrder, TableReadScope getDataType, Galvovel.GalvovelCallback<GalvovelReturnObject> callback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync<GalvovelReturnObject>(GetDataCmd(tableName, wherePlusLimit, select, limit, firstKey, tableSortOrder, getDataType),

              (bro) =>
              {
                  if (bro.IsSuccess() == false)
                  {
                      callback(bro);
                      return;
                  }

                  EnsureTableInfoLoaded
                  (
                      (isSuccess, errorBro) =>
                      {
                          if (isSuccess == false)
                          {
                              callback(errorBro);
                          }
                          else if (HasCompressColumns(tableName))
                          {
                              DecompressResponseAsync(tableName, bro, (decompressBro) => callback(decompressBro));
                          }
                          else
                          {
                              callback(bro);
                          }
                      }
                  );

              }, true
          );

        }

        /// <summary>
        /// Get all data
        /// </summary>
        /// <param name="tableName">Table Name</param>
        /// <returns></returns>
        public GalvovelReturnObject GetAllData(string tableName)
        {
            return GetData(tableName, whereBlank, null, 10, null, TableSortOrder.DESC, TableReadScope.All);
        }

        /// <summary>
        /// Get all data
        /// </summary>
        /// <param name="tableName">Table Name</param>
        /// <returns></returns>
        public void GetAllData(string tableName, Galvovel.GalvovelCallback<GalvovelReturnObject> galvovelCallback)
        {
            GetData(tableName, whereBlank, null, 10, null, TableSortOrder.DESC, TableReadScope.All, galvovelCallback);
        }

        /// <summary>
        /// Get all data
        /// </summary>
        /// <param name="tableName">Table Name, Limit</param>
        /// <returns></returns>
        public GalvovelReturnObject GetAllData(string tableName, int limit)
        {
            return GetData(tableName, whereBlank, null, limit, null, TableSortOrder.DESC, TableReadScope.All);
        }

        /// <summary>
        /// Get all data
        /// </summary>
        /// <param name="tableName">Table Name, Limit</param>
        /// <returns></returns>
        public void GetAllData(string tableName, int limit, Galvovel.GalvovelCallback<GalvovelReturnObject> galvovelCallback)
        {
            GetData(tableName, whereBlank, null, limit, null, TableSortOrder.DESC, TableReadScope.All, galvovelCallback);
        }

        /// <summary>
        /// Get all data (sort method specified)
        /// </summary>
        /// <param name="tableName">Table Name, Limit, sort method (DESC or ASC)</param>
        /// <returns></returns>
        public GalvovelReturnObject GetAllData(string tableName, int limit, TableSortOrder tableSortOrder)
        {
            return GetData(tableName, whereBlank, null, limit, null, tableSortOrder, TableReadScope.All);
        }

        /// <summary>
        /// Get all data (sort method specified)
        /// </summary>
        /// <param name="tableName">Table Name, Limit, sort method (DESC or ASC)</param>
        /// <returns></returns>
        public void GetAllData(string tableName, int limit, TableSortOrder tableSortOrder, Galvovel.GalvovelCallback<GalvovelReturnObject> galvovelCallback)
        {
            GetData(tableName, whereBlank, null, limit, null, tableSortOrder, TableReadScope.All, galvovelCallback);
        }

        /// <summary>
        /// Get all data, from the first key
        /// </summary>
        /// <param name="tableName">Table Name, Limit, firstkey</param>
        /// <returns></returns>
        public GalvovelReturnObject GetAllData(string tableName, int limit, FirstKey firstKey)
        {
            return GetData(tableName, whereBlank, null, limit, firstKey, TableSortOrder.DESC, TableReadScope.All);
        }

        /// <summary>
        /// Get all data, from the first key
        /// </summary>
        /// <param name="tableName">Table Name, Limit, firstkey</param>
        /// <returns></returns>
        public void GetAllData(string tableName, int limit, FirstKey firstKey, Galvovel.GalvovelCallback<GalvovelReturnObject> galvovelCallback)
        {
            GetData(tableName, whereBlank, null, limit, firstKey, TableSortOrder.DESC, TableReadScope.All, galvovelCallback);
        }

        /// <summary>
        /// Get all data
        /// </summary>
        /// <param name="tableName">Table Name, Select, Limit</param>
        /// <returns></returns>
        public GalvovelReturnObject GetAllData(string tableName, string[] select, int limit)
        {
            return GetData(tableName, whereBlank, select, limit, null, TableSortOrder.DESC, TableReadScope.All);
        }

        /// <summary>
        /// Get all data
        /// </summary>
        /// <param name="tableName">Table Name, Select, Limit</param>
        /// <returns></returns>
        public void GetAllData(string tableName, string[] select, int limit, Galvovel.GalvovelCallback<GalvovelReturnObject> galvovelCallback)
        {
            GetData(tableName, whereBlank, select, limit, null, TableSortOrder.DESC, TableReadScope.All, galvovelCallback);
        }

        /// <summary>
        /// Get all data (sort method specified)
        /// </summary>
        /// <param name="tableName">Table Name, Select, Limit, sort method (DESC or ASC)</param>
        /// <returns></returns>
        public GalvovelReturnObject GetAllData(string tableName, string[] select, int limit, TableSortOrder tableSortOrder)
        {
            return GetData(tableName, whereBlank, select, limit, null, tableSortOrder, TableReadScope.All);
        }

        /// <summary>
        /// Get all data (sort method specified)
        /// </summary>
        /// <param name="tableName">Table Name, Select, Limit, sort method (DESC or ASC)</param>
        /// <returns></returns>
        public void GetAllData(string tableName, string[] select, int limit, TableSortOrder tableSortOrder, Galvovel.GalvovelCallback<GalvovelReturnObject> galvovelCallback)
        {
            GetData(tableName, whereBlank, select, limit, null, tableSortOrder, TableReadScope.All, galvovelCallback);
        }

        /// <summary>
        /// Get all data, from the first key
        /// </summary>
        /// <param name="tableName">Table Name, Select, Limit, firstkey</param>
        /// <returns></returns>
        public GalvovelReturnObject GetAllData(string tableName, string[] select, int limit, FirstKey firstKey)
        {
            return GetData(tableName, whereBlank, select, limit, firstKey, TableSortOrder.DESC, TableReadScope.All);
        }

        /// <summary>
        /// Get all data, from the first key
        /// </summary>
        /// <param name="tableName">Table Name, Select, Limit, firstkey</param>
        /// <returns></returns>
        public void GetAllData(string tableName, string[] select, int limit, FirstKey firstKey, Galvovel.GalvovelCallback<GalvovelReturnObject> galvovelCallback)
        {
            GetData(tableName, whereBlank, select, limit, firstKey, TableSortOrder.DESC, TableReadScope.All, galvovelCallback);
        }

        /// <summary>
        /// Get all data, from the first key (sort method specified)
        /// </summary>
        /// <param name="tableName">Table Name, Select, Limit, firstkey, sort method (DESC or ASC)</param>
        /// <returns></returns>
        public GalvovelReturnObject GetAllData(string tableName, string[] select, int limit, FirstKey firstKey, TableSortOrder tableSortOrder)
        {
            return GetData(tableName, whereBlank, select, limit, firstKey, tableSortOrder, TableReadScope.All);
        }

        /// <summary>
        /// Get all data, from the first key (sort method specified)
        /// </summary>
        /// <param name="tableName">Table Name, Select, Limit, firstkey, sort method (DESC or ASC)</param>
        /// <returns></returns>
        public void GetAllData(string tableName, string[] select, int limit, FirstKey firstKey, TableSortOrder tableSortOrder, Galvovel.GalvovelCallback<GalvovelReturnObject> galvovelCallback)
        {
            GetData(tableName, whereBlank, select, limit, firstKey, tableSortOrder, TableReadScope.All, galvovelCallback);
        }

        /// <summary>
        /// Get my data by inDate (ver 4.1.2 changes)
        /// </summary>
        /// <param name="tableName">Table name, indate: IndateValue to get</param>
        /// <returns></returns>
        public GalvovelReturnObject GetMyData(string tableName, string inDate)
        {
            return GetDataCmd(tableName, new MyDataQuery(inDate), null, 1, null, TableSortOrder.DESC, TableReadScope.Mine);
        }

        /// <summary>
        /// Get my data by inDate (ver 4.1.2 changes)
        /// </summary>
        /// <param name="tableName">Table name, indate: IndateValue to get</param>
        /// <returns></returns>
        public void GetMyData(string tableName, string inDate, Galvovel.GalvovelCallback<GalvovelReturnObject> galvovelCallback)
        {
            GetDataCmd(tableName, new MyDataQuery(inDate), null, 1, null, TableSortOrder.DESC, TableReadScope.Mine, galvovelCallback);
        }

        /// <summary>
        /// Get my data by inDate (ver 4.1.2 changes)
        /// </summary>
        /// <param name="tableName">Table name, indate: IndateValue to get</param>
        /// <returns></returns>
        public GalvovelReturnObject GetMyData(string tableName, string inDate, string[] select)
        {
            return GetDataCmd(tableName, new MyDataQuery(inDate), select, 1, null, TableSortOrder.DESC, TableReadScope.Mine);
        }


        /// <summary>
        /// Get my data by inDate (ver 4.1.2 changes)
        /// </summary>
        /// <param name="tableName">Table name, indate: IndateValue to get</param>
        /// <returns></returns>
        public void GetMyData(string tableName, string inDate, string[] select, Galvovel.GalvovelCallback<GalvovelReturnObject> galvovelCallback)
        {
            GetDataCmd(tableName, new MyDataQuery(inDate), select, 1, null, TableSortOrder.DESC, TableReadScope.Mine, galvovelCallback);
        }

        /// <summary>
        /// Get my data
        /// </summary>
        /// <param name="tableName">Table Name</param>
        /// <returns></returns>
        public GalvovelReturnObject GetMyData(string tableName)
        {
            return GetData(tableName, whereBlank, null, 10, null, TableSortOrder.DESC, TableReadScope.Mine);
        }

        /// <summary>
        /// Get my data
        /// </summary>
        /// <param name="tableName">Table Name</param>
        /// <returns></returns>
        public void GetMyData(string tableName, Galvovel.GalvovelCallback<GalvovelReturnObject> galvovelCallback)
        {
            GetData(tableName, whereBlank, null, 10, null, TableSortOrder.DESC, TableReadScope.Mine, galvovelCallback);
        }

        /// <summary>
        /// Get my data
        /// </summary>
        /// <param name="tableName">Table Name, Limit</param>
        /// <returns></returns>
        public GalvovelReturnObject GetMyData(string tableName, int limit)
        {
            return GetData(tableName, whereBlank, null, limit, null, TableSortOrder.DESC, TableReadScope.Mine);
        }

        /// <summary>
        /// Get my data
        /// </summary>
        /// <param name="tableName">Table Name, Limit</param>
        /// <returns></returns>
        public void GetMyData(string tableName, int limit, Galvovel.GalvovelCallback<GalvovelReturnObject> galvovelCallback)
        {
            GetData(tableName, whereBlank, null, limit, null, TableSortOrder.DESC, TableReadScope.Mine, galvovelCallback);
        }

        /// <summary>
        /// Get my data (sort method specified) (v4.1.1 Update)
        /// </summary>
        /// <param name="tableName">Table Name, Limit, sort method (DESC or ASC)</param>
        /// <returns></returns>
        public GalvovelReturnObject GetMyData(string tableName, int limit, TableSortOrder tableSortOrder)
        {
            return GetData(tableName, whereBlank, null, limit, null, tableSortOrder, TableReadScope.Mine);
        }

        /// <summary>
        /// Get my data (sort method specified) (v4.1.1 Update)
        /// </summary>
        /// <param name="tableName">Table Name, Limit, sort method (DESC or ASC)</param>
        /// <returns></returns>
        public void GetMyData(string tableName, int limit, TableSortOrder tableSortOrder, Galvovel.GalvovelCallback<GalvovelReturnObject> galvovelCallback)
        {
            GetData(tableName, whereBlank, null, limit, null, tableSortOrder, TableReadScope.Mine, galvovelCallback);
        }

        /// <summary>
        /// Get your data, from the first key
        /// </summary>
        /// <param name="tableName">Table Name,Limit, firstkey</param>
        /// <returns></returns>
        public GalvovelReturnObject GetMyData(string tableName, int limit, FirstKey firstKey)
        {
            return GetData(tableName, whereBlank, null, limit, firstKey, TableSortOrder.DESC, TableReadScope.Mine);
        }

        /// <summary>
        /// Get your data, from the first key
        /// </summary>
        /// <param name="tableName">Table Name,Limit, firstkey</param>
        /// <returns></returns>
        public void GetMyData(string tableName, int limit, FirstKey firstKey, Galvovel.GalvovelCallback<GalvovelReturnObject> galvovelCallback)
        {
            GetData(tableName, whereBlank, null, limit, firstKey, TableSortOrder.DESC, TableReadScope.Mine, galvovelCallback);
        }

        /// <summary>
        /// Get your data (added in v2.2.6)
        /// </summary>
        /// <param name="tableName">Table Name, Select, Limit</param>
        /// <returns></returns>
        public GalvovelReturnObject GetMyData(string tableName, string[] select, int limit)
        {
            return GetData(tableName, whereBlank, select, limit, null, TableSortOrder.DESC, TableReadScope.Mine);
        }

        /// <summary>
        /// Get your data (added in v2.2.6)
        /// </summary>
        /// <param name="tableName">Table Name, Select, Limit</param>
        /// <returns></returns>
        public void GetMyData(string tableName, string[] select, int limit, Galvovel.GalvovelCallback<GalvovelReturnObject> galvovelCallback)
        {
            GetData(tableName, whereBlank, select, limit, null, TableSortOrder.DESC, TableReadScope.Mine, galvovelCallback);
        }

        /// <summary>
        /// Get your data (sort method specified) (v4.1.1 Update)
        /// </summary>
        /// <param name="tableName">Table Name, Select, Limit, sort method (DESC or ASC)</param>
        /// <returns></returns>
        public GalvovelReturnObject GetMyData(string tableName, string[] select, int limit, TableSortOrder tableSortOrder)
        {
            return GetData(tableName, whereBlank, select, limit, null, tableSortOrder, TableReadScope.Mine);
        }

        /// <summary>
        /// Get your data (sort method specified) (v4.1.1 Update)
        /// </summary>
        /// <param name="tableName">Table Name, Select, Limit, sort method (DESC or ASC)</param>
        /// <returns></returns>
        public void GetMyData(string tableName, string[] select, int limit, TableSortOrder tableSortOrder, Galvovel.GalvovelCallback<GalvovelReturnObject> galvovelCallback)
        {
            GetData(tableName, whereBlank, select, limit, null, tableSortOrder, TableReadScope.Mine, galvovelCallback);
        }

        /// <summary>
        /// Get your data, from the first key
        /// </summary>
        /// <param name="tableName">Table Name, Select, Limit, firstkey</param>
        /// <returns></returns>
        public GalvovelReturnObject GetMyData(string tableName, string[] select, int limit, FirstKey firstKey)
        {
            return GetData(tableName, whereBlank, select, limit, firstKey, TableSortOrder.DESC, TableReadScope.Mine);
        }

        /// <summary>
        /// Get your data, from the first key
        /// </summary>
        /// <param name="tableName">Table Name, Select, Limit, firstkey</param>
        /// <returns></returns>
        public void GetMyData(string tableName, string[] select, int limit, FirstKey firstKey, Galvovel.GalvovelCallback<GalvovelReturnObject> galvovelCallback)
        {
            GetData(tableName, whereBlank, select, limit, firstKey, TableSortOrder.DESC, TableReadScope.Mine, galvovelCallback);
        }

        /// <summary>
        /// Get your data, from the first key (sort method specified) (v4.1.1 Update)
        /// </summary>
        /// <param name="tableName">Table Name, Select, Limit, sort method (DESC or ASC), firstkey</param>
        /// <returns></returns>
        public GalvovelReturnObject GetMyData(string tableName, string[] select, int limit, FirstKey firstKey, TableSortOrder tableSortOrder)
        {
            return GetData(tableName, whereBlank, select, limit, firstKey, tableSortOrder, TableReadScope.Mine);
        }

        /// <summary>
        /// Get your data, from the first key (sort method specified) (v4.1.1 Update)
        /// </summary>
        /// <param name="tableName">Table Name, Select, Limit, sort method (DESC or ASC), firstkey</param>
        /// <returns></returns>
        public void GetMyData(string tableName, string[] select, int limit, FirstKey firstKey, TableSortOrder tableSortOrder, Galvovel.GalvovelCallback<GalvovelReturnObject> galvovelCallback)
        {
            GetData(tableName, whereBlank, select, limit, firstKey, tableSortOrder, TableReadScope.Mine, galvovelCallback);
        }

        /// <summary>
        /// Get other user's data by inDate (ver 4.1.2 changes)
        /// </summary>
        /// <param name="tableName">Table name, indate: IndateValue to get, ownerInDate: other user's indate</param>
        /// <returns></returns>
        public GalvovelReturnObject GetOtherData(string tableName, string inDate, string ownerInDate)
        {
            return GetDataCmd(tableName, new InDateOwnerQuery(inDate, ownerInDate), null, 1, null, TableSortOrder.DESC, TableReadScope.All);

        }

        /// <summary>
        /// Get other user's data by inDate (ver 4.1.2 changes)
        /// </summary>
        /// <param name="tableName">Table name, indate: IndateValue to get, ownerInDate: other user's indate</param>
        /// <returns></returns>
        public void GetOtherData(string tableName, string inDate, string ownerInDate, Galvovel.GalvovelCallback<GalvovelReturnObject> galvovelCallback)
        {
            GetDataCmd(tableName, new InDateOwnerQuery(inDate, ownerInDate), null, 1, null, TableSortOrder.DESC, TableReadScope.All, galvovelCallback);

        }

        /// <summary>
        /// Get other user's data by inDate (ver 4.1.2 changes)
        /// </summary>
        /// <param name="tableName">Table name, indate: IndateValue to get, ownerInDate: other user's indate</param>
        /// <returns></returns>
        public GalvovelReturnObject GetOtherData(string tableName, string inDate, string ownerInDate, string[] select)
        {
            return GetDataCmd(tableName, new InDateOwnerQuery(inDate, ownerInDate), select, 1, null, TableSortOrder.DESC, TableReadScope.All);

        }

        /// <summary>
        /// Get other user's data by inDate (ver 4.1.2 changes)
        /// </summary>
        /// <param name="tableName">Table name, indate: IndateValue to get, ownerInDate: other user's indate</param>
        /// <returns></returns>
        public void GetOtherData(string tableName, string inDate, string ownerInDate, string[] select, Galvovel.GalvovelCallback<GalvovelReturnObject> galvovelCallback)
        {
            GetDataCmd(tableName, new InDateOwnerQuery(inDate, ownerInDate), select, 1, null, TableSortOrder.DESC, TableReadScope.All, galvovelCallback);

        }

        /// <summary>
        /// Get other users' data.
        /// </summary>
        /// <param name="tableName">Table Name, ownerInDate: other user's indate</param>
        /// <returns></returns>
        public GalvovelReturnObject GetOtherData(string tableName, string ownerInDate)
        {
            return GetDataCmd(tableName, new OwnerQuery(ownerInDate), null, 10, null, TableSortOrder.DESC, TableReadScope.All);

        }

        /// <summary>
        /// Get other users' data.
        /// </summary>
        /// <param name="tableName">Table Name, ownerInDate: other user's indate</param>
        /// <returns></returns>
        public void GetOtherData(string tableName, string ownerInDate, Galvovel.GalvovelCallback<GalvovelReturnObject> galvovelCallback)
        {
            GetDataCmd(tableName, new OwnerQuery(ownerInDate), null, 10, null, TableSortOrder.DESC, TableReadScope.All, galvovelCallback);

        }

        /// <summary>
        /// Get other users' data.
        /// </summary>
        /// <param name="tableName">Table Name, ownerInDate: other user's owner inDate, select: attribute to select</param>
        /// <returns></returns>
        public GalvovelReturnObject GetOtherData(string tableName, string ownerInDate, string[] select)
        {
            return GetDataCmd(tableName, new OwnerQuery(ownerInDate), select, 10, null, TableSortOrder.DESC, TableReadScope.All);
        }

        /// <summary>
        /// Get other users' data.
        /// </summary>
        /// <param name="tableName">Table Name, ownerInDate: other user's owner inDate, select: attribute to select</param>
        /// <returns></returns>
        public void GetOtherData(string tableName, string ownerInDate, string[] select, Galvovel.GalvovelCallback<GalvovelReturnObject> galvovelCallback)
        {
            GetDataCmd(tableName, new OwnerQuery(ownerInDate), select, 10, null, TableSortOrder.DESC, TableReadScope.All, galvovelCallback);
        }

        /// <summary>
        /// Get other users' data
        /// </summary>  
        /// <param name="tableName">Table Name, ownerInDate: other user's owner inDate, limit: maximum number of queries (1~100)</param>
        /// <returns></returns>

        public GalvovelReturnObject GetOtherData(string tableName, string ownerInDate, int limit)
        {
            return GetDataCmd(tableName, new OwnerQuery(ownerInDate), null, limit, null, TableSortOrder.DESC, TableReadScope.All);
        }

        /// <summary>
        /// Get other users' data
        /// </summary>  
        /// <param name="tableName">Table Name, ownerInDate: other user's owner inDate, limit: maximum number of queries (1~100)</param>
        /// <returns></returns>
        public void GetOtherData(string tableName, string ownerInDate, int limit, Galvovel.GalvovelCallback<GalvovelReturnObject> galvovelCallback)
        {
            GetDataCmd(tableName, new OwnerQuery(ownerInDate), null, limit, null, TableSortOrder.DESC, TableReadScope.All, galvovelCallback);
        }


        /// <summary>
        /// Get other users' data
        /// </summary>  
        /// <param name="tableName">Table Name, ownerInDate: other users' owner indate, limit: maximum number of views, firstkey: firstkey</param>
        /// <returns></returns>
        public GalvovelReturnObject GetOtherData(string tableName, string ownerInDate, int limit, FirstKey firstKey)
        {
            return GetDataCmd(tableName, new OwnerQuery(ownerInDate), null, limit, firstKey, TableSortOrder.DESC, TableReadScope.All);
        }

        /// <summary>
        /// Get other users' data
        /// </summary>  
        /// <param name="tableName">Table Name, ownerInDate: other users' owner indate, limit: maximum number of views, firstkey: firstkey</param>
        /// <returns></returns>
        public void GetOtherData(string tableName, string ownerInDate, int limit, FirstKey firstKey, Galvovel.GalvovelCallback<GalvovelReturnObject> galvovelCallback)
        {
            GetDataCmd(tableName, new OwnerQuery(ownerInDate), null, limit, firstKey, TableSortOrder.DESC, TableReadScope.All, galvovelCallback);
        }

        /// <summary>
        /// Get other users' data
        /// </summary>  
        /// <param name="tableName">Table Name, ownerInDate: other user's owner inDate, limit: maximum number of queries (1~100), tableSortOrder: set inquiry ordering to ascending (ASC) or descending (DESC) by inDate</param>
        /// <returns></returns>
        public GalvovelReturnObject GetOtherData(string tableName, string ownerInDate, int limit, TableSortOrder tableSortOrder)
        {
            return GetDataCmd(tableName, new OwnerQuery(ownerInDate), null, limit, null, tableSortOrder, TableReadScope.All);
        }

        /// <summary>
        /// Get other users' data
        /// </summary>  
        /// <param name="tableName">Table Name, ownerInDate: other user's owner inDate, limit: maximum number of retrievals (1~100), tableSortOrder: set inquiry ordering to ascending (ASC) or descending (DESC) by inDate</param>
        /// <returns></returns>
        public void GetOtherData(string tableName, string ownerInDate, int limit, TableSortOrder tableSortOrder, Galvovel.GalvovelCallback<GalvovelReturnObject> galvovelCallback)
        {
            GetDataCmd(tableName, new OwnerQuery(ownerInDate), null, limit, null, tableSortOrder, TableReadScope.All, galvovelCallback);
        }

        /// <summary>
        /// Get other users' data
        /// </summary>  
        /// <param name="tableName">Table Name, ownerInDate: other user's owner inDate, select: attribute to select, limit: maximum number of views (1-100)</param>
        /// <returns></returns>
        public GalvovelReturnObject GetOtherData(string tableName, string ownerInDate, string[] select, int limit)
        {
            return GetDataCmd(tableName, new OwnerQuery(ownerInDate), select, limit, null, TableSortOrder.DESC, TableReadScope.All);
        }


        /// <summary>
        /// Get other users' data
        /// </summary>  
        /// <param name="tableName">Table Name, ownerInDate: other user's owner inDate, select: attribute to select, limit: maximum number of views (1-100)</param>
        /// <returns></returns>
        public void GetOtherData(string tableName, string ownerInDate, string[] select, int limit, Galvovel.GalvovelCallback<GalvovelReturnObject> galvovelCallback)
        {
            GetDataCmd(tableName, new OwnerQuery(ownerInDate), select, limit, null, TableSortOrder.DESC, TableReadScope.All, galvovelCallback);
        }


        /// <summary>
        /// Get other users' data
        /// </summary>  
        /// <param name="tableName">Table Name, ownerInDate: other user's owner inDate, select: attribute to select, limit: maximum number of views (1-100), firstkey: firstkey</param>
        /// <returns></returns>
        public GalvovelReturnObject GetOtherData(string tableName, string ownerInDate, string[] select, int limit, FirstKey firstKey)
        {
            return GetDataCmd(tableName, new OwnerQuery(ownerInDate), select, limit, firstKey, TableSortOrder.DESC, TableReadScope.All);
        }

        /// <summary>
        /// Get other users' data
        /// </summary>  
        /// <param name="tableName">Table Name, ownerInDate: other user's owner inDate, select: attribute to select, limit: maximum number of views (1-100), firstkey: firstkey</param>
        /// <returns></returns>
        public void GetOtherData(string tableName, string ownerInDate, string[] select, int limit, FirstKey firstKey, Galvovel.GalvovelCallback<GalvovelReturnObject> galvovelCallback)
        {
            GetDataCmd(tableName, new OwnerQuery(ownerInDate), select, limit, firstKey, TableSortOrder.DESC, TableReadScope.All, galvovelCallback);
        }

        /// <summary>
        /// Get other users' data
        /// </summary>  
        /// <param name="tableName">Table Name, ownerInDate: other user's owner inDate, limit: maximum number of queries (1~100), tableSortOrder: set inquiry ordering to ascending (ASC) or descending (DESC) by inDate, firstkey:firstkey</param>
        /// <returns></returns>
        public GalvovelReturnObject GetOtherData(string tableName, string ownerInDate, int limit, FirstKey firstKey, TableSortOrder tableSortOrder)
        {
            return GetDataCmd(tableName, new OwnerQuery(ownerInDate), null, limit, firstKey, tableSortOrder, TableReadScope.All);
        }

        /// <summary>
        /// Get other users' data
        /// </summary>  
        /// <param name="tableName">Table Name, ownerInDate: other user's owner inDate, limit: maximum number of retrievals (1~100), tableSortOrder: set inquiry ordering to ascending (ASC) or descending (DESC) by inDate, firstkey:firstkey</param>
        /// <returns></returns>
        public void GetOtherData(string tableName, string ownerInDate, int limit, FirstKey firstKey, TableSortOrder tableSortOrder, Galvovel.GalvovelCallback<GalvovelReturnObject> galvovelCallback)
        {
            GetDataCmd(tableName, new OwnerQuery(ownerInDate), null, limit, firstKey, tableSortOrder, TableReadScope.All, galvovelCallback);
        }

        /// <summary>
        /// Get other users' data
        /// </summary>  
        /// <param name="tableName">Table Name, ownerInDate: other user's owner inDate, select: attribute to select, limit: maximum number of queries (1~100), tableSortOrder: set inquiry ordering to ascending (ASC) or descending (DESC) by inDate, firstkey: firstkey</param>
        /// <returns></returns>
        public GalvovelReturnObject GetOtherData(string tableName, string ownerInDate, string[] select, int limit, FirstKey firstKey, TableSortOrder tableSortOrder)
        {
            return GetDataCmd(tableName, new OwnerQuery(ownerInDate), select, limit, firstKey, tableSortOrder, TableReadScope.All);
        }

        /// <summary>
        /// Get other users' data
        /// </summary>  
        /// <param name="tableName">Table Name, ownerInDate: other user's owner inDate, select: attribute to select, limit: maximum number of queries (1~100), tableSortOrder: set inquiry ordering to ascending (ASC) or descending (DESC) by inDate, firstkey: firstkey</param>
        /// <returns></returns>
        public void GetOtherData(string tableName, string ownerInDate, string[] select, int limit, FirstKey firstKey, TableSortOrder tableSortOrder, Galvovel.GalvovelCallback<GalvovelReturnObject> galvovelCallback)
        {
            GetDataCmd(tableName, new OwnerQuery(ownerInDate), select, limit, firstKey, tableSortOrder, TableReadScope.All, galvovelCallback);
        }
        #endregion

        #region Transaction Read
        ApiRequest GetTransactionReadCmd(PlayerTableTransaction.PlayerTableTransactionData[] transactionDatas)
        {
            SessionKey endPoint = ApiEndpoints.ReadTableTransaction;

            if (transactionDatas.Length > 10 || transactionDatas.Length == 0)
            {
                return RequestBuilder.CreateErrorRequest(endPoint, 400, "TransactionSizeError",
                    string.Format("Not Support Transaction Size: {0}", transactionDatas.Length));
            }


            List<SortedList> sortedListsList = new List<SortedList>();

            for (int i = 0; i < transactionDatas.Length; ++i)
            {
                try
                {
                    if (transactionDatas[i].action != TransactionAction.Get)
                    {
                        throw new Exception(string.Format("Not Support Type in TransactionRead: {0}", transactionDatas[i].action));
                    }

                    else if (transactionDatas[i].ownerInDate == null && transactionDatas[i].inDate != null)
                    {
                        throw new Exception(string.Format("V2 must use indate with owner_inDate: {0}", transactionDatas[i].inDate));
                    }

                    transactionDatas[i].UseJsonData(ref sortedListsList, null);
                }
                catch (Exception ex)
                {
                    return RequestBuilder.CreateErrorRequest(endPoint, 400, "TransactionSizeError",
                        string.Format(ex.Message, transactionDatas.Length));
                }
            }

            return RequestBuilder.CreateTypedRequest<IList>(endPoint, sortedListsList, null);
        }
        /// <summary>
        /// Query multiple tables simultaneously (Read)
        /// </summary>  
        /// <param name="transactionRead">Transaction query setting values</param>
        /// <returns></returns>
        public GalvovelReturnObject TransactionRead(PlayerTableTransactionRead transactionRead)
        {
            GalvovelReturnObject bro = Galvovel.GetNetworkManager().SendRequest<GalvovelReturnObject>(GetTransactionReadCmd(transactionRead.playerDataTransactionDatas.ToArray()), true);

            try
            {
                if (bro.IsSuccess() == false)
                {
                    return bro;
                }

                List<string> tables = new List<string>();

                foreach (PlayerTableTransaction.PlayerTableTransactionData transactionData in transactionRead.playerDataTransactionDatas)
                {
                    tables.Add(transactionData.table);
                }

                GalvovelReturnObject compressGalvovelReturnObject;
                if (TryLoadTableInfo(out compressGalvovelReturnObject) == false)
                {
                    return compressGalvovelReturnObject;
                }

                DecompressResponses(tables, bro);

                return bro;
            }
            catch (Exception e)
            {

                GalvovelReturnObject errorBro = new GalvovelReturnObject();
                errorBro.StatusCode = 400;
                errorBro.ErrorCode = "Exception";
                errorBro.Message = e.Message;

                return errorBro;
            }
        }

        /// <summary>
        /// Query multiple tables simultaneously (Read) 
        /// </summary>  
        /// <param name="transactionRead">Transaction query setting values / galvovelCallback: callback after query completed</param>
        /// <returns></returns>
        public void TransactionRead(PlayerTableTransactionRead transactionRead, Galvovel.GalvovelCallback<GalvovelReturnObject> galvovelCallback)
        {
            EnsureTableInfoLoaded
            (
                (isSuccess, compressTableLoadError) => {


                    if (isSuccess == false)
                    {
                        galvovelCallback(compressTableLoadError);
                    }

                    else


                        Galvovel.GetNetworkManager().SendRequestAsync<GalvovelReturnObject>(GetTransactionReadCmd(transactionRead.playerDataTransactionDatas.ToArray()),
                            (bro) =>
                            {
                                try
                                {
                                    if (bro.IsSuccess() == false)
                                    {
                                        galvovelCallback(bro);
                                        return;
                                    }

                                    List<string> tables = new List<string>();

                                    foreach (PlayerTableTransaction.PlayerTableTransactionData transactionData in transactionRead.playerDataTransactionDatas)
                                    {
                                        tables.Add(transactionData.table);
                                    }

                                    DecompressResponsesAsync(tables, bro, () => galvovelCallback(bro));

                                }
                                catch (Exception e)
                                {

                                    GalvovelReturnObject errorBro = new GalvovelReturnObject();
                                    errorBro.StatusCode = 400;
                                    errorBro.ErrorCode = "Exception";
                                    errorBro.Message = e.Message;

                                    galvovelCallback(errorBro);

                                }
                            }, true);
                }

            );
        }
        #endregion

        #region Write
        ApiRequest GetTransactionWriteCmd(PlayerTableTransaction.PlayerTableTransactionData[] transactionDatas)
        {
            SessionKey endPoint = ApiEndpoints.WriteTableTransaction;

            if (transactionDatas.Length > 10 || transactionDatas.Length == 0)
            {
                return RequestBuilder.CreateErrorRequest(endPoint, 400, "TransactionSizeError",
                    string.Format("Not Support Transaction Size: {0}", transactionDatas.Length));
            }


            List<SortedList> sortedListsList = new List<SortedList>();

            for (int i = 0; i < transactionDatas.Length; ++i)
            {
                try
                {
                    if (transactionDatas[i].action == TransactionAction.Get)
                    {
                        throw new Exception(string.Format("Not Support Type in TransactionWrite: {0}", transactionDatas[i].action));
                    }

                    else if (transactionDatas[i].ownerInDate == null && transactionDatas[i].inDate != null)
                    {
                        throw new Exception(string.Format("V2 must use indate with owner_inDate: {0}", transactionDatas[i].inDate));
                    }

                    if (HasCompressColumns(transactionDatas[i].table) && transactionDatas[i].param != null)
                    {
                        Param copyParam = (Param)transactionDatas[i].param.Clone();

                        GalvovelReturnObject bro;

                        if (TryCompressParams(transactionDatas[i].table, copyParam, out bro) == false)
                        {
                            return RequestBuilder.CreateErrorRequest(endPoint, 400, "TransactionDataError",
                                bro.Message);
                        }
                        transactionDatas[i].UseJsonData(ref sortedListsList, copyParam);
                    }
                    else
                    {
                        transactionDatas[i].UseJsonData(ref sortedListsList, null);
                    }
                }
                catch (Exception ex)
                {
                    return RequestBuilder.CreateErrorRequest(endPoint, 400, "TransactionDataError",
                        ex.Message);
                }
            }

            return RequestBuilder.CreateTypedRequest<IList>(endPoint, sortedListsList, null);
        }
        /// <summary>
        /// Query multiple tables simultaneously (Write)
        /// </summary>  
        /// <param name="transactionWrite">Transaction query setting values</param>
        /// <returns></returns>
        public GalvovelReturnObject TransactionWrite(PlayerTableTransactionWrite transactionWrite)
        {
            GalvovelReturnObject compressGalvovelReturnObject;
            if (TryLoadTableInfo(out compressGalvovelReturnObject) == false)
            {
                return compressGalvovelReturnObject;
            }

            return Galvovel.GetNetworkManager().SendRequest<GalvovelReturnObject>(GetTransactionWriteCmd(transactionWrite.playerDataTransactionDatas.ToArray()), true);
        }

        /// <summary>
        /// Query multiple tables simultaneously (Write)
        /// </summary>  
        /// <param name="transactionWrite">Transaction query setting values / galvovelCallback: callback after query completed</param>
        /// <returns></returns>
        public void TransactionWrite(PlayerTableTransactionWrite transactionWrite, Galvovel.GalvovelCallback<GalvovelReturnObject> galvovelCallback)
        {
            EnsureTableInfoLoaded
            (
                (isSuccess, compressTableLoadError) => {


                    if (isSuccess == false)
                    {
                        galvovelCallback(compressTableLoadError);
                    }

                    else {

                        ApiRequest writeRequest = null;

                        Galvovel.GetNetworkManager().SendTask(() =>
                {
                    writeRequest = GetTransactionWriteCmd(transactionWrite.playerDataTransactionDatas.ToArray());
                }, () =>
                {
                    Galvovel.GetNetworkManager().SendRequestAsync<GalvovelReturnObject>(writeRequest, galvovelCallback, true);
                }
                );
                    }
                }
            );
        }
        #endregion

        #region Update
        /// <summary>
        /// Update (General Update) 
        /// Use json params with _inc
        /// Use json params with _push
        /// Use json params with _pull
        /// Use json params with _addSet
        /// </summary>
        /// <param name="tableName">Table Name, param1: condition of the data to modify, param2: the value to be fixed</param>
        /// <returns></returns>
        GalvovelReturnObject UpdateData(string tableName, Param param1, Param param2)
        {
            Param copyParam = (Param)param2.Clone();

            param1.Add("tableName", tableName);
            param1.Add("params", copyParam);

            GalvovelReturnObject errorBro;
            if (TryLoadTableInfo(out errorBro) == false)
            {
                return errorBro;
            }

            if (HasCompressColumns(tableName))
            {
                if (TryCompressParams(tableName, copyParam, out errorBro) == false)
                {
                    return errorBro;
                }
            }

            return Galvovel.GetNetworkManager().SendRequest<GalvovelReturnObject>(RequestBuilder.CreateTypedRequest<SortedList>(ApiEndpoints.UpdateTableDataByOperation, param1.GetValue(), null), true);
        }

        /// <summary>
        /// Update (General Update)
        /// Use json params with _inc
        /// Use json params with _push
        /// Use json params with _pull
        /// Use json params with _addSet
        /// </summary>
        /// <param name="tableName">Table Name, param1: condition of the data to modify, param2: the value to be fixed, callback: callback after query completed</param>
        /// <returns></returns>
        void UpdateData(string tableName, Param param1, Param param2, Galvovel.GalvovelCallback<GalvovelReturnObject> galvovelCallback)
        {
            Param copyParam = (Param)param2.Clone();

            param1.Add("tableName", tableName);
            param1.Add("params", copyParam);


            EnsureTableInfoLoaded
            (
                (isSuccess, bro) =>
                {
                    if (isSuccess == false) {
                        galvovelCallback(bro);
                        return;
                    }

                    else
                        if (HasCompressColumns(tableName) == false)
                        {
                            Galvovel.GetNetworkManager().SendRequestAsync<GalvovelReturnObject>(RequestBuilder.CreateTypedRequest<SortedList>(ApiEndpoints.UpdateTableDataByOperation, param1.GetValue(), null), galvovelCallback, true);
                        }
                        else
                        {
                            CompressTableAsync(tableName, copyParam, (compressBro) =>
                            {
                                if (compressBro != null)
                                {
                                    galvovelCallback(compressBro);
                                    return;
                                }

                                Galvovel.GetNetworkManager().SendRequestAsync<GalvovelReturnObject>(RequestBuilder.CreateTypedRequest<SortedList>(ApiEndpoints.UpdateTableDataByOperation, param1.GetValue(), null), galvovelCallback, true);
                            });
                        }
                }
            );
        }
        #endregion

        #region Update (Other)
        /// <summary>
        /// V3.2.0 (General Update)
        /// build json params with _inc
        /// build json params with _push
        /// build json params with _pull
        /// build _addSet json params
        /// </summary>
        /// <param name="tableName">Table Name, inDate: the inDate value of the data to modify, param: the value to be fixed</param>
        /// <returns></returns>
        public GalvovelReturnObject UpdateMyDataByOperation(string tableName, string inDate, Param param)
        {
            return UpdateOtherDataByOperation(tableName, inDate, Galvovel.PlayerInDate, param);
        }

        /// <summary>
        /// V3.2.0 (General Update)
        /// build json params with _inc
        /// build json params with _push
        /// build json params with _pull
        /// build _addSet json params
        /// </summary>
        /// <param name="tableName">Table Name, inDate: the inDate value of the data to modify, param: the value to be fixed, callback: callback after query completed</param>
        /// <returns></returns>
        public void UpdateMyDataByOperation(string tableName, string inDate, Param param, Galvovel.GalvovelCallback<GalvovelReturnObject> callback)
        {
            UpdateOtherDataByOperation(tableName, inDate, Galvovel.PlayerInDate, param, callback);

        }

        /// <summary>
        /// V3.2.0 (General Update)
        /// build json params with _inc
        /// build json params with _push
        /// build json params with _pull
        /// build _addSet json params
        /// </summary>
        /// <param name="tableName">Table Name, param: the value to be fixed</param>
        /// <returns></returns>
        public GalvovelReturnObject UpdateMyLatestDataByOperation(string tableName, Param param)
        {
            Param realBodyWhere = new Param();
            realBodyWhere.Add("where", CreateOwnWhere());

            return UpdateData(tableName, realBodyWhere, param);
        }

        /// <summary>
        /// V3.2.0 (General Update)
        /// build json params with _inc
        /// build json params with _push
        /// build json params with _pull
        /// build _addSet json params
        /// </summary>
        /// <param name="tableName">Table Name, callback: callback after query completion</param>
        /// <returns></returns>
        public void UpdateMyLatestDataByOperation(string tableName, Param param, Galvovel.GalvovelCallback<GalvovelReturnObject> callback)
        {
            Param realBodyWhere = new Param();
            realBodyWhere.Add("where", CreateOwnWhere());

            UpdateData(tableName, realBodyWhere, param, callback);
        }

        /// <summary>
        /// V3.2.0 (General Update)
        /// build json params with _inc
        /// build json params with _push
        /// build json params with _pull
        /// build _addSet json params
        /// </summary>
        /// <param name="tableName">Table Name, inDate: the inDate value of the data to modify, ownerInDate: ownerInDate of the data to modify, param: the value to be fixed</param>
        /// <returns></returns>
        public GalvovelReturnObject UpdateOtherDataByOperation(string tableName, string inDate, string ownerInDate, Param param)
        {
            Param realBodyWhere = new Param();

            realBodyWhere.Add("inDate", inDate);
            realBodyWhere.Add("ownerInDate", ownerInDate);

            return UpdateData(tableName, realBodyWhere, param);
        }

        /// <summary>
        /// V3.2.0 (General Update)
        /// build json params with _inc
        /// build json params with _push
        /// build json params with _pull
        /// build _addSet json params
        /// </summary>
        /// <param name="tableName">Table Name, inDate: the inDate value of the data to modify,ownerInDate: ownerInDate of the data to modify,param: the value to be fixed, callback: callback after query completed</param>
        /// <returns></returns>
        public void UpdateOtherDataByOperation(string tableName, string inDate, string ownerInDate, Param param, Galvovel.GalvovelCallback<GalvovelReturnObject> callback)
        {
            Param realBodyWhere = new Param();

            realBodyWhere.Add("inDate", inDate);
            realBodyWhere.Add("ownerInDate", ownerInDate);

            UpdateData(tableName, realBodyWhere, param, callback);

        }


        #endregion
        #region Update (Mine)

        GalvovelReturnObject UpdateMyData(string tableName, Param param1, Param param2)
        {
            Param copyParam = (Param)param2.Clone();

            param1.Add("tableName", tableName);
            param1.Add("params", copyParam);

            GalvovelReturnObject errorBro;
            if (TryLoadTableInfo(out errorBro) == false)
            {
                return errorBro;
            }

            if (HasCompressColumns(tableName))
            {
                if (TryCompressParams(tableName, copyParam, out errorBro) == false)
                {
                    return errorBro;
                }
            }

            return Galvovel.GetNetworkManager().SendRequest<GalvovelReturnObject>(RequestBuilder.CreateTypedRequest<SortedList>(ApiEndpoints.UpdateTableData, param1.GetValue(), null), true);
        }

        void UpdateMyData(string tableName, Param param1, Param param2, Galvovel.GalvovelCallback<GalvovelReturnObject> galvovelCallback)
        {
            Param copyParam = (Param)param2.Clone();

            param1.Add("tableName", tableName);
            param1.Add("params", copyParam);


            EnsureTableInfoLoaded
            (
                (isSuccess, bro) =>
                {
                    if (isSuccess == false) { galvovelCallback(bro); return; }
                    else
                        if (HasCompressColumns(tableName) == false)
                    {
                        Galvovel.GetNetworkManager().SendRequestAsync<GalvovelReturnObject>(RequestBuilder.CreateTypedRequest<SortedList>(ApiEndpoints.UpdateTableData, param1.GetValue(), null), galvovelCallback, true);
                    }
                    else
                    {
                        CompressTableAsync(tableName, copyParam, (compressBro) =>
                        {
                            if (compressBro != null)
                            {
                                galvovelCallback(compressBro);
                                return;
                            }

                            Galvovel.GetNetworkManager().SendRequestAsync<GalvovelReturnObject>(RequestBuilder.CreateTypedRequest<SortedList>(ApiEndpoints.UpdateTableData, param1.GetValue(), null), galvovelCallback, true);
                        });
                    }
                }
            );





        }

        /// <summary>
        /// V3.2.0 (General Update)
        /// build json params with _inc
        /// build json params with _push
        /// build json params with _pull
        /// build json _addSet params
        /// </summary>
        /// <param name="tableName">Table Name, inDate: the inDate value of the data to modify, param: the value to be fixed</param>
        /// <returns></returns>
        public GalvovelReturnObject UpdateMyData(string tableName, string inDate, Param param)
        {
            return UpdateOtherData(tableName, inDate, Galvovel.PlayerInDate, param);
        }

        /// <summary>
        /// V3.2.0 (General Update)
        /// build json params with _inc
        /// build json params with _push
        /// build json params with _pull
        /// build json _addSet params
        /// </summary>
        /// <param name="tableName">Table Name, inDate: the inDate value of the data to modify, param: the value to be fixed, callback: callback after query successful</param>
        /// <returns></returns>
        public void UpdateMyData(string tableName, string inDate, Param param, Galvovel.GalvovelCallback<GalvovelReturnObject> callback)
        {
            UpdateOtherData(tableName, inDate, Galvovel.PlayerInDate, param, callback);
        }

        /// <summary>
        /// V3.2.0 (General Update)
        /// build json params with _inc
        /// build json params with _push
        /// build json params with _pull
        /// build json _addSet params
        /// </summary>
        /// <param name="tableName">Table Name, param: the value to be fixed</param>
        /// <returns></returns>
        public GalvovelReturnObject UpdateMyLatestData(string tableName, Param param)
        {
            Param realBodyWhere = new Param();
            realBodyWhere.Add("where", CreateOwnWhere());

            return UpdateMyData(tableName, realBodyWhere, param);
        }

        /// <summary>
        /// V3.2.0 (General Update)
        /// build json params with _inc
        /// build json params with _push
        /// build json params with _pull
        /// build json _addSet params
        /// </summary>
        /// <param name="tableName">Table Name, callback: callback after query completed</param>
        /// <returns></returns>
        public void UpdateMyLatestData(string tableName, Param param, Galvovel.GalvovelCallback<GalvovelReturnObject> callback)
        {
            Param realBodyWhere = new Param();
            realBodyWhere.Add("where", CreateOwnWhere());

            UpdateMyData(tableName, realBodyWhere, param, callback);
        }

        /// <summary>
        /// V3.2.0 (General Update)
        /// build json params with _inc
        /// build json params with _push
        /// build json params with _pull
        /// build json _addSet params
        /// </summary>
        /// <param name="tableName">Table Name, inDate: the inDate value of the data to modify,param: the value to be fixed</param>
        /// <returns></returns>
        public GalvovelReturnObject UpdateOtherData(string tableName, string inDate, string ownerInDate, Param param)
        {
            Param realBodyWhere = new Param();

            realBodyWhere.Add("inDate", inDate);
            realBodyWhere.Add("ownerInDate", ownerInDate);

            return UpdateMyData(tableName, realBodyWhere, param);
        }

        /// <summary>
        /// V3.2.0 (General Update)
        /// build json params with _inc
        /// build json params with _push
        /// build json params with _pull
        /// build json _addSet params
        /// </summary>
        /// <param name="tableName">Table Name, inDate: the inDate value of the data to modify, ownerInDate: ownerInDate of the data to modify, param: the value to be fixed, callback: callback after query completed</param>
        /// <returns></returns>
        public void UpdateOtherData(string tableName, string inDate, string ownerInDate, Param param, Galvovel.GalvovelCallback<GalvovelReturnObject> callback)
        {
            Param realBodyWhere = new Param();

            realBodyWhere.Add("inDate", inDate);
            realBodyWhere.Add("ownerInDate", ownerInDate);

            UpdateMyData(tableName, realBodyWhere, param, callback);
        }



        #endregion


    }
}
