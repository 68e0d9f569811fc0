/*
 * Sends custom game log entries to the server. BuildCreateLog checks every Param key and defaults
 * the retention period before building the request. The four CreateLog overloads send the request
 * blocking or with a callback, with or without an explicit number of days.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace GALVOVEL.Functions
{
    public class GameLogFunction : Utils.Singleton<GameLogFunction>
    {
        private Messages.ApiRequest BuildCreateLog(string logType, Param param, int expirationDays)
        {
            App.Sessions.SessionKey endpoint = ApiRoutes.ApiEndpoints.CreateGameLog;
            try
            {
                // Zero or negative days fall back to 90, the same value the overloads without
                // expirationDays pass.
                if (!(expirationDays > 0))
                    expirationDays = 90;

                bool isInvalid = false;
                string errorMessage = "";
                HashSet<string> upperKeys = new HashSet<string>();

                // Rejects gamer_id, nickname and inDate, keys starting with an underscore or a
                // numeric character, and keys that differ only in letter case. The first offending
                // key stops the loop. An empty key makes key[0] throw, which ends in the 400 error
                // request below.
                foreach (string key in param.Keys)
                {
                    // Set before the checks so the message names the key that failed; the
                    // duplicate check replaces it with its own text.
                    errorMessage = "MethodNotAllowed " + key + ", 이용할 수 없는 " + key + "입니다";

                    if (key == "gamer_id" || key == "nickname" || key == "inDate")
                    {
                        isInvalid = true;
                        break;
                    }

                    if (key[0] == '_')
                    {
                        isInvalid = true;
                        break;
                    }

                    if (char.IsNumber(key[0]))
                    {
                        isInvalid = true;
                        break;
                    }

                    // Case-insensitive duplicate check: score and Score both become SCORE, so the
                    // second one fails.
                    if (!upperKeys.Add(key.ToUpper()))
                    {
                        errorMessage = "Duplicated param key : " + key + "(" + key.ToUpper() + ")";
                        isInvalid = true;
                        break;
                    }
                }

                // Key violations answer with 405 MethodNotAllowedParameterException rather than
                // the 400 used for exceptions.
                if (isInvalid)
                    return RequestFactories.RequestBuilder.CreateErrorRequest(endpoint, 405, "MethodNotAllowedParameterException", errorMessage);

                // The keys travel in the body, while logType and expirationDays go in the argument
                // array.
                return RequestFactories.RequestBuilder.CreateTypedRequest<SortedList>(endpoint, param.GetValue(), new object[] { logType, expirationDays });
            }
            catch (Exception e)
            {
                return RequestFactories.RequestBuilder.CreateErrorRequest(endpoint, 400, "BadRequestException", e.Message);
            }
        }

        public GalvovelReturnObject CreateLog(string logType, Param param, int expirationDays)
        {
           return Galvovel.GetNetworkManager().SendRequest<GalvovelReturnObject>(BuildCreateLog(logType, param, expirationDays), true);
        }


        public void CreateLog(string logType, Param param, int expirationDays, Galvovel.GalvovelCallback<GalvovelReturnObject> galvovelCallback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync<GalvovelReturnObject>(BuildCreateLog(logType, param, expirationDays), galvovelCallback, true);  
        }


       
        public GalvovelReturnObject CreateLog(string logType, Param param)
        {
            return Galvovel.GetNetworkManager().SendRequest<GalvovelReturnObject>(BuildCreateLog(logType, param, 90), true);
        }

        public void CreateLog(string logType, Param param, Galvovel.GalvovelCallback<GalvovelReturnObject> galvovelCallback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync<GalvovelReturnObject>(BuildCreateLog(logType, param, 90), galvovelCallback, true); 
        }
    }
}
