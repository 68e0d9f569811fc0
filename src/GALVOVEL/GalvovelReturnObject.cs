using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using GALVOVEL.LitJson;

namespace GALVOVEL
{
    using Diagnostics2;

    /// <summary>
    /// Backend가 반환하는 데이터에 접근 할 수 있는 함수를 가지고 있는 클래스입니다.
    /// </summary>
    public class GalvovelReturnObject
    {
        #region properties

        /// <summary>
        /// http status code
        /// </summary>
        public int StatusCode { get; internal set; }

        /// <summary>
        /// 에러 코드
        /// </summary>
        public string ErrorCode { get; internal set; }

        /// <summary>
        /// 응답 메시지
        /// </summary>
        public string Message { get; internal set; }

        /// <summary>
        /// 응답 값
        /// </summary>
        public string ReturnValue { get; internal set; }

        private JsonData readOnlyReturnJson;

        #endregion

        #region public method

        /// <summary>
        /// 값들을 초기화해줍니다.
        /// </summary>
        public void Clear()
        {
            StatusCode = default;
            ErrorCode = default;
            Message = default;
            ReturnValue = default;
            readOnlyReturnJson = default;
        }

        internal object CloneSummary()
        {
            var obj = new GalvovelReturnObject();
            obj.StatusCode = StatusCode;
            obj.ErrorCode = ErrorCode;
            obj.Message = Message;
            return obj;
        }

        internal void CopyFrom(GalvovelReturnObject obj)
        {
            StatusCode = obj.StatusCode;
            ErrorCode = obj.ErrorCode;
            Message = obj.Message;
            ReturnValue = obj.ReturnValue;
            readOnlyReturnJson = null;
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append("StatusCode : ").Append(StatusCode).AppendLine();

            if (!string.IsNullOrEmpty(ErrorCode))
                sb.Append("ErrorCode : ").Append(ErrorCode).AppendLine();
            if (!string.IsNullOrEmpty(Message))
                sb.Append("Message : ").Append(Message).AppendLine();
            if (!string.IsNullOrEmpty(ReturnValue))
                sb.Append("ReturnValue : ").Append(ReturnValue).AppendLine();

            return sb.ToString();
        }

