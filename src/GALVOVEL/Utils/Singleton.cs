namespace GALVOVEL.Utils
{
    /// <summary>
    /// One instance per type, created on first use; reached from worker threads too.
    /// </summary>
    public class Singleton<T> where T : class, new()
    {
        private static readonly object syncRoot = new object();
        private static T instance;

        public static T GetInstance
        {
            get
            {
                lock (syncRoot)
                {
                    return instance ??= new T();
                }
            }
        }
    }
}
