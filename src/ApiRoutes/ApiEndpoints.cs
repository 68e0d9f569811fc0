/*
 * Holds the client's table of backend endpoints and the helpers that turn a route's host flag into
 * a full address. Each static SessionKey bundles four things: an HttpMethod2 verb, a RequestFlag
 * naming the host family, a path template that may carry composite-format placeholders such as
 * {0}, and a dotted label string. GetServerBaseUrl maps a flag to the base address that a relative
 * path sits under, while GOOGLESERVER keys hold complete absolute addresses and get an empty base.
 * ServerUrl lets an environment variable redirect any https address on the shared domain to
 * another server, and MatchMakingHost applies it before extracting a host name. Everything is
 * static and set once at type initialization, in textual order, from the two private prefix
 * fields.
 */
using System;
using System.Text.RegularExpressions;
using App.Sessions;

namespace ApiRoutes
{
    /// <summary>
    /// The verb is the first constructor argument of every SessionKey below. Members take the
    /// integers 0 to 4 in declaration order, so reordering them changes those integers for anything
    /// that stores or casts them.
    /// </summary>
    internal enum HttpMethod2
    {
        GET,
        POST,
        PUT,
        DELETE,
        /// <summary>
        /// No key in this class declares STREAM; every route here uses one of the four members
        /// above.
        /// </summary>
        STREAM
    }

    /// <summary>
    /// This is the second SessionKey argument, and GetServerBaseUrl switches on it to choose the
    /// host. Declaration order fixes the underlying integers, as with HttpMethod2.
    /// </summary>
    internal enum RequestFlag
    {
        /// <summary>
        /// No key in this class uses Non. GetServerBaseUrl has no case for it, so it falls to the
        /// default branch and yields an empty base.
        /// </summary>
        Non,
        GAMESERVER,
        BACKENDSERVER,
        WEBSERVER,
        GAMEINFOSERVER,
        POSTSERVER,
        SOCIALSERVER,
        /// <summary>
        /// Keys with this flag carry a complete absolute address in the path slot, namely the token
        /// endpoint and the emergency notice file. That is why GetServerBaseUrl returns an empty
        /// base for this flag.
        /// </summary>
        GOOGLESERVER
    }

    /// <summary>
    /// All members are static. The class works as a lookup table of routes plus a few address
    /// helpers, and its fields are filled by static initializers that run top to bottom.
    /// </summary>
    internal class ApiEndpoints
    {
        /// <summary>
        /// This is spliced between a subdomain label and the shared domain in LogUrl and in every
        /// base from GetServerBaseUrl. The Environment property exposes it, and the match and relay
        /// getters test whether it starts with "alpha". Static initializers run in textual order,
        /// so this field and the next must stay above every field that concatenates them. Read
        /// earlier, they are still null, which string concatenation treats as empty, so any prefix
        /// would be dropped without an error.
        /// </summary>
        private static readonly string environmentPrefix = string.Empty;
        /// <summary>
        /// Only some paths include this, directly before their version segment: the setting init
        /// route, the federation authorize, token and logout routes, the multi account and
        /// character routes, and the gamer delete and nickname routes. The other paths hard-code
        /// their version segment without it.
        /// </summary>
        private static readonly string versionPrefix = string.Empty;

        /// <summary>
        /// This is a full address rather than a SessionKey, so it never goes through
        /// GetServerBaseUrl. It is static but not readonly, so other code can reassign it after
        /// initialization. Its host ends in the shared domain, so ServerUrl's pattern would rewrite
        /// it if passed in.
        /// </summary>
        internal static string LogUrl = "https://sdk-log." + environmentPrefix + "playcloud.example/log/v1";

        // For Setting
        internal static readonly SessionKey Initialize = new SessionKey(HttpMethod2.GET, RequestFlag.GAMESERVER, "/game/setting/" + versionPrefix + "v1", "Galvovel.Initialize");
        /// <summary>
        /// Unlike Initialize just above, this settings path has no versionPrefix, so only its
        /// sibling follows that prefix.
        /// </summary>
        internal static readonly SessionKey GetMyLocationProperties = new SessionKey(HttpMethod2.GET, RequestFlag.GAMESERVER, "/game/setting/location/v1", "Galvovel.LocationProperties.GetMyLocationProperties");

        /// <summary>
        /// BACKENDSERVER's base has no trailing path segment, so these backend paths spell out
        /// their own leading "/data" segment.
        /// </summary>
        internal static readonly SessionKey GetServerTime = new SessionKey(HttpMethod2.GET, RequestFlag.BACKENDSERVER, "/data/time/v1", "Galvovel.Utils.GetServerTime");
        internal static readonly SessionKey GetServerStatus = new SessionKey(HttpMethod2.GET, RequestFlag.BACKENDSERVER, "/data/setting/project", "Galvovel.Utils.GetServerStatus");
        /// <summary>
        /// The single {0} slot sits inside the path. This key shares its label with
        /// GetServerStatus, so the label alone cannot tell the two apart, although the paths
        /// differ.
        /// </summary>
        internal static readonly SessionKey GetServerVersionStatus = new SessionKey(HttpMethod2.GET, RequestFlag.BACKENDSERVER, "/data/setting/version/{0}", "Galvovel.Utils.GetServerStatus");

        /// <summary>
        /// The path slot holds an absolute https address on a host outside the shared domain.
        /// GetServerBaseUrl gives GOOGLESERVER an empty base, and ServerUrl's pattern does not
        /// match this host, so the override variable leaves it untouched.
        /// </summary>
        internal static readonly SessionKey GetGpgsAccessTokenForGoogle = new SessionKey(HttpMethod2.POST, RequestFlag.GOOGLESERVER, "https://oauth2.googleapis.com/token", "Galvovel.Player.GetGPGSAccessTokenForGoogle");

        /// <summary>
        /// SignUp, SignIn and SocialMediaSignIn share the same verb, flag and authorize path. Only
        /// the label differs, so anything keyed on verb plus path sees them as one route.
        /// </summary>
        internal static readonly SessionKey SignUp = new SessionKey(HttpMethod2.POST, RequestFlag.GAMESERVER, "/federation/single/" + versionPrefix + "v1.2/authorize", "Galvovel.Player.SignUp");
        internal static readonly SessionKey SignIn = new SessionKey(HttpMethod2.POST, RequestFlag.GAMESERVER, "/federation/single/" + versionPrefix + "v1.2/authorize", "Galvovel.Player.SignIn");
        internal static readonly SessionKey SocialMediaSignIn = new SessionKey(HttpMethod2.POST, RequestFlag.GAMESERVER, "/federation/single/" + versionPrefix + "v1.2/authorize", "Galvovel.Player.SocialMediaSignIn");
        /// <summary>
        /// AutoSignIn shares verb, flag and token path with ReSignIn and ChangeToSocialMediaAccount
        /// below, so again only the label separates the three.
        /// </summary>
        internal static readonly SessionKey AutoSignIn = new SessionKey(HttpMethod2.POST, RequestFlag.GAMESERVER, "/federation/single/" + versionPrefix + "v1.2/token", "Galvovel.Player.AutoSignIn");

