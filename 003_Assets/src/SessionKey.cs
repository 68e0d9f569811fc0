using TrndiRF0w9RdyJUvw56;

namespace App.Sessions
{
    class SessionKey
    {
        internal readonly wjRB0RFpAZ7qPA9Q3H3.RequestFlag Owner;
        internal readonly string Suffix;
        internal readonly string Label;
        internal readonly HttpMethod2 Context;

        internal string ResolveKey() => ApiRoutes.ApiEndpoints.GetServerBaseUrl(Owner) + Suffix;
        internal SessionKey(HttpMethod2 context, wjRB0RFpAZ7qPA9Q3H3.RequestFlag owner, string suffix, string label)
        {
            Context = context;
            Owner = owner;
            Suffix = suffix;
            Label = label;
        }
    }
}
