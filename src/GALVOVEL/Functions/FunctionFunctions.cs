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
    /// 개발자가 개별적으로 구현해둔 Function을 클라이언트에서 호출할 수 있도록 도와줍니다.
    /// </summary>
    public class FunctionFunctions : Utils.Singleton<FunctionFunctions>
    {

        #region V2 Function

        #region Synchronous

        #region Functions.GetFunctionList
        /// <summary>
        /// 구현해둔 함수 리스트를 가져옵니다.
        /// 가져오기를 성공하면 구현해둔 함수 리스트 들어온 GalvovelFunctionListReturnObject가 반환됩니다.
        /// </summary>
        /// <returns>GalvovelFunctionListReturnObject</returns>
        public GalvovelFunctionListReturnObject GetFunctionList()
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelFunctionListReturnObject>(RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetFunctionList, null), true);
        }
        #endregion // Functions.GetFunctionList
        
        #region Functions.InvokeFunction

        private ApiRequest PackageInvokeFunctionRequestMessage(string funcName, Param body)
        {
            SessionKey requestURI = ApiRoutes.ApiEndpoints.InvokeFunction;

            try
            {
                Param functionBody = new Param();
                functionBody.Add("body", body);

                Param param = new Param();
                param.Add("functionName", funcName);
                param.Add("functionBody", functionBody);

                return RequestBuilder.CreateFunctionRequest<SortedList>(requestURI, param.GetValue());
            }
            catch (Exception e)
            {
                return RequestBuilder.CreateErrorRequest(requestURI, 400, "BadRequestException", e.Message);
            }
        }

        /// <summary>
        /// 구현해둔 Function을 호출합니다.
        /// </summary>
        /// <param name="funcName">호출할 함수 이름</param>
        /// <param name="body">호출시 전달할 데이터</param>
        /// <returns>GalvovelInvokeFunctionReturnObject</returns>
        public GalvovelInvokeFunctionReturnObject InvokeFunction(string funcName, Param body)
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelInvokeFunctionReturnObject>(PackageInvokeFunctionRequestMessage(funcName, body), true);
        }
        #endregion // Functions.InvokeFunction

        #endregion // Synchronous

        #region Asynchronous
        /// <summary>
        /// 구현해둔 함수 리스트를 가져옵니다. 비동기 방식 호출입니다.
        /// 가져오기를 성공하면 GalvovelEventHandler.main_thread_callback_data를 GalvovelFunctionListReturnObject로 형변환하여 구현해둔 함수 리스트를 가져올 수 있습니다.
        /// </summary>
        /// <param name="galvovelCallback">백엔드 응답 콜백</param>
        public void GetFunctionList(Galvovel.GalvovelCallback<GalvovelFunctionListReturnObject> galvovelCallback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync<GalvovelFunctionListReturnObject>(RequestBuilder.CreateAuthenticatedRequest(ApiRoutes.ApiEndpoints.GetFunctionList, null), galvovelCallback, true);
        }

        /// <summary>
        /// 구현해둔 Function을 호출합니다. 비동기 방식 호출입니다.
        /// 가져오기를 성공하면 GalvovelEventHandler.main_thread_callback_data를 GalvovelInvokeFunctionReturnObject로 형변환하여 함수의 return 값을 가져올 수 있습니다.
        /// </summary>
        /// <param name="funcName">호출할 함수 이름</param>
        /// <param name="body">호출시 전달할 데이터</param>
        /// <param name="galvovelCallback">백엔드 응답 콜백</param>
        public void InvokeFunction(string funcName, Param body, Galvovel.GalvovelCallback<GalvovelInvokeFunctionReturnObject> galvovelCallback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync<GalvovelInvokeFunctionReturnObject>(PackageInvokeFunctionRequestMessage(funcName, body), galvovelCallback, true);
        }
        #endregion // Asynchronous

        #endregion // V2 Function

        #region CommonData
        #region Functions.GetFunctionList
        /// <summary>
        /// Function 리스트 호출에 대한 결과값 GalvovelFunctionListReturnObject
        /// </summary>
        public class GalvovelFunctionListReturnObject : GalvovelReturnObject
        {
            /// <summary>
            /// Galvovel 서버에 요청한 결과값 리스트를 리턴합니다.
            /// </summary>
            /// <returns>
            /// List<string>
            /// 각 string은 등록된 함수 이름을 의미합니다.
            /// </returns>
            public List<string> GetReturnValueByFunctionList()
            {
                List<string> result = new List<string>();

                try
                {
                    if (!IsSuccess())
                    {
                        return result;
                    }

                    JsonData funcNames = GetReturnValuetoJSON()["function"];

                    for (int i = 0; i < funcNames.Count; i++)
                    {
                        result.Add(funcNames[i].ToString());
                    }
                }
                catch (Exception e)
                {
                    Diagnostics2.Logger.LogError(e.Message);
                }

                return result;
            }
        }
        #endregion // Functions.GetFunctionList

        #region Functions.InvokeFunction
        /// <summary>
        /// 함수 호출에 대한 결과값 GalvovelInvokeFunctionReturnObject
        /// </summary>
        public class GalvovelInvokeFunctionReturnObject : GalvovelReturnObject
        {

            private string unmarshallString;              // 버퍼 변수
            private JsonData unmarshallJsonData;          // 버퍼 변수

            /// <summary>
            /// Unmarshall된 String 리턴 값 (ret값에 {"?null" : "", "ret" : true} 또는 {"err" : true, "data" : "Internal Function Error."}이 들어가 있습니다.)
            /// 리턴값이 실패할 경우 string.Empty를 반환합니다.
            /// </summary>
            /// <returns>리턴값이 성공할 경우 Unmarshall된 Function 실행 결과 String. 리턴값이 실패할 경우 string.Empty를 반환합니다.</returns>
            public string GetReturnValueByUnmarshall()
            {
                if (!IsSuccess())
                {
                    return string.Empty;
                }

                // 버퍼 변수를 이용해 연산량을 줄인다
                if (string.IsNullOrEmpty(unmarshallString) == true)
                {
                    unmarshallString = GetReturnValue().Replace(@"\n", "\n");
                }

                return unmarshallString;
            }
            
            /// <summary>
            /// Unmarshall된 JSON 리턴 값
            /// </summary>
            /// <returns>Unmarshall된 J SON 리턴값</returns>
            public JsonData GetReturnValueToJSONByUnmarshall()
            {
                if (!IsSuccess())
                {
                    return null;
                }

                // 버퍼 변수를 이용해 연산량을 줄인다
                if (unmarshallJsonData == null)
                {
                    unmarshallJsonData = JsonMapper.ToObject(GetReturnValueByUnmarshall());
                }
                return unmarshallJsonData;
            }
        }
        #endregion // Functions.InvokeFunction
        #endregion // CommonData
    }
}
