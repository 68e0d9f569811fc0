using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using GALVOVEL.LitJson;

namespace GALVOVEL
{
    using Diagnostics2;

    /// <summary>
    /// AddCalculation의 연산 종류입니다.
    /// </summary>
    public enum Calculating
    {
        addition,
        subtraction
    }

    /// <summary>
    /// 설정된 값을 Json으로 serialize 하여 사용이 가능하며, 원하는 타입으로 Parse도 가능합니다.
    /// </summary>
    [Serializable]
    public class Param : SortedList, ICloneable
    {
        #region properties / fields

        internal bool initialized;

        #endregion

        /// <summary>
        /// Param을 deep copy 합니다.
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            var tmp = new Param();
            foreach (var key in Keys)
            {
                tmp.Add(key, this[key]);
            }
            return tmp;
        }

        /// <summary>
        /// Params를 Json으로 serialize
        /// </summary>
        /// <returns></returns>
        public string GetJson()
        {
            return JsonMapper.ToJson(this);
        }

        /// <summary>
        /// Params를 SortedList로 형변환 해준 형태
        /// </summary>
        /// <returns></returns>
        public SortedList GetValue()
        {
            return this;
        }

        #region Queryy
        /// <summary>
        /// Param에 설정된 값으로 쿼리를 생성합니다.
        /// </summary>
        /// <returns></returns>
        public string GetQuery()
        {
            var stringBuilder = new StringBuilder();
            int index = 0;
            IList keyList = GetKeyList();
            foreach (string key in keyList)
            {
                stringBuilder.Append(Uri.EscapeDataString(key)).Append("=").Append(Uri.EscapeDataString(this[key]?.ToString() ?? string.Empty));
                if (index++ < keyList.Count - 1)
                    stringBuilder.Append("&");
            }

            return stringBuilder.ToString();
        }
        #endregion

        #region Validate

        private bool ValidateKey(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                Logger.LogError("the key is null or empty");
                return false;
            }

            if (char.IsDigit(key[0]))
            {
                Logger.LogError(string.Format("the Key '{0}' is not validated", key));
                return false;
            }

