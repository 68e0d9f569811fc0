/*
 * Plain mutable fields with no logic, defaulting to zero and false.
 */
namespace Configuration
{
    internal class SessionOptions
    {
        public int attemptCount;
        public bool isEnabled;
        public bool isPending;
        public bool isSecure;
        public int timeoutMs;
    }
}