        internal static readonly SessionKey ReSignIn = new SessionKey(HttpMethod2.POST, RequestFlag.GAMESERVER, "/federation/single/" + versionPrefix + "v1.2/token", "Galvovel.Player.ReSignIn");
        internal static readonly SessionKey ChangeToSocialMediaAccount = new SessionKey(HttpMethod2.POST, RequestFlag.GAMESERVER, "/federation/single/" + versionPrefix + "v1.2/token", "Galvovel.Player.ChangeToSocialMediaAccount");
        /// <summary>
        /// Sign-out uses DELETE and a v1 segment, while the authorize and token routes above use
        /// v1.2. Both sit under the same versionPrefix position.
        /// </summary>
        internal static readonly SessionKey SignOut = new SessionKey(HttpMethod2.DELETE, RequestFlag.GAMESERVER, "/federation/single/" + versionPrefix + "v1/logout", "Galvovel.Player.SignOut");
        /// <summary>
        /// This key passes an empty label, and its path has no versionPrefix. It is a PUT, unlike
        /// the other federation gamer route below, which is a GET on a v3 path.
        /// </summary>
        internal static readonly SessionKey UpdateGamerEmail = new SessionKey(HttpMethod2.PUT, RequestFlag.GAMESERVER, "/federation/gamer/email/v3", "");
        internal static readonly SessionKey ExistSocialMediaId = new SessionKey(HttpMethod2.GET, RequestFlag.GAMESERVER, "/federation/gamer/v3", "Galvovel.Player.ExistSocialMediaId");

        internal static readonly SessionKey GetGpgsAccessTokenInBackend = new SessionKey(HttpMethod2.GET, RequestFlag.GAMESERVER, "/federation/" + versionPrefix + "v1/client-info", "Galvovel.Player.GetGPGSAccessTokenInGalvovel");

        /// <summary>
        /// WEBSERVER's base already ends in a "/data" segment, so this path lands below it and does
        /// not repeat that segment.
        /// </summary>
        internal static readonly SessionKey RevokeAppleToken = new SessionKey(HttpMethod2.DELETE, RequestFlag.WEBSERVER, "/gamer/revokeToken", "Galvovel.Player.RevokeAppleToken");

        /// <summary>
        /// Creation is a POST on the bare versioned path, and the next two keys add "logout" and
        /// "withdraw" segments.
        /// </summary>
        internal static readonly SessionKey CreateMultiAccount = new SessionKey(HttpMethod2.POST, RequestFlag.GAMESERVER, "/federation/multi/account/" + versionPrefix + "v1.2", "Galvovel.Multi.Account.CreateAccount");
        internal static readonly SessionKey SignOutMultiAccount = new SessionKey(HttpMethod2.POST, RequestFlag.GAMESERVER, "/federation/multi/account/" + versionPrefix + "v1/logout", "Galvovel.Multi.Account.SignOut");
        /// <summary>
        /// Deleting a multi account is a POST with an action segment, not a DELETE like
        /// DeleteAccount further down.
        /// </summary>
        internal static readonly SessionKey DeleteMultiAccount = new SessionKey(HttpMethod2.POST, RequestFlag.GAMESERVER, "/federation/multi/account/" + versionPrefix + "v1/withdraw", "Galvovel.Multi.Account.DeleteAccount");

        internal static readonly SessionKey CreateMultiCharacter = new SessionKey(HttpMethod2.POST, RequestFlag.GAMESERVER, "/federation/multi/character/" + versionPrefix + "v1", "Galvovel.Multi.Character.CreateCharacter");
        /// <summary>
        /// CreateMultiCharacter and GetMultiCharacterList share verb, flag and path, so only the
        /// label separates them.
        /// </summary>
        internal static readonly SessionKey GetMultiCharacterList = new SessionKey(HttpMethod2.POST, RequestFlag.GAMESERVER, "/federation/multi/character/" + versionPrefix + "v1", "Galvovel.Multi.Character.GetCharacterList");

        /// <summary>
        /// This takes two placeholders, {0} then {1}, as consecutive path segments after the
        /// version.
        /// </summary>
        internal static readonly SessionKey LoginMultiCharacter = new SessionKey(HttpMethod2.POST, RequestFlag.GAMESERVER, "/federation/multi/character/" + versionPrefix + "v1/{0}/{1}", "Galvovel.Multi.Character.LoginCharacter");

        /// <summary>
        /// Although it acts on a character, this path sits under the multi account prefix. It
        /// carries two placeholders at the end, like LoginMultiCharacter.
        /// </summary>
        internal static readonly SessionKey DeleteMultiCharacter = new SessionKey(HttpMethod2.DELETE, RequestFlag.GAMESERVER, "/federation/multi/account/" + versionPrefix + "v1/character/{0}/{1}", "Galvovel.Multi.Character.DeleteCharacter");

        /// <summary>
        /// DeleteAccount and ChangeDisplayName take versionPrefix, while GetMyPlayerInfo below
        /// hard-codes v3.1 without it.
        /// </summary>
        internal static readonly SessionKey DeleteAccount = new SessionKey(HttpMethod2.DELETE, RequestFlag.WEBSERVER, "/gamer/" + versionPrefix + "v3.2", "Galvovel.Player.DeleteAccount");
        internal static readonly SessionKey ChangeDisplayName = new SessionKey(HttpMethod2.POST, RequestFlag.WEBSERVER, "/gamer/" + versionPrefix + "v3/nickname", "Galvovel.Player.ChangeDisplayName");
        internal static readonly SessionKey GetMyPlayerInfo = new SessionKey(HttpMethod2.GET, RequestFlag.WEBSERVER, "/gamer/v3.1", "Galvovel.Player.GetMyPlayerInfo");

        /// <summary>
        /// Password reset lives on BACKENDSERVER, while ChangePassword on the next line lives on
        /// WEBSERVER. The host comes from each key's flag, not from its feature area.
        /// </summary>
        internal static readonly SessionKey ResetPasswordByEmail = new SessionKey(HttpMethod2.POST, RequestFlag.BACKENDSERVER, "/data/setting/password/v2.1", "Galvovel.Player.ResetPasswordByEmail");
        internal static readonly SessionKey ChangePassword = new SessionKey(HttpMethod2.PUT, RequestFlag.WEBSERVER, "/gamer/v2.1/password", "Galvovel.Player.ChangePassword");
        internal static readonly SessionKey ChangeEmail = new SessionKey(HttpMethod2.POST, RequestFlag.WEBSERVER, "/gamer/v2.4/moreInfo", "Galvovel.Player.ChangeEmail");

        /// <summary>
        /// The name is inserted as a path segment. Characters reserved in URLs, such as a slash,
        /// must be percent-encoded before substitution, or they would change the path.
        /// </summary>
        internal static readonly SessionKey CheckDisplayNameDuplicate = new SessionKey(HttpMethod2.GET, RequestFlag.WEBSERVER, "/gamer/v2/check/{0}", "Galvovel.Player.CheckDisplayNameDuplicate");

        internal static readonly SessionKey ConfirmPassword = new SessionKey(HttpMethod2.POST, RequestFlag.BACKENDSERVER, "/data/setting/password/confirm/v2.1", "Galvovel.Player.ConfirmPassword");

        internal static readonly SessionKey FindAccountIdByEmail = new SessionKey(HttpMethod2.POST, RequestFlag.BACKENDSERVER, "/data/setting/account/v2.1", "Galvovel.Player.FindAccountIdByEmail");

