using GALVOVEL.Utils;

namespace GALVOVEL.Functions
{
    public class GuildFunctions : Singleton<GuildFunctions>
    {
    }
}
