/*
 * Plain holder of one DNS lookup's status, channel, host result and retry count.
 */
namespace Resolution
{
    internal class DnsLookupState
    {
        public bool isActive;
        public int channelId;
        public System.Net.IPHostEntry dnsResult;
        public int retryCount;
    }
}