        /// <summary>
        /// Here the placeholder is a query value after "nickname=". A raw "&amp;" or "#" in the
        /// substituted text would end that value early unless encoded first.
        /// </summary>
        internal static readonly SessionKey GetPlayerInfoByDisplayName = new SessionKey(HttpMethod2.GET, RequestFlag.WEBSERVER, "/gamer/v3.1/nickname?nickname={0}", "Galvovel.Player.GetPlayerInfoByDisplayName");
        internal static readonly SessionKey GetPlayerInfoByInDate = new SessionKey(HttpMethod2.GET, RequestFlag.WEBSERVER, "/gamer/v3.1/inDate?inDate={0}", "Galvovel.Player.GetPlayerInfoByInDate");

        internal static readonly SessionKey GetRandomLookupList = new SessionKey(HttpMethod2.GET, RequestFlag.WEBSERVER, "/randomPool/v1", "Galvovel.RandomLookup.GetRandomLookupList");
        internal static readonly SessionKey ChangeMyRandomLookup = new SessionKey(HttpMethod2.POST, RequestFlag.WEBSERVER, "/randomPool/v1/{0}", "Galvovel.RandomLookup.ChangeMyRandomLookup");
        /// <summary>
        /// This takes five placeholders, {0} through {4}: one path segment followed by pivot, gap,
        /// count and type. If it is filled with string.Format, passing fewer than five arguments
        /// throws FormatException.
        /// </summary>
        internal static readonly SessionKey GetRandomLookup = new SessionKey(HttpMethod2.GET, RequestFlag.WEBSERVER, "/randomPool/v1/{0}?pivot={1}&gap={2}&count={3}&type={4}", "Galvovel.RandomLookup.GetRandomLookup");
        /// <summary>
        /// GET and DELETE on the same base path differ by verb and by their query: DELETE carries
        /// only type as {1}.
        /// </summary>
        internal static readonly SessionKey DeleteMyRandomLookup = new SessionKey(HttpMethod2.DELETE, RequestFlag.WEBSERVER, "/randomPool/v1/{0}?type={1}", "Galvovel.RandomLookup.DeleteMyRandomLookup");

        /// <summary>
        /// These three friend list routes put limit in {0} and offset in {1}.
        /// GetGuildJoinRequestList further down uses the reverse order.
        /// </summary>
        internal static readonly SessionKey GetFriendList = new SessionKey(HttpMethod2.GET, RequestFlag.SOCIALSERVER, "/social/friend/v1.3?limit={0}&offset={1}", "Galvovel.Friend.GetFriendList");
        internal static readonly SessionKey GetUnresolvedFriendRequestList = new SessionKey(HttpMethod2.GET, RequestFlag.SOCIALSERVER, "/social/friend/requestFriend/v1.2?limit={0}&offset={1}", "Galvovel.Friend.GetUnresolvedFriendRequestList");
        internal static readonly SessionKey GetSentFriendRequestList = new SessionKey(HttpMethod2.GET, RequestFlag.SOCIALSERVER, "/social/friend/sendFriendRequest/v1.2?limit={0}&offset={1}", "Galvovel.Friend.GetSentFriendRequestList");
        /// <summary>
        /// SendFriendRequest posts to the requestFriend path. Reject on that path and Cancel on the
        /// sendFriendRequest path each add one {0} segment and use DELETE.
        /// </summary>
        internal static readonly SessionKey SendFriendRequest = new SessionKey(HttpMethod2.POST, RequestFlag.SOCIALSERVER, "/social/friend/requestFriend/v1.2", "Galvovel.Friend.SendFriendRequest");
        internal static readonly SessionKey CancelFriendRequest = new SessionKey(HttpMethod2.DELETE, RequestFlag.SOCIALSERVER, "/social/friend/sendFriendRequest/v1.2/{0}", "Galvovel.Friend.CancelFriendRequest");
        /// <summary>
        /// Accepting a request is a POST to the plain friend path, while DeleteFriend uses that
        /// same path plus {0} with DELETE.
        /// </summary>
        internal static readonly SessionKey AcceptFriendRequest = new SessionKey(HttpMethod2.POST, RequestFlag.SOCIALSERVER, "/social/friend/v1.2", "Galvovel.Friend.AcceptFriendRequest");
        internal static readonly SessionKey RejectFriendRequest = new SessionKey(HttpMethod2.DELETE, RequestFlag.SOCIALSERVER, "/social/friend/requestFriend/v1.2/{0}", "Galvovel.Friend.RejectFriendRequest");
        internal static readonly SessionKey DeleteFriend = new SessionKey(HttpMethod2.DELETE, RequestFlag.SOCIALSERVER, "/social/friend/v1.2/{0}", "Galvovel.Friend.DeleteFriend");

        /// <summary>
        /// List routes use v1.1 with no placeholder. The single-message routes use v1 with {0}, and
        /// GET and DELETE share each single-message path.
        /// </summary>
        internal static readonly SessionKey GetReceivedMessageList = new SessionKey(HttpMethod2.GET, RequestFlag.SOCIALSERVER, "/social/message/receive/v1.1", "Galvovel.DirectMessage.GetReceivedMessageList");
        internal static readonly SessionKey GetReceivedMessage = new SessionKey(HttpMethod2.GET, RequestFlag.SOCIALSERVER, "/social/message/receive/v1/{0}", "Galvovel.DirectMessage.GetReceivedMessage");
        internal static readonly SessionKey DeleteReceivedMessage = new SessionKey(HttpMethod2.DELETE, RequestFlag.SOCIALSERVER, "/social/message/receive/v1/{0}", "Galvovel.DirectMessage.DeleteReceivedMessage");
        internal static readonly SessionKey GetSentMessageList = new SessionKey(HttpMethod2.GET, RequestFlag.SOCIALSERVER, "/social/message/send/v1.1", "Galvovel.DirectMessage.GetSentMessageList");
        internal static readonly SessionKey GetSentMessage = new SessionKey(HttpMethod2.GET, RequestFlag.SOCIALSERVER, "/social/message/send/v1/{0}", "Galvovel.DirectMessage.GetSentMessage");
        internal static readonly SessionKey DeleteSentMessage = new SessionKey(HttpMethod2.DELETE, RequestFlag.SOCIALSERVER, "/social/message/send/v1/{0}", "Galvovel.DirectMessage.DeleteSentMessage");
        internal static readonly SessionKey SendMessage = new SessionKey(HttpMethod2.POST, RequestFlag.SOCIALSERVER, "/social/message/v1.1", "Galvovel.DirectMessage.SendMessage");

