/*
 * Registers the first awakened instance as the default in NetworkPrefabManager and keeps its
 * object across scene loads; any later instance does neither.
 */
using UnityEngine;

namespace Assets.Scripts.NetworkClasses
{
    public class NetworkPrefab : MonoBehaviour
    {
        private void Awake()
        {
            if (NetworkPrefabManager.Default != null)
                return;

            NetworkPrefabManager.SetDefault(this);

            DontDestroyOnLoad(gameObject);
        }

        private void Start()
        {
        }

        public void Dispose()
        {
        }
    }
}