            return true;
        }

        #endregion

        /// <summary>
        /// Add를 통해 Param에 데이터를 추가합니다.<br/>
        /// <example>
        /// ex) var param = new Param();
        /// param.Add("myKey", "myValue");
        /// </example>
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public override void Add(object key, object value)
        {
            if (!(key is string))
            {
                Logger.LogError(string.Format("the Key type must be a string (key:  '{0}')", key.GetType()));
            }
            else if (ValidateKey(key as string))
                base.Add(key, value);
        }

        /// <summary>
        /// Add를 통해 Param에 데이터를 추가합니다.<br/>
        /// <example>
        /// ex) var param = new Param();
        /// param.Add("myKey", "myValue");
        /// </example>
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public Param Add<T>(string key, T value)
        {
            if (ValidateKey(key))
                base.Add(key, value);

            return this;
        }

        /// <summary>
        /// key 만 넣어도 추가됩니다.<br/>
        /// 단, value는 string.Empty 형태가 되므로 참고해주셔야합니다.<br/>
        /// 또한 Json은 "key":""를 해(None Data로 취급)당 column에 null로 insert 합니다.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public Param Add(string key)
        {
            if (ValidateKey(key))
                base.Add(key, string.Empty);

            return this;
        }

        /// <summary>
        /// Key만 넣어도 추가됩니다.
        /// 단, value는 null이 지정되므로 참고해주셔야합니다.
        /// 또한 Json은 "key":null를 (Null로 취급)해당 column에 null로 insert 합니다.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public Param AddNull(string key)
        {
            if (ValidateKey(key))
                base.Add(key, null);

            return this;
        }

        private void AddNumber<Subtype>(string key, Subtype value) where
             Subtype : IConvertible
        {
            this.Add<Subtype>(key, value);
        }

        /// <summary>
        /// [ 단계형 게임 수치형 column 증감 처리 ]<br/>
        /// 단계형 게임 수치형 column 증감 처리를 Param에 추가합니다.<br/>
        /// <br/>
        /// <example>
        /// ex) var param = new Param();
        /// param.AddCalculation("score", Calculating.subtraction, 100);
        /// param.AddCalculation("score", Calculating.addition, 100);
        /// </example>
        /// </summary>
        /// <param name="column"></param>
        /// <param name="operator"></param>
        /// <param name="num"></param>
        private void AddCalc<Subtype>(string column, Calculating @operator, Subtype num) where
             Subtype : IConvertible
        {
            var param = new Param();
            string opStr = string.Empty;
            switch (@operator)
            {
                case Calculating.addition:
                    opStr = "+";
                    break;
                case Calculating.subtraction:
                    opStr = "-";
                    break;
            }

            param.Add("operator", opStr);

            var numT = num.GetType();

            if (typeof(double).IsAssignableFrom(numT))
            {
                var numAsDbl = (double)Convert.ChangeType(num, typeof(double));
                var numAsInt = (int)numAsDbl;
                if (numAsInt == numAsDbl)
                    param.Add("number", numAsInt);
                else
                    param.Add("number", numAsDbl);
            }
            else
                param.AddNumber("number", num);


            this.Add(column, param);
        }

        /// <summary>
        /// [ 단계형 게임 수치형 column 증감 처리 ]<br/>
        /// 단계형 게임 수치형 column 증감 처리를 Param에 추가합니다.<br/>
        /// <br/>
        /// <example>
        /// ex) var param = new Param();
        /// param.AddCalculation("score", Calculating.subtraction, 100);
        /// param.AddCalculation("score", Calculating.addition, 100);
        /// </example>
        /// </summary>
        /// <param name="column"></param>
        /// <param name="operator"></param>
        /// <param name="num"></param>
        public void AddCalculation(string column, Calculating @operator, int num)
        {
            AddCalc(column, @operator, num);
        }

        /// <summary>
        /// [ 단계형 게임 수치형 column 증감 처리 ]<br/>
        /// 단계형 게임 수치형 column 증감 처리를 Param에 추가합니다.<br/>
        /// <br/>
        /// <example>
        /// ex) var param = new Param();
        /// param.AddCalculation("score", Calculating.subtraction, 100);
        /// param.AddCalculation("score", Calculating.addition, 100);
        /// </example>
        /// </summary>
        /// <param name="column"></param>
        /// <param name="operator"></param>
        /// <param name="num"></param>
        public void AddCalculation(string column, Calculating @operator, double num)
        {
            AddCalc(column, @operator, num);
        }

        /// <summary>
        /// [ 단계형 게임 수치형 column 증감 처리 ]<br/>
        /// 단계형 게임 수치형 column 증감 처리를 Param에 추가합니다.<br/>
        /// <br/>
        /// <example>
        /// ex) var param = new Param();
        /// param.AddCalculation("score", Calculating.subtraction, 100);
        /// param.AddCalculation("score", Calculating.addition, 100);
        /// </example>
        /// </summary>
        /// <param name="column"></param>
        /// <param name="operator"></param>
        /// <param name="num"></param>
        public void AddCalculation(string column, Calculating @operator, long num)
        {
            AddCalc(column, @operator, num);
        }

        /// <summary>
        /// Param의 PrimaryKey에 Object값을 담을 때 사용합니다.<br/>
        /// 또는 List 조회시 Object를 넘기고 싶을 경우에도 사용합니다.<br/>
        /// <example>
        /// ex) 
        /// var jsonData = new JsonData();
        /// jsonData.Add("number", 3);
        /// jsonData.Add("string", "string");
        /// 
        /// var param = new Param();
        /// param.Add("test",jsonData);
        /// </example>
        /// </summary>
        /// <param name="key"></param>
        /// <param name="json"></param>
        public void Add(string key, JsonData json)
        {
            Add<object>(key, ParseObject(json));
        }

        /// <summary>
        /// Param의 PrimaryKey에 JsonData array 를 담을 때 사용합니다.<br/>
        /// <example>
        /// var valueArray = new List<JsonData>();
        /// valueArray.Add("string");
        /// valueArray.Add(true);
        /// valueArray.Add(32);
        /// 
        /// var param = new Param();
        /// param.Add("test",valueArray);
        /// </example>
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void Add(string key, JsonData[] value)
        {
            var parseData = new object[value.Length];
            for (int i = 0; i < value.Length; i++)
            {
                parseData[i] = ParseObject(value[i]);
            }

            Add(key, parseData);
        }

        /// <summary>
        /// Param의 PrimaryKey에 JsonData List 담을 때 사용합니다.<br/>
        /// <example>
        /// var valueArray = new List<JsonData>();
        /// valueArray.Add("string");
        /// valueArray.Add(true);
        /// valueArray.Add(32);
        /// 
        /// var param = new Param();
        /// param.Add("test",valueArray);
        /// </example>
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void Add(string key, List<JsonData> value)
        {
            // ToArray() 사용하지 않으면 List<object>로 전달되며, Server에서 List<Object>는 처리 못함
            var parseData = new List<object>();
            foreach (var v in value)
            {
                parseData.Add(ParseObject(v));
            }

            Add(key, parseData.ToArray());
        }

        /// <summary>
        /// Param의 PrimaryKey에 string key, json value를 담을 때 사용합니다.<br/>
        /// 각 key별 다른 json type을 사용할 수 있습니다.<br/>
        /// <br/>
        /// <example>
        /// ex) 
        /// var jsonData = new JsonData();
        /// jsonData.Add("number", 3);
        /// jsonData.Add("string", "string");
        /// 
        /// var dict = new Dictionary string JsonData;
        /// dict.Add("number", JsonMapper.ToObject("3"));
        /// dict.Add("string", JsonMapper.ToObject("\"string\""));
        /// 
        /// var param = new Param();
        /// param.Add("test",dict);
        /// </example>
        /// </summary>
        /// <param name="key"></param>
        /// <param name="keyValue"></param>
        public void Add(string key, Dictionary<string, JsonData> keyValue)
        {
            if (ValidateKey(key))
            {
                var dic = new SortedList();
                foreach (KeyValuePair<string, JsonData> value in keyValue)
                {
                    try
                    {
                        if (ValidateKey(value.Key))
                            dic.Add(value.Key, ParseObject(value.Value));
                    }
                    catch (Exception)
                    {
                        Logger.LogError(string.Format("the Value '{0}' has unacceptable variable : wrong data type", value.Value));
                    }
                }
                Add<SortedList>(key, dic);
            }
        }

        /// <summary>
        /// Param의 PrimaryKey에 string key, json value를 담을 때 사용합니다.<br/>
        /// 각 key별 다른 json type을 사용할 수 있습니다.<br/>
        /// <br/>
        /// <example>
        /// ex) 
        /// var innerJsonData = new JsonData();
        /// innerJsonData.Add("string", "string");
        /// 
        /// var jsonData = new JsonData();
        /// jsonData.Add("depth1", innerJsonData);
        /// 
        /// 
        /// var inner = new Dictionary string JsonData;
        /// inner.Add("string", JsonMapper.ToObject("\"string\""));
        /// 
        /// var dict = new Dictionary string Dictionary string JsonData;
        /// dict.Add("depth1", inner);
        /// 
        /// var param = new Param();
        /// param.Add("test",dict);
        /// </example>
        /// </summary>
        /// <param name="key"></param>
        /// <param name="keyValue"></param>
        public void Add(string key, Dictionary<string, Dictionary<string, JsonData>> keyValue)
        {
            if (ValidateKey(key))
            {
                var dic = new SortedList();
                foreach (KeyValuePair<string, Dictionary<string, JsonData>> value in keyValue)
                {
                    try
                    {
                        if (this.ValidateKey(value.Key))
                        {
                            var dicChild = new SortedList();
                            foreach (KeyValuePair<string, JsonData> child in value.Value)
                            {
                                dicChild.Add(child.Key, ParseObject(child.Value));
                            }

                            dic.Add(value.Key, dicChild);
                        }
                    }
                    catch (Exception)
                    {
                        Logger.LogError(string.Format("the Value '{0}' has unacceptable variable : wrong data type", value.Value));
                    }
                }
                Add<SortedList>(key, dic);
            }
        }

        /// <summary>
        /// Param의 PrimaryKey에 string key, json value를 담을 때 사용합니다.<br/>
        /// 각 key별 다른 json type을 사용할 수 있습니다.<br/>
        /// <br/>
        /// <example>
        /// ex) 
        /// var innerJsonData = new JsonData();
        /// innerJsonData.Add("string", "string");
        /// 
        /// var jsonData = new JsonData();
        /// jsonData.Add("depth1", innerJsonData);
        /// 
        /// 
        /// var inner = new Dictionary string JsonData;
        /// inner.Add("string", JsonMapper.ToObject("\"string\""));
        /// 
        /// var dict = new Dictionary string Dictionary string JsonData;
        /// dict.Add("depth1", inner);
        /// 
        /// var param = new Param();
        /// param.Add("test",dict);
        /// </example>
        /// </summary>
        /// <param name="key"></param>
        /// <param name="keyValue"></param>
        public void Add(string key, Dictionary<string, Dictionary<string, Dictionary<string, JsonData>>> keyValue)
        {
            if (ValidateKey(key))
            {
                var dic = new SortedList();
                foreach (KeyValuePair<string, Dictionary<string, Dictionary<string, JsonData>>> value in keyValue)
                {
                    try
                    {
                        if (ValidateKey(value.Key))
                        {
                            SortedList dicChild1 = new SortedList();

                            foreach (KeyValuePair<string, Dictionary<string, JsonData>> child1 in value.Value)
                            {
                                var dicChild2 = new SortedList();


                                foreach (KeyValuePair<string, JsonData> child2 in child1.Value)
                                {
                                    dicChild2.Add(child2.Key, ParseObject(child2.Value));
                                }

                                dicChild1.Add(child1.Key, dicChild2);


                            }

                            dic.Add(value.Key, dicChild1);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.LogError(string.Format("the Value '{0}' has unacceptable variable : wrong data type(Exception : {1})", value.Value, ex.Message));
                    }
                }
                Add<SortedList>(key, dic);
            }
        }

        /// <summary>
        /// 해당 메서드는 조건이 대에 맞는 "{"로 시작하는 string이여야 합니다.
        /// 해당 값을 Param으로 변경하여 반환해 주는 함수입니다. 변환하고 나면 더 이상 조작 할 수 없으니 주의 바랍니다.
        /// </summary>
        /// <param name="jsonString"></param>
        /// <returns></returns>
        public static Param Parse(string jsonString)
        {
            var stringJson = JsonMapper.ToObject(jsonString);
            return Parse(stringJson);
        }

        /// <summary>
        /// 해당 메서드에 들어가는 JsonData는 바르게 파싱된 JsonData이여야 합니다.<br/>
        /// (dictionary형태의 object JsonData만 들어갈 수 있습니다.) 해당 값을 Param으로 변경하여 반환해 주는 함수입니다.<br/>
        /// 변환하고 나면 더 이상 조작 할 수 없으니 주의 바랍니다.
        /// </summary>
        /// <param name="jsonData"></param>
        /// <returns></returns>
        public static Param Parse(JsonData jsonData)
        {
            if (!jsonData.IsObject)
            {
                throw new Exception("In order to convert jsonData as Param, it must be of object type. DataType: " + jsonData.GetJsonType().ToString());
            }

            Param param = new Param();

            foreach (var key in jsonData.Keys)
            {
                if (jsonData[key].IsString)
                    param.Add(key, jsonData[key].ToString());
                else
                    param.Add(key, jsonData[key].ToJson());
            }

            return param;
        }

        /// <summary>
        /// 원하는 형태의 데이터 타입을 입력하면 해당 값을 Param으로 변경하여 반환해 주는 함수입니다.<br/>
        /// ex) Parase(new User("UserName", "user@mail.example", 293));<br/>
        /// 변환하고 나면 더 이상 조작 할 수 없으니 주의 바랍니다.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static Param Parse<T>(T value) where T : class
        {
            try
            {
                return Parse(JsonMapper.ToJson(value));
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// JsonData를 object[] 타입으로 Parse합니다.
        /// </summary>
        /// <param name="jsonData">배열 타입 JsonData</param>
        /// <returns><paramref name="jsonData"/>를 파싱한 배열</returns>
        /// <exception cref="System.Exception"><paramref name="jsonData"/>가 배열 타입이 아닐 때</exception>
        internal static object[] ParseArray(JsonData jsonData)
        {
            if (!jsonData.IsArray)
            {
                throw new Exception("In order to convert jsonData as object[], it must be of array type. DataType: " + jsonData.GetJsonType().ToString());
            }

            object[] parseArrays = new object[jsonData.Count];
            for (int i = 0; i < jsonData.Count; i++)
            {
                try
                {
                    parseArrays[i] = Parse(jsonData[i]);
                }
                catch
                {
                    parseArrays[i] = ParseObject(jsonData[i]);
                }
            }
            return parseArrays;
        }

        /// <summary>
        /// JsonData를 해당 타입의 object로 변경해 줍니다.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static object ParseObject(JsonData value)
        {
            if (value.IsString)
            {
                return value.ToString();
            }
            else if (value.IsBoolean)
            {
                return value.ToString() == "True" ? true : false;
            }
            else if (value.IsInt)
            {
                return int.Parse(value.ToString());
            }
            else if (value.IsDouble)
            {
                return double.Parse(value.ToString(), CultureInfo.InvariantCulture);
            }
            else if (value.IsLong)
            {
                return long.Parse(value.ToString());
            }
            else if (value.IsArray)
            {
                return ParseArray(value);
            }
            else if (value.IsObject)
            {
                return Parse(value);
            }

            throw new Exception("unknown DataType: " + value.GetJsonType().ToString());
        }
    }


    /// <summary>
    /// JSON data parse 실패 시 전달해주는 exception
    /// </summary>
    public class ParseException : Exception
    {
        /// <summary>
        /// 파일 파싱 시 오류가 있을 경우 전달해주는 exception
        /// </summary>
        /// <param name="message"></param>
        public ParseException(string message) : base(message)
        {
        }
    }
}