        /// <summary>
        /// Create is a POST on v3.2, while the update pair below are PUTs that differ only in
        /// version, v3 against v3.4 for the leaderboard-block variant.
        /// </summary>
        internal static readonly SessionKey CreateGuild = new SessionKey(HttpMethod2.POST, RequestFlag.SOCIALSERVER, "/social/guild/v3.2", "Galvovel.Guild.CreateGuild");
        internal static readonly SessionKey UpdateGuildInfo = new SessionKey(HttpMethod2.PUT, RequestFlag.SOCIALSERVER, "/social/guild/v3", "Galvovel.Guild.UpdateGuildInfo");
        internal static readonly SessionKey UpdateGuildInfoWithLeaderboardBlock = new SessionKey(HttpMethod2.PUT, RequestFlag.SOCIALSERVER, "/social/guild/v3.4", "Galvovel.Guild.UpdateGuildInfoWithLeaderboardBlock");
        internal static readonly SessionKey GetGuildInfo = new SessionKey(HttpMethod2.GET, RequestFlag.SOCIALSERVER, "/social/guild/v3/guildInDate/{0}", "Galvovel.Guild.GetGuildInfo");
        /// <summary>
        /// With no first key, limit is {0}. In the ByFirstKey sibling limit moves to {1}, and both
        /// keys share one label.
        /// </summary>
        internal static readonly SessionKey GetAllGuildList = new SessionKey(HttpMethod2.GET, RequestFlag.SOCIALSERVER, "/social/guild/v3.1?limit={0}", "Galvovel.Guild.GetAllGuildList");
        internal static readonly SessionKey GetAllGuildListByFirstKey = new SessionKey(HttpMethod2.GET, RequestFlag.SOCIALSERVER, "/social/guild/v3.1?firstKey={0}&limit={1}", "Galvovel.Guild.GetAllGuildList");
        internal static readonly SessionKey GetMyGuildInfo = new SessionKey(HttpMethod2.GET, RequestFlag.SOCIALSERVER, "/social/guild/v3/myGuild", "Galvovel.Guild.GetMyGuildInfo");
        /// <summary>
        /// Joining is a POST of the guild placeholder onto v3.1. The immediate route below is a PUT
        /// on that same version prefix.
        /// </summary>
        internal static readonly SessionKey RequestGuildJoin = new SessionKey(HttpMethod2.POST, RequestFlag.SOCIALSERVER, "/social/guild/v3.1/{0}", "Galvovel.Guild.RequestGuildJoin");
        internal static readonly SessionKey EnableAutoApproveGuildJoinRequest = new SessionKey(HttpMethod2.PUT, RequestFlag.SOCIALSERVER, "/social/guild/v3.1/immediate", "Galvovel.Guild.EnableAutoApproveGuildJoinRequest");

        /// <summary>
        /// Withdraw is a DELETE on the v3.3 member path with no placeholder. Kick further down is a
        /// DELETE on the v3 member path with {0}.
        /// </summary>
        internal static readonly SessionKey WithdrawGuild = new SessionKey(HttpMethod2.DELETE, RequestFlag.SOCIALSERVER, "/social/guild/v3.3/member", "Galvovel.Guild.WithdrawGuild");
        internal static readonly SessionKey GetGuildMemberList = new SessionKey(HttpMethod2.GET, RequestFlag.SOCIALSERVER, "/social/guild/v3.3/{0}/member?limit={1}", "Galvovel.Guild.GetGuildMemberList");
        /// <summary>
        /// Guild {0} stays first in both member list variants, and limit shifts from {1} to {2}
        /// once firstKey is added.
        /// </summary>
        internal static readonly SessionKey GetGuildMemberListByFirstKey = new SessionKey(HttpMethod2.GET, RequestFlag.SOCIALSERVER, "/social/guild/v3.3/{0}/member?firstKey={1}&limit={2}", "Galvovel.Guild.GetGuildMemberList");
        internal static readonly SessionKey ChangeGuildMaster = new SessionKey(HttpMethod2.PUT, RequestFlag.SOCIALSERVER, "/social/guild/v3/master/{0}", "Galvovel.Guild.ChangeGuildMaster");
        internal static readonly SessionKey ChangeViceGuildMaster = new SessionKey(HttpMethod2.PUT, RequestFlag.SOCIALSERVER, "/social/guild/v3/viceMaster/{0}", "Galvovel.Guild.ChangeViceGuildMaster");
        internal static readonly SessionKey RemoveViceGuildMaster = new SessionKey(HttpMethod2.DELETE, RequestFlag.SOCIALSERVER, "/social/guild/v3/viceMaster/{0}", "Galvovel.Guild.RemoveViceGuildMaster");
        /// <summary>
        /// Here offset is {0} and limit is {1}, the reverse of the friend list routes.
        /// </summary>
        internal static readonly SessionKey GetGuildJoinRequestList = new SessionKey(HttpMethod2.GET, RequestFlag.SOCIALSERVER, "/social/guild/v3/applicant?offset={0}&limit={1}", "Galvovel.Guild.GetGuildJoinRequestList");
        /// <summary>
        /// Approve and decline share the applicant path with {0} and differ only in verb, PUT
        /// against DELETE.
        /// </summary>
        internal static readonly SessionKey ApproveGuildJoinRequest = new SessionKey(HttpMethod2.PUT, RequestFlag.SOCIALSERVER, "/social/guild/v3/applicant/{0}", "Galvovel.Guild.ApproveGuildJoinRequest");
        internal static readonly SessionKey DeclineGuildJoinRequest = new SessionKey(HttpMethod2.DELETE, RequestFlag.SOCIALSERVER, "/social/guild/v3/applicant/{0}", "Galvovel.Guild.DeclineGuildJoinRequest");
        internal static readonly SessionKey KickGuildMember = new SessionKey(HttpMethod2.DELETE, RequestFlag.SOCIALSERVER, "/social/guild/v3/member/{0}", "Galvovel.Guild.KickGuildMember");
        /// <summary>
        /// The four spend keys use two paths, v3.1 and v3.4 goods. Use and Contribute share each
        /// path and verb, so only the label tells them apart.
        /// </summary>
        internal static readonly SessionKey SpendGuildCurrencyUse = new SessionKey(HttpMethod2.POST, RequestFlag.SOCIALSERVER, "/social/guild/v3.1/goods", "Galvovel.Guild.SpendGuildCurrency(Use)");
        internal static readonly SessionKey SpendGuildCurrencyUseWithLeaderboardBlock = new SessionKey(HttpMethod2.POST, RequestFlag.SOCIALSERVER, "/social/guild/v3.4/goods", "Galvovel.Guild.SpendGuildCurrency(Use)WithLeaderboardBlock");
        internal static readonly SessionKey SpendGuildCurrencyContribute = new SessionKey(HttpMethod2.POST, RequestFlag.SOCIALSERVER, "/social/guild/v3.1/goods", "Galvovel.Guild.SpendGuildCurrency(Contribute)");
        internal static readonly SessionKey SpendGuildCurrencyContributeWithLeaderboardBlock = new SessionKey(HttpMethod2.POST, RequestFlag.SOCIALSERVER, "/social/guild/v3.4/goods", "Galvovel.Guild.SpendGuildCurrency(Contribute)WithLeaderboardBlock");

        internal static readonly SessionKey GetGuildInDateByGuildName = new SessionKey(HttpMethod2.GET, RequestFlag.SOCIALSERVER, "/social/guild/v3/guildName/{0}", "Galvovel.Guild.GetGuildInDateByGuildName");
        internal static readonly SessionKey GetMyGuildCurrency = new SessionKey(HttpMethod2.GET, RequestFlag.SOCIALSERVER, "/social/guild/v3.1/myGuildGoods", "Galvovel.Guild.GetMyGuildCurrency");
        internal static readonly SessionKey GetGuildCurrency = new SessionKey(HttpMethod2.GET, RequestFlag.SOCIALSERVER, "/social/guild/v3.1/guildGoods/{0}", "Galvovel.Guild.GetGuildCurrency");

        /// <summary>
        /// This path ends with a slash and has no placeholder, and the label is empty.
        /// </summary>
        internal static readonly SessionKey ChangeGuildCountry = new SessionKey(HttpMethod2.PUT, RequestFlag.SOCIALSERVER, "/social/guild/v3.2/country/", "");

