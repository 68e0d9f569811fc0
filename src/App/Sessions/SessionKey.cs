using ApiRoutes;

namespace App.Sessions
{
    class SessionKey
    {
        internal readonly RequestFlag Server;
        internal readonly string Path;
        internal readonly string Label;
        internal readonly HttpMethod2 Method;

        internal string ResolveUrl() => ApiEndpoints.ServerUrl(ApiEndpoints.GetServerBaseUrl(Server) + Path);
        internal SessionKey(HttpMethod2 method, RequestFlag server, string path, string label)
        {
            Method = method;
            Server = server;
            Path = path;
            Label = label;
        }
    }
}
