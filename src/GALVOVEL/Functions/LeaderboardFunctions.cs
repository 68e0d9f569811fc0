/*
 * Bundles the player and guild leaderboard function objects into one object, filling both fields
 * once in the constructor for callers.
 */
using GALVOVEL.Utils;

namespace GALVOVEL.Functions
{
    public class LeaderboardFunctions : Singleton<LeaderboardFunctions>
    {
        public PlayerLeaderboardFunctions Player;
        public GuildLeaderboardFunctions Guild;

        public LeaderboardFunctions()
        {
            Player = PlayerLeaderboardFunctions.GetInstance;
            Guild = GuildLeaderboardFunctions.GetInstance;
        }
    }
}