        /// <summary>
        /// Offset is {0} and limit {1}. The ByLimit sibling has only limit in {0} and shares this
        /// label.
        /// </summary>
        internal static readonly SessionKey GetAnnouncementList = new SessionKey(HttpMethod2.GET, RequestFlag.BACKENDSERVER, "/data/notice/v2?offset={0}&limit={1}", "Galvovel.Announcement.GetAnnouncementList");
        internal static readonly SessionKey GetAnnouncementListByLimit = new SessionKey(HttpMethod2.GET, RequestFlag.BACKENDSERVER, "/data/notice/v2?limit={0}", "Galvovel.Announcement.GetAnnouncementList");
        internal static readonly SessionKey GetAnnouncement = new SessionKey(HttpMethod2.GET, RequestFlag.BACKENDSERVER, "/data/notice/v2/{0}", "Galvovel.Announcement.GetAnnouncement");

        /// <summary>
        /// This holds an absolute address whose {0} is the first path segment after the host.
        /// GOOGLESERVER gives an empty base, and because the host ends in the shared domain,
        /// ServerUrl's pattern would rewrite it.
        /// </summary>
        internal static readonly SessionKey GetTempAnnouncement = new SessionKey(HttpMethod2.GET, RequestFlag.GOOGLESERVER, "https://storage.playcloud.example/{0}/project/notice/emergency.json", "Galvovel.Announcement.GetTempAnnouncement");

        /// <summary>
        /// The event keys mirror the announcement keys: offset then limit, a limit-only variant
        /// with a shared label, and a single item by {0}.
        /// </summary>
        internal static readonly SessionKey GetEventList = new SessionKey(HttpMethod2.GET, RequestFlag.BACKENDSERVER, "/data/event/v2?offset={0}&limit={1}", "Galvovel.Event.GetEventList");
        internal static readonly SessionKey GetEventListByLimit = new SessionKey(HttpMethod2.GET, RequestFlag.BACKENDSERVER, "/data/event/v2?limit={0}", "Galvovel.Event.GetEventList");
        internal static readonly SessionKey GetEvent = new SessionKey(HttpMethod2.GET, RequestFlag.BACKENDSERVER, "/data/event/v2/{0}", "Galvovel.Event.GetEvent");

        internal static readonly SessionKey GetPolicy = new SessionKey(HttpMethod2.GET, RequestFlag.BACKENDSERVER, "/data/policy/v1.3", "Galvovel.Policy.GetPolicy");

        /// <summary>
        /// This backend path starts with an operation segment rather than the data segment that
        /// most BACKENDSERVER paths carry.
        /// </summary>
        internal static readonly SessionKey GetInquiryCodeForWebview = new SessionKey(HttpMethod2.GET, RequestFlag.BACKENDSERVER, "/operation/authorization", "Galvovel.Inquiry.GetInquiryCodeForWebview");
        internal static readonly SessionKey GetDefaultInquiryForm = new SessionKey(HttpMethod2.GET, RequestFlag.BACKENDSERVER, "/data/question/v1.2", "Galvovel.Inquiry.GetDefaultInquiryForm");
        /// <summary>
        /// Without a first key the only slot is {0}. The sibling appends a firstKey query as {1}
        /// and shares this label.
        /// </summary>
        internal static readonly SessionKey GetMyInquiryList = new SessionKey(HttpMethod2.GET, RequestFlag.BACKENDSERVER, "/data/question/v1.1/list/{0}", "Galvovel.Inquiry.GetMyInquiryList");
        internal static readonly SessionKey GetMyInquiryListByFirstKey = new SessionKey(HttpMethod2.GET, RequestFlag.BACKENDSERVER, "/data/question/v1.1/list/{0}?firstKey={1}", "Galvovel.Inquiry.GetMyInquiryList");
        internal static readonly SessionKey SendInquiry = new SessionKey(HttpMethod2.POST, RequestFlag.BACKENDSERVER, "/data/question/v1.2/{0}", "Galvovel.Inquiry.SendInquiry");
        /// <summary>
        /// The {0} segment comes before the fixed image segment, so the placeholder sits mid-path,
        /// unlike SendInquiry.
        /// </summary>
        internal static readonly SessionKey UploadInquiryImage = new SessionKey(HttpMethod2.POST, RequestFlag.BACKENDSERVER, "/data/question/v1.1/{0}/image", "Galvovel.Inquiry.UploadImage");

        // Leaderboard Player, Guild
        internal static readonly SessionKey GetAllPlayerLeaderboards = new SessionKey(HttpMethod2.GET, RequestFlag.BACKENDSERVER, "/data/rank/union/v1?rankType=user", "Galvovel.Leaderboard.Player.GetAllLeaderboards");
        /// <summary>
        /// The rank type is fixed in the query string, so the player and guild list routes take no
        /// arguments.
        /// </summary>
        internal static readonly SessionKey GetAllGuildLeaderboards = new SessionKey(HttpMethod2.GET, RequestFlag.BACKENDSERVER, "/data/rank/union/v1?rankType=guild", "Galvovel.Leaderboard.Guild.GetAllLeaderboards");

        /// <summary>
        /// Player and guild share this exact path: {0} is the segment after v1.4, with limit {1}
        /// and offset {2}. Only the label differs.
        /// </summary>
        internal static readonly SessionKey GetPlayerLeaderboard = new SessionKey(HttpMethod2.GET, RequestFlag.BACKENDSERVER, "/data/rank/union/v1.4/{0}?limit={1}&offset={2}", "Galvovel.Leaderboard.Player.GetLeaderboard");
        internal static readonly SessionKey GetGuildLeaderboard = new SessionKey(HttpMethod2.GET, RequestFlag.BACKENDSERVER, "/data/rank/union/v1.4/{0}?limit={1}&offset={2}", "Galvovel.Leaderboard.Guild.GetLeaderboard");

        /// <summary>
        /// Both take {0} and a gap value as {1}. The literal segment, gamer or guild, is what
        /// differs between them.
        /// </summary>
        internal static readonly SessionKey GetMyPlayerLeaderboard = new SessionKey(HttpMethod2.GET, RequestFlag.BACKENDSERVER, "/data/rank/union/v1.4/{0}/gamer?gap={1}", "Galvovel.Leaderboard.Player.GetMyLeaderboard");
        internal static readonly SessionKey GetMyGuildLeaderboard = new SessionKey(HttpMethod2.GET, RequestFlag.BACKENDSERVER, "/data/rank/union/v1.4/{0}/guild?gap={1}", "Galvovel.Leaderboard.Guild.GetMyLeaderboard");

        /// <summary>
        /// These take three slots: {0}, then the other party's {1} segment, then gap as {2}.
        /// </summary>
        internal static readonly SessionKey GetOtherPlayerLeaderboard = new SessionKey(HttpMethod2.GET, RequestFlag.BACKENDSERVER, "/data/rank/union/v1.4/{0}/gamer/{1}?gap={2}", "Galvovel.Leaderboard.Player.GetOtherLeaderboard.PlayerPlace");
        internal static readonly SessionKey GetOtherGuildLeaderboard = new SessionKey(HttpMethod2.GET, RequestFlag.BACKENDSERVER, "/data/rank/union/v1.4/{0}/guild/{1}?gap={2}", "Galvovel.Leaderboard.Guild.GetOtherLeaderboard.GuildPlace");

