using UnityEngine;

namespace Assets.Scripts.Mono.Menus.Toys
{
    /// <summary>
    /// Spawns the animated toys crossing the menus' background, behind the menus and, if enabled, in front of them
    /// </summary>
    public class ToysGenerator : MonoBehaviour
    {
        [SerializeField]
        private RectTransform _backContainer;
        [SerializeField]
        private RectTransform _frontContainer;
        [SerializeField]
        private GameObject[] _toyPrefabs;
        [SerializeField]
        private float _minSpawnDelay = 3f;
        [SerializeField]
        private float _maxSpawnDelay = 8f;
        [SerializeField]
        private float _toyLifeTime = 10f;

        private bool _frontAnimationsEnabled;
        private float _nextSpawnTime;

        public void SetupContainerFrontSiblingIndex()
        {
            if (_frontContainer != null)
            {
                _frontContainer.SetAsLastSibling();
            }
        }

        public void SetEnableFrontAnimations(bool on)
        {
            _frontAnimationsEnabled = on;
            if (_frontContainer != null)
            {
                _frontContainer.gameObject.SetActive(on);
            }
        }

        private void OnEnable()
        {
            ScheduleNextSpawn();
        }

        private void Update()
        {
            if (Time.time < _nextSpawnTime)
            {
                return;
            }

            SpawnToy();
            ScheduleNextSpawn();
        }

        private void ScheduleNextSpawn()
        {
            _nextSpawnTime = Time.time + Random.Range(_minSpawnDelay, _maxSpawnDelay);
        }

        private void SpawnToy()
        {
            if (_toyPrefabs == null || _toyPrefabs.Length == 0)
            {
                return;
            }

            bool inFront = _frontAnimationsEnabled && _frontContainer != null && Random.Range(0, 2) == 1;
            RectTransform container = inFront ? _frontContainer : _backContainer;
            if (container == null)
            {
                return;
            }

            GameObject toy = Instantiate(_toyPrefabs[Random.Range(0, _toyPrefabs.Length)]);
            toy.transform.SetParent(container);
            toy.transform.localScale = Vector3.one;
            Destroy(toy, _toyLifeTime);
        }
    }
}
