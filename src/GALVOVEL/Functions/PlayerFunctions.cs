using ApiRoutes;
using Auth;
using Encryption;
using GALVOVEL.Utils;
using RequestFactories;
using RequestHelpers;

namespace GALVOVEL.Functions
{
    public class PlayerFunctions : Singleton<PlayerFunctions>
    {
        public GalvovelReturnObject ReSignIn()
        {
            var bro = Galvovel.GetNetworkManager().SendRequest<GalvovelReturnObject>(CreateReSignInRequest());
            SaveToken(bro);
            return bro;
        }

        public void ReSignIn(Galvovel.GalvovelCallback<GalvovelReturnObject> galvovelCallback)
        {
            Galvovel.GetNetworkManager().SendRequestAsync<GalvovelReturnObject>(CreateReSignInRequest(), bro =>
            {
                SaveToken(bro);
                galvovelCallback(bro);
            });
        }

        private Messages.ApiRequest CreateReSignInRequest()
        {
            var request = RequestBuilder.CreateAccessTokenRequest(ApiEndpoints.ReSignIn);
            request.SetHeader("refresh_token", TokenStore.refreshToken);
            return request;
        }

        private void SaveToken(GalvovelReturnObject bro)
        {
            if (!bro.IsSuccess())
            {
                return;
            }

            var json = bro.GetReturnValuetoJSON();
            TokenStore.accessToken = json["access_token"].ToString();
            TokenStore.refreshToken = json["refresh_token"].ToString();
            Singleton<FileManager>.GetInstance.AddData("access_token", TokenStore.accessToken);
            Singleton<FileManager>.GetInstance.AddData("refresh_token", TokenStore.refreshToken);
            Singleton<FileManager>.GetInstance.SaveData();
            RequestHelper.SetSecretKey(Singleton<AesCipher>.GetInstance.Encrypt(TokenStore.accessToken));

            Galvovel.IsLogin = true;
            Galvovel.PlayerInDate = json.ContainsKey("inDate") ? json["inDate"]?.ToString() : Galvovel.PlayerInDate;
            Galvovel.PlayerNickName = json.ContainsKey("nickname") ? json["nickname"]?.ToString() : Galvovel.PlayerNickName;
            Galvovel.UID = json.ContainsKey("uid") ? json["uid"]?.ToString() : Galvovel.UID;
        }
    }
}
