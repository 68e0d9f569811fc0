/*
 * Exposes the SDK's feature areas as static properties on Galvovel. Each property resolves its
 * Singleton<T> instance on access instead of storing it here. GetGalvovelChatSettings gathers the
 * values a chat connection needs from the platform settings, TokenStore and the player state. It
 * reads settings.Config, so it only works after Initialize has assigned settings.
 */
#region

using System.Collections.Generic;
using GALVOVEL.Realtime;
using GALVOVEL.Functions;
using GALVOVEL.Utils;
using Auth;


#endregion

#pragma warning disable 1591

namespace GALVOVEL
{
    public static partial class Galvovel
    {
        /// <summary>
        /// Builds a new dictionary on each call with the same seven keys. The values are read at
        /// call time, so a token that was never loaded or a nickname not yet set is passed through
        /// as it stands, and a null is stored without error. Calling this before Initialize throws,
        /// because settings is still null.
        /// </summary>
        public static Dictionary<string, string> GetGalvovelChatSettings()
        {
            return new Dictionary<string, string>
            {
                { "client_app_id"  , settings.Config.clientAppId                 },
                { "access_token"   , TokenStore.accessToken                      },
                { "refresh_token"  , TokenStore.refreshToken                     },
                { "os_version"     , settings.osVersion                          },
                { "device"         , settings.deviceId                           },
                { "sdk_version"    , settings.sdkVersion                         },
                { "nickname"       , PlayerNickName                              }
            };
        }

        /// <summary>
        /// Every accessor in this list delegates to Singleton&lt;T&gt;.GetInstance, so the
        /// instance's lifetime is managed by Singleton and not by Galvovel.
        /// </summary>
        public static PlayerFunctions Player             => Singleton<PlayerFunctions>.GetInstance;
        public static AnnouncementFunctions Announcement => Singleton<AnnouncementFunctions>.GetInstance;
        public static EventFunctions Event               => Singleton<EventFunctions>.GetInstance;
        public static InquiryFunctions Inquiry           => Singleton<InquiryFunctions>.GetInstance;
        public static PolicyFunctions Policy             => Singleton<PolicyFunctions>.GetInstance;
        public static LeaderboardFunctions Leaderboard   => Singleton<LeaderboardFunctions>.GetInstance;
        public static GameLogFunction GameLog            => Singleton<GameLogFunction>.GetInstance;
        public static CouponFunction Coupon              => Singleton<CouponFunction>.GetInstance;
        public static DirectMessageFunctions DirectMessage        => Singleton<DirectMessageFunctions>.GetInstance;
        public static DataTableFunction DataTable        => Singleton<DataTableFunction>.GetInstance;
        public static FriendFunctions Friend             => Singleton<FriendFunctions>.GetInstance;
        public static ReceiptFunctions Receipt           => Singleton<ReceiptFunctions>.GetInstance;
        public static GameCashFunctions GameCash         => Singleton<GameCashFunctions>.GetInstance;
        public static RandomLookupFunctions RandomLookup          => Singleton<RandomLookupFunctions>.GetInstance;
        public static ProbabilityTableFunctions ProbabilityTable  => Singleton<ProbabilityTableFunctions>.GetInstance;
        public static GuildFunctions Guild               => Singleton<GuildFunctions>.GetInstance;
        public static MailFunctions Mail                 => Singleton<MailFunctions>.GetInstance;
        public static PlayerMailFunctions PlayerMail     => Singleton<PlayerMailFunctions>.GetInstance;
        public static PushNotificationFunctions PushNotification => Singleton<PushNotificationFunctions>.GetInstance;
        /// <summary>
        /// ApplySettings reaches GetGoogleHash through this accessor.
        /// </summary>
        public static AndroidFunctions Android           => Singleton<AndroidFunctions>.GetInstance;
        /// <summary>
        /// The property has the same name as its type, so under C# member lookup rules,
        /// LocationProperties.X inside Galvovel can bind to either the property or the type.
        /// </summary>
        public static LocationProperties LocationProperties           => Singleton<LocationProperties>.GetInstance;
        public static FunctionFunctions Function         => Singleton<FunctionFunctions>.GetInstance;
        public static PlayerTable PlayerTable            => Singleton<PlayerTable>.GetInstance;
        public static UtilFunctions Utils                => Singleton<UtilFunctions>.GetInstance;
        public static GameMatchFunctions Match           => Singleton<GameMatchFunctions>.GetInstance;
        public static ErrorHandlerManager ErrorHandler   => Singleton<ErrorHandlerManager>.GetInstance;
    }
}

#pragma warning restore 1591