        /// <summary>
        /// The by-score routes use a literal user segment, while the my and other routes above use
        /// gamer.
        /// </summary>
        internal static readonly SessionKey GetPlayerLeaderboardByScore = new SessionKey(HttpMethod2.GET, RequestFlag.BACKENDSERVER, "/data/rank/union/v1.4/{0}/user/score/{1}", "Galvovel.Leaderboard.Player.GetLeaderboardByScore");
        internal static readonly SessionKey GetGuildLeaderboardByScore = new SessionKey(HttpMethod2.GET, RequestFlag.BACKENDSERVER, "/data/rank/union/v1.4/{0}/guild/score/{1}", "Galvovel.Leaderboard.Guild.GetLeaderboardByScore");

        /// <summary>
        /// The player and guild reward keys are identical apart from the label.
        /// </summary>
        internal static readonly SessionKey GetPlayerLeaderboardReward = new SessionKey(HttpMethod2.GET, RequestFlag.BACKENDSERVER, "/data/rank/union/v1/rankreward/{0}", "Galvovel.Leaderboard.Player.GetLeaderboardReward");
        internal static readonly SessionKey GetGuildLeaderboardReward = new SessionKey(HttpMethod2.GET, RequestFlag.BACKENDSERVER, "/data/rank/union/v1/rankreward/{0}", "Galvovel.Leaderboard.Guild.GetLeaderboardReward");

        /// <summary>
        /// Three keys share this POST path with one {0} slot, and only their labels differ.
        /// </summary>
        internal static readonly SessionKey UpdateMyPlayerDataAndRefreshLeaderboard = new SessionKey(HttpMethod2.POST, RequestFlag.BACKENDSERVER, "/data/rank/union/v1.2/{0}", "Galvovel.Leaderboard.Player.UpdateMyDataAndRefreshLeaderboard");
        internal static readonly SessionKey UpdateMyGuildCurrencyAndRefreshLeaderboard = new SessionKey(HttpMethod2.POST, RequestFlag.BACKENDSERVER, "/data/rank/union/v1.2/{0}", "Galvovel.Leaderboard.Guild.UpdateMyGuildCurrencyAndRefreshLeaderboard");
        internal static readonly SessionKey UpdateGuildInfoAndRefreshLeaderboard = new SessionKey(HttpMethod2.POST, RequestFlag.BACKENDSERVER, "/data/rank/union/v1.2/{0}", "Galvovel.Leaderboard.Guild.UpdateGuildInfoAndRefreshLeaderboard");


        /// <summary>
        /// The rankUuid segment is literal here, {0} follows it, and limit and offset are {1} and
        /// {2}. Player and guild share the path.
        /// </summary>
        internal static readonly SessionKey GetPlayerPastLeaderboard = new SessionKey(HttpMethod2.GET, RequestFlag.BACKENDSERVER, "/data/rank/union/v1.5/rankUuid/{0}/pastRank?limit={1}&offset={2}", "Galvovel.Leaderboard.Player.GetPastLeaderboard");
        internal static readonly SessionKey GetGuildPastLeaderboard = new SessionKey(HttpMethod2.GET, RequestFlag.BACKENDSERVER, "/data/rank/union/v1.5/rankUuid/{0}/pastRank?limit={1}&offset={2}", "Galvovel.Leaderboard.Guild.GetPastLeaderboard");

        // for GameInfo
        internal static readonly SessionKey GetAllPlayerTableList = new SessionKey(HttpMethod2.GET, RequestFlag.GAMEINFOSERVER, "/gameinfo/v3.1/union/tables", "Galvovel.PlayerTable.GetAllTableList");

        internal static readonly SessionKey GetCompressTableList = new SessionKey(HttpMethod2.GET, RequestFlag.GAMEINFOSERVER, "/gameinfo/improve/v1/tables", "Galvovel.PlayerTable.GetCompressTableList");
        internal static readonly SessionKey CreateTableData = new SessionKey(HttpMethod2.POST, RequestFlag.GAMEINFOSERVER, "/gameinfo/improve/v1.1", "Galvovel.PlayerTable.CreateData");
        /// <summary>
        /// {1} fills the whole query string after the question mark, so it must already be
        /// assembled and encoded. GetMyTableData uses the same shape with a mine segment.
        /// </summary>
        internal static readonly SessionKey GetTableData = new SessionKey(HttpMethod2.GET, RequestFlag.GAMEINFOSERVER, "/gameinfo/improve/v1/{0}?{1}", "Galvovel.PlayerTable.GetData");
        internal static readonly SessionKey GetMyTableData = new SessionKey(HttpMethod2.GET, RequestFlag.GAMEINFOSERVER, "/gameinfo/improve/v1/{0}/mine?{1}", "Galvovel.PlayerTable.GetMyData");
        /// <summary>
        /// Create is a POST and update is a PUT on the same v1.1 path, so the verb alone separates
        /// them.
        /// </summary>
        internal static readonly SessionKey UpdateTableData = new SessionKey(HttpMethod2.PUT, RequestFlag.GAMEINFOSERVER, "/gameinfo/improve/v1.1", "Galvovel.PlayerTable.UpdateData");
        internal static readonly SessionKey UpdateTableDataByOperation = new SessionKey(HttpMethod2.PUT, RequestFlag.GAMEINFOSERVER, "/gameinfo/improve/v1/operator", "Galvovel.PlayerTable.UpdateDataByOperation");
        internal static readonly SessionKey DeleteTableData = new SessionKey(HttpMethod2.DELETE, RequestFlag.GAMEINFOSERVER, "/gameinfo/improve/v1", "Galvovel.PlayerTable.DeleteData");
        /// <summary>
        /// Both transaction routes are POSTs even though one only reads. Read uses v1 and write
        /// uses v1.1.
        /// </summary>
        internal static readonly SessionKey ReadTableTransaction = new SessionKey(HttpMethod2.POST, RequestFlag.GAMEINFOSERVER, "/gameinfo/improve/v1/transactionRead", "Galvovel.PlayerTable.TransactionRead");
        internal static readonly SessionKey WriteTableTransaction = new SessionKey(HttpMethod2.POST, RequestFlag.GAMEINFOSERVER, "/gameinfo/improve/v1.1/transactionWrite", "Galvovel.PlayerTable.TransactionWrite");

        // for GameLog
        internal static readonly SessionKey CreateGameLog = new SessionKey(HttpMethod2.POST, RequestFlag.BACKENDSERVER, "/data/gameLog/v2/{0}/{1}", "Galvovel.GameLog.CreateLog");

        // for DataTable
        internal static readonly SessionKey GetAllChartTableList = new SessionKey(HttpMethod2.GET, RequestFlag.BACKENDSERVER, "/data/chart/storage/v1", "Galvovel.DataTable.GetAllTableList");
        /// <summary>
        /// A folder {0} selects a listing, while GetChartTableContent takes a table {0} directly
        /// after the version.
        /// </summary>
        internal static readonly SessionKey GetChartTableListByFolder = new SessionKey(HttpMethod2.GET, RequestFlag.BACKENDSERVER, "/data/chart/storage/v1/folder/{0}", "Galvovel.DataTable.GetTableListByFolder");
        internal static readonly SessionKey GetChartTableContent = new SessionKey(HttpMethod2.GET, RequestFlag.BACKENDSERVER, "/data/chart/storage/v1/{0}", "Galvovel.DataTable.GetTableContent");