        /// <summary>
        /// StatusCode가 성공(200 OK, 201 Created, 204 No Content, 208 Already Reported)일때 true를 반환합니다.
        /// </summary>
        /// <returns></returns>
        public bool IsSuccess()
        {
            switch (StatusCode)
            {
                case 200: // OK
                case 201: // Created
                case 204: // No Content
                case 208: // Already Reported. WebDAV; RFC 5842
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// StatusCode가 서버 에러 코드(500 이상)를 가지고 있는지 여부를 반환합니다.
        /// </summary>
        /// <returns></returns>
        public bool IsServerError()
        {
            if (IsSuccess())
                return false;
            else if (StatusCode >= 500)
                return true;
            else
                return false;
        }

        /// <summary>
        /// 네트워크 연결 문제로 서버와 연결 할 수 없을 때
        /// </summary>
        /// <returns></returns>
        public bool IsClientRequestFailError()
        {
            if (IsSuccess())
                return false;
            else if (ErrorCode == "ConnectionError")
                return true;
            else if (ErrorCode == "HttpRequestException")
                return true;
            else
                return false;
        }

        /// <summary>
        /// 옳지 않은 엑세스 토큰 넘어 왔을 때.
        /// 이미 다른 기기에서 로그인이 되었거나, 인증에 문제가 있을때.
        /// </summary>
        /// <returns></returns>
        public bool IsBadAccessTokenError()
        {
            if (IsSuccess())
                return false;

            try
            {
                if (StatusCode == 401 && Message.StartsWith("bad"))
                {
                    // 중복로그인 
                    if (Message.StartsWith("bad bad,accessToken"))
                        return true;
                }
            }
            catch { }
            return false;
        }


        /// <summary>
        /// 현재 서비스 중단된 상태일 때. (Backend에서 Maintenance 기능 사용할 때)
        /// </summary>
        /// <returns></returns>
        public bool IsMaintenanceError()
        {
            if (IsSuccess())
                return false;

            try
            {
                if (StatusCode == 401)
                {
                    if (Message.Contains("maintenance"))
                        return true;
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// 접속이 과도할 때. (Backend에서 접속 제한 기능 사용할 때)
        /// </summary>
        /// <returns></returns>
        public bool IsTooManyRequestError()
        {
            if (IsSuccess())
                return false;

            try
            {
                if (StatusCode == 403)
                {
                    if (ErrorCode.Equals("Forbidden") && Message.StartsWith("<html>"))
                        return true;
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// 접속이 과도할 때. (Local에서 접속제한된 경우)
        /// </summary>
        /// <returns></returns>
        public bool IsTooManyRequestByLocalError()
        {
            if (IsSuccess())
                return false;

            try
            {
                if (StatusCode == 403)
                {
                    if (Message.Equals("403 Forbidden by Local"))
                        return true;
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// 차단된 기기로 접속 했을 때. (Backend에서 기기차단 기능 사용할 때)
        /// </summary>
        /// <returns></returns>
        public bool IsDeviceBlockError()
        {
            if (IsSuccess())
                return false;

            try
            {
                if (StatusCode == 403)
                {
                    if (Message.Contains("blocked") && Message.Contains("device"))
                        return true;
                }
            }
            catch { }
            return false;
        }

        #endregion

        /// <summary>
        /// return value가 존재하고 해당 key 값을 포함하고 있는지 return 합니다.
        /// </summary>
        /// <param name="jsonKey"></param>
        /// <returns></returns>
        internal bool HasJsonKey(string jsonKey)
        {
            if (GetReturnValuetoJSON() == null)
                return false;
            else if (!GetReturnValuetoJSON().IsObject)
                return false;
            else
                return GetReturnValuetoJSON().ContainsKey(jsonKey);
        }

        #region json data

        /// <summary>
        /// firstKey를 json data로 확인하시는 경우 JsonDataContainsKey 함수를 활용 부탁드립니다.
        /// JsonData의 ContainsKey Method를 사용해서 확인가능합니다.
        /// LastEvaluatedKey의 경우 params에 해당 값을 넣어주시면 됩니다.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public bool JsonDataContainsKey(JsonData data, string key)
        {
            if (data == null)
                return false;
            else if (!data.IsObject)
                return false;
            else
                return data.Keys.Contains(key);
        }

        static readonly string[] DYNAMODB_DATATYPE_KEY = new string[] { "L", "M", "N", "S", "BOOL", "NULL" };
        
        /// <summary>
        /// 개체 안에 키가 DynamoDB dataType key(DYNAMODB_DATATYPE_KEY)인 경우 해당 데이터타입 keyworld를 제외합니다.
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        public static JsonData Flatten(JsonData json)
        {
            if (json == null)
                return null;

            try
            {
                // 깊은 복사(Deep Copy)
                var data = JsonMapper.ToObject(json.ToJson());

                return FlattenOption(data);
            }
            catch
            {
                return null;
            }
        }
        
        private static object flattenlock = new object();

        private static long lngTmp = 0;

        private static double doublTmp = 0.0;
        
        private static JsonData FlattenOption(JsonData data)
        {
            lock (flattenlock)
            {
                if (data == null)
                    return null;
                else if (data.IsArray)
                {
                    for (int index = 0; index < data.Count; index++)
                        data[index] = FlattenOption(data[index]);

                    return data;
                }
                else if (!data.IsObject)
                    return data;

                // 현재 data 가 구분자를 키로 가지고 있는지 확인
                for (int i = 0; i < DYNAMODB_DATATYPE_KEY.Length; i++)
                {
                    if (!data.ContainsKey(DYNAMODB_DATATYPE_KEY[i]))
                        continue;

                    // "Key Value..." 형태로 구분자에 따른 변환이 필요하긴 하지만,
                    // 여러 구분자를 동시에 접근하지 않고, 개중 하나만을 접근하게 되므로
                    // 타입에 따른 식별은 추가로 처리하지 않음.

                    switch (i)
                    {
                        // N(숫자) 인 경우, string 을 숫자로 변환.
                        case 2:
                            if (data[DYNAMODB_DATATYPE_KEY[i]].IsString)
                            {
                                //  LitJson 의 강제적인 형변환으로 인해, 변환된 값을 담음.
                                if (long.TryParse(data[DYNAMODB_DATATYPE_KEY[i]].ToString(), out lngTmp))
                                {
                                    return lngTmp;
                                }
                                
                                if (double.TryParse(data[DYNAMODB_DATATYPE_KEY[i]].ToString(), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out doublTmp))
                                {
                                    return doublTmp;
                                }
                            }
                            break;
                        default:
                            {
                                if (data[DYNAMODB_DATATYPE_KEY[i]].IsArray)
                                {
                                    for (var index = 0 ; index < data[DYNAMODB_DATATYPE_KEY[i]].Count ; index++)
                                        data[DYNAMODB_DATATYPE_KEY[i]][index] = FlattenOption(data[DYNAMODB_DATATYPE_KEY[i]][index]);
                                }
                                else if (data[DYNAMODB_DATATYPE_KEY[i]].IsObject)
                                {
                                    data[DYNAMODB_DATATYPE_KEY[i]] = FlattenOption(data[DYNAMODB_DATATYPE_KEY[i]]);
                                }
                            }
                            break;
                    }
                    return data[DYNAMODB_DATATYPE_KEY[i]];
                }

                // 값을 모두 돌면서 구분자를 제외시킴.
                var list = new List<string>(data.Keys);
                foreach (var key in list)
                {
                    if (data[key] == null)
                        continue;
                    // 해당 값이 Array인 경우 : 내부 값을 돌면서 체크
                    if (data[key].IsArray)
                    {
                        for (var index = 0 ; index < data[key].Count ; index++)
                            data[key][index] = FlattenOption(data[key][index]);
                    }
                    // 해당 값이 Object인 경우 : 구분자 체크
                    else if (data[key].IsObject)
                    {
                        // 현재 data 가 구분자를 키로 가지고 있는지 확인
                        for (int i = 0; i < DYNAMODB_DATATYPE_KEY.Length; i++)
                        {
                            if (!data[key].ContainsKey(DYNAMODB_DATATYPE_KEY[i]))
                                continue;

                            switch (i)
                            {
                                case 2:
                                    if (data[key][DYNAMODB_DATATYPE_KEY[i]].IsString)
                                    {
                                        if (long.TryParse(data[key][DYNAMODB_DATATYPE_KEY[i]].ToString(), out lngTmp))
                                        {
                                            data[key] = lngTmp;
                                        }
                                        else if (double.TryParse(data[key][DYNAMODB_DATATYPE_KEY[i]].ToString(), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out doublTmp))
                                        {
                                            data[key] = doublTmp;
                                        }
                                        else
                                        {
                                            data[key] = data[key][DYNAMODB_DATATYPE_KEY[i]];
                                        }
                                    }
                                    else
                                    {
                                        data[key] = data[key][DYNAMODB_DATATYPE_KEY[i]];
                                    }
                                    break;
                                default:
                                    data[key] = data[key][DYNAMODB_DATATYPE_KEY[i]];
                                    break;
                            }

                            break;
                        }

                        if (data[key] == null)
                        {
                            // 변경이 필요하지 않은 항목이미로 패스
                        }
                        // 그룹 오브젝트인 경우 상세 구분자 체크가 필요할 수 있음.
                        else if (data[key].IsObject)
                        {
                            data[key] = FlattenOption(data[key]);
                        }
                        // 배열인 경우도 비슷합니다.
                        else if (data[key].IsArray)
                        {
                            for (var index = 0 ; index < data[key].Count ; index++)
                                data[key][index] = FlattenOption(data[key][index]);
                        }
                    }
                }

                return data;
            }
        }

        /// <summary>
        /// return 값을 string으로 return 합니다.
        /// </summary>
        /// <returns></returns>
        public string GetReturnValue() { return ReturnValue; }

        /// <summary>
        /// return value 값이 없거나 jsonData로 parse가 되지 않을 경우 null을 return 합니다.
        /// </summary>
        /// <returns></returns>
        public JsonData GetReturnValuetoJSON()
        {
            if (readOnlyReturnJson == null)
            {
                if (string.IsNullOrEmpty(ReturnValue))
                    return null;
                try
                {
                    readOnlyReturnJson = JsonMapper.ToObject(ReturnValue);
                }
                catch
                {
                    readOnlyReturnJson = null;
                    return null;
                }
            }
            return readOnlyReturnJson;
        }

        /// <summary>
        /// Return JSON Flatten 진행한 결과를 반환 합니다.
        /// </summary>
        /// <returns></returns>
        public JsonData GetFlattenJSON() { return Flatten(GetReturnValuetoJSON()); }
        
        public bool HasReturnValue() { return string.IsNullOrEmpty(ReturnValue) == false; }
        public bool HasReturnValue(out string jsonString)
        {
            jsonString = ReturnValue;
            return HasReturnValue();
        }
        
        internal void SetReturnValue(string jsonString)
        {
            ReturnValue = jsonString;

            // override return value이후 return 값을 다시 셋팅
            readOnlyReturnJson = JsonMapper.ToObject(ReturnValue);
        }
        internal void ClearReturnValue()
        {
            ReturnValue = string.Empty;
            readOnlyReturnJson = null;
        }

        /// <summary>
        /// return해주는 데이터가 존재할 경우 true, 존재하지 않은 경우 false, 함수 사용전 IsSuccess()로 성공유무를 확인 바랍니다.
        /// 리턴값이 jsonData로 parse된 형태로 나오며 flatten 값은 필요한 경우 parameter에 true를 전달바랍니다.
        /// </summary>
        /// <param name="jsonData"></param>
        /// <returns></returns>
        public bool HasReturnValue(out JsonData jsonData, bool isFlatten = false)
        {
            if (isFlatten)
                jsonData = GetFlattenJSON();
            else
                jsonData = GetReturnValuetoJSON();

            return jsonData != null;
        }

        /// <summary>
        /// row에서 json을 읽어냅니다.
        /// </summary>
        /// <returns></returns>
        public JsonData Rows()
        {
            if (HasJsonKey("rows"))
            {
                return GetReturnValuetoJSON()["rows"];
            }
            return new JsonData();
        }

        /// <summary>
        /// rows에 대한 Flatten 값. 
        /// DB에 저장된 값은 필요 없이 데이터를 받아올 수 있어 추천드리는 방법입니다. <br>
        /// Flatten에 대한 내용은 <seealso cref="GalvovelReturnObject.Flatten(JsonData)"/>를 참고바랍니다.
        /// </summary>
        /// <returns></returns>
        public JsonData FlattenRows()
        {
            if(HasJsonKey("rows"))
            {
                return Flatten(GetReturnValuetoJSON()["rows"]);
            }
            return new JsonData();
        }
        
        /// <summary>
        /// Paging V3에 값이 존재하는지 확인합니다.
        /// </summary>
        /// <returns></returns>
        public bool HasRows() { return HasJsonKey("rows"); }

        /// <summary>
        /// rows값이 존재하는지 확인. (Paging V3)
        /// </summary>
        /// <param name="jsonData"></param>
        /// <returns></returns>
        public bool HasRows(out JsonData jsonData, bool isFlatten = false)
        {
            if (isFlatten)
                jsonData = FlattenRows();
            else
                jsonData = Rows();

            return HasRows();
        }

        /// <summary>
        /// [ Paging V3 ]
        /// 저장된 데이터의 inDate값을 반환합니다.
        /// </summary>
        /// <returns></returns>
        public string GetInDate()
        {
            // Param.Add<string>("inDate", "inDate") 로 넣었을시
            if (HasJsonKey("inDate"))
            {
                var data = GetReturnValuetoJSON()["inDate"];
                return GetInDateValue(ref data);
            }
            else
            {
                // 테이블을 detail API 또는 PostInDate 을 통해 단일 조회 시
                if (HasJsonKey("row"))
                {
                    JsonData data = GetReturnValuetoJSON()["row"];
                    if (data.ContainsKey("inDate"))
                    {
                        data = data["inDate"];
                        return GetInDateValue(ref data);
                    }
                }
                // 테이블을 list API 을 통해 조회 시
                else if (HasJsonKey("rows"))
                {
                    JsonData data = GetReturnValuetoJSON()["rows"];
                    if (data.Count <= 0)
                        return string.Empty;

                    if (data[0].ContainsKey("inDate"))
                    {
                        data = data[0]["inDate"];
                        return GetInDateValue(ref data);
                    }
                }

                return string.Empty;
            }
        }

        private string GetInDateValue(ref JsonData data)
        {
            if (data.IsObject)
            {
                if (data.ContainsKey("S"))
                {
                    return data["S"].ToString();
                }
            }
            
            return data.ToString();
        }

        /// <summary>
        /// [ Paging V3 ]
        /// 저장된 데이터의 inDate값이 존재하는지 반환합니다.
        /// </summary>
        /// <returns></returns>
        public bool HasInDate()
        {
            return GetInDate() != string.Empty;
        }

        /// <summary>
        /// [ Paging V3 ]
        /// return해주는 데이터의 inDate값이 존재하는지. inDate 값 반환
        /// </summary>
        /// <returns></returns>
        public bool HasInDate(out string inDate)
        {
            inDate = GetInDate();
            return !string.IsNullOrEmpty(inDate);
        }

        /// <summary>
        /// [ Paging V3 ]
        /// List 조회 시 [ Descending ] 인 경우 firstKey를 반환합니다.
        /// firstKey가 없을 경우 null을 반환합니다.
        /// </summary>
        /// <returns></returns>
        public FirstKey GetFirstKey()
        {
            if (HasJsonKey("firstKey"))
            {
                if (GetReturnValuetoJSON()["firstKey"] == null)
                    return null;
                else
                    return new FirstKey(GetReturnValuetoJSON()["firstKey"].ToJson());
            }
            else
                return null;
        }

        /// <summary>
        /// 다음 List 조회 호출 시 Params의 LastEvaluatedKey를 입력하여 페이지네이션을 계속 수행할 수 있습니다.
        /// </summary>
        /// <returns></returns>
        public string LastEvaluatedKeyString()
        {
            if (HasJsonKey("LastEvaluatedKey"))
            {
                return GetReturnValuetoJSON()["LastEvaluatedKey"].ToJson();
            }
            else
                return string.Empty;
        }

        /// <summary>
        /// return해주는 데이터의 firstKey값이 존재하는지 확인합니다.(Paging V3 Descending)
        /// </summary>
        /// <returns></returns>
        public bool HasFirstKey()
        {
            if (HasJsonKey("firstKey"))
            {
                if (GetReturnValuetoJSON()["firstKey"] == null)
                    return false;
                else
                    return true;
            }
            else
                return false;
        }

        #endregion

        #region WCU / RCU

        /// <summary>
        /// DynamoDB WCU
        /// </summary>
        public float GetWriteCapacity()
        {
            try
            {
                var jsonData = GetReturnValuetoJSON();

                if (!jsonData.ContainsKey("ConsumedCapacity"))
                    return 0;

                jsonData = jsonData["ConsumedCapacity"];

                if (!jsonData.ContainsKey("Write"))
                {
                    if (jsonData.Count > 0)
                        jsonData = jsonData[0];
                    else
                        return 0;
                }

                var capacityValue = jsonData["Write"]["CapacityUnits"].ToString();

                return float.Parse(capacityValue, CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// DynamoDB RCU
        /// </summary>
        public float GetReadCapacity()
        {
            try
            {
                var jsonData = GetReturnValuetoJSON();

                if (!jsonData.ContainsKey("ConsumedCapacity"))
                    return 0;

                jsonData = jsonData["ConsumedCapacity"];

                if (!jsonData.ContainsKey("Read"))
                {
                    if (jsonData.Count > 0)
                        jsonData = jsonData[0];
                    else
                        return 0;
                }

                var capacityValue = jsonData["Read"]["CapacityUnits"].ToString();

                return float.Parse(capacityValue, CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex.Message);
                return 0;
            }
        }

        #endregion
    }
}
