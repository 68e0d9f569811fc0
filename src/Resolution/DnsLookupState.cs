namespace Resolution
{
    internal class DnsLookupState
    {
        public bool isActive;
        public int channelId;
        public Networking2.DnsResult dnsResult;
        public int retryCount;
    }
}
