using ApiRoutes;

namespace App.Sessions
{
    class SessionKey
    {
        internal readonly RequestFlag Owner;
        internal readonly string Suffix;
        internal readonly string Label;
        internal readonly HttpMethod2 Context;

        internal string ResolveKey() => ApiEndpoints.ServerUrl(ApiEndpoints.GetServerBaseUrl(Owner) + Suffix);
        internal SessionKey(HttpMethod2 context, RequestFlag owner, string suffix, string label)
        {
            Context = context;
            Owner = owner;
            Suffix = suffix;
            Label = label;
        }
    }
}