        // for Coupon
        internal static readonly SessionKey GetCouponList = new SessionKey(HttpMethod2.GET, RequestFlag.BACKENDSERVER, "/data/coupon/v3", "Galvovel.Coupon.GetCouponList");
        /// <summary>
        /// GetCouponList and UseCoupon share this path and differ only in verb, GET against PUT.
        /// </summary>
        internal static readonly SessionKey UseCoupon = new SessionKey(HttpMethod2.PUT, RequestFlag.BACKENDSERVER, "/data/coupon/v3", "Galvovel.Coupon.UseCoupon");

        // for PushNotification
        internal static readonly SessionKey RegisterPushNotification = new SessionKey(HttpMethod2.POST, RequestFlag.BACKENDSERVER, "/data/push/v1.3", "Galvovel.PushNotification.RegisterPushNotification");
        /// <summary>
        /// Deletion uses a gamer segment on v1, while registration posts to v1.3 without it.
        /// </summary>
        internal static readonly SessionKey DeletePushNotification = new SessionKey(HttpMethod2.DELETE, RequestFlag.BACKENDSERVER, "/data/push/gamer/v1", "Galvovel.PushNotification.DeletePushNotification");
        internal static readonly SessionKey EnableNightPushNotification = new SessionKey(HttpMethod2.POST, RequestFlag.BACKENDSERVER, "/data/push/night/v1", "Galvovel.PushNotification.EnableNightPushNotification");

        // for Receipt
        internal static readonly SessionKey ValidateGooglePlayReceipt = new SessionKey(HttpMethod2.POST, RequestFlag.BACKENDSERVER, "/data/receipt/v2.4", "Galvovel.Receipt.ValidateGooglePlayStoreReceipt");
        /// <summary>
        /// Three store receipt validators share a verb, a flag and the v2.4 path, so only the label
        /// separates them. The subscription validator uses v1.3.
        /// </summary>
        internal static readonly SessionKey ValidateAppStoreReceipt = new SessionKey(HttpMethod2.POST, RequestFlag.BACKENDSERVER, "/data/receipt/v2.4", "Galvovel.Receipt.ValidateAppStoreReceipt");
        internal static readonly SessionKey ValidateOnestoreReceipt = new SessionKey(HttpMethod2.POST, RequestFlag.BACKENDSERVER, "/data/receipt/v2.4", "Galvovel.Receipt.ValidateOnestoreReceipt");
        internal static readonly SessionKey ValidateGoogleSubscriptionReceipt = new SessionKey(HttpMethod2.POST, RequestFlag.BACKENDSERVER, "/data/receipt/v1.3", "Galvovel.Receipt.ValidateGoogleSubscriptionReceipt");

        // for GameCash
        internal static readonly SessionKey GetProductList = new SessionKey(HttpMethod2.GET, RequestFlag.BACKENDSERVER, "/data/billing/product", "Galvovel.GameCash.GetProductList");
        internal static readonly SessionKey GetMyGameCash = new SessionKey(HttpMethod2.GET, RequestFlag.BACKENDSERVER, "/data/billing/tbc", "Galvovel.GameCash.GetMyGameCash");
        /// <summary>
        /// BuyProduct and ChargeGameCash share a POST on the same path and differ only by label.
        /// </summary>
        internal static readonly SessionKey BuyProduct = new SessionKey(HttpMethod2.POST, RequestFlag.BACKENDSERVER, "/data/billing/tbc/v2.1", "Galvovel.GameCash.BuyProduct");
        internal static readonly SessionKey ChargeGameCash = new SessionKey(HttpMethod2.POST, RequestFlag.BACKENDSERVER, "/data/billing/tbc/v2.1", "Galvovel.GameCash.ChargeGameCash");

        // for Mail
        internal static readonly SessionKey GetMailList = new SessionKey(HttpMethod2.GET, RequestFlag.POSTSERVER, "/post/v4.1?postType={0}&limit={1}", "Galvovel.Mail.GetMailList");
        /// <summary>
        /// ReadMail, ReadAllMail, ReadPlayerMail and ReadAllPlayerMail all use PUT on this same
        /// v4.2 path.
        /// </summary>
        internal static readonly SessionKey ReadMail = new SessionKey(HttpMethod2.PUT, RequestFlag.POSTSERVER, "/post/v4.2", "Galvovel.Mail.ReadMail");
        internal static readonly SessionKey ReadAllMail = new SessionKey(HttpMethod2.PUT, RequestFlag.POSTSERVER, "/post/v4.2", "Galvovel.Mail.ReadAllMail");

        /// <summary>
        /// These three coupon mail keys share one label even though their verbs and paths differ,
        /// so the label does not identify a route here.
        /// </summary>
        internal static readonly SessionKey GetCouponMailList = new SessionKey(HttpMethod2.GET, RequestFlag.POSTSERVER, "/post/couponPost/v1?limit={0}", "Galvovel.Mail.GetMailList(Coupon)");
        internal static readonly SessionKey UpdateCouponMail = new SessionKey(HttpMethod2.PUT, RequestFlag.POSTSERVER, "/post/couponPost/v1/{0}", "Galvovel.Mail.GetMailList(Coupon)");
        internal static readonly SessionKey SetCouponMail = new SessionKey(HttpMethod2.PUT, RequestFlag.POSTSERVER, "/post/couponPost/v1", "Galvovel.Mail.GetMailList(Coupon)");

        /// <summary>
        /// Unlike GetMailList, postType is fixed in this path, so limit moves to {0}.
        /// </summary>
        internal static readonly SessionKey GetPlayerMailList = new SessionKey(HttpMethod2.GET, RequestFlag.POSTSERVER, "/post/v4.1?postType=user&limit={0}", "Galvovel.PlayerMail.GetPlayerMailList");
        internal static readonly SessionKey ReadPlayerMail = new SessionKey(HttpMethod2.PUT, RequestFlag.POSTSERVER, "/post/v4.2", "Galvovel.PlayerMail.ReadPlayerMail");
        internal static readonly SessionKey ReadAllPlayerMail = new SessionKey(HttpMethod2.PUT, RequestFlag.POSTSERVER, "/post/v4.2", "Galvovel.PlayerMail.ReadAllPlayerMail");

        internal static readonly SessionKey SendMail = new SessionKey(HttpMethod2.POST, RequestFlag.POSTSERVER, "/post/v3", "Galvovel.PlayerMail.SendMail");
        /// <summary>
        /// Send and delete use v3 rather than the v4 list and read paths, and delete takes {0} as a
        /// path segment.
        /// </summary>
        internal static readonly SessionKey DeleteMail = new SessionKey(HttpMethod2.DELETE, RequestFlag.POSTSERVER, "/post/v3/{0}", "Galvovel.PlayerMail.DeleteMail");

