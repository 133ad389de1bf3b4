/*
 * Carries one key string, set only through the constructor.
 */
namespace Assets.Scripts.NetworkClasses
{
    class CheckTaskRequestData
    {
        public CheckTaskRequestData(string key)
        {
            this.key = key;
        }
        public string key { get; private set; }
    }
}
