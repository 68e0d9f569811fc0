/*
 * Reads the "utcTime" field of a server-time reply, either as text or as a DateTime. The string
 * accessor returns an empty string when the call failed, while both DateTime accessors throw.
 */
using System;
using GALVOVEL;
using GALVOVEL.LitJson;
using GALVOVEL.Utils;

namespace GALVOVEL.Functions {
    public class GetServerTimeReturnObject : GalvovelReturnObject {
        public string GetServerTimeByString()
        {
            if(!IsSuccess())
            {
                return string.Empty;
            }
            return GetReturnValuetoJSON()["utcTime"].ToString();
        }
        public DateTime GetServerTimeByUTCDateTime()
        {
            if (!IsSuccess())
            {
                throw new Exception("Failed to get server time");
            }
            string s_time = GetReturnValuetoJSON()["utcTime"].ToString();
            // ConvertTimeToUtc treats a parsed value of Local or Unspecified kind as machine-local
            // time and shifts it into UTC; a value of Utc kind passes unchanged.
            return TimeZoneInfo.ConvertTimeToUtc(DateTime.Parse(s_time));
        }
        public DateTime GetServerTimeByCurrentDateTime()
        {
            if (!IsSuccess())
            {
                throw new Exception("Failed to get server time");
            }
            string s_time = GetReturnValuetoJSON()["utcTime"].ToString();
            return DateTime.Parse(s_time);
        }
    }
}
