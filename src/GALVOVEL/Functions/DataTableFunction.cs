/*
 * Fetches chart table lists and table contents from the server through the network manager, and
 * stores the contents in the FileManager under a key that is either the chart name or the file id.
 * Most operations come as a blocking form that returns the result and a callback form. The
 * list-and-save operations first get a table list, then fetch every table that has a selected file
 * id. The blocking form loops over them, while the callback form walks a queue one request at a
 * time, starting each fetch only after the previous save has completed, and calls the caller's
 * callback once with the list result.
 */
using GALVOVEL;
using GALVOVEL.LitJson;
using GALVOVEL.Utils;
using RequestFactories;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GALVOVEL.Functions
{
    public class DataTableFunction : Singleton<DataTableFunction>
    {
        public GalvovelDataTableReturnObject GetAllTableList()
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelDataTableReturnObject>(RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetAllChartTableList, null), true);
        }

        public void GetAllTableList(Galvovel.GalvovelCallback<GalvovelDataTableReturnObject> galvovelCallback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync<GalvovelDataTableReturnObject>(RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetAllChartTableList, null), galvovelCallback, true);
        }

        /// <summary>
        /// Returns the list response even when individual saves fail, because save errors are
        /// logged rather than rethrown. For a table with chartName "Items" and file id "123", the
        /// key is "Items" when isDataTableKeyIsName is true and "123" when it is false, since the
        /// one-argument call leaves the name empty.
        /// </summary>
        public GalvovelDataTableReturnObject GetAllTableListAndLocalSave(bool isDataTableKeyIsName)
        {
            var bro = GetAllTableList();

            try
            {
                if (!bro.IsSuccess()) return bro;

                var tableList = bro.GetReturnValueByDataTableList();

                foreach (var table in tableList)
                {
                    // Tables without a selected file id have no content to fetch, so they are
                    // skipped with no request.
                    if (!string.IsNullOrEmpty(table.selectedChartFileId))
                    {
                        string name = table.chartName;
                        string fileId = table.selectedChartFileId;

                        if (isDataTableKeyIsName)
                        {
                            GetTableContentAndLocalSave(fileId, name);
                        }
                        else
                        {
                            GetTableContentAndLocalSave(fileId);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // An exception here ends the loop early, so tables after the failing one are not
                // saved, while earlier ones stay stored.
                Debug.LogError("Fail to save all data table : " + e.Message);
            }
            return bro;
        }

        public void GetAllTableListAndLocalSave(bool isDataTableKeyIsName, Galvovel.GalvovelCallback<GalvovelDataTableReturnObject> galvovelCallback)
        {
            GetAllTableList(bro =>
            {
                // The list is read before the success check, which is harmless because
                // GetReturnValueByDataTableList returns an empty list for a failed response.
                var list = bro.GetReturnValueByDataTableList();

                if (!bro.IsSuccess())
                {
                    galvovelCallback(bro);
                    return;
                }
                else
                {
                    // A fresh queue is handed to the chain so it can be consumed one table at a
                    // time. The list response is carried along so the caller receives it at the
                    // end.
                    SaveTableQueueAsync(isDataTableKeyIsName, new Queue<DataTable>(list), galvovelCallback, bro);
                }
            });
        }

        public GalvovelReturnObject GetTableContent(string fileId)
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelReturnObject>(RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetChartTableContent, new object[] { fileId }), true);
        }

        public void GetTableContent(string fileId, Galvovel.GalvovelCallback<GalvovelReturnObject> galvovelCallback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync<GalvovelReturnObject>(RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetChartTableContent, new object[] { fileId }), galvovelCallback, true);
        }

        /// <summary>
        /// Failed responses store nothing. An empty name makes the file id the storage key.
        /// </summary>
        private void SaveContentToLocal(GalvovelReturnObject bro, string fileId, string dataTableName)
        {
            if (!bro.IsSuccess()) return;

            try
            {
                if (string.IsNullOrEmpty(dataTableName)) AddAndSaveLocal(fileId, bro);
                else AddAndSaveLocal(dataTableName, bro);
            }
            catch (Exception e)
            {
                Diagnostics2.Logger.LogError(string.Format("Fail To Save Chart\n{0}", e.ToString()));
            }
        }

        /// <summary>
        /// onCompleted has to run on every path (failed response, save completion, or exception),
        /// otherwise a queued chain in SaveTableQueueAsync would never move on to the next table.
        /// </summary>
        private void SaveContentToLocalAsync(GalvovelReturnObject bro, string fileId, string dataTableName, Action onCompleted)
        {
            if (!bro.IsSuccess())
            {
                onCompleted();
                return;
            }

            try
            {
                if (string.IsNullOrEmpty(dataTableName)) AddAndSaveLocalAsync(fileId, bro, onCompleted);
                else AddAndSaveLocalAsync(dataTableName, bro, onCompleted);
            }
            catch (Exception e)
            {
                Diagnostics2.Logger.LogWarning(string.Format("Fail To Save Chart\n{0}", e.ToString()));
                onCompleted();
            }
        }

        /// <summary>
        /// The default empty name makes the stored key the file id.
        /// </summary>
        public GalvovelReturnObject GetTableContentAndLocalSave(string fileId, string dataTableName = "")
        {
            var bro = Galvovel.GetNetworkManager().SendRequest<GalvovelReturnObject>(RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetChartTableContent, new object[] { fileId }), true);
            SaveContentToLocal(bro, fileId, dataTableName);

            return bro;
        }

        public void GetTableContentAndLocalSave(string fileId, Galvovel.GalvovelCallback<GalvovelReturnObject> galvovelCallback)
        {
            GetTableContentAndLocalSave(fileId, "", galvovelCallback);
        }

        public void GetTableContentAndLocalSave(string fileId, string dataTableName, Galvovel.GalvovelCallback<GalvovelReturnObject> galvovelCallback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync<GalvovelReturnObject>(RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetChartTableContent, new object[] { fileId }), bro =>
            {
                // The caller's callback runs only after the local save has finished, and it
                // receives the server response whether or not the save succeeded.
                SaveContentToLocalAsync(bro, fileId, dataTableName, () => galvovelCallback(bro));
            }, true);
        }

        /// <summary>
        /// Each call handles one queue entry and recurses from that entry's save completion, so
        /// requests never overlap. For example, with entries A (id "1"), B (no id) and C (id "3"),
        /// A is fetched and saved, B is skipped by an immediate recursive call, C is fetched and
        /// saved, and then the empty queue triggers the callback.
        /// </summary>
        private void SaveTableQueueAsync(bool useChartName, Queue<DataTable> queue, Galvovel.GalvovelCallback<GalvovelDataTableReturnObject> galvovelCallback, GalvovelDataTableReturnObject bro)
        {
            if (queue.Count > 0)
            {
                var table = queue.Dequeue();
                if (!string.IsNullOrEmpty(table.selectedChartFileId))
                {
                    string fileId = table.selectedChartFileId;

                    // When chart names are not used, the file id is passed explicitly as the key,
                    // which gives the same key the empty-name path would use.
                    string dataTableName = (useChartName ? table.chartName : table.selectedChartFileId);

                    Galvovel.GetNetworkManager().SendRequestAsync<GalvovelDataTableReturnObject>(RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetChartTableContent, new object[] { fileId }), contentBro =>
                    {
                        SaveContentToLocalAsync(contentBro, fileId, dataTableName, () => SaveTableQueueAsync(useChartName, queue, galvovelCallback, bro));
                    }, true);
                }
                else
                {
                    SaveTableQueueAsync(useChartName, queue, galvovelCallback, bro);
                }
            }
            else
            {
                // The callback receives the original list response, not any per-table content
                // response.
                galvovelCallback(bro);
            }
        }

        /// <summary>
        /// Same as GetAllTableList, but limited to the tables in the given folder.
        /// </summary>
        public GalvovelDataTableReturnObject GetTableListByFolder(string folderId)
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelDataTableReturnObject>(RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetChartTableListByFolder, new object[] { folderId }), true);
        }

        public void GetTableListByFolder(string folderId, Galvovel.GalvovelCallback<GalvovelDataTableReturnObject> galvovelCallback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync<GalvovelDataTableReturnObject>(RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetChartTableListByFolder, new object[] { folderId }), galvovelCallback, true);
        }

        /// <summary>
        /// Mirrors GetAllTableListAndLocalSave for one folder, with the same keying, skipping and
        /// error handling.
        /// </summary>
        public GalvovelDataTableReturnObject GetTableListByFolderAndLocalSave(string folderId, bool isDataTableKeyIsName)
        {
            var bro = GetTableListByFolder(folderId);

            try
            {
                if (!bro.IsSuccess()) return bro;

                var tableList = bro.GetReturnValueByDataTableList();

                foreach (var table in tableList)
                {
                    if (!string.IsNullOrEmpty(table.selectedChartFileId))
                    {
                        string name = table.chartName;
                        string fileId = table.selectedChartFileId;

                        if (isDataTableKeyIsName)
                        {
                            GetTableContentAndLocalSave(fileId, name);
                        }
                        else
                        {
                            GetTableContentAndLocalSave(fileId);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Fail to save all data table : " + e.Message);
            }
            return bro;
        }

        /// <summary>
        /// Mirrors the callback form of GetAllTableListAndLocalSave for one folder, using the same
        /// queue chain.
        /// </summary>
        public void GetTableListByFolderAndLocalSave(string folderId, bool isDataTableKeyIsName, Galvovel.GalvovelCallback<GalvovelDataTableReturnObject> galvovelCallback)
        {
            GetTableListByFolder(folderId, bro =>
            {
                var list = bro.GetReturnValueByDataTableList();

                if (!bro.IsSuccess())
                {
                    galvovelCallback(bro);
                    return;
                }
                else
                {
                    SaveTableQueueAsync(isDataTableKeyIsName, new Queue<DataTable>(list), galvovelCallback, bro);
                }
            });
        }

        /// <summary>
        /// The key must be the one chosen at save time: the chart name when names were used,
        /// otherwise the file id.
        /// </summary>
        public string GetLocalDataTable(string dataTableKey)
        {
            if (string.IsNullOrEmpty(dataTableKey)) throw new Exception("chartKey must not be null or empty");

            return Singleton<FileManager>.GetInstance.LoadData(dataTableKey);
        }

        /// <summary>
        /// The entry is removed and then the whole store is persisted, so the deletion survives
        /// beyond memory.
        /// </summary>
        public void DeleteLocalDataTable(string dataTableKey)
        {
            if (string.IsNullOrEmpty(dataTableKey)) throw new Exception("chartKey must not be null or empty");

            Singleton<FileManager>.GetInstance.DeleteData(dataTableKey);
            Singleton<FileManager>.GetInstance.SaveData();
        }

        /// <summary>
        /// The whole store is persisted on every call, so saving a list of N tables writes it N
        /// times.
        /// </summary>
        private void AddAndSaveLocal(string key, GalvovelReturnObject bro)
        {
            Singleton<FileManager>.GetInstance.AddData(key, bro.GetReturnValue());
            Singleton<FileManager>.GetInstance.SaveData();
        }

        /// <summary>
        /// The data is added right away on the calling path, and only the persisting is handed to
        /// SendTask, which also receives onCompleted.
        /// </summary>
        private void AddAndSaveLocalAsync(string key, GalvovelReturnObject bro, Action onCompleted)
        {
            Singleton<FileManager>.GetInstance.AddData(key, bro.GetReturnValue());
            Galvovel.GetNetworkManager().SendTask(delegate ()
            {
                Singleton<FileManager>.GetInstance.SaveData();
            }, onCompleted);
        }

        /// <summary>
        /// One entry of a table list response. selectedChartFileId is empty when the server sent
        /// none.
        /// </summary>
        public class DataTable
        {
            public string chartName;
            public string chartExplain;
            public string selectedChartFileId;

            public override string ToString()
            {
                return "chartName: " + chartName + "\nchartExplain: " + chartExplain +
                    "\nselectedChartFileId: " + selectedChartFileId;
            }
        }

        public class GalvovelDataTableReturnObject : GalvovelReturnObject
        {
            /// <summary>
            /// Returns an empty list for a failed response. If parsing throws partway through, the
            /// warning is logged and the entries parsed before the failure are still returned.
            /// </summary>
            public List<DataTable> GetReturnValueByDataTableList()
            {
                List<DataTable> list = new List<DataTable>();

                try
                {
                    if (!IsSuccess()) return list;

                    foreach (JsonData data in FlattenRows())
                    {
                        list.Add(ParseDataTable(data));
                    }
                }
                catch (Exception e)
                {
                    Diagnostics2.Logger.LogWarning("GetReturnValueByDataTableList : " + e.Message);
                }

                return list;
            }

            private DataTable ParseDataTable(JsonData json)
            {
                var t = new DataTable();

                t.chartName = json["chartName"].ToString();
                t.chartExplain = json["chartExplain"].ToString();
                // Unlike the two fields above, which are read with no presence check, the file id
                // is optional and defaults to "", which the save loops treat as "skip".
                t.selectedChartFileId = json.ContainsKey("selectedChartFileId") ? json["selectedChartFileId"].ToString() : "";

                return t;
            }
        }
    }
}