        // for ProbabilityTable
        internal static readonly SessionKey GetProbabilityTableList = new SessionKey(HttpMethod2.GET, RequestFlag.BACKENDSERVER, "/data/probability/storage/v1", "Galvovel.ProbabilityTable.GetProbabilityTableList");
        internal static readonly SessionKey GetProbabilityPickup = new SessionKey(HttpMethod2.GET, RequestFlag.BACKENDSERVER, "/data/probability/storage/v1/{0}", "Galvovel.ProbabilityTable.GetProbabilityPickup");
        /// <summary>
        /// This has two consecutive path placeholders, where the single pickup route above has one.
        /// </summary>
        internal static readonly SessionKey GetProbabilitiesPickup = new SessionKey(HttpMethod2.GET, RequestFlag.BACKENDSERVER, "/data/probability/storage/v1/{0}/{1}", "Galvovel.ProbabilityTable.GetProbabilitiesPickup");
        /// <summary>
        /// The details route uses v1.1, and {0} sits before the fixed details segment.
        /// </summary>
        internal static readonly SessionKey GetProbabilityContent = new SessionKey(HttpMethod2.GET, RequestFlag.BACKENDSERVER, "/data/probability/storage/v1.1/{0}/details", "Galvovel.ProbabilityTable.GetProbabilityContent");

        // for Server Function
        internal static readonly SessionKey GetFunctionList = new SessionKey(HttpMethod2.GET, RequestFlag.BACKENDSERVER, "/backend-function/base/v1/functions", "Galvovel.Function.GetFunctionList");
        /// <summary>
        /// Listing is a GET on a functions segment. Invocation is a POST on the bare v1 path.
        /// </summary>
        internal static readonly SessionKey InvokeFunction = new SessionKey(HttpMethod2.POST, RequestFlag.BACKENDSERVER, "/backend-function/base/v1", "Galvovel.Function.InvokeFunction");

        // for Match
        internal static ushort MatchMakingPort = 40000;
        /// <summary>
        /// These ports are static but not readonly, so they can be reassigned. Nothing in this
        /// class picks one; the alpha checks below choose only hosts.
        /// </summary>
        internal static ushort AlphaMatchMakingPort = 50000;

        /// <summary>
        /// This takes six placeholders: four path segments, {0} to {3}, then limit {4} and offset
        /// {5}. A slash sits before the query mark.
        /// </summary>
        internal static readonly SessionKey GetMatchResult = new SessionKey(HttpMethod2.GET, RequestFlag.BACKENDSERVER, "/matchmake/v2/{0}/{1}/{2}/{3}/?limit={4}&offset={5}", "Galvovel.Match.GetMatchResult");
        internal static readonly SessionKey IsGameRoomActivate = new SessionKey(HttpMethod2.GET, RequestFlag.BACKENDSERVER, "/matchmake/v1.1/room", "Galvovel.Match.IsGameRoomActivate");
        /// <summary>
        /// Both match routes carry no placeholder and no query, and they differ only in version
        /// segment and trailing room segment.
        /// </summary>
        internal static readonly SessionKey GetMatchList = new SessionKey(HttpMethod2.GET, RequestFlag.BACKENDSERVER, "/matchmake/v2", "Galvovel.Match.GetMatchList");

        /// <summary>
        /// This is a read-only view of environmentPrefix, which the three match and relay getters
        /// test.
        /// </summary>
        internal static string Environment
        {
            get { return environmentPrefix; }
        }

        /// <summary>
        /// With GALVOVEL_SERVER_URL set (e.g. http://127.0.0.1:5000), every playcloud.example address goes to that server instead.
        /// </summary>
        internal static string ServerUrl(string url)
        {
            // The variable is read on every call with no caching, so setting or clearing it takes
            // effect on the next call. Null and empty both mean no override.
            var serverUrl = System.Environment.GetEnvironmentVariable("GALVOVEL_SERVER_URL");
            // The pattern is anchored at the start, requires the https scheme, and consumes any
            // run of non-slash characters ending in the shared domain. That covers the scheme plus
            // the whole host, whatever its subdomain or environment prefix, and the path is kept.
            // For an api-host address with path "/data/time/v1", the result is the override base
            // followed by "/data/time/v1". TrimEnd strips every trailing slash from the override,
            // so a base ending in "/" and the same base without it give the same result. Addresses
            // on other domains, or over plain http, are returned unchanged.
            return string.IsNullOrEmpty(serverUrl) ? url : Regex.Replace(url, @"^https://[^/]*playcloud\.example", serverUrl.TrimEnd('/'));
        }

        /// <summary>
        /// This returns the part before each key's path. The relative paths in this class all begin
        /// with a slash, and none of these bases ends with one.
        /// </summary>
        internal static string GetServerBaseUrl(RequestFlag flag)
        {
            switch (flag)
            {
                // GOOGLESERVER keys already hold absolute addresses, so their base must stay
                // empty.
                case RequestFlag.GOOGLESERVER:
                    return string.Empty;
                // The environment prefix goes right after the subdomain label. The auth and api
                // bases end at the domain, and the next four add a "/data" segment.
                case RequestFlag.GAMESERVER:
                    return "https://auth." + environmentPrefix + "playcloud.example";
                // With no "/data" in this base, BACKENDSERVER paths include that segment
                // themselves where they need it.
                case RequestFlag.BACKENDSERVER:
                    return "https://api." + environmentPrefix + "playcloud.example";
                // The WEBSERVER, GAMEINFOSERVER, POSTSERVER and SOCIALSERVER bases each end in
                // "/data", so their key paths start after that segment.
                case RequestFlag.WEBSERVER:
                    return "https://gamer." + environmentPrefix + "playcloud.example/data";
                case RequestFlag.GAMEINFOSERVER:
                    return "https://gameinfo." + environmentPrefix + "playcloud.example/data";
                case RequestFlag.POSTSERVER:
                    return "https://post." + environmentPrefix + "playcloud.example/data";
                case RequestFlag.SOCIALSERVER:
                    return "https://social." + environmentPrefix + "playcloud.example/data";
                // This covers Non and any integer cast to RequestFlag that has no named member,
                // giving an empty base.
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// This yields a bare host name for the match-making service, with the ServerUrl override
        /// applied before parsing.
        /// </summary>
        internal static string MatchMakingHost
        {
            get
            {
                // StartsWith(string) is case-sensitive and culture-sensitive, so only a prefix
                // beginning with lowercase "alpha" picks the alpha host.
                if (Environment.StartsWith("alpha"))
                {
                    // Uri.Host drops the scheme, port and path. An override that carries a port
                    // loses it here, and the port comes from the separate port fields. An override
                    // that is not an absolute URI makes the Uri constructor throw
                    // UriFormatException.
                    return new Uri(ServerUrl("https://match-making.alpha.playcloud.example")).Host;
                }
                // Both branches go through ServerUrl, so once the override is set both collapse to
                // the override's host.
                return new Uri(ServerUrl("https://match-making.r6.playcloud.example")).Host;
            }
        }

        /// <summary>
        /// This returns a fixed absolute address that does not pass through ServerUrl, so the
        /// override variable does not redirect it.
        /// </summary>
        internal static string MatchServerUrl
        {
            get
            {
                // This uses the same case-sensitive alpha test as MatchMakingHost, so the match
                // and relay addresses switch together with the match-making host.
                if (Environment.StartsWith("alpha"))
                {
                    return "https://match.alpha.playcloud.example";
                }
                return "https://match.playcloud.example";
            }
        }

        /// <summary>
        /// Like MatchServerUrl, this returns a fixed address chosen only by the alpha test, with no
        /// ServerUrl rewrite.
        /// </summary>
        internal static string RelayServerUrl
        {
            get
            {
                if (Environment.StartsWith("alpha"))
                {
                    return "https://relay.alpha.playcloud.example";
                }
                return "https://relay.playcloud.example";
            }
        }
    }
}
