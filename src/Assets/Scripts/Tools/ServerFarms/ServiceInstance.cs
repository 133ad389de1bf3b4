/*
 * Describes one service endpoint: its key, URL, load percentage and priority, all fixed after
 * construction. IsActive is a public mutable flag that starts true.
 */
using FullSerializer;

namespace Assets.Scripts
{
    public class ServiceInstance
    {
        public ServiceInstance(
            string key,
            string url,
            int load,
            int priority = 0)
        {
            Key = key;
            URL = url;
            Load = load;
            Priority = priority;
            IsActive = true;
        }

        public string Key
        {
            get;
            private set;
        }

        public string URL
        {
            get;
            private set;
        }

        public int Load
        {
            get;
            private set;
        }

        public int Priority
        {
            get;
            private set;
        }

        public bool IsActive;

        /// <summary>
        /// IsActive is ignored, so instances differing only in that flag compare equal. A null
        /// other throws.
        /// </summary>
        public bool Equals(ServiceInstance other)
        {
            if (Key != other.Key) { return false; }
            if (URL != other.URL) { return false; }
            if (Load != other.Load) { return false; }
            if (Priority != other.Priority) { return false; }
            return true;
        }
    }
}
